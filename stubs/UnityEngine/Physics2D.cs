// Stand-in for the Unity engine's 2D physics: colliders as shapes that report overlaps and answer
// queries. There is no physical response: things move only by their scripts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public abstract class Collider2D : Behaviour {
		public bool isTrigger;

		public abstract Bounds bounds { get; }

		internal abstract bool Overlaps (Vector2 center, float radius);

		/// <summary>
		/// The distance along the ray where it enters this shape, 0 from inside, or -1 for a miss.
		/// </summary>
		internal abstract float Entry (Vector2 origin, Vector2 direction);

		internal Vector2 worldCenter { get { return transform.position; } }

		internal bool Overlaps (Collider2D other) {
			CircleCollider2D circle = other as CircleCollider2D;
			if (circle != null) {
				return Overlaps (circle.worldCenter, circle.worldRadius);
			}
			return bounds.Intersects (other.bounds) && (this is BoxCollider2D || other.Overlaps (this));
		}
	}

	public class CircleCollider2D : Collider2D {
		public float radius = 0.5f;

		/// <summary>
		/// ScaleOf measures the x axis only, so stretching in y leaves the radius unchanged;
		/// Unity's CircleCollider2D uses the larger of the x and y scales.
		/// </summary>
		internal float worldRadius { get { return radius * ScaleOf (transform); } }

		static float ScaleOf (Transform t) {
			return (t.TransformPoint (new Vector3 (1, 0)) - t.TransformPoint (new Vector3 ())).magnitude;
		}

		public override Bounds bounds { get { return new Bounds (worldCenter, new Vector3 (worldRadius * 2, worldRadius * 2)); } }

		internal override bool Overlaps (Vector2 center, float r) { return Vector2.Distance (worldCenter, center) < worldRadius + r; }

		internal override float Entry (Vector2 origin, Vector2 direction) {
			Vector2 toCenter = worldCenter - origin;
			float r = worldRadius, along = Vector2.Dot (toCenter, direction), squared = toCenter.magnitude * toCenter.magnitude;
			if (squared <= r * r) {
				return 0;
			}
			float offAxis = squared - along * along;
			if (along < 0 || offAxis > r * r) {
				return -1;
			}
			return along - Mathf.Sqrt (r * r - offAxis);
		}
	}

	/// <summary>
	/// Tested as its world axis-aligned box.
	/// </summary>
	public class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2 (1, 1);

		public override Bounds bounds {
			get {
				Vector2[] corners = {
					transform.TransformPoint (new Vector2 (size.x / 2, size.y / 2)), transform.TransformPoint (new Vector2 (-size.x / 2, size.y / 2)),
					transform.TransformPoint (new Vector2 (size.x / 2, -size.y / 2)), transform.TransformPoint (new Vector2 (-size.x / 2, -size.y / 2))
				};
				Vector2 min = new Vector2 (corners.Min (c => c.x), corners.Min (c => c.y)), max = new Vector2 (corners.Max (c => c.x), corners.Max (c => c.y));
				return new Bounds ((min + max) * 0.5f, max - min);
			}
		}

		internal override bool Overlaps (Vector2 center, float radius) {
			Bounds box = bounds;
			float dx = Mathf.Max (Mathf.Max (box.min.x - center.x, center.x - box.max.x), 0);
			float dy = Mathf.Max (Mathf.Max (box.min.y - center.y, center.y - box.max.y), 0);
			return dx * dx + dy * dy < radius * radius || (dx == 0 && dy == 0);
		}

		internal override float Entry (Vector2 origin, Vector2 direction) {
			Bounds box = bounds;
			float near = 0, far = float.MaxValue;
			float[] o = { origin.x, origin.y }, d = { direction.x, direction.y }, lo = { box.min.x, box.min.y }, hi = { box.max.x, box.max.y };
			for (int axis = 0; axis < 2; axis++) {
				if (Mathf.Abs (d[axis]) < 1e-6f) {
					if (o[axis] < lo[axis] || o[axis] > hi[axis]) {
						return -1;
					}
					continue;
				}
				float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
				near = Mathf.Max (near, System.Math.Min (t1, t2));
				far = System.Math.Min (far, Mathf.Max (t1, t2));
			}
			return near <= far ? near : -1;
		}
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public float distance;
	}

	public class Collision2D {
		public GameObject gameObject;
		public Collider2D collider;
	}

	/// <summary>
	/// Queries see only enabled non-trigger colliders of active objects.
	/// </summary>
	public static class Physics2D {
		internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)> ();

		/// <summary>
		/// As the project's layer collision matrix: colliders on these layers send each other no
		/// messages.
		/// </summary>
		public static void IgnoreLayerCollision (int layer1, int layer2) {
			ignoredLayers.Add ((layer1, layer2));
			ignoredLayers.Add ((layer2, layer1));
		}

		internal static IEnumerable<Collider2D> Solid () { return Engine.Colliders ().Where (c => !c.isTrigger); }

		public static Collider2D[] OverlapCircleAll (Vector2 point, float radius) {
			return Solid ().Where (c => c.Overlaps (point, radius)).ToArray ();
		}

		public static RaycastHit2D[] RaycastAll (Vector2 origin, Vector2 direction, float distance) {
			Vector2 unit = direction.normalized;
			return Solid ().Select (c => new RaycastHit2D { collider = c, distance = c.Entry (origin, unit) })
				.Where (h => h.distance >= 0 && h.distance <= distance).OrderBy (h => h.distance).ToArray ();
		}
	}
}
