using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// 床・壁の線分 (Floorレイヤの静的コライダー)
	/// </summary>
	public class Floor : MonoBehaviour
	{
		/// <summary>
		/// 壁かどうか (壁は接地の対象にならない)
		/// </summary>
		public bool IsWall { get; set; }

		private EdgeCollider2D mCollider;

		/// <summary>
		/// 線分を設定
		/// </summary>
		public void setup(Vector2 from, Vector2 to, bool is_wall)
		{
			IsWall = is_wall;
			gameObject.layer = (int)Collision.Layer.LayerId.Floor;
			transform.position = from;
			mCollider = gameObject.AddComponent<EdgeCollider2D>();
			mCollider.points = new Vector2[] { Vector2.zero, to - from };
		}

		/// <summary>
		/// 線分の向き (単位ベクトル)
		/// </summary>
		public Vector3 getVector()
		{
			return (mCollider.points[1] - mCollider.points[0]).normalized;
		}

		/// <summary>
		/// 線分の長さ
		/// </summary>
		public float getSize()
		{
			return (mCollider.points[1] - mCollider.points[0]).magnitude;
		}
	}
}
