/*
 * Draws the main doll editor window on each GUI pass: file buttons that call DollEditor, an edit
 * toggle, and, when editing with a valid part selected, the value fields for that part at the
 * selected keyframe. Every field makes the same round trip: it is read from the current
 * MotionData, passed by ref to an input box, and written back through the matching setter only
 * when the box reports a change. The event list is edited as one text line, rebuilt from EventList
 * each pass and parsed back into it after an edit. Start must run before the edit section can
 * draw, because that section waits for mMotionInput.
 */
using UnityEngine;
using System;
using MelbeFen.Doll.Motion;

namespace MelbeFen.Doll.Tool
{
	/// <summary>
	/// ドールエディタウインドウ
	/// </summary>
	class MainWindow : MelbeFen.ToolBase.ToolWindow
	{
		/// <summary>
		/// 編集フラグ入力欄
		/// </summary>
		private MelbeFen.ToolBase.InputBase<bool> mIsEdit = new MelbeFen.ToolBase.CheckBox("編集");
		/// <summary>
		/// リピート再生フラグ入力欄
		/// </summary>
		private MelbeFen.ToolBase.InputBase<bool> mIsRepeat = new MelbeFen.ToolBase.CheckBox("繰り返す");
		/// <summary>
		/// タイムラインのラインテクスチャー
		/// </summary>
		private Texture2D mLineTexture;
		/// <summary>
		/// タイムラインの再生位置ラインテクスチャー
		/// </summary>
		private Texture2D mRedLineTexture;

		/// <summary>
		/// モーションエディタ用入力欄
		/// </summary>
		private MotionInput mMotionInput;

		/// <summary>
		/// モーションエディタの入力欄をまとめたクラス
		/// </summary>
		private class MotionInput
		{
			public MelbeFen.ToolBase.InputBase<string> Name = new MelbeFen.ToolBase.StringInputBox(16);
			public MelbeFen.ToolBase.InputBase<int> KeyFrame = new MelbeFen.ToolBase.IntInputBox(3, 0.1f);
			public MelbeFen.ToolBase.InputBase<int> Step = new MelbeFen.ToolBase.IntInputBox(5, 0.1f);
			public MelbeFen.ToolBase.InputBase<int> Skip = new MelbeFen.ToolBase.IntInputBox(3, 0.1f);
			public MelbeFen.ToolBase.InputBase<float> Angle = new MelbeFen.ToolBase.FloatInputBox(5, 0.5f);
			public MelbeFen.ToolBase.InputBase<Vector2> Offset = new MelbeFen.ToolBase.Vector2InputBox(5, 0.1f);
			public MelbeFen.ToolBase.InputBase<int> Order = new MelbeFen.ToolBase.IntInputBox(5, 0.1f);
			public MelbeFen.ToolBase.InputBase<int> Index = new MelbeFen.ToolBase.IntInputBox(5, 0.025f);
			public MelbeFen.ToolBase.InputBase<bool> IsFripX = new MelbeFen.ToolBase.CheckBox("");
			public MelbeFen.ToolBase.InputBase<bool> IsFripY = new MelbeFen.ToolBase.CheckBox("");
			public MelbeFen.ToolBase.CheckBox IsSameScale = new MelbeFen.ToolBase.CheckBox("");
			public MelbeFen.ToolBase.InputBase<Vector2> ScaleLT = new MelbeFen.ToolBase.Vector2InputBox(5, 0.01f);
			public MelbeFen.ToolBase.InputBase<Vector2> ScaleRT = new MelbeFen.ToolBase.Vector2InputBox(5, 0.01f);
			public MelbeFen.ToolBase.InputBase<Vector2> ScaleLB = new MelbeFen.ToolBase.Vector2InputBox(5, 0.01f);
			public MelbeFen.ToolBase.InputBase<Vector2> ScaleRB = new MelbeFen.ToolBase.Vector2InputBox(5, 0.01f);
			public MelbeFen.ToolBase.InputBase<bool> IsRagDoll = new MelbeFen.ToolBase.CheckBox("");
			public MelbeFen.ToolBase.InputBase<float> RagDollGravDir = new MelbeFen.ToolBase.FloatInputBox(5, 0.5f);
			public MelbeFen.ToolBase.InputBase<string> EventList = new MelbeFen.ToolBase.StringInputBox(32);

			public MotionInput(MelbeFen.ToolBase.ToolWindow parent)
			{
				Name.ParentWindow = parent;
				KeyFrame.ParentWindow = parent;
				Step.ParentWindow = parent;
				Skip.ParentWindow = parent;
				Angle.ParentWindow = parent;
				Offset.ParentWindow = parent;
				Order.ParentWindow = parent;
				Index.ParentWindow = parent;
				ScaleLT.ParentWindow = parent;
				ScaleRT.ParentWindow = parent;
				ScaleLB.ParentWindow = parent;
				ScaleRB.ParentWindow = parent;
				RagDollGravDir.ParentWindow = parent;
				EventList.ParentWindow = parent;
			}
		}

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

			mMotionInput = new MotionInput(this);
			// The 1x1 white and red images are stretched by DrawTexture into the timeline's
			// keyframe ticks and its playback line.
			mLineTexture = new Texture2D(1, 1);
			mLineTexture.SetPixel(0, 0, Color.white);
			mLineTexture.Apply();
			mRedLineTexture = new Texture2D(1, 1);
			mRedLineTexture.SetPixel(0, 0, Color.red);
			mRedLineTexture.Apply();
		}

		/// <summary>
		/// ウインドウのレイアウト管理関数
		/// </summary>
		public override void calcWindow()
		{
			// Rects are collected anew on every pass and applied at the end by applyGUIRect_.
			clearGUIRect_();

			// 左列
			Vector2 sp = new Vector2(10, 20);
			Vector2 p = sp;

			// ファイル入出力系
			{
				Rect r;

				r = addGUIRect_(p, new Vector2(48, 20));
				if( GUI.Button(r, "読込") ){
					DollEditor.instance.loadData();
				}

				p.x += r.width;
				r = addGUIRect_(p, new Vector2(48, 20));
				if( GUI.Button(r, "保存") ){
					DollEditor.instance.saveData();
				}

				p.x += r.width + 8;
				r = addGUIRect_(p, new Vector2(48, 20));
				if( GUI.Button(r, "上書") ){
					DollEditor.instance.overWriteData();
				}

				p.x += r.width + 8;

				p.x += 8;
				r = addGUIRect_(p, new Vector2(64, 20));
				if( GUI.Button(r, "単保存") ){
					DollEditor.instance.saveCurrentMotionData();
				}

				p.x += r.width + 8;
				// The checkbox works on a copy, and IsEdit is written back only when the box
				// reports a change.
				bool isEdit = DollEditor.instance.IsEdit;
				if( mIsEdit.update(ref isEdit, addGUIRect_(p, new Vector2(96, 16))) ){
					DollEditor.instance.IsEdit = isEdit;
				}

				p.y += 24;
			}

			// ドールの編集UI
			if( DollEditor.instance.IsEdit && mMotionInput != null ){
				MotionData motionData = DollEditor.instance.EditDollObject.getMotionData();
				// EditPart must be below the motion's part count, because every field below
				// indexes that part.
				if( DollEditor.instance.EditPart < motionData.getPartsNum() ){
					p.x = sp.x;
					GUI.Label(addGUIRect_(p, new Vector2(320, 24)), "Motion: [" + motionData.Name + "]");
					p.y += 24;
					bool isRepeat = DollEditor.instance.IsRepeat;
					// The return value is not checked, so IsRepeat is written back on every pass.
					mIsRepeat.update(ref isRepeat, addGUIRect_(p, new Vector2(96, 16)));
					DollEditor.instance.IsRepeat = isRepeat;

					p.x += 96;
					// The box is loaded from EditKeyFrame before it is drawn, so it always shows
					// the current keyframe.
					mMotionInput.KeyFrame.setValue(DollEditor.instance.EditKeyFrame);
					mMotionInput.KeyFrame.update(
						addGUIRect_(p, new Vector2(32, 20)));
					p.x += 36;

					// Step and skip belong to the keyframe, so these two fields are shared by all
					// parts.
					int step = motionData.getStep(DollEditor.instance.EditKeyFrame);
					if( mMotionInput.Step.update(ref step, addGUIRect_(p, new Vector2(32, 20))) ){
						motionData.setStep(step, DollEditor.instance.EditKeyFrame);
					}
					p.x += 36;

					int skip = motionData.getSkip(DollEditor.instance.EditKeyFrame);
					if( mMotionInput.Skip.update(ref skip, addGUIRect_(p, new Vector2(32, 20))) ){
						motionData.setSkip(skip, DollEditor.instance.EditKeyFrame);
					}
					p.x += 48;

					if( GUI.Button(addGUIRect_(p, new Vector2(48, 20)), "追加") ){
						// New keyframes are added through the doll object rather than directly on
						// motionData.
						DollEditor.instance.EditDollObject.addKeyFrame();
					}

					p.y += 24;

					// ステップ位置
					float lineSize = 12f;
					p.x = sp.x;
					GUI.Box(addGUIRect_(p, new Vector2(256, lineSize)), "");
					MotionData editMotion = DollEditor.instance.EditDollObject.getMotionData();
					if( editMotion.getKeyLength() > 1 ){
						// The 256-pixel bar maps steps linearly, with the last keyframe's step at
						// its right end; with a last step of 120, a keyframe at step 30 is drawn
						// at x = 64.
						float max = editMotion.getStep(editMotion.getKeyLength()-1);
						for( int i = 0, imax = editMotion.getKeyLength(); i < imax; ++i ){
							float s = editMotion.getStep(i) / max;
							GUI.DrawTexture(addGUIRect_(p + new Vector2(256 * s, 0), new Vector2(1, lineSize)), mLineTexture);
						}

						// The red line marks the doll's current MotionStep on the same scale.
						float ps = DollEditor.instance.EditDollObject.MotionStep / max;
						GUI.DrawTexture(addGUIRect_(p + new Vector2(256 * ps, 0), new Vector2(1, lineSize)), mRedLineTexture);
					}
					p.y += 20;

					// 編集パーツ情報
					p.x = sp.x;
					Parts editPart = DollEditor.instance.EditDollObject.getPart(DollEditor.instance.EditPart);
					if( editPart != null ){
						GUI.Label(addGUIRect_(p, new Vector2(128, 20)), "Part: [" + editPart.name + "]");
						p.y += 24;
					}
					p.x = sp.x;

					// 角度
					float angle = motionData.getAngle(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 64, ref p, ref mMotionInput.Angle, ref angle, "Angle", true) ){
						motionData.setAngle(angle, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// オフセット
					Vector2 offset = motionData.getOffset(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 64, ref p, ref mMotionInput.Offset, ref offset, "Offset", true) ){
						motionData.setOffset(offset, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// オーダー
					int order = motionData.getOrder(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 64, ref p, ref mMotionInput.Order, ref order, "Order", true) ){
						motionData.setOrder(order, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// インデックス
					int index = motionData.getIndex(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 64, ref p, ref mMotionInput.Index, ref index, "Index", true) ){
						// A negative index is raised to 0 before it is saved.
						if( index < 0 ){
							index = 0;
						}
						motionData.setIndex(index, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// 反転
					Vector2 frip = motionData.getFrip(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					// Each axis counts as flipped when its component is negative.
					bool isFripX = frip.x < 0;
					bool isFripY = frip.y < 0;
					bool isFripChanged = false;
					if( addInputBox_(64, 48, ref p, ref mMotionInput.IsFripX, ref isFripX, "IsFripX", true) ){
						isFripChanged = true;
					}
					if( addInputBox_(64, 48, ref p, ref mMotionInput.IsFripY, ref isFripY, "IsFripY", true) ){
						isFripChanged = true;
					}
					if( isFripChanged ){
						// Both axes are rebuilt as 1 or -1, so turning X on for (1, 1) gives (-1,
						// 1).
						Vector2 f = new Vector2((isFripX ? -1 : 1), (isFripY ? -1 : 1));
						motionData.setFrip(f, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// スケール
					GUI.Label(addGUIRect_(p, new Vector2(64, 20)), "Scale");
					p.x += 64;
					// This checkbox decides below whether an edit to one corner goes to all four
					// corners.
					mMotionInput.IsSameScale.update(addGUIRect_(p, new Vector2(48, 20)));

					p.y += 20;
					// The corner boxes form a 2x2 grid: LT and RT on the first row, LB and RB 32
					// pixels lower.
					Vector2 startp = p;
					Vector2 scale = motionData.getScaleLT(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( mMotionInput.ScaleLT.update(ref scale, addGUIRect_(p, new Vector2(36, 20))) ){
						// 変化した
						if( mMotionInput.IsSameScale.getValue() ){
							// 同時
							motionData.setScaleLT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleLB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						} else {
							// 単体
							motionData.setScaleLT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						}
					}
					p.x += 96;
					scale = motionData.getScaleRT(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( mMotionInput.ScaleRT.update(ref scale, addGUIRect_(p, new Vector2(36, 20))) ){
						// 変化した
						if( mMotionInput.IsSameScale.getValue() ){
							// 同時
							motionData.setScaleLT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleLB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						} else {
							// 単体
							motionData.setScaleRT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						}
					}
					p.x = startp.x;
					p.y += 32;
					scale = motionData.getScaleLB(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( mMotionInput.ScaleLB.update(ref scale, addGUIRect_(p, new Vector2(36, 20))) ){
						// 変化した
						if( mMotionInput.IsSameScale.getValue() ){
							// 同時
							motionData.setScaleLT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleLB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						} else {
							// 単体
							motionData.setScaleLB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						}
					}
					p.x += 96;
					scale = motionData.getScaleRB(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( mMotionInput.ScaleRB.update(ref scale, addGUIRect_(p, new Vector2(36, 20))) ){
						// 変化した
						if( mMotionInput.IsSameScale.getValue() ){
							// 同時
							motionData.setScaleLT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRT(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleLB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
							motionData.setScaleRB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						} else {
							// 単体
							motionData.setScaleRB(scale, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
						}
					}
					p.y += 24;


					p.x = sp.x;

					// レイドールフラグ
					bool isRagDoll = motionData.isRagDoll(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 48, ref p, ref mMotionInput.IsRagDoll, ref isRagDoll, "RagDoll", true) ){
						motionData.setIsRagDoll(isRagDoll, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// レイドールの角度
					float ragDollGravDir = motionData.getRagDollGravDir(DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					if( addInputBox_(64, 64, ref p, ref mMotionInput.RagDollGravDir, ref ragDollGravDir, "RagDollDir", true) ){
						motionData.setRagDollGravDir(ragDollGravDir, DollEditor.instance.EditPart, DollEditor.instance.EditKeyFrame);
					}

					// Events become one line of step:label pairs, each followed by a comma; steps
					// 10 and 20 give "10:jump,20:land,".
					string events = "";
					foreach( var d in motionData.EventList ){
						events = events + d.Step + ":" + d.Label + ",";
					}

					if( addInputBox_(64, 320, ref p, ref mMotionInput.EventList, ref events, "Event", true) ){
						// After an edit the whole list is rebuilt from the text. The trailing
						// empty piece, and any piece that is not exactly a number, a colon and a
						// non-empty label, are dropped, so a label containing ':' or ',' does not
						// survive.
						string[] ds = events.Split(new char[]{','});

						motionData.ClearEvent();

						foreach( var events_s in ds ){
							string[] dd = events_s.Split(new char[]{':'});
							if( dd.Length == 2 ){
								int eventStep = -1;
								if( Int32.TryParse(dd[0], out eventStep) ){
									string label = dd[1];
									if( label != "" ){
										motionData.AddEvent(eventStep, label);
									}
								}
							}
						}
					}
				}
			}

			// ウインドウの移動を管理する関数
			applyGUIRect_();
			// DragWindow without a rect makes the whole window draggable, and it is called after
			// the controls have been drawn.
			GUI.DragWindow();
		}
	}
}
