// Stand-in for the Unity engine: plain physics. Rigidbodies move by their velocity with no
// gravity; overlapping colliders get trigger or collision messages but no response; wheels move
// their body as a plain kinematic kart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f;
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial sharedMaterial;
		public Vector3 center;
		[NonSerialized] internal readonly HashSet<Collider> touching = new HashSet<Collider>();
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		internal abstract Vector3 HalfExtents { get; }
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal Vector3 Extent(int axis)
		{
			Vector3 s = transform.lossyScale, h = HalfExtents;
			Vector3 a = axis == 0 ? transform.right * Math.Abs(h.x * s.x) : axis == 1 ? transform.up * Math.Abs(h.y * s.y) : transform.forward * Math.Abs(h.z * s.z);
			return a;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 HalfExtents { get { return size * 0.5f; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override Vector3 HalfExtents { get { return new Vector3(radius, radius, radius); } }
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness;
	}

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public float forwardSlip, sidewaysSlip, force;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.3f;
		public float suspensionDistance = 0.2f;
		public float motorTorque, brakeTorque, steerAngle;
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1 };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1 };
		[NonSerialized] internal WheelHit hit;
		[NonSerialized] internal bool grounded;
		public float rpm { get; internal set; }
		public bool isGrounded { get { return grounded; } }
		internal override Vector3 HalfExtents { get { return Vector3.zero; } }
		public bool GetGroundHit(out WheelHit wheelHit) { wheelHit = hit; return grounded; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit { public Vector3 point, normal; public float distance; public Collider collider; }
	public struct LayerMask { public int value; }

	public static class Physics
	{
		/// <summary>Share of the sideways speed one wheel of stiffness 1 removes per second (per wheel of four).</summary>
		public static float sideGrip = 25f;
		/// <summary>Speed lost when rolling with no torque, in m/s per second.</summary>
		public static float rollingResistance = 1f;

		static readonly List<Collider> colliders = new List<Collider>();
		static readonly List<Rigidbody> bodies = new List<Rigidbody>();

		internal static void Added(Component c)
		{
			if (c is Collider col) colliders.Add(col);
			if (c is Rigidbody rb) bodies.Add(rb);
		}
		internal static void Reset() { colliders.Clear(); bodies.Clear(); }

		static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }

		internal static void Step(float dt)
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			foreach (Rigidbody rb in bodies.Where(Live).ToList())
			{
				if (rb.isKinematic) continue;
				Drive(rb, dt);
				rb.transform.position += rb.velocity * dt;
			}
			Contacts();
		}

		// ---- wheels: a plain kinematic kart ----
		static void Drive(Rigidbody rb, float dt)
		{
			WheelCollider[] wheels = rb.GetComponentsInTree<WheelCollider>();
			Transform body = rb.transform;
			if (wheels.Length == 0)
			{
				if (rb.angularVelocity != Vector3.zero)
					body.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * Mathf.Rad2Deg * dt, rb.angularVelocity.normalized) * body.rotation;
				return;
			}
			Vector3 v = rb.velocity;
			float forwardSpeed = Vector3.Dot(v, body.forward);
			float accel = 0, brake = 0, grip = 0, steer = 0;
			int steering = 0;
			float frontZ = wheels.Max(w => body.InverseTransformPoint(w.transform.position).z);
			float rearZ = wheels.Min(w => body.InverseTransformPoint(w.transform.position).z);
			foreach (WheelCollider w in wheels)
			{
				w.grounded = Live(w) && w.enabled && Ground(w, out w.hit);
				if (!w.grounded) { w.rpm = 0; continue; }
				float radiusMass = Math.Max(0.01f, w.radius) * Math.Max(0.01f, rb.mass);
				accel += w.motorTorque / radiusMass * w.forwardFriction.stiffness;
				brake += Math.Abs(w.brakeTorque) / radiusMass * w.forwardFriction.stiffness;
				grip += w.sidewaysFriction.stiffness / wheels.Length;
				if (body.InverseTransformPoint(w.transform.position).z > (frontZ + rearZ) / 2) { steer += w.steerAngle; steering++; }
				Vector3 wheelForward = Quaternion.AngleAxis(w.steerAngle, body.up) * body.forward;
				w.hit.sidewaysSlip = Vector3.Dot(v, Vector3.Cross(body.up, wheelForward));
				w.rpm = Vector3.Dot(v, wheelForward) / (2 * Mathf.PI * w.radius) * 60f;
			}
			if (grip == 0) return;
			float slowing = brake + (accel == 0 ? rollingResistance : 0);
			float newForward = forwardSpeed + accel * dt;
			newForward = newForward > 0 ? Math.Max(0, newForward - slowing * dt) : Math.Min(0, newForward + slowing * dt);
			foreach (WheelCollider w in wheels) if (w.grounded) w.hit.forwardSlip = Mathf.Clamp((accel - brake * Math.Sign(forwardSpeed)) / 40f, -1, 1);
			Vector3 sideways = v - body.forward * forwardSpeed;
			sideways *= 1 - Mathf.Clamp01(grip * sideGrip * dt);
			rb.velocity = body.forward * newForward + new Vector3(sideways.x, 0, sideways.z);
			float wheelbase = Math.Max(0.1f, frontZ - rearZ);
			float yawRate = steering == 0 ? 0 : newForward * (float)Math.Tan(steer / steering * Mathf.Deg2Rad) / wheelbase;
			rb.angularVelocity = body.up * yawRate;
			body.rotation = Quaternion.AngleAxis(yawRate * Mathf.Rad2Deg * dt, body.up) * body.rotation;
		}

		static bool Ground(WheelCollider w, out WheelHit hit)
		{
			hit = new WheelHit();
			Vector3 from = w.transform.TransformPoint(w.center);
			float reach = w.radius + w.suspensionDistance + 0.05f, best = float.MaxValue;
			Rigidbody own = w.attachedRigidbody;
			foreach (Collider c in colliders)
			{
				if (c is WheelCollider || c.isTrigger || !c.enabled || !Live(c) || (own != null && c.attachedRigidbody == own)) continue;
				if (RayDown(c, from, out float distance, out Vector3 normal) && distance <= reach && distance < best)
				{
					best = distance;
					hit = new WheelHit { collider = c, point = from + Vector3.down * distance, normal = normal, force = 1 };
				}
			}
			return hit.collider != null;
		}

		/// <summary>A ray straight down from a point against a box or sphere.</summary>
		static bool RayDown(Collider c, Vector3 from, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.up;
			if (c is SphereCollider s)
			{
				Vector3 d = from - c.WorldCenter;
				float r = s.radius * c.transform.lossyScale.x, flat = d.x * d.x + d.z * d.z;
				if (flat > r * r) return false;
				float top = c.WorldCenter.y + (float)Math.Sqrt(r * r - flat);
				distance = from.y - top;
				normal = (new Vector3(from.x, top, from.z) - c.WorldCenter).normalized;
				return distance >= -r;
			}
			Vector3 o = c.WorldCenter;
			float tMin = float.MinValue, tMax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				Vector3 axis = c.Extent(i);
				float half = axis.magnitude;
				if (half == 0) return false;
				axis /= half;
				float e = Vector3.Dot(from - o, axis), f = Vector3.Dot(Vector3.down, axis);
				if (Math.Abs(f) < 1e-6f) { if (Math.Abs(e) > half) return false; continue; }
				float t1 = (-half - e) / f, t2 = (half - e) / f;
				Vector3 n = f < 0 ? axis : -axis;
				if (Math.Min(t1, t2) > tMin) { tMin = Math.Min(t1, t2); normal = n; }
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return false;
			}
			distance = tMin;
			return tMax >= 0;
		}

		// ---- contacts: trigger and collision messages ----
		static void Contacts()
		{
			List<Collider> live = colliders.Where(c => !(c is WheelCollider) && c.enabled && Live(c)).ToList();
			Dictionary<Collider, Rigidbody> body = live.ToDictionary(c => c, c => c.attachedRigidbody);
			foreach (Collider a in colliders.ToList())
				foreach (Collider b in a.touching.ToList())
					if (!live.Contains(a) || !live.Contains(b) || !Overlap(a, b)) { a.touching.Remove(b); b.touching.Remove(a); Message(a, b, "Exit"); }
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					Rigidbody ra = body[a], rb = body[b];
					if ((ra == null && rb == null) || ra == rb || a.destroyed || b.destroyed) continue;
					if (a.touching.Contains(b)) { Message(a, b, "Stay"); continue; }
					if (!Overlap(a, b)) continue;
					a.touching.Add(b); b.touching.Add(a);
					Message(a, b, "Enter");
				}
		}

		static void Message(Collider a, Collider b, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
			Send(a, b, name, trigger);
			Send(b, a, name, trigger);
		}

		static void Send(Collider self, Collider other, string message, bool trigger)
		{
			object arg = trigger ? (object)other : new Collision { collider = other };
			var targets = new List<GameObject> { self.gameObject };
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			foreach (GameObject g in targets)
				foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
					if (m.enabled && m.awoken && !m.destroyed && g.activeInHierarchy && Engine.Has(m, message)) Engine.Call(m, message, arg);
		}

		/// <summary>Separating-axis test between two oriented boxes (a sphere counts as its box).</summary>
		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = b.WorldCenter - a.WorldCenter;
			float reach = a.HalfExtents.magnitude * Max(a.transform.lossyScale) + b.HalfExtents.magnitude * Max(b.transform.lossyScale);
			if (d.sqrMagnitude > reach * reach) return false;
			if (a is SphereCollider && b is SphereCollider)
			{
				float r = a.Extent(0).magnitude + b.Extent(0).magnitude;
				return d.sqrMagnitude <= r * r;
			}
			Vector3[] ea = { a.Extent(0), a.Extent(1), a.Extent(2) }, eb = { b.Extent(0), b.Extent(1), b.Extent(2) };
			var axes = new List<Vector3>();
			axes.AddRange(ea); axes.AddRange(eb);
			foreach (Vector3 x in ea) foreach (Vector3 y in eb) axes.Add(Vector3.Cross(x, y));
			foreach (Vector3 raw in axes)
			{
				if (raw.sqrMagnitude < 1e-8f) continue;
				Vector3 axis = raw.normalized;
				float ra = ea.Sum(e => Math.Abs(Vector3.Dot(e, axis))), rb = eb.Sum(e => Math.Abs(Vector3.Dot(e, axis)));
				if (Math.Abs(Vector3.Dot(d, axis)) > ra + rb) return false;
			}
			return true;
		}

		static float Max(Vector3 s) { return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); }

		internal static T[] GetComponentsInTree<T>(this Component c)
		{
			var found = new List<T>();
			Collect(c.transform, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, List<T> found)
		{
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t.children) if (!child.destroyed && child.gameObject.activeInHierarchy) Collect(child, found);
		}
	}
}
