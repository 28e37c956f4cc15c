/*
 * Copies touch slide buttons into steering, gas and brake values on each physics step. When
 * autoGas is set, a single brake slider replaces the separate gas and brake buttons. Settings mode
 * switches all buttons and the back button together, and Escape always leaves it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TouchControlManager : MonoBehaviour
{

	[SerializeField]
    SlideTouchButton gasButton;
    [SerializeField]
    SlideTouchButton brakeButton;
    [SerializeField]
    SlideTouchButton brakeSlideButton;
    [SerializeField]
    SlideTouchButton steerButton;
	[SerializeField]
	GameObject backButton;
	[HideInInspector]
	public float steering;
	[HideInInspector]
    public float gas;
    [HideInInspector]
	public float brake;
	[HideInInspector]
	public bool gasOff;
	public bool autoGas;
	bool checkAutoGas;

    private void Start()
    {
		
		ConfigurateButtons();
		SettingModeOff();
    }
	private void Update(){
		if (Input.GetKeyUp(KeyCode.Escape)) {
			SettingModeOff();
		}
		// checkAutoGas holds the last mode applied, so the buttons are reconfigured only when
		// autoGas changes.
		if(checkAutoGas != autoGas){
			ConfigurateButtons();
		}
	}
    private void FixedUpdate()
    {

        steering = steerButton.value;
		if(autoGas == true){		
			// This branch never writes gas, so it keeps its last value, and gasOff mirrors the
			// brake slider's tap flag.
			brake = brakeSlideButton.value;
			gasOff = brakeSlideButton.tabed;
		}
		else{		
			gas = gasButton.value;
       	 	brake = brakeButton.value;
		}
    }
	private void ConfigurateButtons(){
		if(autoGas == true){
			brakeButton.gameObject.SetActive(false);
			gasButton.gameObject.SetActive(false);
			brakeSlideButton.gameObject.SetActive(true);
		}
		else{
			brakeButton.gameObject.SetActive(true);
			gasButton.gameObject.SetActive(true);
			brakeSlideButton.gameObject.SetActive(false);
		}
		checkAutoGas = autoGas;
	}
	public void SettingModeOn(){
		gasButton.SettingModeOn();
		brakeButton.SettingModeOn();
		brakeSlideButton.SettingModeOn();
		steerButton.SettingModeOn();
		backButton.SetActive(true);
	}
	public void SettingModeOff(){
		gasButton.SettingModeOff();
		brakeButton.SettingModeOff();
		brakeSlideButton.SettingModeOff();
		steerButton.SettingModeOff();
		backButton.SetActive(false);
	}
}
