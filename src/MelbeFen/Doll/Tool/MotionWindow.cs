/*
 * Lists the doll's motions in a scroll view, each row holding a button that sets
 * DollEditor.EditMotion and a name box that writes back to the motion's Name. The add button asks
 * the doll for a new motion.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace MelbeFen.Doll.Tool
{
	/// <summary>
	/// モーションウインドウ
	/// </summary>
	class MotionWindow : MelbeFen.ToolBase.ToolWindow
	{
		private class MotionInfo
		{
			public MelbeFen.ToolBase.InputBase<string> Name = new MelbeFen.ToolBase.StringInputBox(32);
		}
		private List<MotionInfo> mMotionInfoList = new List<MotionInfo>();

		private Vector2 mScroll = Vector2.zero;

		public override string getName()
		{
			return "ドールエディタ";
		}

		/// <summary>
		/// 起動時に一回だけ呼ばれる初期化関数
		/// </summary>
		void Start()
		{
			initialize();
		}

		/// <summary>
		/// ウインドウのレイアウト管理関数
		/// </summary>
		public override void calcWindow()
		{
			clearGUIRect_();

			// 左列
			Vector2 sp = new Vector2(10, 20);	// ウインドウの左上からの相対位置
			{
				Vector2 p = sp;
				var doll = DollEditor.instance.EditDollObject;

				// 追加ボタン
				if( GUI.Button(addGUIRect_(p, new Vector2(48, 20)), "追加") ){
					doll.addMotion();
				}
				p.y += 32;

				Rect outer = addGUIRect_(p, new Vector2(200, 256));
				// The inner height is 24 pixels per motion, so the scroll range covers every row.
				Rect inner = new Rect(p.x, p.y, 180, 24 * doll.MotionNum);

				// Boxes are kept per row index and only ever added, so each row keeps its own box
				// from pass to pass.
				while( mMotionInfoList.Count < doll.MotionNum ){
					mMotionInfoList.Add(new MotionInfo());
				}

				mScroll = GUI.BeginScrollView(outer, mScroll, inner);
				Vector2 sp2 = p;
				for( int i = 0, imax = doll.MotionNum; i < imax; ++i ){
					p.x = sp2.x;

					var motionData = doll.getMotionData(i);

					if( GUI.Button(addGUIRect_(p, new Vector2(24, 24)), "") ){
						DollEditor.instance.EditMotion = i;
					}
					p.x += 24;
					string name = motionData.Name;
					var ib = mMotionInfoList[i].Name;
					// A name can be edited when the motion has no path, or when its path contains
					// no "..".
					if( motionData.Path == null ){
						ib.IsEditable = true;
					} else {
						ib.IsEditable = motionData.Path.IndexOf("..") < 0;
					}
					if( addInputBox_(0, 160, ref p, ref ib, ref name, "", false) ){
						motionData.Name = name;
					}
				}
				GUI.EndScrollView();
			}

			// ウインドウの移動を管理する関数
			applyGUIRect_();
			GUI.DragWindow();
		}
	}
}
