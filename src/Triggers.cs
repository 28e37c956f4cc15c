/*
 * Passes this sensor's contacts to the sensor manager. Front and rear contacts call reversing
 * methods on every stay. Left and right contacts with SideTrigger objects set side flags, which
 * are cleared on exit.
 */
using UnityEngine;

public class Triggers : MonoBehaviour {
	
	public bool triggered;
	[SerializeField]
	TriggerType triggerType;
	[SerializeField]
	SenorsManager sensManager;
	internal enum TriggerType{Front, Rear, Left, Right}
	void OnTriggerStay(Collider coll)
	{
		// Objects tagged OvertakeTrigger are ignored and never set triggered.
		if (coll.tag != "OvertakeTrigger") {		
			switch (triggerType) {
			case TriggerType.Front:
				sensManager.ReverseMode ();
				break;
			case TriggerType.Rear:
				sensManager.ReverseRearTrigger ();
				break;
			case TriggerType.Left:
				if (coll.tag == "SideTrigger") {
					sensManager.leftTriggerOn = true;
				}
				break;
			case TriggerType.Right:
				if (coll.tag == "SideTrigger") {
					sensManager.rightTriggerOn = true;
				}
				break;
			}
			triggered = true;
		}
	}
	void OnTriggerExit(Collider coll)
	{
		// Exit clears triggered for any collider, including ignored ones.
		triggered = false;
		switch (triggerType) {
		case TriggerType.Front:
			break;
		case TriggerType.Rear:
			break;
		case TriggerType.Left:
			sensManager.leftTriggerOn = false;
			break;
		case TriggerType.Right:
			sensManager.rightTriggerOn = false;
			break;
		}
	}
}
