/*
 * Slides a group of buttons in and out of view. Awake parks the group at its shown place plus
 * hiddenOffset with its children turned off; the group itself stays on so Update keeps running.
 * MoveButtons waits its delay in unscaled time, so menus still move while the game is paused, then
 * slides the group in, turning the children on as it starts, or out, turning them off once it is
 * fully out. A later call replaces one that is still waiting.
 */
using UnityEngine;

public class ButtonAnim : MonoBehaviour
{
	[SerializeField] private Vector3 hiddenOffset = new Vector3(0, -1000, 0);
	/// <summary>
	/// Local units per second, so the default 1000 offset takes a quarter second.
	/// </summary>
	[SerializeField] private float moveSpeed = 4000;

	private Vector3 shownPos;
	private Vector3 hiddenPos;

	private bool waiting;
	private bool waitingShow;
	private float delayTimer;

	private bool moving;
	private bool moveShow;

	void Awake()
	{
		shownPos = transform.localPosition;
		hiddenPos = shownPos + hiddenOffset;
		transform.localPosition = hiddenPos;
		SetButtonsActive(false);
	}

	public void MoveButtons(bool show, float delay)
	{
		waiting = true;
		waitingShow = show;
		delayTimer = delay;
	}

	void Update()
	{
		if (waiting)
		{
			delayTimer -= Time.unscaledDeltaTime;
			if (delayTimer <= 0)
			{
				waiting = false;
				moving = true;
				moveShow = waitingShow;
				if (moveShow)
				{
					SetButtonsActive(true);
				}
			}
		}

		if (moving)
		{
			Vector3 target = moveShow ? shownPos : hiddenPos;
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, moveSpeed * Time.unscaledDeltaTime);
			if (transform.localPosition == target)
			{
				moving = false;
				if (!moveShow)
				{
					SetButtonsActive(false);
				}
			}
		}
	}

	private void SetButtonsActive(bool active)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
	}
}
