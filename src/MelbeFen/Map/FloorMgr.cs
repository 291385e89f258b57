/*
 * Creates Floor GameObjects from line segments, keeps them in a list so clear can destroy them
 * together, and finds floors by raycasting only against the Floor layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// 床の管理
	/// </summary>
	public class FloorMgr
	{
		/// <summary>
		/// レイキャストの結果
		/// </summary>
		public struct HitInfo
		{
		}

		private List<Floor> mFloorList = new List<Floor>();

		/// <summary>
		/// 床を追加
		/// </summary>
		public Floor addFloor(Vector2 from, Vector2 to, bool is_wall)
		{
			Floor floor = new GameObject(is_wall ? "Wall" : "Floor").AddComponent<Floor>();
			floor.setup(from, to, is_wall);
			mFloorList.Add(floor);
			return floor;
		}

		/// <summary>
		/// 全ての床を削除
		/// </summary>
		public void clear()
		{
			foreach (Floor floor in mFloorList)
			{
				// Unity destroys these objects at the end of the frame, so they can still be hit
				// until then.
				UnityEngine.Object.Destroy(floor.gameObject);
			}
			mFloorList.Clear();
		}

		/// <summary>
		/// pos から vec の長さだけ床を探す。当たらなければ null
		/// </summary>
		public Floor rayCastFloor(ref HitInfo info, Vector3 pos, Vector3 vec)
		{
			var mask = Collision.Layer.GetLayerMask(Collision.Layer.LayerId.Floor);
			// The search distance is the length of vec: from (0, 10) with vec (0, -20), the ray
			// looks 20 units straight down.
			var ray = Physics2D.Raycast(pos, vec, vec.magnitude, mask);
			if (ray.collider == null)
			{
				return null;
			}
			// Returns the Floor on the first collider hit; info is not filled in.
			return ray.collider.gameObject.GetComponent<Floor>();
		}
	}
}
