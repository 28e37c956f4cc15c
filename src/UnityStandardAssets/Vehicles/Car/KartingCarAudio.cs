/*
 * Drives two looping 3D engine sounds on a kart from its controller's revs and accelerating flag.
 * Start adds both audio sources, and each Update sets the active sound's volume and pitch from the
 * revs and the shared sound-effects volume, fades the other sound down, and applies the global
 * mute.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


namespace UnityStandardAssets.Vehicles.Car
{
    [RequireComponent(typeof (CarController))]
    public class KartingCarAudio : MonoBehaviour
    {

        public AudioClip engineAccelClip;       
        public AudioClip engineNoAccelClip;     
        public float engineMinPich = 1f;
        public float engineMaxPich = 5f;                    
        public float engineVolume = 0.5f;
        public float NoEngineMinPich = 1f;                     
        public float NoEngineMaxPich = 5f;                     
        public float NoEngineVolume = 0.5f;

        /// <summary>
        /// Becomes each source's max distance, so with linear rolloff the sound is silent beyond
        /// this range.
        /// </summary>
        public float maxRolloffDistance = 500f;

        private AudioSource accelSource;
        private AudioSource noAccelSource;

        CarController m_CarController;
        public float rev;
        bool accelerating;
        float newRev;
        float oldRev;


        // Use this for initialization
        private void Start()
        {

            m_CarController = GetComponent<CarController>();

            accelSource = SetUpEngineAudioSource(engineAccelClip);

            noAccelSource = SetUpEngineAudioSource(engineNoAccelClip);
            
        }


        // Update is called once per frame
        private void Update()
        {
            // Keeps the previous frame's revs in oldRev before newRev takes this frame's value.
            oldRev = newRev;
            rev = m_CarController.Revs;

            accelerating = m_CarController.accelerating;

            newRev = rev;

            if (accelerating == true)
            {
                
                // Volume is the base plus the revs, scaled by the sound-effects setting: a base of
                // 0.5, revs of 0.5 and a setting of 0.8 give 0.8.
                accelSource.volume = (engineVolume+rev) * SetupsManager.sfxVol;
                if (noAccelSource.volume>0)
                {
                noAccelSource.volume-=Time.deltaTime*5;
                }
                // Pitch rises linearly with revs: with the defaults 5 and 1, revs of 0.2 give
                // 5*0.6+1 = 4.
                accelSource.pitch = (engineMaxPich*(rev*3)+engineMinPich);
            }
            else
            {
                noAccelSource.volume = (NoEngineVolume + rev/1.5f) * SetupsManager.sfxVol;
                // Fading stops at or below 0.05, so a faint accelerating sound can remain while
                // coasting.
                if (accelSource.volume>0.05f)
                {
                accelSource.volume-=Time.deltaTime*5;
                }
                noAccelSource.pitch = (NoEngineMaxPich * (rev * 3) + NoEngineMinPich);

            }
            accelSource.mute=ControllerManager.mute;
            noAccelSource.mute = ControllerManager.mute;

        }


        // sets up and adds new audio source to the gane object
        private AudioSource SetUpEngineAudioSource(AudioClip clip)
        {
            // create the new audio source component on the game object and set up its properties
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = 0f;
            source.loop = true;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.spatialBlend = 1f;

            // start the clip from a random point
            source.time = Random.Range(0f, clip.length);
            source.Play();
            source.minDistance = 0.5f;
            source.maxDistance = maxRolloffDistance;
            // Doppler is off so that only the revs set the pitch.
            source.dopplerLevel = 0;
            return source;
        }
        

        private static float ULerp(float from, float to, float value)
        {
            // Blends linearly: a value of 0.25 between 0 and 8 gives 2.
            return (1.0f - value)*from + value*to;
        }
    }
}
