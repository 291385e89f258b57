/*
 * Static math helpers: range values that give a random number or an interpolation, a 3D dot
 * product, a conversion of an angle and length into x and y, and the crossing point of two lines
 * in the xy plane.
 */
using UnityEngine;

namespace MelbeFen
{
	/// <summary>
	/// 数学関連
	/// </summary>
	public static class Math
	{
		/// <summary>
		/// 範囲付きの値。getValue() は範囲内の乱数、getValue(t) は min から max への補間
		/// </summary>
		public class MinMaxFloat
		{
			private float mMin;
			private float mMax;

			public MinMaxFloat(float value) : this(value, value) { }
			public MinMaxFloat(float min, float max)
			{
				mMin = min;
				mMax = max;
			}

			/// <summary>
			/// Unity's float Random.Range can return either end; with the single-value constructor
			/// it always returns that value.
			/// </summary>
			public float getValue() { return Random.Range(mMin, mMax); }
			/// <summary>
			/// t is not clamped: with min 0 and max 10, t 2 gives 20.
			/// </summary>
			public float getValue(float t) { return mMin * (1 - t) + mMax * t; }
		}

		public class MinMaxVector3
		{
			private Vector3 mMin;
			private Vector3 mMax;

			public MinMaxVector3(Vector3 value) : this(value, value) { }
			public MinMaxVector3(Vector3 min, Vector3 max)
			{
				mMin = min;
				mMax = max;
			}

			// 軸ごとに乱数
			public Vector3 getValue()
			{
				return new Vector3(Random.Range(mMin.x, mMax.x), Random.Range(mMin.y, mMax.y), Random.Range(mMin.z, mMax.z));
			}

			// 全軸同じ割合（縦横比を保つ）
			public Vector3 getValueKeepScale()
			{
				// One random factor is shared by all axes: min (1, 1, 1), max (3, 5, 1) and factor
				// 0.5 give (2, 3, 1).
				return mMin + (mMax - mMin) * Random.Range(0.0f, 1.0f);
			}
		}

		public class MinMaxColor
		{
			private Color mFrom;
			private Color mTo;

			public MinMaxColor(Color color) : this(color, color) { }
			public MinMaxColor(Color from, Color to)
			{
				mFrom = from;
				mTo = to;
			}

			public Color getValue(float t)
			{
				float s = 1 - t;
				// Each channel, alpha included, is blended linearly; t 0 gives from and t 1 gives
				// to.
				return new Color(mFrom.r * s + mTo.r * t, mFrom.g * s + mTo.g * t, mFrom.b * s + mTo.b * t, mFrom.a * s + mTo.a * t);
			}
		}

		public static float dotProduct(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		// 角度(度)方向に length 進んだ時の x, y (y 上向き)
		public static float lengthdir_x(float length, float degrees)
		{
			// Example: length 10 at 90 degrees gives x ≈ 0 and y 10; at 180 degrees it gives x
			// -10.
			return length * Mathf.Cos(degrees * Mathf.Deg2Rad);
		}
		public static float lengthdir_y(float length, float degrees)
		{
			return length * Mathf.Sin(degrees * Mathf.Deg2Rad);
		}

		// 直線 a1-a2 と直線 b1-b2 (xy 平面) の交点。平行なら result はそのまま
		public static void getCrossPoint(ref Vector3 result, Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2)
		{
			Vector3 a = a2 - a1;
			Vector3 b = b2 - b1;
			// The 2D cross product of the two directions, which is zero only when the lines are
			// parallel.
			float d = a.x * b.y - a.y * b.x;
			if (d == 0.0f) { return; }

			// t is the position along a and is not limited to 0..1, so the lines are treated as
			// unbounded. Example: a1 (0, 0), a2 (2, 0), b1 (1, -1), b2 (1, 1) give d 4, t 0.5 and
			// the point (1, 0, 0).
			float t = ((b1.x - a1.x) * b.y - (b1.y - a1.y) * b.x) / d;
			// z is also interpolated along a.
			result = a1 + a * t;
		}
	}
}
