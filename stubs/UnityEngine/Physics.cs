// Stand-in for Unity's physics (no engine here, no solver): rigidbodies integrate velocity and forces, joints keep a recorded relative pose, colliders are world AABBs for triggers, raycasts and box checks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct JointLimits { public float min, max, bounciness, bounceMinVelocity, contactDistance; }
	public struct SoftJointLimit { public float limit, bounciness, contactDistance; }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
		/// <summary>
		/// Layer names are fixed in this table. Unity reads them from the project's tag and layer
		/// settings.
		/// </summary>
		static readonly string[] names = new string[32];
		static LayerMask()
		{
			names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
			names[8] = "terrain"; names[9] = "Player"; names[10] = "deer"; names[11] = "LoadingTriggers"; names[12] = "driven_vehicle";
		}
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] ?? "" : "";
		public static int GetMask(params string[] layerNames) { int m = 0; foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}


	public class Rigidbody : Component
	{
		internal Vector3 m_velocity, m_angularVelocity;
		// the velocity a script set since the last physics step (its drive), if any: a jointed group goes with such a body
		internal Vector3 m_drive;
		internal bool m_driven;
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = m_drive = value; m_driven = true; } }
		public Vector3 angularVelocity { get { return m_angularVelocity; } set { m_angularVelocity = value; } }
		public float mass = 1f, drag, angularDrag = 0.05f;
		public bool useGravity = true, isKinematic;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;
		bool m_sleeping;
		[NonSerialized] Vector3 m_force, m_torque, m_restPos;
		[NonSerialized] int m_restSteps;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// The transform moves at once in this stub. For a kinematic body, Unity applies the move
		/// during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void Sleep() { m_sleeping = true; m_velocity = m_angularVelocity = Vector3.zero; }
		public void WakeUp() { m_sleeping = false; }
		public bool IsSleeping() => m_sleeping;

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			m_sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: m_force += f / mass; break;
				case ForceMode.Acceleration: m_force += f; break;
				case ForceMode.Impulse: m_velocity += f / mass; break;
				case ForceMode.VelocityChange: m_velocity += f; break;
			}
		}
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(f), mode); }
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			m_sleeping = false;
			switch (mode)
			{
				// Torque is divided by mass here. Unity divides it by the body's inertia tensor,
				// so bodies of the same mass but different shape turn alike in this stub.
				case ForceMode.Force: m_torque += t / mass; break;
				case ForceMode.Acceleration: m_torque += t; break;
				case ForceMode.Impulse: m_angularVelocity += t / mass; break;
				case ForceMode.VelocityChange: m_angularVelocity += t; break;
			}
		}
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(t), mode); }

		static Vector3 Freeze(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
			=> new Vector3((c & x) != 0 ? 0 : v.x, (c & y) != 0 ? 0 : v.y, (c & z) != 0 ? 0 : v.z);

		// One fixed step: forces, gravity and drag into velocity, velocity into the transform; gravity never takes the body below the top of the collider under it (or y=0).
		internal void Integrate(float dt, List<Collider> all, Bounds[] bounds, Rigidbody[] owners)
		{
			if (isKinematic || m_sleeping) { m_force = m_torque = Vector3.zero; return; }
			Vector3 v = m_velocity + m_force * dt, w = m_angularVelocity + m_torque * dt;
			if (useGravity) v += Physics.gravity * dt;
			v *= Mathf.Clamp01(1f - drag * dt);
			w *= Mathf.Clamp01(1f - angularDrag * dt);
			if (w.magnitude > 7f) w = w.normalized * 7f;
			v = Freeze(v, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
			w = Freeze(w, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
			bool pushed = m_force != Vector3.zero || m_torque != Vector3.zero;
			m_force = m_torque = Vector3.zero;
			if (v.sqrMagnitude == 0 && w.sqrMagnitude == 0) { m_velocity = v; m_angularVelocity = w; return; }
			// a body resting on its ground with nothing acting on it is looked at again every 10th step only
			if (m_restSteps > 0 && !pushed && m_velocity == Vector3.zero && m_angularVelocity == Vector3.zero && transform.position == m_restPos && m_restSteps++ % 10 != 0) return;
			var own = new List<Collider>();
			for (int i = 0; i < all.Count; i++) if (ReferenceEquals(owners[i], this) && !all[i].isTrigger) own.Add(all[i]);
			float ground = float.NegativeInfinity;
			if (useGravity)
			{
				Bounds me = OwnBounds(own);
				float bottom = me.min.y;
				// a driven body's wheels climb a surface up to 0.3 m above its bottom (a step of a trailer's ramp)
				float step = m_driven ? 0.3f : 0.05f;
				for (int i = 0; i < all.Count; i++)
				{
					Collider c = all[i];
					Bounds b = bounds[i];
					if (c.isTrigger || b.max.y > bottom + step || b.max.y <= ground || ReferenceEquals(owners[i], this)) continue;
					if (b.min.x <= me.max.x && b.max.x >= me.min.x && b.min.z <= me.max.z && b.max.z >= me.min.z) ground = b.max.y;
				}
				// With no collider below the body, y = 0 acts as a floor. Unity has no such floor,
				// so the body would keep falling there.
				if (float.IsNegativeInfinity(ground)) ground = 0;
			}
			Transform t = transform;
			// The move is not swept and has no contacts. Sideways and upward motion passes through
			// other colliders, where Unity's solver would stop it.
			t.position += v * dt;
			if (w.sqrMagnitude > 0) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
			if (useGravity)
			{
				float bottom = OwnBounds(own).min.y;
				if (bottom < ground)
				{
					t.position += new Vector3(0, ground - bottom, 0);
					if (v.y < 0) v.y = 0;
					// below the sleep threshold (0.1 m/s) a body on its ground that nothing drives or pushes comes to rest
					if (!m_driven && !pushed && v.sqrMagnitude < 0.01f && w.sqrMagnitude < 0.01f) v = w = Vector3.zero;
				}
			}
			if (v == Vector3.zero && w == Vector3.zero && useGravity) { if (m_restSteps == 0) m_restSteps = 1; m_restPos = t.position; }
			else m_restSteps = 0;
			m_velocity = v;
			m_angularVelocity = w;
		}

		Bounds OwnBounds(List<Collider> own)
		{
			if (own.Count == 0) return new Bounds(transform.position, Vector3.zero);
			Bounds b = own[0].bounds;
			for (int i = 1; i < own.Count; i++) b.Encapsulate(own[i].bounds);
			return b;
		}
	}

	public class Collider : Component
	{
		internal bool m_enabled = true;
		public bool isTrigger;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Rigidbody attachedRigidbody { get { for (Transform t = transform; t != null; t = t.m_parent) { Rigidbody rb = t.m_go.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; } }
		internal virtual Vector3 LocalCenter => Vector3.zero;
		internal virtual Vector3 LocalSize => Vector3.one;
		// World AABB of the collider's local box.
		public Bounds bounds
		{
			get
			{
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = m.MultiplyPoint3x4(LocalCenter), e = LocalSize * 0.5f;
				Vector3 ext = new Vector3(
					Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
					Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
					Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z);
				return new Bounds(c, ext * 2f);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Vector3 LocalCenter => center;
		internal override Vector3 LocalSize => size;
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	[RequireComponent(typeof(Rigidbody))]
	public class Joint : Component
	{
		Rigidbody m_connected;
		public Vector3 anchor, connectedAnchor, axis = Vector3.right;
		public bool autoConfigureConnectedAnchor = true, enableCollision;
		/// <summary>
		/// Nothing here reads breakForce, so a joint never breaks in this stub, however hard it is
		/// pulled. Unity removes a joint once the force on it exceeds this value.
		/// </summary>
		public float breakForce = float.PositiveInfinity;
		// pose of this joint's body in the connected body's frame, taken when connectedBody is set
		internal Vector3 m_relPos, m_anchor0, m_connAnchor0;
		internal Quaternion m_relRot = Quaternion.identity;
		internal virtual float HingeAngle => 0;

		internal Transform Own { get { Rigidbody rb = GetComponent<Rigidbody>(); return rb != null ? rb.transform : transform; } }
		public Rigidbody connectedBody
		{
			get { return m_connected; }
			set
			{
				m_connected = value;
				if (value == null) return;
				Transform a = Own, b = value.transform;
				Quaternion ib = Quaternion.Inverse(b.rotation);
				m_relPos = ib * (a.position - b.position);
				m_relRot = ib * a.rotation;
				m_anchor0 = anchor;
				if (autoConfigureConnectedAnchor) connectedAnchor = b.InverseTransformPoint(a.TransformPoint(anchor));
				m_connAnchor0 = connectedAnchor;
			}
		}

		// Relative pose now: the recorded one, turned by a hinge's spring target about its axis, moved by anchor changes made since.
		internal void Rel(out Vector3 pos, out Quaternion rot)
		{
			Quaternion q = Quaternion.AngleAxis(HingeAngle, axis);
			rot = m_relRot * q;
			pos = m_relPos + m_relRot * (anchor - q * anchor);
			if (!autoConfigureConnectedAnchor) pos += (connectedAnchor - m_connAnchor0) - rot * (anchor - m_anchor0);
		}
	}
	public class FixedJoint : Joint { }
	public class HingeJoint : Joint
	{
		public JointSpring spring;
		public JointLimits limits;
		public bool useSpring, useLimits;
		/// <summary>
		/// This gives the spring's target angle, clamped to the limits when they are on, rather
		/// than the measured angle Unity returns. Without a spring it is always 0.
		/// </summary>
		public float angle => HingeAngle;
		internal override float HingeAngle => useSpring ? (useLimits ? Mathf.Clamp(spring.targetPosition, limits.min, limits.max) : spring.targetPosition) : 0;
	}
	/// <summary>
	/// The spring, damper and maxDistance values are not read in this stub. The body is held
	/// rigidly at its recorded pose, like a FixedJoint, while Unity lets it stretch and oscillate.
	/// </summary>
	public class SpringJoint : Joint
	{
		public float spring = 10, damper = 0.2f, maxDistance;
	}
	/// <summary>
	/// The motion settings and limit are not read in this stub. The joint holds the recorded pose
	/// as if every axis were Locked.
	/// </summary>
	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
		public SoftJointLimit angularZLimit;
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool queriesHitTriggers = true;
		static HashSet<(Collider, Collider)> s_pairs = new HashSet<(Collider, Collider)>();

		internal static void Reset() { s_pairs.Clear(); }

		static bool Live(Component c) => !c.m_destroyed && !c.m_go.m_asset && c.m_go.activeInHierarchy;
		static List<Collider> LiveColliders()
		{
			var l = new List<Collider>();
			foreach (Collider c in Engine.Colliders) if (c.m_enabled && Live(c)) l.Add(c);
			return l;
		}

		// One physics step: integrate bodies, joints put followers at their recorded pose, then trigger messages.
		internal static void Step(float dt)
		{
			List<Collider> cols = LiveColliders();
			Bounds[] bounds = cols.ConvertAll(c => c.bounds).ToArray();
			Rigidbody[] owners = cols.ConvertAll(c => c.attachedRigidbody).ToArray();
			var joints = Engine.Joints.FindAll(j => Live(j) && j.connectedBody != null && !j.connectedBody.m_destroyed);
			var start = new Dictionary<Transform, Vector3>();
			foreach (Joint j in joints) { start[j.Own] = j.Own.position; start[j.connectedBody.transform] = j.connectedBody.transform.position; }
			foreach (Rigidbody rb in Engine.Bodies.ToArray()) if (Live(rb)) rb.Integrate(dt, cols, bounds, owners);
			StepJoints(joints, start, dt);
			foreach (Rigidbody rb in Engine.Bodies) rb.m_driven = false;
			StepTriggers();
		}

		// Who carries a jointed group: the body whose velocity a script set since the last step, the fastest so set if several;
		// a group nobody drove is carried by its joint owners that no joint holds. Kinematic bodies are never moved by joints: they carry what they hold.
		// The others take their joint's recorded pose and their carrier's velocity (a kinematic carrier's: how far it was moved this step).
		static void StepJoints(List<Joint> joints, Dictionary<Transform, Vector3> start, float dt)
		{
			var connectedOf = new HashSet<Transform>();
			foreach (Joint j in joints) connectedOf.Add(j.connectedBody.transform);
			var roots = new List<Transform>();
			var grouped = new HashSet<Transform>();
			foreach (Joint j0 in joints)
			{
				if (!grouped.Add(j0.Own)) continue;
				var group = new List<Transform> { j0.Own };
				for (int i = 0; i < group.Count; i++)
					foreach (Joint j in joints)
					{
						Transform a = j.Own, b = j.connectedBody.transform;
						if (a == group[i] && grouped.Add(b)) group.Add(b);
						else if (b == group[i] && grouped.Add(a)) group.Add(a);
					}
				Rigidbody carrier = null;
				foreach (Transform t in group)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null && rb.isKinematic) roots.Add(t);
					else if (rb != null && rb.m_driven && (carrier == null || rb.m_drive.sqrMagnitude > carrier.m_drive.sqrMagnitude)) carrier = rb;
				}
				if (carrier != null) roots.Add(carrier.transform);
				else roots.AddRange(group.FindAll(t => !connectedOf.Contains(t)));
				if (!roots.Exists(group.Contains)) roots.Add(j0.Own);
			}
			var queue = new Queue<Transform>(roots);
			var visited = new HashSet<Transform>(roots);
			var done = new HashSet<Joint>();
			while (queue.Count > 0)
			{
				Transform n = queue.Dequeue();
				Rigidbody lead = n.GetComponent<Rigidbody>();
				Vector3 v = lead == null ? Vector3.zero : lead.isKinematic ? (n.position - start[n]) / dt : lead.m_velocity;
				Vector3 w = lead == null || lead.isKinematic ? Vector3.zero : lead.m_angularVelocity;
				foreach (Joint j in joints)
				{
					Transform a = j.Own, b = j.connectedBody.transform;
					if (a != n && b != n || !done.Add(j)) continue;
					Transform follower = a == n ? b : a;
					if (roots.Contains(follower)) continue;
					Place(j, a == n, v, w);
					if (visited.Add(follower)) queue.Enqueue(follower);
				}
			}
		}

		static void Place(Joint j, bool ownLeads, Vector3 v, Vector3 w)
		{
			j.Rel(out Vector3 rp, out Quaternion rr);
			Transform a = j.Own, b = j.connectedBody.transform;
			Rigidbody follower = ownLeads ? j.connectedBody : a.GetComponent<Rigidbody>();
			if (ownLeads)
			{
				Quaternion br = a.rotation * Quaternion.Inverse(rr);
				b.rotation = br;
				b.position = a.position - br * rp;
			}
			else
			{
				Quaternion br = b.rotation;
				a.rotation = br * rr;
				a.position = b.position + br * rp;
			}
			if (follower != null) { follower.m_velocity = v; follower.m_angularVelocity = w; }
		}

		static List<GameObject> Receivers(Collider c)
		{
			var l = new List<GameObject> { c.m_go };
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && rb.m_go != c.m_go) l.Add(rb.m_go);
			return l;
		}
		static void SendPair(Collider a, Collider b, string msg)
		{
			foreach (GameObject g in Receivers(a)) if (!a.m_destroyed && !b.m_destroyed && g.activeInHierarchy) Engine.SendMessage(g, msg, b, true);
			foreach (GameObject g in Receivers(b)) if (!a.m_destroyed && !b.m_destroyed && g.activeInHierarchy) Engine.SendMessage(g, msg, a, true);
		}

		static void StepTriggers()
		{
			List<Collider> cols = LiveColliders();
			Bounds[] bounds = cols.ConvertAll(c => c.bounds).ToArray();
			Rigidbody[] bodies = cols.ConvertAll(c => c.attachedRigidbody).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
			{
				if (!cols[i].isTrigger) continue;
				for (int k = 0; k < cols.Count; k++)
				{
					if (i == k || cols[k].isTrigger && k < i) continue;
					// as in Unity: a Rigidbody must be in the pair, and two colliders of one body never meet (both without a body are equal too)
					if (cols[i].m_go == cols[k].m_go || bodies[i] == bodies[k]) continue;
					if (bounds[i].Intersects(bounds[k])) now.Add((cols[i], cols[k]));
				}
			}
			var before = s_pairs;
			s_pairs = now;
			foreach (var p in now) SendPair(p.Item1, p.Item2, before.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in before)
				if (!now.Contains(p) && Live(p.Item1) && Live(p.Item2) && p.Item1.m_enabled && p.Item2.m_enabled) SendPair(p.Item1, p.Item2, "OnTriggerExit");
		}

		// ---- queries against collider boxes ----
		static bool Wanted(Collider c, int mask) => (mask & (1 << c.m_go.layer)) != 0 && (!c.isTrigger || queriesHitTriggers);

		internal static bool Hit(Collider c, Bounds b, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			if (b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > maxDistance) return false;
			Vector3 p = ray.GetPoint(d), n = Vector3.zero, mn = b.min, mx = b.max;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float dl = Math.Abs(p[i] - mn[i]), dh = Math.Abs(p[i] - mx[i]);
				if (dl < best) { best = dl; n = Vector3.zero; n[i] = -1; }
				if (dh < best) { best = dh; n = Vector3.zero; n[i] = 1; }
			}
			hit = new RaycastHit { point = p, normal = n, distance = d, collider = c };
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool got = false;
			// Each collider is tested as its world-aligned bounding box, so a rotated box can be
			// hit in corners Unity's oriented box would not have.
			foreach (Collider c in LiveColliders())
				if (Wanted(c, layerMask) && Hit(c, c.bounds, ray, maxDistance, out RaycastHit h) && (!got || h.distance < hitInfo.distance)) { hitInfo = h; got = true; }
			return got;
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out RaycastHit h, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out RaycastHit h, maxDistance, layerMask);

		public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers)
		{
			if (orientation.w == 0 && orientation.x == 0 && orientation.y == 0 && orientation.z == 0) orientation = Quaternion.identity;
			// The rotated box becomes the axis-aligned box that encloses it, and it is tested
			// against the colliders' bounding boxes. A tilted query can therefore report overlaps
			// that Unity's oriented test would not.
			Matrix4x4 m = Matrix4x4.TRS(center, orientation, Vector3.one);
			Vector3 e = new Vector3(
				Math.Abs(m.m00) * halfExtents.x + Math.Abs(m.m01) * halfExtents.y + Math.Abs(m.m02) * halfExtents.z,
				Math.Abs(m.m10) * halfExtents.x + Math.Abs(m.m11) * halfExtents.y + Math.Abs(m.m12) * halfExtents.z,
				Math.Abs(m.m20) * halfExtents.x + Math.Abs(m.m21) * halfExtents.y + Math.Abs(m.m22) * halfExtents.z);
			Bounds box = new Bounds(center, e * 2);
			return LiveColliders().Exists(c => Wanted(c, layerMask) && c.bounds.Intersects(box));
		}
	}
}
