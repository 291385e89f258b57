// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): input fed by Player.Frame lines.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum KeyCode
	{
		Alpha1 = 49, Alpha2,
		C = 99, I = 105, J, K, L, P = 112, T = 116, U, X = 120, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2,
	}

	public static class Input
	{
		private static HashSet<KeyCode> sHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> sPrevHeld = new HashSet<KeyCode>();
		private static readonly HashSet<string> sClicks = new HashSet<string>();
		private static Vector3 sMousePosition;

		internal static void setLine_(string line)
		{
			sPrevHeld = sHeld;
			sHeld = new HashSet<KeyCode>();
			sClicks.Clear();
			foreach (var token in (line ?? "").Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
			{
				if (token.StartsWith("click:")) sClicks.Add(token.Substring(6));
				else if (token.StartsWith("mouse:")) setMouse_(token.Substring(6));
				else if (Enum.TryParse(token, out KeyCode key) && Enum.IsDefined(typeof(KeyCode), key)) sHeld.Add(key);
			}
		}

		// mouse:<x>,<y> in pixels, y up; kept until the next mouse: token.
		private static void setMouse_(string xy)
		{
			var p = xy.Split(',');
			if (p.Length == 2 && float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
				&& float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y)) sMousePosition = new Vector3(x, y);
		}

		internal static void reset_()
		{
			sHeld.Clear();
			sPrevHeld.Clear();
			sClicks.Clear();
			sMousePosition = Vector3.zero;
		}

		internal static bool isClicked_(string label) => label != null && sClicks.Contains(label);

		public static bool GetKey(KeyCode key) => sHeld.Contains(key);
		public static bool GetKeyDown(KeyCode key) => sHeld.Contains(key) && !sPrevHeld.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !sHeld.Contains(key) && sPrevHeld.Contains(key);

		// The mouse moves only by mouse: tokens; buttons are the held keys Mouse0..2; no axes.
		public static Vector3 mousePosition => sMousePosition;
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static float GetAxis(string axisName) => 0f;
	}
}
