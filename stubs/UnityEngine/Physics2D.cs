// Stand-in for Unity's 2D physics: Rigidbody2D, Collider2D, CircleCollider2D, BoxCollider2D, Collision2D and Physics2D (queries and the fixed step).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Moves its object by velocity each fixed step; no forces, gravity or contact response are simulated.</summary>
	public sealed class Rigidbody2D : Component
	{
		[NonSerialized] private Vector2 m_Velocity;
		[NonSerialized] private float? m_PendingRotation;

		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		/// <summary>
		/// The getter and setter go straight to the transform, so a write shows at once. Unity's
		/// Rigidbody2D.position is the body's physics pose, and the transform takes it up only when
		/// physics syncs it.
		/// </summary>
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		/// <summary>
		/// The angle is read back through the transform's Euler angles, so it always lies in [0,
		/// 360) here; for example, setting 370 reads back 10. Unity's Rigidbody2D.rotation keeps
		/// the body's own angle, which is not wrapped in this way.
		/// </summary>
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0, 0, value); }
		}

		/// <summary>Applied at the next physics step, as Unity does.</summary>
		public void MoveRotation(float angle) { m_PendingRotation = angle; }

		internal void Step(float dt)
		{
			if (m_PendingRotation.HasValue)
			{
				rotation = m_PendingRotation.Value;
				m_PendingRotation = null;
			}
			if (m_Velocity.x != 0 || m_Velocity.y != 0)
				position = position + m_Velocity * dt;
		}
	}

	/// <summary>
	/// No offset exists here, so circles and boxes are always centred on the transform's origin.
	/// Unity's Collider2D has an offset that shifts the shape.
	/// </summary>
	public class Collider2D : Behaviour
	{
		[SerializeField] private bool m_IsTrigger;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
		internal Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					var rb = t.GetComponent<Rigidbody2D>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		internal virtual Vector2[] WorldPolygon() { return null; }
		internal virtual bool WorldCircle(out Vector2 centre, out float radius) { centre = default(Vector2); radius = 0; return false; }
		internal Vector2 WorldPoint(Vector2 local) { return transform.TransformPoint(local); }
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] private float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		/// <summary>Centre through the transform; radius scaled by the larger of the world scale's x and y, as Unity does.</summary>
		internal override bool WorldCircle(out Vector2 centre, out float radius)
		{
			centre = WorldPoint(Vector2.zero);
			Vector3 s = transform.lossyScale;
			radius = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			return true;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = new Vector2(1, 1);

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		/// <summary>The four corners in world space (position, rotation and scale of the transform and its parents).</summary>
		internal override Vector2[] WorldPolygon()
		{
			float hx = m_Size.x * 0.5f, hy = m_Size.y * 0.5f;
			return new[]
			{
				WorldPoint(new Vector2(-hx, -hy)), WorldPoint(new Vector2(hx, -hy)),
				WorldPoint(new Vector2(hx, hy)), WorldPoint(new Vector2(-hx, hy)),
			};
		}
	}

	/// <summary>What OnCollisionEnter2D receives: the other object.</summary>
	public class Collision2D
	{
		/// <summary>
		/// Only the other collider is kept, and through it the other object. Unity's Collision2D
		/// also gives the rigidbody, the contact points and the relative velocity.
		/// </summary>
		internal Collider2D m_Collider;

		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in Colliders(layerMask))
				if (Overlaps(c, point, 0f))
					return c;
			return null;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in Colliders(layerMask))
				if (Overlaps(c, point, radius))
					return c;
			return null;
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int n = 0;
			foreach (Collider2D c in Colliders(layerMask))
			{
				if (n >= results.Length)
					break;
				if (Overlaps(c, point, radius))
					results[n++] = c;
			}
			return n;
		}

		#region Simulation (called by EngineHost's fixed step)

		private static readonly HashSet<long> s_Touching = new HashSet<long>();

		/// <summary>Active, enabled colliders of scene objects whose layer is in the mask, in creation order.</summary>
		private static List<Collider2D> Colliders(int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
					list.Add(c);
			return list;
		}

		/// <summary>Moves bodies by their velocity, then sends enter messages for the pairs that begin to touch.</summary>
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
				if (rb.gameObject.activeInHierarchy)
					rb.Step(dt);

			List<Collider2D> all = Colliders(AllLayers);
			var touching = new HashSet<long>();
			var begun = new List<KeyValuePair<Collider2D, Collider2D>>();
			for (int i = 0; i < all.Count; i++)
			{
				Collider2D a = all[i];
				Rigidbody2D ra = a.attachedRigidbody;
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D b = all[j];
					Rigidbody2D rb = b.attachedRigidbody;
					if (ra == null && rb == null || (object)ra == rb && ra != null || a.gameObject == b.gameObject)
						continue;
					if (s_IgnoredLayers[a.gameObject.layer, b.gameObject.layer])
						continue;
					if (!Overlaps(a, b))
						continue;
					long key = PairKey(a, b);
					touching.Add(key);
					if (!s_Touching.Contains(key))
						begun.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
				}
			}
			s_Touching.Clear();
			s_Touching.UnionWith(touching);

			// Only enter messages are sent. Unity also sends OnCollisionStay2D, OnCollisionExit2D,
			// OnTriggerStay2D and OnTriggerExit2D, and no script gets any of them here.
			foreach (var pair in begun)
			{
				Collider2D a = pair.Key, b = pair.Value;
				if (a == null || b == null)
					continue;
				if (a.isTrigger || b.isTrigger)
				{
					EngineHost.SendToScripts(a.gameObject, "OnTriggerEnter2D", b);
					EngineHost.SendToScripts(b.gameObject, "OnTriggerEnter2D", a);
				}
				else
				{
					EngineHost.SendToScripts(a.gameObject, "OnCollisionEnter2D", new Collision2D { m_Collider = b });
					EngineHost.SendToScripts(b.gameObject, "OnCollisionEnter2D", new Collision2D { m_Collider = a });
				}
			}
		}

		internal static void ResetContacts() { s_Touching.Clear(); Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length); }

		private static readonly bool[,] s_IgnoredLayers = new bool[32, 32];

		/// <summary>The layer collision matrix of the project's physics settings: such pairs never touch.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			s_IgnoredLayers[layer1, layer2] = s_IgnoredLayers[layer2, layer1] = ignore;
		}

		private static long PairKey(Collider2D a, Collider2D b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		#endregion

		#region Geometry

		/// <summary>A collider against a disc (radius 0: a point).</summary>
		private static bool Overlaps(Collider2D c, Vector2 p, float r)
		{
			Vector2 centre;
			float cr;
			if (c.WorldCircle(out centre, out cr))
				return (p - centre).sqrMagnitude <= (cr + r) * (cr + r);
			Vector2[] poly = c.WorldPolygon();
			return poly != null && PolygonDisc(poly, p, r);
		}

		private static bool Overlaps(Collider2D a, Collider2D b)
		{
			Vector2 ca, cb;
			float ra, rb;
			bool ac = a.WorldCircle(out ca, out ra), bc = b.WorldCircle(out cb, out rb);
			if (ac && bc)
				return (ca - cb).sqrMagnitude < (ra + rb) * (ra + rb);
			if (ac)
				return Overlaps(b, ca, ra);
			if (bc)
				return Overlaps(a, cb, rb);
			Vector2[] pa = a.WorldPolygon(), pb = b.WorldPolygon();
			return pa != null && pb != null && !Separated(pa, pb) && !Separated(pb, pa);
		}

		/// <summary>Convex polygon against a disc: the centre lies inside, or an edge is within r.</summary>
		private static bool PolygonDisc(Vector2[] poly, Vector2 p, float r)
		{
			bool inside = true;
			float sign = 0;
			for (int i = 0; i < poly.Length; i++)
			{
				Vector2 a = poly[i], b = poly[(i + 1) % poly.Length];
				float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
				if (cross != 0)
				{
					if (sign == 0) sign = Math.Sign(cross);
					else if (Math.Sign(cross) != sign) inside = false;
				}
				if (r > 0 && SegmentDistanceSqr(a, b, p) <= r * r)
					return true;
			}
			return inside;
		}

		private static float SegmentDistanceSqr(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len > 0 ? Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len) : 0;
			return (p - (a + ab * t)).sqrMagnitude;
		}

		/// <summary>Separating-axis test over the edge normals of the first polygon.</summary>
		private static bool Separated(Vector2[] pa, Vector2[] pb)
		{
			for (int i = 0; i < pa.Length; i++)
			{
				Vector2 e = pa[(i + 1) % pa.Length] - pa[i];
				float nx = -e.y, ny = e.x;
				float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
				foreach (Vector2 v in pa) { float d = v.x * nx + v.y * ny; minA = Math.Min(minA, d); maxA = Math.Max(maxA, d); }
				foreach (Vector2 v in pb) { float d = v.x * nx + v.y * ny; minB = Math.Min(minB, d); maxB = Math.Max(maxB, d); }
				if (maxA < minB || maxB < minA)
					return true;
			}
			return false;
		}

		#endregion
	}
}
