/*
 * Tracks seven game keys as small per-key state machines that the caller polls each frame through
 * update(), which reads Unity's Input.GetKey for each mapped KeyCode and advances that key's
 * state. The query methods only read the stored states, so update() should run once per frame
 * before any isTrig/isOn/isRelease call, or they report the previous frame. setKey changes which
 * physical KeyCode feeds a logical Key.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Controller
{
	public class Keyboard
	{
		public enum Key
		{
			Left,
			Right,
			Up,
			Down,
			Z, // ボタン1
			X, // ボタン2
			C, // ボタン3
			/// <summary>
			/// Not a real key but the count of keys; it sizes both lists and must stay last so each
			/// Key value is a valid list index.
			/// </summary>
			InputKeyNum
		}

		/// <summary>
		/// A key is PUSH only on the first held frame, PRESS while it stays held, and RELEASE only
		/// on the first frame after it is let go.
		/// </summary>
		private enum KeyState
		{
			KEY_NONE = 0,
			KEY_PUSH = 1,
			KEY_PRESS = 2,
			KEY_RELEASE = 3
		}

		private List<KeyState> mKeyState = new List<KeyState>((int)Key.InputKeyNum);
		/// <summary>
		/// Indexed by Key, so the constructor must add codes in the same order as the enum (Left,
		/// Right, Up, Down, Z, X, C).
		/// </summary>
		private List<KeyCode> mKeyCodes = new List<KeyCode>((int)Key.InputKeyNum);

		// 初期化
		public Keyboard()
		{
			for (int i = 0, iMax = ((int)Key.InputKeyNum); i < iMax; ++i)
			{
				mKeyState.Add(KeyState.KEY_NONE);
			}

			mKeyCodes.Add(KeyCode.LeftArrow);
			mKeyCodes.Add(KeyCode.RightArrow);
			mKeyCodes.Add(KeyCode.UpArrow);
			mKeyCodes.Add(KeyCode.DownArrow);
			mKeyCodes.Add(KeyCode.Z);
			mKeyCodes.Add(KeyCode.X);
			mKeyCodes.Add(KeyCode.C);
		}

		/// <summary>
		///  そのフレームで押されているか
		/// </summary>
		public bool isTrig(Key key)
		{
			return (mKeyState[(int)key] == KeyState.KEY_PUSH);
		}

		/// <summary>
		/// リリースされているか
		/// </summary>
		public bool isRelease(Key key)
		{
			return (mKeyState[(int)key] == KeyState.KEY_RELEASE);
		}

		/// <summary>
		/// 押されているか
		/// </summary>
		public bool isOn(Key key)
		{
			return ((mKeyState[(int)key] == KeyState.KEY_PUSH) ||
				(mKeyState[(int)key] == KeyState.KEY_PRESS));
		}

		/// <summary>
		///  そのフレームで押されているか
		/// </summary>
		public bool isTrigAny()
		{
			foreach (KeyState s in mKeyState)
			{
				if (s == KeyState.KEY_PUSH)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// リリースされているか
		/// </summary>
		public bool isReleaseAny()
		{
			foreach (KeyState s in mKeyState)
			{
				if (s == KeyState.KEY_RELEASE)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 押されているか
		/// </summary>
		public bool isOnAny()
		{
			foreach (KeyState s in mKeyState)
			{
				if ((s == KeyState.KEY_PUSH) ||
					(s == KeyState.KEY_PRESS))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// キーの変更
		/// </summary>
		/// <param name="key">標準キー</param>
		/// <param name="code">アプリケーション用キー</param>
		public void setKey(Key key, KeyCode code)
		{
			// Takes effect at the next update(); the current state of that key is kept, not reset.
			mKeyCodes[(int)key] = code;
		}

		private bool isInput_(Key key)
		{
			return Input.GetKey(mKeyCodes[(int)key]);
		}

		/// <summary>
		/// Each key moves exactly one step per call, which is why calling this more or less than
		/// once per frame shifts when PUSH and RELEASE are seen.
		/// </summary>
		public void update()
		{
			// InputSystemより更新
			if (isInput_(Key.Right))
			{
				updateOnKey_(Key.Right);
			}
			else
			{
				updateOffKey_(Key.Right);
			}

			if (isInput_(Key.Left))
			{
				updateOnKey_(Key.Left);
			}
			else
			{
				updateOffKey_(Key.Left);
			}

			if (isInput_(Key.Up))
			{
				updateOnKey_(Key.Up);
			}
			else
			{
				updateOffKey_(Key.Up);
			}

			if (isInput_(Key.Down))
			{
				updateOnKey_(Key.Down);
			}
			else
			{
				updateOffKey_(Key.Down);
			}

			if (isInput_(Key.Z))
			{
				updateOnKey_(Key.Z);
			}
			else
			{
				updateOffKey_(Key.Z);
			}

			if (isInput_(Key.X))
			{
				updateOnKey_(Key.X);
			}
			else
			{
				updateOffKey_(Key.X);
			}

			if (isInput_(Key.C))
			{
				updateOnKey_(Key.C);
			}
			else
			{
				updateOffKey_(Key.C);
			}
		}

		private void updateOnKey_(Key key)
		{
			mKeyState[(int)key] = onKey_(mKeyState[(int)key]);
		}

		private void updateOffKey_(Key key)
		{
			mKeyState[(int)key] = offKey_(mKeyState[(int)key]);
		}

		/// <summary>
		/// Held for three frames from rest gives NONE to PUSH, then PRESS, then PRESS, so isTrig is
		/// true only on the first of them.
		/// </summary>
		private KeyState onKey_(KeyState current_key)
		{
			switch (current_key)
			{
				case KeyState.KEY_NONE: return KeyState.KEY_PUSH;
				case KeyState.KEY_PUSH: return KeyState.KEY_PRESS;
				case KeyState.KEY_PRESS: return KeyState.KEY_PRESS;
				// Pressing again on the very frame after a release goes straight to PUSH, so a
				// quick re-tap still triggers.
				case KeyState.KEY_RELEASE: return KeyState.KEY_PUSH;
				default: return KeyState.KEY_NONE;
			}
		}

		private KeyState offKey_(KeyState current_key)
		{
			switch (current_key)
			{
				case KeyState.KEY_NONE: return KeyState.KEY_NONE;
				// A one-frame tap still reports RELEASE on the next frame, even though it never
				// reached PRESS.
				case KeyState.KEY_PUSH: return KeyState.KEY_RELEASE;
				case KeyState.KEY_PRESS: return KeyState.KEY_RELEASE;
				case KeyState.KEY_RELEASE: return KeyState.KEY_NONE;
				default: return KeyState.KEY_NONE;
			}
		}
	}
}
