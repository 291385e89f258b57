/*
 * A collision area on the map that tracks which dolls are inside it and calls execute_ once each
 * time a doll enters. checkEnter compares each doll's main collision with the area every frame.
 * getParam works as both a getter and a setter, which the map loader uses to apply data values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// マップ上のエリア (人型が入ると execute_ する)
	/// </summary>
	public class MapAreaObjBase : Collision.CollisionBase
	{
		// エリア内にいる人型
		private List<Doll.DollObject> mInsideList = new List<Doll.DollObject>();

		public MapAreaObjBase(Vector3 pos, float size) : base(pos, size)
		{
		}

		/// <summary>
		/// ステージ読み込み時の準備
		/// </summary>
		public virtual void prepare()
		{
		}

		/// <summary>
		/// 人型が入った時の処理
		/// </summary>
		protected virtual void execute_()
		{
		}

		/// <summary>
		/// 進入判定 (入った時に一度だけ execute_)
		/// </summary>
		public void checkEnter(Doll.DollObject[] dolls)
		{
			// Drops dolls that have since been destroyed, using Unity's conversion of a destroyed
			// object to false.
			mInsideList.RemoveAll(doll => !doll);
			foreach (Doll.DollObject doll in dolls)
			{
				// A doll without a main collision counts as outside.
				bool is_inside = doll.MainCollision != null && checkCollision(this, doll.MainCollision);
				if (!is_inside)
				{
					// Removing a doll that has left means it triggers execute_ again when it comes
					// back in.
					mInsideList.Remove(doll);
				}
				else if (!mInsideList.Contains(doll))
				{
					mInsideList.Add(doll);
					execute_();
				}
			}
		}

		/// <summary>
		/// パラメータの取得 (set_val があれば設定)
		/// </summary>
		public virtual Util.Param getParam(string name, Util.Param set_val = null)
		{
			switch (name)
			{
			case "Position":
				if (set_val != null) Position = set_val.Vector2Value;
				return new Util.Param(new Vector2(Position.x, Position.y));
			case "Size":
				// The area is square: a value of 32 sets the size to (32, 32).
				if (set_val != null) Size = Vector2.one * set_val.FloatValue;
				return new Util.Param(Size.x);
			default:
				// Unknown names ignore set_val and return an empty Param.
				return new Util.Param();
			}
		}
	}
}
