using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// float値入力
	/// </summary>
	public class FloatInputBox : InputBase<float>
	{
		/// <summary>
		/// 最大入力可能長
		/// </summary>
		private int mMaxLength;

		/// <summary>
		/// 前値文字列
		/// </summary>
		private string mPreValueStr = "";

		/// <summary>
		/// 入力値
		/// </summary>
		private string mValueStr = "";
		
		/// <summary>
		/// ドラッグ時の増減率
		/// </summary>
		private float mDragRate = 0.1f;

		/// <summary>
		/// 実行
		/// </summary>
		/// <param name="max_length">入力可能値</param>
		/// <param name="drag_rate">ドラッグレート</param>
		public FloatInputBox(int max_length = 5, float drag_rate = 0.1f)
		{
			mMaxLength = max_length;
			mDragRate = drag_rate;
		}

		/// <summary>
		/// 空？
		/// </summary>
		/// <returns>判定結果</returns>
		protected override bool isEmpty()
		{
			return mValueStr == "";
		}

		/// <summary>
		/// 値の判定
		/// </summary>
		/// <param name="a">比較対象値</param>
		/// <param name="b">比較対象値</param>
		/// <returns>判定結果</returns>
		protected override bool isEqual(float a, float b)
		{
			return mValue == mPreValue;
		}

		/// <summary>
		/// GUIに値を反映させる処理
		/// </summary>
		/// <returns>設定値</returns>
		public override float calcGUI()
		{
			mValueStr = GUI.TextField(mRect, mValueStr, mMaxLength);

			// 値に変更があった場合は内部の値へ反映する
			if (mValueStr != mPreValueStr)
			{
				// The current value is only a starting point; the result is used only when
				// TryParse succeeds.
				float parse = mValue;
				if (float.TryParse(mValueStr, out parse))
				{
					mValue = parse;
				}
				else
				{
					// Unparsable text such as "1." or "-" is kept while typing here. Once focus
					// leaves, the box reverts to the last accepted text.
					if (isFocus() == false)
					{
						mValueStr = mPreValueStr;
					}
				}
				mPreValueStr = mValueStr;
			}

			return mValue;
		}

		/// <summary>
		/// 値の変更: 外からの反映
		/// </summary>
		/// <param name="value">値</param>
		public override void setValue(float value)
		{
			base.setValue(value);

			if (isFocus() == false)
			{
				// "F2" rounds only the shown text, for example 1.239 shows as "1.24". The stored
				// value keeps full precision.
				mValueStr = value.ToString("F2");
			}
		}

		/// <summary>
		/// 独自ドラッグ処理
		/// </summary>
		/// <param name="base_value">基準値</param>
		/// <param name="move_x">移動値</param>
		protected override void dragEvent(float base_value, float move_x)
		{
			base.dragEvent(base_value, move_x);

			// There is no rounding. For example, base 1.5 with a 25 px drag at rate 0.1 gives 4.0,
			// shown as "4.00".
			mValue = base_value + move_x * mDragRate;
			mValueStr = mValue.ToString("F2");
		}
	}
}
