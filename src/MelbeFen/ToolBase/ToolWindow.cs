/*
 * Base for IMGUI tool windows: after initialize assigns an id, OnGUI draws the window each GUI
 * pass and runs the subclass's calcWindow inside it. Subclasses lay out controls through
 * addInputBox_ and addGUIRect_, which grow a bounding rectangle that applyGUIRect_ turns into the
 * window size after clearGUIRect_ has reset it. The window position can be written to and read
 * back from binary records keyed by window name.
 */
using System;
using UnityEngine;

namespace MelbeFen.ToolBase
{
	/// <summary>
	/// ツール用ウィンドウ
	/// </summary>
	public abstract class ToolWindow : MonoBehaviour
	{
		/// <summary>
		/// 開始
		/// </summary>
		void Start()
		{
		}

		/// <summary>
		/// 更新
		/// </summary>
		void Update()
		{
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void initialize()
		{
			// Ids come from a shared static counter, so each initialized window gets its own id
			// for GUI.Window; before initialize the id is -1.
			mWindowId = sWindowId++;
			LogWindow.AddLog(getName(), "Window create.");
		}

		/// <summary>
		/// GUI描画
		/// </summary>
		void OnGUI()
		{
			// GUI.Window returns the rect after any drag, so storing it keeps the moved position.
			mWindowRect = GUI.Window(mWindowId, mWindowRect, DoWindow, getName());
		}

		/// <summary>
		/// 名称の取得
		/// </summary>
		/// <returns>名称</returns>
		public abstract string getName();

		private void DoWindow(int windowID)
		{
			calcWindow();
		}

		/// <summary>
		/// ウィンドウ処理
		/// </summary>
		public virtual void calcWindow()
		{
		}

		/// <summary>
		/// この画面にフォーカスがあるかどうか
		/// </summary>
		public bool isFocus()
		{
			return mWindowRect.Contains(Controller.Mouse.MousePosScreen);
		}

		/// <summary>
		/// 座標の取得
		/// </summary>
		public Vector2 getWindowPos()
		{
			return mWindowRect.position;
		}

		/// <summary>
		/// 文章表示
		/// </summary>
		/// <param name="msg">文章</param>
		public void printLog(object msg)
		{
			LogWindow.AddLog(getName(), msg.ToString());
		}

		/// <summary>
		/// ウィンドウ情報の保存
		/// </summary>
		/// <param name="data">保存先</param>
		public void saveWindowInfo(ref File.BinaryData data)
		{
			data.writeUnSigned1byte((byte)DataKind.cName);
			data.writeString(getName());
			data.writeUnSigned1byte((byte)DataKind.cPosX);
			// Positions are stored as truncated thousandths: x 123.4567 is written as 123456 and
			// read back as 123.456.
			data.writeUnSigned4byte((int)(mWindowRect.position.x * 1000.0f));
			data.writeUnSigned1byte((byte)DataKind.cPosY);
			data.writeUnSigned4byte((int)(mWindowRect.position.y * 1000.0f));
			data.writeUnSigned1byte((byte)DataKind.cEnd);
		}

		/// <summary>
		/// ウィンドウ情報の読み込み
		/// </summary>
		/// <param name="path">読み込み先</param>
		public void loadWindowInfo(string path)
		{
			bool found = false;
			Vector2 pos = new Vector2();

			File.BinaryData data = new File.BinaryData(path);
			// Records are read tag by tag; positions seen before a matching name are ignored, and
			// the position is applied at the cEnd closing the first record whose name matches.
			while (data.IsEOF == false)
			{
				DataKind kind = (DataKind)data.readUnSigned1byte();
				switch (kind)
				{
				case DataKind.cEnd:
					if (found == true)
					{
						mWindowRect.position = pos;
						return;
					}
					break;
				case DataKind.cName:
					string name = data.readString();
					if (getName().Equals(name) == true)
					{
						found = true;
					}
					break;
				case DataKind.cPosX:
					float pos_x = data.readUnSigned4byte() / 1000.0f;
					if (found == true)
					{
						pos.x = pos_x;
					}
					break;
				case DataKind.cPosY:
					float pos_y = data.readUnSigned4byte() / 1000.0f;
					if (found == true)
					{
						pos.y = pos_y;
					}
					break;
				}
			}
		}

		//サイズ計算用矩形
		protected Rect getSizeCalcRect_()
		{
			return mSizeCalcRect;
		}
		protected void clearGUIRect_()
		{
			// Resetting to a zero rect at the origin makes the measured size always include (0,0).
			mSizeCalcRect.x = 0;
			mSizeCalcRect.y = 0;
			mSizeCalcRect.width = 0;
			mSizeCalcRect.height = 0;
		}
		protected void applyGUIRect_()
		{
			// Adds a 10-pixel margin: controls reaching (90,50) give a 100×60 window.
			mWindowRect.width = getSizeCalcRect_().width + 10;
			mWindowRect.height = getSizeCalcRect_().height + 10;
		}
		protected Rect addGUIRect_(Vector2 pos, Vector2 size)
		{
			Rect ret = new Rect(pos.x, pos.y, size.x, size.y);
			mSizeCalcRect = getMaxRect_(mSizeCalcRect, ret);
			return ret;
		}
		protected Rect getMaxRect_(Rect rect1, Rect rect2)
		{
			float xMin = Mathf.Min(rect1.xMin, rect2.xMin);
			float yMin = Mathf.Min(rect1.yMin, rect2.yMin);
			float xMax = Mathf.Max(rect1.xMax, rect2.xMax);
			float yMax = Mathf.Max(rect1.yMax, rect2.yMax);

			return new Rect(xMin,yMin, xMax - xMin, yMax - yMin);
		}

		/// <summary>
		/// INPUTBOXの追加
		/// </summary>
		protected bool addInputBox_<Type>(float indent, float input_size, ref Vector2 pos, ref InputBase<Type> input, ref Type value, string label, bool is_add_rect = true)
		{
			Vector2 save_pos = pos;

			// The label takes indent pixels and the input follows on the same 20-pixel row; from
			// pos (10,30) with indent 80 the input starts at x 90 and pos ends at (10,50).
			GUI.Label(is_add_rect ? addGUIRect_(pos, new Vector2(indent, 20.0f)) : new Rect(pos, new Vector2(indent, 20.0f)), label);
			pos.x += indent;

			bool ret = input.update(ref value, is_add_rect ? addGUIRect_(pos, new Vector2(input_size, 20.0f)) : new Rect(pos, new Vector2(input_size, 20.0f)));
			if (ret == true)
			{
				value = input.getValue();
			}

			pos.x = save_pos.x;
			pos.y += 20.0f;

			return ret;
		}

		/// <summary>
		/// ウィンドウID
		/// </summary>
		private int mWindowId = -1;
		/// <summary>
		/// ウィンドウサイズ
		/// </summary>
		protected Rect mWindowRect = new Rect(20, 20, 320, 240);
		//GUIサイズ計算用
		private Rect mSizeCalcRect;

		/// <summary>
		/// ウィンドウのID
		/// </summary>
		static int sWindowId = 0;

		private enum DataKind
		{
			cEnd = 0,
			cName,
			cPosX,
			cPosY,
		}
	}
}
