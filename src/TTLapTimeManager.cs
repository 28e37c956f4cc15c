/*
 * Shows a lap time and its gap to the average: green at or below zero, red with a plus sign above,
 * and capped at sixty either way.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.UI;
public class TTLapTimeManager : MonoBehaviour
{	
	[SerializeField]
	private Text laptimeText;
	[SerializeField]
	private Text timeAaverageText;

	public void LoadTimeData(string lapTimeSt , float averageTime){
		laptimeText.text = lapTimeSt;
		timeAaverageText.text = averageTime.ToString ("00.00");
		if (averageTime <= 0) {
			timeAaverageText.color = Color.green;
			if (averageTime < -60) {
				timeAaverageText.text = "-60.00";
			}
		} else {
			timeAaverageText.color = Color.red;
			// For example, 12.3 shows +12.30, 75 shows +60.00 and -75 shows -60.00.
			timeAaverageText.text = "+" + averageTime.ToString ("00.00");
			if (averageTime > 60) {
				timeAaverageText.text = "+60.00";
			}
		}
	}
}
