/*
 * Binds the settings sliders to saved preferences and to shared setup values. Start subscribes the
 * handlers, then restores each stored value into its slider and into SetupsManager, and applies
 * anti-aliasing. It then reruns the handlers, which writes the values back and refreshes the
 * camera tilt manager and cover. Camera tilt can only be adjusted when the stored control type is
 * 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualAdjustManager : MonoBehaviour
{

	[SerializeField]
	private Slider camTiltSlider;
	[SerializeField]
	private Slider skidmarkSlider;
	[SerializeField]
	private Slider antiAliasingSlider;
	[SerializeField]
	private Slider speedTypeSlider;
	[SerializeField]
	private Slider musicVolSlider;
	[SerializeField]
	private Slider sfxVolSlider;
	[SerializeField]
	private GameObject camTiltCover;

	private int camTilt;
	private int skidmarMode;
	private int controlType;
	private int speedType;
	private int antiaAliasing;
	private float musicVol;
	private float sfxVol;
	[SerializeField]
	CameraTiltManager myCameraTiltManager;

	private void Start()
	{
		// Listeners are added before the slider values are restored, so any assignment that
		// changes a value also runs its handler and saves it.
		camTiltSlider.onValueChanged.AddListener(delegate { CameraTilt(); });
		skidmarkSlider.onValueChanged.AddListener(delegate { SkidmarkMode(); });
		speedTypeSlider.onValueChanged.AddListener(delegate { SpeedType(); });
		musicVolSlider.onValueChanged.AddListener(delegate { MusicVolume(); });
		sfxVolSlider.onValueChanged.AddListener(delegate { SfxVolume(); });
		antiAliasingSlider.onValueChanged.AddListener(delegate { AntiAliasingMode(); });
		// Missing keys read as zero, so a first run starts with every setting at zero, including
		// both volumes.
		controlType = PlayerPrefs.GetInt("ControlType");
		camTilt = PlayerPrefs.GetInt("CameraTilt");
		camTiltSlider.value = camTilt;
		skidmarMode = PlayerPrefs.GetInt("SkidmarkMode");
		skidmarkSlider.value = skidmarMode;
		speedType = PlayerPrefs.GetInt("SpeedType");
		speedTypeSlider.value = speedType;
		SetupsManager.speedType = speedType;
		musicVol = PlayerPrefs.GetFloat("MusicVolume");
		musicVolSlider.value = musicVol;
		SetupsManager.musicVol = musicVol;
		sfxVol = PlayerPrefs.GetFloat("SFXVolume");
		sfxVolSlider.value = sfxVol;
		SetupsManager.sfxVol = sfxVol;
		antiaAliasing = PlayerPrefs.GetInt("AntiAliasing");
		antiAliasingSlider.value = antiaAliasing;
		// The quality sample count is the slider step times two, so step 1 gives 2 and step 2
		// gives 4.
		if (QualitySettings.antiAliasing != antiaAliasing * 2) {
			QualitySettings.antiAliasing = antiaAliasing * 2;
		}
		// Both branches leave the tilt slider non-interactive, and ControlType, called at the end
		// of Start, sets its final state.
		if (controlType == 0) {
			camTiltCover.SetActive (false);
			camTiltSlider.interactable = false;
		} 
		else {
			camTiltCover.SetActive (true);
			camTiltSlider.interactable = false;
		}
		SkidmarkMode();
		CameraTilt();
		ControlType();
		MusicVolume();
		SfxVolume();
	}
	public void AntiAliasingMode()
	{
		antiaAliasing = (int)antiAliasingSlider.value;
		PlayerPrefs.SetInt("AntiAliasing", antiaAliasing);
		if (QualitySettings.antiAliasing != antiaAliasing * 2) {
			QualitySettings.antiAliasing = antiaAliasing * 2;
		}
	}
	public void MusicVolume()
	{
		musicVol = musicVolSlider.value;
		SetupsManager.musicVol = musicVol;
		PlayerPrefs.SetFloat("MusicVolume", musicVol);
	}
	public void SfxVolume()
	{
		sfxVol = sfxVolSlider.value;
		SetupsManager.sfxVol = sfxVol;
		PlayerPrefs.SetFloat("SFXVolume", sfxVol);
	}
	public void SkidmarkMode()
	{
		skidmarMode = (int)skidmarkSlider.value;
		PlayerPrefs.SetInt("SkidmarkMode", skidmarMode);
		SetupsManager.skidmarkMode = skidmarMode;
	}
	public void CameraTilt()
	{
		camTilt = (int)camTiltSlider.value;
		PlayerPrefs.SetInt("CameraTilt", camTilt);
		// The null check lets this panel run in scenes that have no tilt manager.
		if (myCameraTiltManager != null) {
			myCameraTiltManager.CameraTiltMode ();
		}
	}
	public void SpeedType()
	{
		speedType = (int)speedTypeSlider.value;
		PlayerPrefs.SetInt("SpeedType", speedType);
		SetupsManager.speedType = speedType;
	}
	public void ControlType()
	{
		// The control type is read from saved preferences rather than from a slider.
		controlType = PlayerPrefs.GetInt("ControlType");
		if (controlType == 0) {
			camTiltCover.SetActive (false);
			camTiltSlider.interactable = true;
		} else {
			camTiltCover.SetActive (true);
			camTiltSlider.interactable = false;
		}
	}
}
