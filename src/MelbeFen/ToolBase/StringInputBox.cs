/*
 * A single-line text field that accepts at most mMaxLength characters; both values start as empty
 * strings, so the first comparison is between "" and "".
 */
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// 文字列入力
	/// </summary>
	public class StringInputBox : InputBase<string>
	{
		private int mMaxLength;

		public StringInputBox(int max_length)
		{
			mMaxLength = max_length;
			mValue = "";
			mPreValue = "";
		}

		public override string calcGUI()
		{
			return GUI.TextField(mRect, mValue, mMaxLength);
		}
	}
}
