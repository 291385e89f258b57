/*
 * Static mouse state tracked once per frame. Update saves the previous world and screen positions,
 * reads the new ones, and feeds each of the three buttons' down, held and up events to a
 * ClickPosInfo that records click and drag points. Initialize must run first, because Update and
 * the button queries index a list that starts empty. Drag results use world-space positions, and
 * IsEndDrag stays true only until the next Update.
 */
using UnityEngine;
using System.Collections.Generic;

using MelbeFen.Util;

namespace MelbeFen.Controller
{
	public class Mouse
	{
		public static Vector3 Position { get; set; } = Vector3.zero;
		public static Vector3 PrePosition { get; set; } = Vector3.zero;
		public static Vector3 ScreenPosition { get; set; } = Vector3.zero;
		public static Vector3 PreScreenPosition { get; set; } = Vector3.zero;

		/** 入力そのままのマウス座標を返す */
		public static Vector2 MousePos
		{
			get { return new Vector2(Input.mousePosition.x, Input.mousePosition.y); }
		}

		/** 画面空間でのマウス座標を返す */
		public static Vector2 MousePosScreen
		{
			// Flips y so the origin is at the top left. With a camera 1080 pixels high, input y
			// 100 becomes 980.
			get { return new Vector2(Input.mousePosition.x, Framework.Camera.pixelHeight - Input.mousePosition.y); }
		}

		/** ゲームワールド空間のマウス座標を返す */
		public static Vector2 MousePosGameSpace
		{
			// Converts the raw input position through the framework camera, and the Vector3 result
			// is narrowed to a Vector2.
			get { return Framework.Camera.ScreenToWorldPoint(Input.mousePosition); }
		}

		/// <summary>
		/// 移動座標
		/// </summary>
		/// <returns>The move.</returns>
		public static Vector3 Move
		{
			get { return Position - PrePosition; }
		}

		/// <summary>
		/// 画面移動座標
		/// </summary>
		/// <returns>The move.</returns>
		public static Vector3 ScreenMove
		{
			get { return ScreenPosition - PreScreenPosition; }
		}

		/// <summary>
		/// ドラッグ判定
		/// </summary>
		/// <returns><c>true</c>, if drag was ised, <c>false</c> otherwise.</returns>
		public static bool IsDrag(Button button, float threshold = 1.0f)
		{
            // False unless a push has started a drag that has not been released and the drag
            // vector has reached threshold.
            return mClickPosInfo[(int)button].isDrag(threshold);
		}

		/// <summary> 
		/// ドラッグベクトル
		/// </summary>
		/// <returns>The drag vector.</returns>
		public static Vector3 GetDragVector(Button button)
		{
			return mClickPosInfo[(int)button].getDragVector();
		}

		public static Vector3 GetPreClickPos(Button button)
		{
			return mClickPosInfo[(int)button].PreClickPos;
		}

		public static Optional<Vector3> GetDragStartPos(Button button)
		{
			return mClickPosInfo[(int)button].DragStartPos;
		}

		public static Optional<Vector3> GetDragEndPos(Button button)
		{
			return mClickPosInfo[(int)button].DragEndPos;
		}

		public static bool IsEndDrag(Button button)
		{
			return mClickPosInfo[(int)button].IsEndDrag;
		}

		/// <summary>
		/// マウスドラッグを開始したか
		/// </summary>
		/// <returns><c>true</c> if this instance is push mouse the specified button; otherwise, <c>false</c>.</returns>
		/// <param name="button">Button.</param>
		public static bool IsPushMouse(Button button)
		{
			return Input.GetMouseButtonDown((int)button);
		}

		/// <summary>
		/// マウスドラッグをすでに開始しているか
		/// </summary>
		/// <returns><c>true</c> if this instance is push mouse the specified button; otherwise, <c>false</c>.</returns>
		/// <param name="button">Button.</param>
		public static bool IsPressMouse(Button button)
		{
			return Input.GetMouseButton((int)button);
		}

		public static bool IsReleaseMouse(Button button)
		{
			return Input.GetMouseButtonUp((int)button);
		}

		public static float GetWheel()
		{
			return Input.GetAxis("Mouse ScrollWheel");
		}

		private class ClickPosInfo {
			public Vector3			PreClickPos;
			public Optional<Vector3>	DragStartPos	= new Optional<Vector3>();
			public Optional<Vector3>	DragEndPos	= new Optional<Vector3>();
			// ドラッグの判定
			private bool			mIsDrag;
			public bool			IsEndDrag;

            public bool isDrag(float threshold = 1.0f)
            {
                if (!mIsDrag) return false;
                if (getDragVector().magnitude < threshold) return false;

                return true;
            }

            public UnityEngine.Vector3 getDragVector()
            {
                // Both ends are set on the push frame, because a pushed button also counts as
                // pressed, so a new drag starts at zero length.
                return DragEndPos.Value - DragStartPos.Value;
            }

            public void push()
            {
                mIsDrag = true;
                // PreClickPos keeps the latest push position after the drag ends.
                PreClickPos = Mouse.Position;
                DragStartPos.Value = Mouse.Position;
            }

            public void press()
            {
                DragEndPos.Value = Mouse.Position;
            }

            public void release()
            {
                // A release below the default threshold raises no end-of-drag flag.
                if (isDrag())
                {
                    IsEndDrag = true;
                }
                // Cleared on every release, so isDrag stays false until the next push.
                mIsDrag = false;
            }
		}

		public enum Button
		{
			Left = 0,
			Right = 1,
			Middle = 2,	// Wheel Press
		}

		/** マウス座標の外部記録変数 */
		private static List<ClickPosInfo>	mClickPosInfo = new List<ClickPosInfo>();

		/** クラスを初期化する */
		public static void Initialize()
		{
			// One entry per Button value, matching the (int)button indexes. Calling this again
			// appends three more entries that Update never touches.
			for (var i = 0; i < 3; ++i)
			{
				mClickPosInfo.Add(new ClickPosInfo());
			}
		}

		/** 座標をアップデートする */
		public static void Update()
		{
			// Previous values are saved before the new ones are read, so Move and ScreenMove give
			// this frame's change.
			PrePosition = Position;
			PreScreenPosition = ScreenPosition;
            Position = MousePosGameSpace;
			ScreenPosition = MousePosScreen;

			for (var i = 0; i < 3; ++i)
			{
				// Reset first, so an end-of-drag flag raised by release lasts one Update.
				mClickPosInfo[i].IsEndDrag = false;

				// Order matters: push sets the start, press the end, and release may raise
				// IsEndDrag, so a full click in one frame is handled in sequence.
				if (IsPushMouse((Button)i))
				{
                    mClickPosInfo[i].push();
				}

				if (IsPressMouse((Button)i))
				{
                    mClickPosInfo[i].press();
				}

				if (IsReleaseMouse((Button)i))
				{
                    mClickPosInfo[i].release();
				}
			}
		}
	} // end class
} // end namespace
