/*
 * Stores a boxed value of one of five types and converts it on read with System.Convert under the
 * invariant culture. For example, Param("1.5").FloatValue gives 1.5 in any locale, and
 * Param(3).FloatValue gives 3. An empty Param reads as "" for text, 0 for numbers and false for
 * bool.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace MelbeFen.Util
{
	/// <summary>
	/// 型を問わないパラメータ（マップエリアの設定値）
	/// </summary>
	public class Param
	{
		private object mValue;

		public Param() { }
		public Param(string value) { mValue = value; }
		public Param(int value) { mValue = value; }
		public Param(float value) { mValue = value; }
		public Param(bool value) { mValue = value; }
		public Param(Vector2 value) { mValue = value; }

		public string StringValue { get { return Convert.ToString(mValue, CultureInfo.InvariantCulture); } }
		public int IntValue { get { return Convert.ToInt32(mValue, CultureInfo.InvariantCulture); } }
		public float FloatValue { get { return Convert.ToSingle(mValue, CultureInfo.InvariantCulture); } }
		public bool BoolValue { get { return Convert.ToBoolean(mValue, CultureInfo.InvariantCulture); } }
		/// <summary>
		/// Unboxes directly, so it works only when a Vector2 was stored.
		/// </summary>
		public Vector2 Vector2Value { get { return (Vector2)mValue; } }
	}
}
