/*
 * Draws a toggle with the current value in the rectangle InputBase stores; the returned state
 * becomes the new value, which InputBase compares to detect a change.
 */
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// bool値入力
	/// </summary>
	public class CheckBox : InputBase<bool>
	{
		private string mLabel;

		public CheckBox(string label)
		{
			mLabel = label;
		}

		public override bool calcGUI()
		{
			return GUI.Toggle(mRect, mValue, mLabel);
		}
	}
}
