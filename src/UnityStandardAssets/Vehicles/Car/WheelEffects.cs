/*
 * Each physics step, the wheel reads its ground contact and swaps friction curves when the surface
 * changes between the track and grass physic materials. It then sets the grass and skid sound
 * flags and records wheel speed for the grass sound. While the wheel slips past a threshold, it
 * adds linked skidmarks to the track or grass Skidmarks object. Start must run first, because it
 * finds those objects and builds both pairs of friction curves.
 */
using System.CodeDom;
using UnityEngine;


namespace UnityStandardAssets.Vehicles.Car
{
    

    [RequireComponent(typeof (WheelCollider))]
    public class WheelEffects : MonoBehaviour
    {
	    public GameObject skidCaller; //the object that skid should come from
	    
		enum TireType

		{
			FrontTire,
			RearTire,

		}
	    

        [SerializeField] private TireType tireType;
		/// <summary>
		/// This is the wheel's threshold against the global SetupsManager.skidmarkMode; marks are
		/// drawn only when this value is less than or equal to the global one.
		/// </summary>
		[SerializeField] [Range(-1, 1)] private int skidmarkMode;

		public float startSlipValue=0.4f;
		private Skidmarks trackSkidmarks;
	private Skidmarks grassSkidmarks; 
		

        /// <summary>
        /// A value of -1 means no previous mark, so the next mark on that surface starts unlinked.
        /// </summary>
        private int lastSkidmarkTrack = -1;
        private int lastSkidmarkGrass = -1;

        
        private WheelCollider m_WheelCollider;


		[SerializeField] PhysicMaterial trackPM;
		[SerializeField ] PhysicMaterial grassPM;

		private WheelFrictionCurve grassSideWayWFC;
		private WheelFrictionCurve grassForwatWFC;

		 private WheelFrictionCurve trackSideWayWFC;
		private WheelFrictionCurve trackForwatWFC;

		public bool wheelOnGrass;
		public bool wheelOnTrack;

		public bool skidSoundOn;
		public bool grassSoundOn;
		public float wheelRpm;
		[SerializeField] private float grassStifness=0.7f;

	    public float startGrassSoundRpm = 20f;

		WheelHit GroundHit;

        // Use this for initialization
        private void Start()
        {
			m_WheelCollider = GetComponent<WheelCollider>();
			

			// The tire type picks which named scene objects to use, and each named object must
			// exist in the scene.
			if (tireType== TireType.FrontTire)
				{
				trackSkidmarks = GameObject.Find("SkidmarksTrackFront").GetComponent<Skidmarks>();
					grassSkidmarks = GameObject.Find("SkidmarksGrassFront").GetComponent<Skidmarks>();
				}

			if (tireType== TireType.RearTire)
				{
					trackSkidmarks = GameObject.Find("SkidmarksTrackRear").GetComponent<Skidmarks>();
					grassSkidmarks = GameObject.Find("SkidmarksGrassRear").GetComponent<Skidmarks>();
				}

			// WheelFrictionCurve is a struct, so these are copies: the track curves keep the
			// collider's values, and the grass curves differ only in stiffness.
			trackSideWayWFC = m_WheelCollider.sidewaysFriction;
			trackForwatWFC = m_WheelCollider.forwardFriction;
			grassSideWayWFC = m_WheelCollider.sidewaysFriction;
			grassForwatWFC = m_WheelCollider.forwardFriction;

			grassForwatWFC.stiffness = grassStifness ;
			grassSideWayWFC.stiffness = grassStifness;

		}
		
		public void FixedUpdate()
		{
			m_WheelCollider.GetGroundHit(out GroundHit);

			if (m_WheelCollider.GetGroundHit(out GroundHit))
			{
				
				
				// The sharedMaterial is compared by reference, and the curves are assigned only
				// when the surface changes. A surface with neither material keeps the previous
				// state.
				if (GroundHit.collider.sharedMaterial == grassPM && !wheelOnGrass)
				{
					m_WheelCollider.sidewaysFriction = grassSideWayWFC;
					m_WheelCollider.forwardFriction = grassForwatWFC;
					wheelOnTrack = false;
					wheelOnGrass = true;
				}

				if (GroundHit.collider.sharedMaterial == trackPM && !wheelOnTrack)
				{
					m_WheelCollider.sidewaysFriction = trackSideWayWFC;
					m_WheelCollider.forwardFriction = trackForwatWFC;
					wheelOnGrass = false;
					wheelOnTrack = true;					

				}


			}

			// In the air both flags are cleared, so touching down on either surface assigns its
			// curves again.
			if (!m_WheelCollider.isGrounded)
			{
				wheelOnTrack = false;
				wheelOnGrass = false;

			}

			// Slip adds the sideways and forward magnitudes; for example, 0.3 and -0.2 give 0.5.
			float slip = Mathf.Abs(GroundHit.sidewaysSlip) + Mathf.Abs(GroundHit.forwardSlip);

			// && binds before ||, so this runs when the wheel is on grass with rpm above the
			// threshold, or when rpm is below minus the threshold while the sound is off.
			if (wheelOnGrass && m_WheelCollider.rpm > startGrassSoundRpm || m_WheelCollider.rpm <-startGrassSoundRpm && !grassSoundOn)
			{
				grassSoundOn = true;
			  

				// wheelRpm is always stored as minus the rpm's magnitude, so 50 and -50 both give
				// -50.
				if (m_WheelCollider.rpm > 0)
				{
					wheelRpm =-m_WheelCollider.rpm;
				}
				else wheelRpm = m_WheelCollider.rpm;
			}

			else  if (grassSoundOn && m_WheelCollider.rpm < startGrassSoundRpm && m_WheelCollider.rpm > -startGrassSoundRpm)
			{
				grassSoundOn = false;
				wheelRpm = 0;


			}

			// Whenever the wheel is off grass, this overrides the branches above.
			if (!wheelOnGrass)
			{
				wheelRpm = 0;
				grassSoundOn = false;
			}






			// The sound turns on at slip of startSlipValue or more and turns off below it, but
			// only while the wheel is on the track.
			if (wheelOnTrack && slip >= startSlipValue && !skidSoundOn)
			{
				skidSoundOn = true;
			}


			else if (skidSoundOn && slip < startSlipValue)
			{
				skidSoundOn = false;
			}

			if (!wheelOnTrack)
			{
				skidSoundOn = false;
			}



			if (wheelOnTrack)
			{


				if (slip > startSlipValue && skidmarkMode <= SetupsManager.skidmarkMode)
				{
					// The mark is placed ahead of the contact by twice the body's travel over one
					// step; for example, 20 m/s times 0.02 s times 2 gives 0.4 m.
					Vector3 skidPoint = GroundHit.point + 2f * skidCaller.GetComponent<Rigidbody>().velocity* Time.deltaTime;
					// Intensity is slip divided by 25, so a slip of 0.5 gives 0.02. The returned
					// index is passed into the next call, and resetting it to -1 breaks that
					// chain.
					lastSkidmarkTrack = trackSkidmarks.AddSkidMark(skidPoint, GroundHit.normal, slip/25, lastSkidmarkTrack);

				}

				else
				{
					lastSkidmarkTrack = -1;
				}
			}

			else
			{
				lastSkidmarkTrack = -1;
			}



			//Grass Skidmarks
			if (wheelOnGrass)
			{
				

				if (slip > startSlipValue && skidmarkMode <= SetupsManager.skidmarkMode)
				{
					Vector3 skidPoint = GroundHit.point + 2f * skidCaller.GetComponent<Rigidbody>().velocity* Time.deltaTime;
					lastSkidmarkGrass = grassSkidmarks.AddSkidMark(skidPoint, GroundHit.normal, slip/25, lastSkidmarkGrass);

				}

				else
				{
					lastSkidmarkGrass = -1;
				}
			}

			else
			{
				lastSkidmarkGrass = -1;
			}

		
		}

	}
}
