/*
 * Base class for editor input fields. update(ref value, rect) takes the outside value into the
 * field, draws it through calcGUI, handles left-button dragging and reports whether the user
 * changed the value, writing it back when they did. mPreValue holds the value at the end of the
 * last update, and a change is reported only when the new value differs from it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// 入力欄の基底
	/// </summary>
	public abstract class InputBase<T>
	{
		/// <summary>
		/// 所属ウィンドウ（フォーカス判定に使う）
		/// </summary>
		public ToolWindow ParentWindow { get; set; }

		/// <summary>
		/// 編集可能か。false の間は入力を受け付けない
		/// </summary>
		public bool IsEditable { get; set; } = true;

		protected T mValue;
		protected T mPreValue;
		protected Rect mRect;

		// ドラッグ中か、ドラッグ開始時の値
		private bool mIsDrag = false;
		private T mDragBaseValue;

		/// <summary>
		/// 外の値を反映して更新。この欄で値が変えられたら true を返し value に書き戻す
		/// </summary>
		public bool update(ref T value, Rect rect)
		{
			mRect = rect;
			// ドラッグ中は外からの値で上書きしない
			if (!mIsDrag && !EqualityComparer<T>.Default.Equals(value, mValue))
			{
				// setValue also resets mPreValue, so a value coming from outside is never reported
				// as a user change.
				setValue(value);
			}
			bool ret = update(rect);
			if (ret)
			{
				// The value is written back only on a user change; otherwise the caller's value is
				// left untouched.
				value = mValue;
			}
			return ret;
		}

		/// <summary>
		/// 更新。この欄で値が変えられたら true
		/// </summary>
		public virtual bool update(Rect rect)
		{
			mRect = rect;
			bool enabled = GUI.enabled;
			// The previous GUI.enabled state is saved and put back afterwards, so a read-only
			// field does not disable the controls drawn after it.
			GUI.enabled = enabled && IsEditable;
			mValue = calcGUI();
			GUI.enabled = enabled;
			// A read-only field discards anything calcGUI returned and keeps the last accepted
			// value.
			if (!IsEditable)
			{
				// 入力されても元に戻す
				setValue(mPreValue);
				return false;
			}

			// マウスの左ドラッグで値を増減する（矩形はウィンドウ内座標）
			Vector2 pos = Controller.Mouse.MousePosScreen - (ParentWindow != null ? ParentWindow.getWindowPos() : Vector2.zero);
			// A drag starts only when the button is pressed inside the field; it then continues
			// even if the mouse leaves the rectangle.
			if (Controller.Mouse.IsPushMouse(Controller.Mouse.Button.Left) && mRect.Contains(pos))
			{
				mIsDrag = true;
				mDragBaseValue = mValue;
			}
			if (mIsDrag)
			{
				if (Controller.Mouse.IsPressMouse(Controller.Mouse.Button.Left))
				{
					// The drag works from the value at drag start, using only the horizontal part
					// of the drag vector; the base dragEvent does nothing.
					dragEvent(mDragBaseValue, Controller.Mouse.GetDragVector(Controller.Mouse.Button.Left).x);
				}
				else
				{
					mIsDrag = false;
				}
			}

			// Typing "a" into an empty field reports true once, and the next frame reports false
			// because mPreValue has caught up; isEmpty can hold back a report.
			bool ret = !isEmpty() && !isEqual(mValue, mPreValue);
			mPreValue = mValue;
			return ret;
		}

		public T getValue()
		{
			return mValue;
		}

		/// <summary>
		/// 値の変更: 外からの反映（変更としては報告しない）
		/// </summary>
		public virtual void setValue(T value)
		{
			mValue = value;
			mPreValue = value;
		}

		/// <summary>
		/// 所属ウィンドウにフォーカスがあるか
		/// </summary>
		public bool isFocus()
		{
			return ParentWindow != null && ParentWindow.isFocus();
		}

		/// <summary>
		/// GUIに値を反映させる処理
		/// </summary>
		public abstract T calcGUI();

		protected virtual bool isEmpty()
		{
			return false;
		}

		protected virtual bool isEqual(T a, T b)
		{
			return EqualityComparer<T>.Default.Equals(a, b);
		}

		/// <summary>
		/// ドラッグ処理: base_value はドラッグ開始時の値、move_x はドラッグ量
		/// </summary>
		protected virtual void dragEvent(T base_value, float move_x)
		{
		}
	}
}
