/*
 * Slides a group of buttons in and out of view. Awake parks the group out of view, at its shown
 * place plus hiddenOffset (below the screen); its buttons stay active, so scripts still find them.
 * MoveButtons waits its delay in unscaled time, so menus still move while the game is paused, then
 * slides the group in or out. A later call replaces one that is still waiting.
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
			}
		}

		if (moving)
		{
			Vector3 target = moveShow ? shownPos : hiddenPos;
			transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, moveSpeed * Time.unscaledDeltaTime);
			if (transform.localPosition == target)
			{
				moving = false;
			}
		}
	}
}
