/*
 * Lists the doll's parts in a scroll view, one 64-pixel row each, with a texture button that
 * selects the part for editing and fields for name, parent, texture path and two flags. Edits go
 * straight onto the Parts object, and parent names are resolved through the doll's part lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

namespace MelbeFen.Doll.Tool
{
	/// <summary>
	/// パーツウインドウ
	/// </summary>
	class PartsWindow : MelbeFen.ToolBase.ToolWindow
	{
		private class PartsInfo
		{
			public MelbeFen.ToolBase.InputBase<string> Name = new MelbeFen.ToolBase.StringInputBox(32);
			public MelbeFen.ToolBase.InputBase<string> Parent = new MelbeFen.ToolBase.StringInputBox(32);
			public MelbeFen.ToolBase.InputBase<string> TexturePath = new MelbeFen.ToolBase.StringInputBox(256);
			public MelbeFen.ToolBase.InputBase<bool> IsBaseDoll = new MelbeFen.ToolBase.CheckBox("");
			public MelbeFen.ToolBase.InputBase<bool> IsApplyParentScale = new MelbeFen.ToolBase.CheckBox("");
		}
		private List<PartsInfo> mPartsInfoList = new List<PartsInfo>();

		private Vector2 mScroll = Vector2.zero;

		private Texture2D mEmptyTexture;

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
			mEmptyTexture = new Texture2D(1, 1);
			mEmptyTexture.SetPixel(0, 0, Color.red);
			mEmptyTexture.Apply();
		}

		/// <summary>
		/// ウインドウのレイアウト管理関数
		/// </summary>
		public override void calcWindow()
		{
			clearGUIRect_();

			// 左列
			Vector2 sp = new Vector2(10, 20);
			{
				Vector2 p = sp;
				var doll = DollEditor.instance.EditDollObject;

				// 追加ボタン
				if( GUI.Button(addGUIRect_(p, new Vector2(48, 20)), "追加") ){
					// Adding a part runs in a fixed sequence: create and name it, give the motion
					// data a matching slot, then refresh the name dictionary and the processing
					// list. The name uses the count after adding, so a doll with 3 parts gets
					// "Parts_4".
					doll.addParts().name = "Parts_" + doll.getPartsNum();
					doll.addPartsToMotionData();
					doll.updatePartsDictionary();
					doll.updatePartsProcessList();
				}
				p.y += 32;

				Rect outer = addGUIRect_(p, new Vector2(320, 256));
				Rect inner = new Rect(p.x, p.y, 256, 64 * doll.getPartsNum());

				while( mPartsInfoList.Count < doll.getPartsNum() ){
					mPartsInfoList.Add(new PartsInfo());
				}

				mScroll = GUI.BeginScrollView(outer, mScroll, inner);
				for( int i = 0, imax = doll.getPartsNum(); i < imax; ++i ){
					var bp = p;

					// テクスチャー
					Parts part = doll.getPart(i);
					// A part without a texture shows the red 1x1 image.
					if( GUI.Button(new Rect(p, Vector2.one * 48), (part.Texture == null ? mEmptyTexture : part.Texture.getImage(0f))) ){
						DollEditor.instance.EditPart = i;
					}
					p.x += 50;

					// 名前
					string name = part.name;
					var ib = mPartsInfoList[i].Name;
					if( addInputBox_(0, 64, ref p, ref ib, ref name, "", false) ){
						part.name = name;
						// Renaming refreshes the doll's name dictionary so later lookups find the
						// new name.
						doll.updatePartsDictionary();
					}

					// 親
					string parentName = (part.Parent != null ? part.Parent.name : "");
					var ibp = mPartsInfoList[i].Parent;
					if( addInputBox_(48, 64, ref p, ref ibp, ref parentName, "Parent", false) ){
						// An empty parent name clears the parent only while the box has focus; a
						// name with no matching part leaves the parent unchanged.
						if( parentName == "" ){
							if( ibp.isFocus() ){
								part.Parent = null;
							}
						} else {
							int parentIndex = doll.searchPartIndex(parentName);
							if( parentIndex >= 0 ){
								part.Parent = doll.getPart(parentIndex);
							}
						}
					}

					// テクスチャパス
					string texturePath = (part.Texture != null ? part.Texture.Path : "");
					var ibt = mPartsInfoList[i].TexturePath;
					if( addInputBox_(48, 192, ref p, ref ibt, ref texturePath, "Tex", false) ){
						// The texture is looked up only while the box has focus.
						if( ibt.isFocus() ){
							part.Texture = doll.searchTexture(texturePath);
						}
					}


					// The flag boxes go back to the row's top and start at x = 192, to the right
					// of the text fields.
					p = bp;
					p.x = 192;
					bool isBaseDoll = part.IsBaseDoll;
					var ibb = mPartsInfoList[i].IsBaseDoll;
					if( addInputBox_(64, 64, ref p, ref ibb, ref isBaseDoll, "素体", false) ){
						part.IsBaseDoll = isBaseDoll;
					}

					bool isApplyParentScale = part.IsApplyParentScale;
					var ibs = mPartsInfoList[i].IsApplyParentScale;
					if( addInputBox_(64, 64, ref p, ref ibs, ref isApplyParentScale, "スケール追従", false) ){
						part.IsApplyParentScale = isApplyParentScale;
					}
					p = bp;
					p.y += 64;
				}
				GUI.EndScrollView();
			}

			// ウインドウの移動を管理する関数
			applyGUIRect_();
			GUI.DragWindow();
		}
	}
}
