// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): the least 2D physics (edges, circles, rays).
using System;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyConstraints2D { FreezeRotation = 4 }
	public enum CollisionDetectionMode2D { Continuous = 1 }

	public class PhysicsMaterial2D : Object
	{
		public float bounciness { get; set; }
	}

	public class Collider2D : Component
	{
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
	}

	/// <summary>Static segments: points are local, offset by transform.position.</summary>
	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		/// <summary>
		/// Only the position offsets the points; Unity also applies the transform's rotation and
		/// scale.
		/// </summary>
		internal Vector2 point_(int i) => points[i] + (Vector2)transform.position;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}
		public PhysicsMaterial2D sharedMaterial { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
	}

	public static class Physics2D
	{
		private const float cOnEdge = 1e-3f;

		private static float cross_(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

		private static Vector2 closest_(Vector2 p, Vector2 a, Vector2 b)
		{
			var s = b - a;
			float len2 = s.sqrMagnitude;
			float u = len2 > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, s) / len2) : 0;
			return a + s * u;
		}

		private static EdgeCollider2D[] edges_() =>
			Player.sComponents.OfType<EdgeCollider2D>().Where(e => !e.mDestroyed && e.gameObject.activeSelf && e.points != null).ToArray();

		/// <summary>
		/// Only edge colliders are tested, so circles are never hit, and the default mask takes
		/// every layer. Unity's Raycast also hits circle colliders and by default skips the Ignore
		/// Raycast layer.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = ~0)
		{
			var hit = new RaycastHit2D();
			float best = float.PositiveInfinity;
			var d = direction.normalized;
			foreach (var edge in edges_())
			{
				if ((layerMask & (1 << edge.gameObject.layer)) == 0) continue;
				for (int i = 0; i + 1 < edge.points.Length; i++)
				{
					Vector2 a = edge.point_(i), b = edge.point_(i + 1), s = b - a;
					float t = float.PositiveInfinity;
					if ((closest_(origin, a, b) - origin).magnitude < cOnEdge)
					{
						t = 0;
					}
					else if (d != Vector2.zero)
					{
						float denom = cross_(d, s);
						if (Mathf.Abs(denom) > 1e-9f)
						{
							float ta = cross_(a - origin, s) / denom, u = cross_(a - origin, d) / denom;
							if (ta >= 0 && u >= -1e-6f && u <= 1 + 1e-6f) t = ta;
						}
						else if (Mathf.Abs(cross_(a - origin, d)) < cOnEdge)
						{
							// Along the segment's own line: the nearer end ahead.
							float ta = Vector2.Dot(a - origin, d), tb = Vector2.Dot(b - origin, d);
							if (ta >= 0) t = ta;
							if (tb >= 0 && tb < t) t = tb;
						}
					}
					if (t <= distance && t < best)
					{
						best = t;
						hit = new RaycastHit2D { collider = edge, point = origin + d * t };
					}
				}
			}
			return hit;
		}

		// Earliest t in [0,1] at which a circle moving from p by delta comes within r of segment ab.
		private static float contact_(Vector2 p, Vector2 delta, float r, Vector2 a, Vector2 b)
		{
			float best = float.PositiveInfinity;
			var s = b - a;
			if (s.sqrMagnitude > 0)
			{
				var n = new Vector2(-s.y, s.x).normalized;
				float d0 = Vector2.Dot(p - a, n);
				if (d0 < 0) { n = -n; d0 = -d0; }
				float vn = Vector2.Dot(delta, n);
				if (vn < 0)
				{
					float t = Mathf.Max(0, (d0 - r) / -vn);
					float u = Vector2.Dot(p + delta * t - a, s) / s.sqrMagnitude;
					if (t <= 1 && u >= 0 && u <= 1) best = t;
				}
			}
			foreach (var e in new[] { a, b })
			{
				// |p + t*delta - e| = r
				var f = p - e;
				float qa = delta.sqrMagnitude, qb = 2 * Vector2.Dot(f, delta), qc = f.sqrMagnitude - r * r;
				float disc = qb * qb - 4 * qa * qc;
				if (qa <= 0 || disc < 0 || qb >= 0) continue;
				float t = Mathf.Max(0, (-qb - Mathf.Sqrt(disc)) / (2 * qa));
				if (t <= 1 && t < best) best = t;
			}
			return best;
		}

		// The physics step, run by Player after FixedUpdate.
		internal static void step_()
		{
			var edges = edges_();
			// Each circle body moves by velocity times 1/30 s and slides along edges only. Unlike
			// Unity, no gravity acts, bounciness and constraints have no effect, and bodies never
			// hit one another.
			foreach (var body in Player.sComponents.OfType<Rigidbody2D>().ToArray())
			{
				if (body.mDestroyed || !body.gameObject.activeSelf) continue;
				var pos = body.position;
				var delta = body.velocity * Time.fixedDeltaTime;
				var circle = body.GetComponent<CircleCollider2D>();
				for (int iter = 0; circle != null && iter < 4 && delta != Vector2.zero; iter++)
				{
					float r = circle.radius, best = float.PositiveInfinity;
					Vector2 ba = Vector2.zero, bb = Vector2.zero;
					foreach (var edge in edges)
					{
						for (int i = 0; i + 1 < edge.points.Length; i++)
						{
							Vector2 a = edge.point_(i), b = edge.point_(i + 1);
							// An edge the body already overlaps is ignored, so it never sticks.
							if ((closest_(pos, a, b) - pos).magnitude < r - cOnEdge) continue;
							float t = contact_(pos, delta, r, a, b);
							if (t < best) { best = t; ba = a; bb = b; }
						}
					}
					if (best > 1) break;
					float back = delta.magnitude > 0 ? 1e-4f / delta.magnitude : 0;
					pos += delta * Mathf.Max(0, best - back);
					delta *= 1 - best;
					// Slide: lose the part of the motion and of the velocity that goes into the edge.
					var n = (pos - closest_(pos, ba, bb)).normalized;
					delta -= n * Mathf.Min(0, Vector2.Dot(delta, n));
					body.velocity -= n * Mathf.Min(0, Vector2.Dot(body.velocity, n));
				}
				body.position = pos + delta;
			}
		}
	}
}
