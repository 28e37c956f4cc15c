/*
 * Drives looping skid and grass sounds from per-wheel flags on every late update. Skid plays while
 * any wheel skids and stops once none do. Grass plays while any wheel is on grass, and its pitch
 * and volume rise with car speed and wheel spin. Both sources follow the shared mute flag.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
public class TireSoundsManager : MonoBehaviour
{
	[SerializeField]
	private CarController myCarController;
	[SerializeField]
	private WheelEffects[] wheels;
	[SerializeField]
	private AudioSource skidAudioSource;
	[SerializeField]
	private AudioSource grassAudioSource;

	private float[] wheelRpms;
	private float grassPitch;
	private float speedAmount;
	private float skidVol;


	void Start(){
		// The buffer matches the wheel count, so the copy loop covers every wheel.
		wheelRpms = new float[wheels.Length];
		// The volume set in the Inspector is kept as a base, so scaling by the effects volume
		// never builds up across plays.
		skidVol = skidAudioSource.volume;
	}
	void Update(){
		skidAudioSource.mute = ControllerManager.mute;
		grassAudioSource.mute = ControllerManager.mute;
	}

	void LateUpdate(){
		// The wheel array must hold at least four entries.
		if(wheels[0].skidSoundOn == true || wheels[1].skidSoundOn == true || wheels[2].skidSoundOn == true || wheels[3].skidSoundOn == true){
			if(skidAudioSource.isPlaying == false){
				skidAudioSource.volume = skidVol * SetupsManager.sfxVol;
				skidAudioSource.Play();
			}
		}
		if(wheels[0].skidSoundOn != true && wheels[1].skidSoundOn != true && wheels[2].skidSoundOn != true && wheels[3].skidSoundOn != true){
			if(skidAudioSource.isPlaying == true){
				skidAudioSource.time = Random.Range(0, skidAudioSource.clip.length);
				skidAudioSource.Stop();
			}
		}
		if(wheels[0].grassSoundOn == true || wheels[1].grassSoundOn == true || wheels[2].grassSoundOn == true || wheels[3].grassSoundOn == true){
			speedAmount = myCarController.carSpeed / myCarController.MaxSpeed;
			for (int i = 0; i < wheelRpms.Length; i++){
				wheelRpms[i] = wheels[i].wheelRpm;
            }
            System.Array.Sort(wheelRpms);
            // After sorting, index 0 holds the lowest rpm: -2500 gives a pitch factor of 0.5, and
            // any non-negative lowest rpm clamps to 0.
            grassPitch = -wheelRpms[0] / 5000;
            grassPitch = Mathf.Clamp(grassPitch, 0f, 1f);      
			// Lerp clamps its factor, so pitch stays between 1 and 2. For example, 0.5 plus a
			// speed share of 0.3 gives 1.8.
			grassAudioSource.pitch = Mathf.Lerp(1f, 2f, grassPitch + speedAmount);
			grassAudioSource.volume = Mathf.Lerp(0.5f, 1f, (grassPitch + speedAmount) * (SetupsManager.sfxVol * 3)) * SetupsManager.sfxVol;
			if(grassAudioSource.isPlaying == false){
				grassAudioSource.time = Random.Range(0, grassAudioSource.clip.length);
				grassAudioSource.Play();
			}	
		}
		else{
			if(grassAudioSource.isPlaying == true){
				grassAudioSource.Stop();
			}
		}

	}
}
