using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// Vector2値 入力
	/// </summary>
	public class Vector2InputBox : InputBase<Vector2>
	{
		/// <summary>
		/// X値
		/// </summary>
		private FloatInputBox mValueX;

		/// <summary>
		/// Y値
		/// </summary>
		private FloatInputBox mValueY;

		/// <summary>
		/// 実行
		/// </summary>
		/// <param name="max_length">入力可能値</param>
		/// <param name="drag_rate">ドラッグレート</param>
		public Vector2InputBox(int max_length = 5, float drag_rate = 0.1f)
		{
			// Each axis is its own float box with the same length limit and drag rate.
			mValueX = new FloatInputBox(max_length, drag_rate);
			mValueY = new FloatInputBox(max_length, drag_rate);
		}

		/// <summary>
		/// 値の判定
		/// </summary>
		/// <param name="a">比較対象値</param>
		/// <param name="b">比較対象値</param>
		/// <returns>判定結果</returns>
		protected override bool isEqual(Vector2 a, Vector2 b)
		{
			return mValue == mPreValue;
		}

		public override bool update(Rect rect)
		{
			// The child boxes share this box's window, so their focus checks refer to the same
			// window.
			mValueX.ParentWindow = ParentWindow;
			mValueY.ParentWindow = ParentWindow;

			mValueX.update(mRect);
			// The Y box sits directly to the right of the X box with the same size, so the pair
			// spans twice the rect width.
			mValueY.update(new Rect(
				mRect.xMin + mRect.width,
				mRect.yMin,
				mRect.width,
				mRect.height));

			return base.update(rect);
		}

		/// <summary>
		/// GUIに値を反映させる処理
		/// </summary>
		/// <returns>設定値</returns>
		public override Vector2 calcGUI()
		{
			// The vector is rebuilt from the two child boxes on every GUI pass.
			return new Vector2(mValueX.getValue(), mValueY.getValue());
		}

		/// <summary>
		/// 値の変更: 外からの反映
		/// </summary>
		/// <param name="value">値</param>
		public override void setValue(Vector2 value)
		{
			base.setValue(value);

			// Each child box decides for itself whether to keep text the user is typing.
			mValueX.setValue(value.x);
			mValueY.setValue(value.y);
		}
	}
}
