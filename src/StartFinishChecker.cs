/*
 * Calls the race dialog's lap check when this collider enters a trigger tagged StartFinish.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class StartFinishChecker : MonoBehaviour {

	[SerializeField]
	private RaceDialogs racedialog;	
	void OnTriggerEnter(Collider coll){
		if (coll.tag == "StartFinish") { 
			racedialog.LapCheker ();	
		}
	}
}
