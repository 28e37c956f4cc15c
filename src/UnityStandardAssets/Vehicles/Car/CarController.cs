/*
 * Turns steering, throttle, footbrake and handbrake inputs into the wheel colliders' steer angle,
 * motor torque and brake torque; the physics then moves the body. The footbrake slows the car
 * while it rolls forward and backs it up once it has nearly stopped. After the wheels are set the
 * body's speed is held under m_Topspeed. The speed, steering and brake values are read back by the
 * AI, sounds, lights, gauges and animated parts.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarController : MonoBehaviour
	{
		/// <summary>
		/// Four wheels: 0 and 1 are the front ones, which steer; 2 and 3 are the rear ones, which
		/// take the handbrake.
		/// </summary>
		[SerializeField] private WheelCollider[] m_WheelColliders = new WheelCollider[4];
		[SerializeField] private float m_MaximumSteerAngle = 25f;
		[SerializeField] private float m_FullTorqueOverAllWheels = 400f;
		[SerializeField] private float m_ReverseTorque = 150f;
		[SerializeField] private float m_BrakeTorque = 2000f;
		[SerializeField] private float m_MaxHandbrakeTorque = 10000f;
		/// <summary>
		/// Top speed in km/h.
		/// </summary>
		[SerializeField] private float m_Topspeed = 110f;

		/// <summary>
		/// Below this forward speed, in km/h, the footbrake reverses instead of braking.
		/// </summary>
		private const float reverseSpeed = 1f;

		private Rigidbody m_Rigidbody;
		private float m_SteerAngle;

		/// <summary>
		/// Speed of the body in km/h, whichever way it moves.
		/// </summary>
		public float carSpeed { get { return m_Rigidbody.velocity.magnitude * 3.6f; } }
		public float MaxSpeed { get { return m_Topspeed; } }
		public float steerOut { get; private set; }
		public float CurrentSteerAngle { get { return m_SteerAngle; } }
		public float steerAxelOut { get { return m_SteerAngle; } }
		/// <summary>
		/// Footbrake in use against forward motion, 0 to 1; 0 while reversing.
		/// </summary>
		public float BrakeInput { get; private set; }
		public float Revs { get { return Mathf.Clamp01(carSpeed / MaxSpeed); } }
		public bool accelerating { get; private set; }

		private void Awake()
		{
			m_Rigidbody = GetComponent<Rigidbody>();
		}

		public void Move(float steering, float accel, float footbrake, float handbrake)
		{
			steering = Mathf.Clamp(steering, -1, 1);
			accel = Mathf.Clamp(accel, 0, 1);
			// The footbrake comes in from -1 to 0; only its size is used from here on.
			footbrake = -1 * Mathf.Clamp(footbrake, -1, 0);
			handbrake = Mathf.Clamp(handbrake, 0, 1);

			steerOut = steering;
			m_SteerAngle = steering * m_MaximumSteerAngle;
			m_WheelColliders[0].steerAngle = m_SteerAngle;
			m_WheelColliders[1].steerAngle = m_SteerAngle;

			ApplyDrive(accel, footbrake);

			if (handbrake > 0)
			{
				float handbrakeTorque = m_MaxHandbrakeTorque * handbrake;
				m_WheelColliders[2].brakeTorque = handbrakeTorque;
				m_WheelColliders[3].brakeTorque = handbrakeTorque;
			}

			CapSpeed();
		}

		private void ApplyDrive(float accel, float footbrake)
		{
			accelerating = accel > 0;
			float motorTorque = accel * (m_FullTorqueOverAllWheels / 4f);
			float brakeTorque = 0;
			BrakeInput = 0;

			if (footbrake > 0)
			{
				// Positive while rolling forward, e.g. 20 when doing 20 km/h nose first.
				float forwardSpeed = Vector3.Dot(m_Rigidbody.velocity, transform.forward) * 3.6f;
				if (forwardSpeed > reverseSpeed)
				{
					brakeTorque = m_BrakeTorque * footbrake;
					BrakeInput = footbrake;
				}
				else
				{
					// Nearly stopped or already backing: the footbrake drives the car backwards
					// and takes over from the throttle.
					motorTorque = -m_ReverseTorque * footbrake;
				}
			}

			for (int i = 0; i < m_WheelColliders.Length; i++)
			{
				m_WheelColliders[i].motorTorque = motorTorque;
				m_WheelColliders[i].brakeTorque = brakeTorque;
			}
		}

		private void CapSpeed()
		{
			// At a top speed of 110 a body doing 120 km/h is slowed to 110 along the same line.
			if (m_Rigidbody.velocity.magnitude * 3.6f > m_Topspeed)
			{
				m_Rigidbody.velocity = (m_Topspeed / 3.6f) * m_Rigidbody.velocity.normalized;
			}
		}
	}
}
