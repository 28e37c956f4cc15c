/*
 * Turns a pointer on a UI element into the public float value. In Slide mode the player drags
 * sliderGraphic between limit transforms, and value is its offset from CenterPos divided by the
 * CenterPos to maxPos distance; once released, the graphic springs back to center. In Touch mode
 * value ramps toward -1, 0 or 1 depending on where the pointer sits relative to CenterPos, and
 * back to 0 on release. The pointer handlers only record the press and its position, while Update
 * does the movement and computes value. The mode is saved in PlayerPrefs under the GameObject's
 * name, and a setting mode lets the whole control be dragged to a new spot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class SlideTouchButton : MonoBehaviour , IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler{

		public Graphic sliderGraphic;
		public float value;
		private float oldVal;

		/// <summary>
		/// gravity is the Slide spring-back speed in position units per unscaled second;
		/// touchGravity is how far value moves per unscaled second in Touch mode, so 4 takes 0.25 s
		/// from 0 to 1.
		/// </summary>
		[SerializeField]
		private float gravity = 400;

		[SerializeField] private bool snapToFinger;
		[SerializeField] private bool negativeMode;
		[SerializeField] private bool snapMode;
		[SerializeField] private bool closeWhenPointerUp;
		[SerializeField] private Transform maxPos;
		[SerializeField] private Transform minPos;
		[SerializeField] private Transform CenterPos;
		private Vector3 defaultPos;
		private Vector3 savedPos;
		private Vector3 changeNewPos;
		private Vector3 changeOldPos;
		private Vector3 changePos;
		private Vector3 snapStartPos;

		[SerializeField] private GameObject slideSprite;
		[SerializeField] private GameObject touchSprite;
		[SerializeField] private GameObject SettingSprite;
		[SerializeField] private Transform snapTransform;
		[SerializeField] private Text modeText;
		[SerializeField] private ButtonColor[] buttonColors;
		private float moveVal;
		private float moveData;
		private float newData;
		private float oldData;
		public SlideType slideType;
		[SerializeField] private bool slideMode;

		public enum ButtonType{Slide, Touch}
		public ButtonType buttonType;
		[SerializeField] private ButtonType defaultButtonType;
		private ButtonType checkButtonType;
		private PointerEventData pointerData;
		[SerializeField] private float touchGravity = 4f;
		public bool changePosition;
		[HideInInspector] public bool tabed;
		private bool changePositionIsReady;
		private bool settingOn;
		private string myName;
		/// <summary>
		/// Pref values: 0 (never saved) uses defaultButtonType, 1 means Touch, 2 means Slide. The
		/// resolved mode is written back, so a first run stores the default explicitly. Instances
		/// with the same name share one setting.
		/// </summary>
		void Start () {
				myName = gameObject.name;
				if (PlayerPrefs.GetInt (myName) == 0) {
						buttonType = defaultButtonType;
				} 
				if (PlayerPrefs.GetInt (myName) == 1) {
						buttonType = ButtonType.Touch;
				} 
				if (PlayerPrefs.GetInt (myName) == 2) {
						buttonType = ButtonType.Slide;
				} 
		if (buttonType == ButtonType.Slide) {
						slideMode = true;
						PlayerPrefs.SetInt (myName, 2); 
						modeText.text = "SLIDE";
				} 
		if (buttonType == ButtonType.Touch) {
				slideMode = false;
				PlayerPrefs.SetInt (myName, 1); 
				modeText.text = "TOUCH";
						}
				// snapStartPos is the rest spot that snapTransform returns to on pointer up.
				snapStartPos = snapTransform.position;
				defaultPos = transform.position;
				ChangeSprite ();
				if (snapMode == true && snapTransform != null && closeWhenPointerUp == true) {
						snapTransform.gameObject.SetActive (false);
				}
				// Starts outside setting mode, with SettingSprite hidden.
				SettingModeOff ();
		}
		
		/// <summary>
		/// Records the press for Update. oldData keeps the pressed coordinate on the slide axis, so
		/// the first frame's movement is measured from here. With snapToFinger the graphic jumps to
		/// the finger, clamped between minPos and maxPos. In setting mode snapTransform is not
		/// moved.
		/// </summary>
		public void OnPointerDown (PointerEventData data)
		{
				if (snapMode == true && snapTransform != null && settingOn == false) {
						if (closeWhenPointerUp == true) {
								snapTransform.gameObject.SetActive (true);
						}
						snapTransform.position = new Vector3 (data.position.x, data.position.y, 0f);
				}
				pointerData = data;
				if (slideType == SlideType.AxisHorizontal || slideType == SlideType.BothHorizontal) {
						oldData = pointerData.position.x;
						if (snapToFinger == true) {
								moveVal = Mathf.Clamp (pointerData.position.x, minPos.position.x, maxPos.position.x);
								sliderGraphic.transform.position = new Vector3 (moveVal, sliderGraphic.transform.position.y, 0f);
						}
				} 
				if (slideType == SlideType.AxisVertical || slideType == SlideType.BothVertical) {
						oldData = pointerData.position.y;
						if (snapToFinger == true) {
								moveVal = Mathf.Clamp (pointerData.position.y, minPos.position.y, maxPos.position.y);
								sliderGraphic.transform.position = new Vector3 (sliderGraphic.transform.position.x, moveVal, 0f);
						}
				} 
				tabed = true;
				// changeOldPos anchors the per-frame drag that moves the whole control in Update.
				if (changePosition == true) {
						changePositionIsReady = true;
						changeOldPos = new Vector3(data.position.x , data.position.y , 0f);
				}
				ChangeButtonColor();

		}
		
		public void OnPointerUp(PointerEventData data)
		{
				// Releasing ends both the slide and any position drag; from the next frame Update
				// starts the spring-back.
				tabed = false;
				changePositionIsReady = false;
				if (snapMode == true && settingOn == false) {
						snapTransform.position = snapStartPos;
						if (closeWhenPointerUp == true) {
								snapTransform.gameObject.SetActive (false);
						}
				} 
				ChangeButtonColor();
		}
	public void OnPointerEnter (PointerEventData data)
		{
			ChangeButtonColor();
	}
	public void OnPointerExit (PointerEventData data)
	{
			// Only Touch mode without snapMode treats leaving the element as a release; a slide
			// keeps following the pointer outside it.
			if (buttonType == ButtonType.Touch && snapMode == false) {
				tabed = false;
			}
			ChangeButtonColor();
	}
		void Update()
		{
				if (buttonType == ButtonType.Slide) {
						if (pointerData != null && tabed == true) {
								// Axis types move by the pointer's change since the last frame and
								// clamp between minPos and maxPos. Both types clamp between
								// CenterPos and maxPos, so they only reach the positive side.
								if (slideType == SlideType.AxisHorizontal) {
										newData = pointerData.position.x;
										moveData = newData - oldData;
										oldData = newData;
										moveVal = Mathf.Clamp (sliderGraphic.transform.position.x + moveData, minPos.position.x, maxPos.position.x);
										sliderGraphic.transform.position = new Vector3 (moveVal, sliderGraphic.transform.position.y, 0f);
								}
								if (slideType == SlideType.AxisVertical) {
										newData = pointerData.position.y;
										moveData = newData - oldData;
										oldData = newData;
										moveVal = Mathf.Clamp (sliderGraphic.transform.position.y + moveData, minPos.position.y, maxPos.position.y);
										sliderGraphic.transform.position = new Vector3 (sliderGraphic.transform.position.x, moveVal, 0f);
								}
								if (slideType == SlideType.BothHorizontal) {
										newData = pointerData.position.x;
										moveData = newData - oldData;
										oldData = newData;
										moveVal = Mathf.Clamp (sliderGraphic.transform.position.x + moveData, CenterPos.position.x, maxPos.position.x);
										sliderGraphic.transform.position = new Vector3 (moveVal, sliderGraphic.transform.position.y, 0f);
								}
								if (slideType == SlideType.BothVertical) {
										newData = pointerData.position.y;
										moveData = newData - oldData;
										oldData = newData;
										moveVal = Mathf.Clamp (sliderGraphic.transform.position.y + moveData, CenterPos.position.y, maxPos.position.y);
										sliderGraphic.transform.position = new Vector3 (sliderGraphic.transform.position.x, moveVal, 0f);
								}
						}
						if (pointerData != null && tabed == false) {
								// Spring-back only runs once pointerData exists, that is after the
								// first press; unscaled time keeps it moving while Time.timeScale
								// is 0.
								sliderGraphic.transform.position = Vector3.MoveTowards (sliderGraphic.transform.position, CenterPos.position, Time.unscaledDeltaTime * gravity);
						}
						if (slideType == SlideType.AxisHorizontal || slideType == SlideType.BothHorizontal) {
								// With CenterPos.x 100 and maxPos.x 200, a graphic at 150 gives
								// 0.5, and one at 199.95 gives 0.9995, which is snapped to 1
								// below. negativeMode flips the sign after the snapping.
								value = (sliderGraphic.transform.position.x - CenterPos.position.x) / (maxPos.position.x - CenterPos.position.x);
						}
						if (slideType == SlideType.AxisVertical || slideType == SlideType.BothVertical) {
								value = (sliderGraphic.transform.position.y - CenterPos.position.y) / (maxPos.position.y - CenterPos.position.y);
						}
						if (value > -0.001f && value < 0.001f)
								value = 0f;
						if (value > 0.999f)
								value = 1f;
						if (value < -0.999f)
								value = -1f;
						if (negativeMode == true) {
								value = -value;
						}
				}

				if (buttonType == ButtonType.Touch) {
						if (pointerData != null && tabed == true) {
								if (slideType == SlideType.AxisHorizontal) {
										// There is a dead zone of 15 units on each side of
										// CenterPos. Beyond it, value ramps toward the pointer's
										// side, reversed by negativeMode; inside it, value ramps
										// to 0 using scaled deltaTime.
										if (pointerData.position.x >= CenterPos.position.x + 15f) {
												if (negativeMode == true) {
														value = Mathf.MoveTowards (value, -1f, Time.unscaledDeltaTime * touchGravity);
												} else {
														value = Mathf.MoveTowards (value, 1f, Time.unscaledDeltaTime * touchGravity);
												}
										}
										if (pointerData.position.x <= CenterPos.position.x - 15f) {
												if (negativeMode == true) {
														value = Mathf.MoveTowards (value, 1f, Time.unscaledDeltaTime * touchGravity);
												} else {
														value = Mathf.MoveTowards (value, -1f, Time.unscaledDeltaTime * touchGravity);
												}
										}
										if (pointerData.position.x > CenterPos.position.x - 15f) {
												if (pointerData.position.x < CenterPos.position.x + 15f) {
														value = Mathf.MoveTowards (value, 0f, Time.deltaTime * touchGravity);
												}
										}
								}

								if (slideType == SlideType.AxisVertical) {
										if (pointerData.position.y >= CenterPos.position.y + 15f) {
												if (negativeMode == true) {
														value = Mathf.MoveTowards (value, -1f, Time.unscaledDeltaTime * touchGravity);
												} else {
														value = Mathf.MoveTowards (value, 1f, Time.unscaledDeltaTime * touchGravity);
												}
										}
										if (pointerData.position.y <= CenterPos.position.y - 15f) {
												if (negativeMode == true) {
														value = Mathf.MoveTowards (value, 1f, Time.unscaledDeltaTime * touchGravity);
												} else {
														value = Mathf.MoveTowards (value, -1f, Time.unscaledDeltaTime * touchGravity);
												}
										}
										if (pointerData.position.y > CenterPos.position.y - 15f) {
												if (pointerData.position.y < CenterPos.position.y + 15f) {
														value = Mathf.MoveTowards (value, 0f, Time.deltaTime * touchGravity);
												}
										}
								}

								// Both types ignore where the pointer is: any press drives value
								// to 1, or to -1 with negativeMode.
								if (slideType == SlideType.BothHorizontal || slideType == SlideType.BothVertical) {
										if (negativeMode == true) {
												value = Mathf.MoveTowards (value, -1f, Time.unscaledDeltaTime * touchGravity);
										} else {
												value = Mathf.MoveTowards (value, 1f, Time.unscaledDeltaTime * touchGravity);
										}
								}
						}
						if (tabed == false) {
								value = Mathf.MoveTowards (value, 0f, Time.unscaledDeltaTime * touchGravity);
						}
				}
				// oldVal limits ButtonColor updates to frames where value changed.
				if (oldVal != value) {
						ChangeButtonColor ();
				}
				oldVal = value;
				// While editing position, the whole control follows the pointer by its per-frame
				// delta.
				if (changePosition && changePositionIsReady && pointerData != null) {
						changeNewPos = new Vector3 (pointerData.position.x, pointerData.position.y, 0f);
						transform.position = transform.position + (changeNewPos - changeOldPos);
						changeOldPos = changeNewPos;
				}

		}
		/// <summary>
		/// Toggles the mode and saves 1 for Touch or 2 for Slide under the object's name, the same
		/// codes Start reads.
		/// </summary>
		public void ChangeMode()
		{
				slideMode = !slideMode;
				if (slideMode == true) {
						buttonType = ButtonType.Slide;
						PlayerPrefs.SetInt (myName, 2); 
						modeText.text = "SLIDE";
				} else {
						buttonType = ButtonType.Touch;
						PlayerPrefs.SetInt (myName, 1); 
						modeText.text = "TOUCH";
				}
				ChangeSprite ();
		}
		/// <summary>
		/// Restores defaultButtonType and saves its code, so Start will also use it on later runs.
		/// </summary>
		public void DefaultMaode()
		{
			buttonType = defaultButtonType;
			if(buttonType == ButtonType.Touch)
			{
				PlayerPrefs.SetInt(myName,1); 
				slideMode = false;
				modeText.text = "TOUCH";
			}
			if(buttonType == ButtonType.Slide)
			{
				PlayerPrefs.SetInt(myName,2); 
				slideMode = true;
				modeText.text = "SLIDE";
			}
				ChangeSprite();
		}
		private void ChangeSprite()
		{
			if(buttonType == ButtonType.Slide)
			{
				slideSprite.SetActive(true);
				touchSprite.SetActive(false);
			}
			if(buttonType == ButtonType.Touch)
			{
				slideSprite.SetActive(false);
				touchSprite.SetActive(true);
			}
		}
		/// <summary>
		/// While settingOn is true, presses and releases no longer move or reset snapTransform;
		/// with closeWhenPointerUp set it stays visible until SettingModeOff.
		/// </summary>
		public void SettingModeOn()
		{
				SettingSprite.SetActive (true);
				settingOn = true;
				if (closeWhenPointerUp == true) {
						snapTransform.gameObject.SetActive (true);
				}
		}
		public void SettingModeOff()
		{
				SettingSprite.SetActive (false);
				settingOn = false;
				if (closeWhenPointerUp == true) {
						snapTransform.gameObject.SetActive (false);
				}
		}
		private void ChangeButtonColor()
		{
				// Only active ButtonColor objects receive the current value and press state.
				for(int i=0; i< buttonColors.Length; i++)
				{
						if(buttonColors[i].gameObject.activeInHierarchy)
						{
								buttonColors[i].ChangeColor(value, tabed);
						}
				}
		}
		/// <summary>
		/// In Touch mode the Axis types read which side of CenterPos the pointer is on, while Both
		/// types go straight to full value.
		/// </summary>
		public enum SlideType{BothVertical, BothHorizontal, AxisVertical, AxisHorizontal};

}
