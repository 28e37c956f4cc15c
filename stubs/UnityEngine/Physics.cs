// Stand-in for the Unity engine: plain physics. Rigidbodies move by their velocity with no
// gravity; overlapping colliders get trigger or collision messages; two solid colliders on two
// non-kinematic rigidbodies are pushed apart in the ground plane and lose their closing speed,
// shared by their masses, with no bounce; nothing else responds; wheels move their body as a
// plain kinematic kart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		/// <summary>
		/// No code in this stub reads these friction values, unlike Unity, where a collider's
		/// material sets the friction of its contacts.
		/// </summary>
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

	/// <summary>
	/// Only the other collider is carried, unlike Unity's Collision, which also gives contact
	/// points, impulse and relative velocity.
	/// </summary>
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
		static readonly Dictionary<Rigidbody, WheelCollider[]> wheelsOf = new Dictionary<Rigidbody, WheelCollider[]>();

		internal static void Added(Component c)
		{
			if (c is Collider col) colliders.Add(col);
			if (c is Rigidbody rb) bodies.Add(rb);
		}
		internal static void Reset() { colliders.Clear(); bodies.Clear(); wheelsOf.Clear(); }

		static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }

		internal static void Step(float dt)
		{
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			List<Shape> shapes = Shapes();
			foreach (Rigidbody rb in bodies.Where(Live).ToList())
			{
				if (rb.isKinematic) continue;
				Drive(rb, shapes, dt);
				rb.transform.position += rb.velocity * dt;
			}
			Contacts();
		}

		// ---- wheels: a plain kinematic kart ----
		static void Drive(Rigidbody rb, List<Shape> shapes, float dt)
		{
			if (!wheelsOf.TryGetValue(rb, out WheelCollider[] wheels) || wheels.Any(w => w.destroyed)) wheelsOf[rb] = wheels = rb.transform.ComponentsInTree<WheelCollider>().ToArray();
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
				w.grounded = Live(w) && w.enabled && Ground(w, shapes, out w.hit);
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

		/// <summary>A collider's world pose for one step: centre, the three half axes and a bounding reach.</summary>
		class Shape
		{
			public Collider c; public Rigidbody rb; public Vector3 center; public Vector3[] axes; public float reach;
			public Shape(Collider c)
			{
				this.c = c; rb = c.attachedRigidbody; center = c.WorldCenter;
				axes = new[] { c.Extent(0), c.Extent(1), c.Extent(2) };
				// A sphere's reach follows only the x scale here, and as a box its axes scale
				// separately. Unity scales a sphere's radius by the largest absolute scale axis
				// and keeps it round.
				reach = c is SphereCollider ? axes[0].magnitude : (axes[0] + axes[1] + axes[2]).magnitude + 1e-4f;
			}
		}

		static List<Shape> Shapes()
		{
			return colliders.Where(c => !(c is WheelCollider) && c.enabled && Live(c)).Select(c => new Shape(c)).ToList();
		}

		static bool Ground(WheelCollider w, List<Shape> shapes, out WheelHit hit)
		{
			hit = new WheelHit();
			Vector3 from = w.transform.TransformPoint(w.center);
			float reach = w.radius + w.suspensionDistance + 0.05f, best = float.MaxValue;
			Rigidbody own = w.attachedRigidbody;
			foreach (Shape s in shapes)
			{
				if (s.c.isTrigger || (own != null && s.rb == own)) continue;
				float dx = from.x - s.center.x, dz = from.z - s.center.z;
				if (dx * dx + dz * dz > s.reach * s.reach) continue;
				if (RayDown(s, from, out float distance, out Vector3 normal) && distance <= reach && distance < best)
				{
					best = distance;
					hit = new WheelHit { collider = s.c, point = from + Vector3.down * distance, normal = normal, force = 1 };
				}
			}
			return hit.collider != null;
		}

		/// <summary>A ray straight down from a point against a box or sphere.</summary>
		static bool RayDown(Shape s, Vector3 from, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.up;
			if (s.c is SphereCollider)
			{
				Vector3 d = from - s.center;
				float r = s.reach, flat = d.x * d.x + d.z * d.z;
				if (flat > r * r) return false;
				float top = s.center.y + (float)Math.Sqrt(r * r - flat);
				distance = from.y - top;
				normal = (new Vector3(from.x, top, from.z) - s.center).normalized;
				return distance >= -r;
			}
			float tMin = float.MinValue, tMax = float.MaxValue;
			foreach (Vector3 half in s.axes)
			{
				float size = half.magnitude;
				if (size == 0) return false;
				Vector3 axis = half / size;
				float e = Vector3.Dot(from - s.center, axis), f = Vector3.Dot(Vector3.down, axis);
				if (Math.Abs(f) < 1e-6f) { if (Math.Abs(e) > size) return false; continue; }
				float t1 = (-size - e) / f, t2 = (size - e) / f;
				if (Math.Min(t1, t2) > tMin) { tMin = Math.Min(t1, t2); normal = f < 0 ? axis : -axis; }
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return false;
			}
			distance = tMin;
			return tMax >= 0;
		}

		// ---- contacts: trigger and collision messages ----
		static void Contacts()
		{
			List<Shape> live = Shapes();
			var byCollider = live.ToDictionary(x => x.c);
			// Exit is also sent here when a collider is disabled or destroyed, or its game object
			// is deactivated. In Unity, deactivating or destroying a collider inside a trigger
			// sends no OnTriggerExit.
			foreach (Collider a in colliders.ToList())
				foreach (Collider b in a.touching.ToList())
					if (!byCollider.ContainsKey(a) || !byCollider.ContainsKey(b) || !Overlap(byCollider[a], byCollider[b])) { a.touching.Remove(b); b.touching.Remove(a); Message(a, b, "Exit"); }
			// Sweep along x: only shapes whose spans overlap there are tested.
			live.Sort((p, q) => (p.center.x - p.reach).CompareTo(q.center.x - q.reach));
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count && live[j].center.x - live[j].reach <= live[i].center.x + live[i].reach; j++)
				{
					Shape a = live[i], b = live[j];
					// Any pair with at least one rigidbody gets messages here. That includes two
					// kinematic bodies, or a kinematic body and a static collider, which in Unity
					// send no collision messages.
					if ((a.rb == null && b.rb == null) || a.rb == b.rb || a.c.destroyed || b.c.destroyed) continue;
					if (a.c.touching.Contains(b.c)) Message(a.c, b.c, "Stay");
					else if (Overlap(a, b))
					{
						a.c.touching.Add(b.c); b.c.touching.Add(a.c);
						Message(a.c, b.c, "Enter");
					}
					else continue;
					if (!a.c.isTrigger && !b.c.isTrigger && a.rb != null && b.rb != null && !a.rb.isKinematic && !b.rb.isKinematic) Separate(a, b);
				}
		}

		/// <summary>
		/// Pushes two solid bodies apart along the ground-plane axis of least overlap, shared by
		/// their masses, and takes away their closing speed along it with no bounce.
		/// </summary>
		static void Separate(Shape a, Shape b)
		{
			Vector3 d = b.center - a.center, normal = Vector3.zero;
			float depth = float.MaxValue;
			foreach (Vector3 raw in a.axes.Concat(b.axes))
			{
				Vector3 axis = new Vector3(raw.x, 0, raw.z);
				if (axis.sqrMagnitude < 1e-8f) continue;
				axis = axis.normalized;
				float overlap = Reach(a, axis) + Reach(b, axis) - Math.Abs(Vector3.Dot(d, axis));
				if (overlap < depth) { depth = overlap; normal = Vector3.Dot(d, axis) < 0 ? -axis : axis; }
			}
			if (depth <= 0 || depth == float.MaxValue) return;
			float share = b.rb.mass / (a.rb.mass + b.rb.mass);
			a.rb.transform.position -= normal * (depth * share);
			b.rb.transform.position += normal * (depth * (1 - share));
			a.center -= normal * (depth * share);
			b.center += normal * (depth * (1 - share));
			float closing = Vector3.Dot(b.rb.velocity - a.rb.velocity, normal);
			if (closing >= 0) return;
			a.rb.velocity += normal * (closing * share);
			b.rb.velocity -= normal * (closing * (1 - share));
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
			// Disabled behaviours get no message here, unlike Unity, which sends trigger and
			// collision messages to disabled MonoBehaviours.
			foreach (GameObject g in targets)
				foreach (MonoBehaviour m in g.GetComponents<MonoBehaviour>())
					if (m.enabled && m.awoken && !m.destroyed && g.activeInHierarchy && Engine.Has(m, message)) Engine.Call(m, message, arg);
		}

		/// <summary>Separating-axis test between two oriented boxes (a sphere counts as its box).</summary>
		static bool Overlap(Shape a, Shape b)
		{
			Vector3 d = b.center - a.center;
			float reach = a.reach + b.reach;
			if (d.sqrMagnitude > reach * reach) return false;
			if (a.c is SphereCollider && b.c is SphereCollider) return true;
			var axes = new List<Vector3>(a.axes);
			axes.AddRange(b.axes);
			foreach (Vector3 x in a.axes) foreach (Vector3 y in b.axes) axes.Add(Vector3.Cross(x, y));
			foreach (Vector3 raw in axes)
			{
				if (raw.sqrMagnitude < 1e-8f) continue;
				Vector3 axis = raw.normalized;
				if (Math.Abs(Vector3.Dot(d, axis)) > Reach(a, axis) + Reach(b, axis)) return false;
			}
			return true;
		}

		/// <summary>How far a shape reaches from its centre along a unit axis.</summary>
		static float Reach(Shape s, Vector3 axis)
		{
			float reach = 0;
			foreach (Vector3 e in s.axes) reach += Math.Abs(Vector3.Dot(e, axis));
			return reach;
		}
	}
}
