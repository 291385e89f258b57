/*
 * A map area that spawns a doll by name at Position plus Offset, either during prepare when
 * IsPrepareCreate is set or on execution otherwise; getParam reads and writes the three settings
 * by name.
 */
using UnityEngine;

namespace MelbeFen.Map
{
	/// <summary>
	/// ドール生成エリア
	/// </summary>
	public class DollCreateArea : MapAreaObjBase
	{
		/// <summary>
		/// 作るドールの名前
		/// </summary>
		public string DollName { get; set; } = "";

		/// <summary>
		/// 最初から作るかどうか
		/// </summary>
		public bool IsPrepareCreate { get; set; }

		/// <summary>
		/// 生成座標差分
		/// </summary>
		public Vector3 Offset { get; set; } = Vector3.zero;

		public DollCreateArea(Vector3 pos, float size) : base(pos, size)
		{
		}

		/// <summary>
		/// 最初につくっておくドール
		/// </summary>
		public override void prepare()
		{
			if (IsPrepareCreate)
			{
				createDoll_();
			}
		}

		/// <summary>
		/// デバッグ描画
		/// </summary>
		public override void debugDraw_()
		{
			base.debugDraw_();

			if (Framework.IsDebugDraw)
			{
				Graphics.Primitive.PrimitiveDrawer.AddText(Position, 16, new Vector2(10.0f, 10.0f), DollName, Color.red);
			}
		}

		protected override void execute_()
		{
			// The IsPrepareCreate flag splits creation between prepare and this method, so each
			// setting creates the doll in only one of the two paths.
			if (IsPrepareCreate == false)
			{
				createDoll_();
			}
		}

		private void createDoll_()
		{
			var obj = Doll.DollObject.Create(DollName);
			// A name that cannot be created is logged and skipped, leaving no object behind.
			if (obj == null) {
				Debug.Logger.AddLog("DollCreateArea", DollName + "が生成できませんでした");
				return;
			}
			obj.transform.position = Position + Offset;
		}

		public override Util.Param getParam(string param, Util.Param set_val = null)
		{
			switch (param)
			{
			case "DollName":
				if (set_val != null) DollName = set_val.StringValue;
				return new Util.Param(this.DollName);
			case "Offset":
				// Offset is edited as a Vector2: setting it leaves z at 0, and reading returns
				// only x and y.
				if (set_val != null) Offset = set_val.Vector2Value;
				return new Util.Param(new Vector2(this.Offset.x, this.Offset.y));
			case "IsPrepareCreate":
				if (set_val != null) IsPrepareCreate = set_val.BoolValue;
				return new Util.Param(this.IsPrepareCreate);
			default:
				return base.getParam(param, set_val);
			}
		}
	}
}
