/*
 * At start, sets every Button's navigation and the EventSystem's sendNavigationEvents based on
 * whether any joystick names are reported.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EventSelecter : MonoBehaviour
{

	EventSystem evnt ;
	public GameObject btn;
	public Navigation navOn;
	public Navigation navOff;

	public Button[] buttns;
	public bool sendNavigationEvents = true;

	// Use this for initialization
	void Start () {
		evnt = GetComponent<EventSystem>();

  
        buttns = FindObjectsOfType<Button>();;
        

          print("joyname ="+Input.GetJoystickNames());
          for (int i = 0; i < buttns.Length; i++)
      {
          Button buttn = buttns[i];
			// Any reported joystick means navOn with navigation events on. None means navOff with
			// them off.
			if(Input.GetJoystickNames().Length > 0){
				evnt.sendNavigationEvents = true;
				buttn.navigation = navOn;
			}else {
				buttn.navigation = navOff;
				evnt.sendNavigationEvents = false;
			}
        }
         
	}
}
