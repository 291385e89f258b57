/*
 * Drives a jointed, part-based character. It loads the character's textures, parts, parent links
 * and motions from a node-tree file or from older text and binary files, and writes the same node
 * tree back out. Each frame, Update first applies any reserved motion change, then works out frame
 * skipping, moves the object, runs every part through three ordered passes, and finally advances
 * the motion. A motion change is two steps: changeMotion only records a reservation, and the next
 * Update turns it into a timed blend whose countdown motionChangeProcess_ consumes. Drawing depth
 * comes from a slot in a static list that every instance shares, taken in Start and given back in
 * OnDestroy.
 */
using UnityEngine;

using System;
using System.IO;
using System.Text;

using System.Collections.Generic;


namespace MelbeFen.Doll
{
	using MelbeFen.Collision;
	using MelbeFen.Doll.Motion;
	using MelbeFen.File;
	using MelbeFen.Graphics;
	using MelbeFen.Debug;
	using MelbeFen.Object;

	//---------------------------------------------------------------
	///	人型オブジェクト
	//---------------------------------------------------------------
	public class DollObject : CommonObject
	{
		//---------------------------------------------------------------
		// 定数・列挙型
		//---------------------------------------------------------------

		// 情報項目の種類
		private enum BaseKind
		{
			/// <summary>
			/// Item ids read as single bytes from the legacy base-data file by loadBaseData_; the
			/// value 255 ends the item stream.
			/// </summary>
			cPartsNum			= 0,
			cHPMax				= 1,
			cMaskSprite			= 2,
			cDrawInterplation	= 3,
			cDollScale			= 4,
			cEnd				= 255
		}

		// パーツの種類
		private enum PartKind
		{
			/// <summary>
			/// Item ids read from the legacy part-data file by loadPartData_; every id except 255
			/// is followed by a part number byte and then its own payload.
			/// </summary>
			cParent				= 0,
			cSprite				= 1,
			cIsBaseDoll			= 2,
			cParentOffsetRate	= 3,
			cIsApplyParentScale	= 4,
			cEnd				= 255
		}

		//---------------------------------------------------------------
		// プロパティ
		//---------------------------------------------------------------

		/// <summary>
		/// 人物名
		/// </summary>
		public string DollName { get; protected set; } = "NoName";

		/// <summary>
		/// 人型の表示順序
		/// </summary>
		public int DollOrder { get; protected set; }

		/// <summary>
		/// 反転フラグ
		/// </summary>	
		public int Frip { get; set; } = 1;

		/// <summary>
		/// スキップ間隔(強制)
		/// </summary>	
		public int ForceSkipInterval { get; set; } = -1;

		/// <summary>
		/// 強制アップデートフレーム予約フラグ
		/// </summary>
		public bool IsReservedForceUpdateFrame { get; private set; }

		/// <summary>
		/// 編集中フラグ
		/// </summary>
		public bool IsEdit { get; set; }

		/// <summary>
		/// 繰り返し再生オプション
		/// </summary>
		public bool IsRepeat { get; set; } = true;

		/// <summary>
		/// アニメーション駆動
		/// </summary>
		public bool IsAnimDriven { get; private set; }

		/// <summary>
		/// 現在のモーション番号
		/// </summary>
		public int MotionIndex { get; private set; }

		/// <summary>
		/// 現在のキーフレーム番号
		/// </summary>
		public int KeyFrameIndex { get; private set; }

		/// <summary>
		/// 現在のモーションステップ
		/// </summary>
		public float MotionStep { get; private set; }

		/// <summary>
		/// 現在のモーションのイベント名リスト
		/// </summary>
		public List<string> CurrentMotionEvent { get; private set; }

		/// <summary>
		/// 現在のモーション名
		/// </summary>
		public string CurrentMotionName { get { return mMotionList[MotionIndex].Name; } }

		/// <summary>
		/// 現在のモーションのキー数
		/// </summary>
		public int CurrentKeyFrameLength { get { return mMotionList[MotionIndex].getKeyLength(); } }

		/// <summary>
		/// モーション数
		/// </summary>
		public int MotionNum { get { return mMotionList.Count; } }

		/// <summary>
		/// モーション変更中フラグ
		/// </summary>
		public bool IsChangingMotion { get { return mChangeMotionCounter > 0; } }

		/// <summary>
		/// メイン当たり判定
		/// </summary>
		public CollisionBase MainCollision { get; protected set; }

		/// <summary>
		/// メインのCharaPoint
		/// </summary>
		public CharaPoint MainCharaPoint { get; protected set; }

		/// <summary>
		/// 人物オフセットのCharaPoint対するオフセット位置
		/// </summary>
		public Vector3 CharaPointOffset { get; protected set; } = Vector3.zero;

		/// <summary>
		/// CharaPointの位置を追従するかのフラグ
		/// </summary>
		public bool IsFollowPhysPoint { get; set; } = true;

		/// <summary>
		/// 表示スキップフラグ
		/// </summary>
		public bool IsFrameSkip { get; private set; }

		/// <summary>
		/// キーフレームフラグ
		/// </summary>
		public bool IsKeyFrame { get; private set; }

		/// <summary>
		/// モーション終了フラグ
		/// </summary>
		public bool IsEndMotion { get; private set; }

		/// <summary>
		/// 空中フラグ
		/// </summary>
		public bool IsAir { get { return MainCharaPoint.IsAir; } }

		/// <summary>
		/// パーツ数
		/// </summary>
		public int getPartsNum() { return mPartsList.Count; }

		//---------------------------------------------------------------
		// メソッド
		//---------------------------------------------------------------

		// タイプ登録
		public static void Regist(string key, Type type)
		{
			// A later registration under the same key replaces the earlier type.
			sTypeTable[key] = type;
		}

		// クリエイト
		public static GameObject Create(string key)
		{
			Type type = null;
			// An unknown key makes no GameObject and returns null; otherwise the new object
			// carries only the registered component.
			if (sTypeTable.TryGetValue(key, out type))
			{
				GameObject obj = new GameObject();
				obj.AddComponent(type);
				return obj;
			}
			return null;
		}

		// template dataを再更新（モーションデータ再読み込み時対策）
		public void updateTemplateData()
		{
			// Swaps the template for the motion in the list whose Path matches it; when several
			// match, the last one wins, and with no match the old template stays.
			if (mTemplateData == null)
			{
				return;
			}

			foreach (MotionData mot in mMotionList)
			{
				if (mot.Path == mTemplateData.Path)
				{
					mTemplateData = mot;
				}
			}
		}

		// モーションの存在チェック
		public bool isExistMotion(string key)
		{
			return mMotionDictionary.ContainsKey(key);
		}

		// モーションが有効かどうか判定
		public bool isValidMotion(int mot_idx)
		{
			// Checks the range first, so a negative or too-large index returns false instead of
			// throwing from the list indexer.
			return (0 <= mot_idx && mot_idx < MotionNum && mMotionList[mot_idx].isValid());
		}

		// モーション名からモーション番号を取得
		public int getMotionIndex(string mot_name)
		{
			int result = -1;
			// A missing name gives -1, the same value isValidMotion rejects.
			return mMotionDictionary.TryGetValue(mot_name, out result) ? result : -1;
		}

		// キーの個数
		public int getKeyFrameLength(int mot_idx)
		{
			return mMotionList[mot_idx].getKeyLength();
		}

		// スキップ間隔無視で一度だけアップデートを行う
		public void reservedForceUpdateFrame()
		{
			// Update reads and clears this flag, so one call un-skips exactly one frame.
			IsReservedForceUpdateFrame = true;
		}

		// アニメーション駆動を行う
		public void setAnimDriven(int base_idx)
		{
			IsAnimDriven = true;
			// moveProcess_ indexes the part list with this value without checking it, so it must
			// be a valid part index while anim driving is on and not editing.
			mAnimDrivenBaseIdx = base_idx;
		}

		// アニメーション駆動を解除する
		public void resetAnimDriven()
		{
			IsAnimDriven = false;
			mAnimDrivenBaseIdx = -1;
		}

		// パーツの座標
		public Vector2 getPartPos(int idx)
		{
			return mPartsList[idx].Position;
		}

		// パーツの角度
		public float getPartAngle(int idx)
		{
			return mPartsList[idx].Angle;
		}

		// パーツの差分データの位置を取得する
		public int getPartIndex(int idx)
		{
			return mPartsList[idx].Index.Value;
		}

		// 部品追加
		public Parts addParts()
		{
			// The new part is appended to the part list only; it goes into neither the name
			// dictionary nor the process list until updatePartsDictionary and
			// updatePartsProcessList run.
			Parts parts = UnityEngine.Object.Instantiate(PrefabCache.load("MelbeFen/Prefabs/Parts")).AddComponent<Parts>();
			parts.Root = gameObject.GetComponent<DollObject>();
			mPartsList.Add(parts);
			return parts;
		}

		// 人型データの読み込み
		public void loadRawData(RawData data)
		{
			// 配下のノード分ロード
			foreach (RawData.Node topnode in data.getNode())
			{
				// Top nodes are handled in file order, and later sections build paths from
				// DollName, so CharaInfo must come before ImageList and MotionList for the paths
				// to resolve.
				string name = topnode.Name;

				// キャラクターの情報読み込み
				if (name == "CharaInfo")
				{
					foreach (RawData.Node node in topnode.getChild())
					{
						name = node.Name;

						if (name == "Name")
						{
							DollName = node.getValue<string>();
						}
					}
				}
				// 画像パスの取得
				else if (name == "ImageList")
				{
					// The texture list and its absolute-path flags are cleared together because
					// they are parallel lists that share positions.
					mTextureList.Clear();
					mAbsoluteTexture.Clear();

					foreach (RawData.Node node in topnode.getChild())
					{
						name = node.Name;

						if (name == "ImageInfo")
						{
							// An entry whose Index stays at -1 or below is skipped entirely; any
							// other Index value only lets the entry in, and the texture's real
							// slot is its append position.
							int idx = -1;    // ファイルindex
							string path = "";          // ファイルパス
							int count = 0;             // 分割数

							Vector2 center = Vector2.zero; // 中心点

							foreach (RawData.Node info in node.getChild())
							{
								name = info.Name;

								if (name == "Index")
								{
									idx = info.getValue<int>();
								}
								else if (name == "Path")
								{
									path = info.getValue<string>();
								}
								else if (name == "Count")
								{
									count = info.getValue<int>();
								}
								else if (name == "Center")
								{
									center = info.getValue<Vector2>();
								}
							}

							// テクスチャパス
							if (idx >= 0)
							{
								// テクスチャを読み込む
								if (!path.StartsWith("data/"))
								{
									// A relative path is rooted in the doll folder, for example
									// "body.png" for doll "Sample" becomes
									// "data/Doll/Sample/body.png"; doubled slashes from a leading
									// "/" are collapsed.
									path = ("data/Doll/" + this.DollName + "/" + path);
									path = path.Replace("//", "/");
									// Records whether the path came in as given, so saveRawData
									// knows to strip the doll folder prefix again.
									mAbsoluteTexture.Add(false);
								}
								else
								{
									mAbsoluteTexture.Add(true);
								}

								MelbeFen.Graphics.AnimationTexture texture = new MelbeFen.Graphics.AnimationTexture(path, count, center);

								if (!texture.IsValid)
								{
									Logger.AddLog("System", "Load Failed. " + path);
								}

								// Textures that fail to load are still appended, which keeps later
								// Sprite indices lined up with entry order.
								mTextureList.Add(texture);
							}
						}
					}
				}
				// パーツの情報を取得
				else if (name == "PartsList")
				{
					foreach (RawData.Node node in topnode.getChild())
					{
						name = node.Name;

						// 部品数を取得
						if (name == "Count")
						{
							int parts_num = node.getValue<int>();

							// 設定済みの部品の削除
							foreach (Parts p in mPartsList)
							{
								// Existing part objects are destroyed right away so they are gone
								// before the new set is created.
								DestroyImmediate(p.gameObject);
							}
							mPartsList.Clear();

							// 子を作成
							for (int i = 0; i < parts_num; ++i)
							{
								addParts();
							}
							// パーツ辞書の再構築
							{
								if (mPartsDictionary != null)
								{
									mPartsDictionary.Clear();
								}
								// The dictionary is built only here, so a Count node must come
								// before every PartInfo that has a Name.
								mPartsDictionary = new Dictionary<string, Parts>(parts_num);
							}
						}
						// 部品
						else if (name == "PartInfo")
						{
							Parts p = null;

							foreach (RawData.Node info in node.getChild())
							{
								name = info.Name;

								// 部品番号
								if (name == "Index")
								{
									int idx = info.getValue<int>();
									// Index must be the first child of a PartInfo, because Name,
									// Sprite and the other fields write to the part it selects.
									p = mPartsList[idx];
								}
								// 部品名称
								else if (name == "Name")
								{
									// Dictionary.Add throws on a second part with the same name,
									// which stops the rest of the load.
									p.name = info.getValue<string>();

									// パーツ辞書に登録
									mPartsDictionary.Add(p.name, p);
								}
								// テクスチャ番号
								else if (name == "Sprite")
								{
									int idx = info.getValue<int>();
									if (idx < 0)
									{
										continue;
									}

									// The sprite number is a position in the texture list, meaning
									// the order of accepted ImageInfo entries; a negative number
									// leaves the part without a texture.
									p.Texture = mTextureList[idx];
								}
								// 親用オフセット度合い
								else if (name == "ParentOffsetRate")
								{
									p.ParentOffsetRate = info.getValue<float>();
								}
								// 親用スケール適用度合い
								else if (name == "IsApplyParentScale")
								{
									p.IsApplyParentScale = info.getValue<bool>();
								}
								// 基本人物フラグ
								else if (name == "IsBaseDoll")
								{
									p.IsBaseDoll = info.getValue<bool>();
								}
							}
						}
					}

					// 親子情報を取得
					foreach (RawData.Node node in topnode.getChild())
					{
						// Parent links are resolved in a second pass over the same nodes so that a
						// part can name a parent that is defined after it.
						name = node.Name;

						if (name == "PartInfo")
						{
							// 親子情報を持つものを取得
							Parts child_parts = null;
							foreach (RawData.Node info in node.getChild())
							{
								name = info.Name;

								// 部品番号
								if (name == "Index")
								{
									int idx = info.getValue<int>();
									child_parts = mPartsList[idx];
								}
								// 親部品名称
								else if (name == "Parent")
								{
									// 親情報の文字列を取得
									string parent_name = info.getValue<string>();

									// 同じ文字列のパーツを探す
									foreach (Parts p in mPartsList)
									{
										// Looks the parent up by GameObject name and takes the
										// first match; a name that matches nothing leaves Parent
										// unchanged.
										if (p.name == parent_name)
										{
											child_parts.Parent = p;
											break;
										}
									}
								}
							}
						}
					}

				}
				// モーションの子を探す
				else if (name == "MotionList")
				{
					// Loading a MotionList replaces every motion and index that were loaded
					// before.
					mMotionList.Clear();
					mMotionDictionary.Clear();

					foreach (RawData.Node node in topnode.getChild())
					{
						name = node.Name;

						// TemplateData must come before the Path nodes, because each non-template
						// motion reads mTemplateData as it stands when it loads.
						if (name == "TemplateData")
						{
							// テンプレートデータパス作成
							string tmot_path = "data/Doll/" + DollName + "/" + node.getValue<string>();
							tmot_path = tmot_path.Replace("//", "/");

							// ファイル読み込み
							RawData file = new RawData();
							file.load(tmot_path);

							// モーション作成
							MotionData mot = new MotionData();
							mot.loadRawData(file, this, null);

							// テンプレートデータに登録
							mTemplateData = mot;
						}
						else if (name == "Path")
						{
							// データパス作成
							string mot_path = "data/Doll/" + DollName + "/" + node.getValue<string>();
							mot_path = mot_path.Replace("//", "/");

							// ファイル読み込み
							RawData file = new RawData();
							file.load(mot_path);

							// モーション作成
							MotionData mot = new MotionData();
							// Any path containing ".tmot" is loaded without a template, the same
							// way the template itself is loaded.
							if (mot_path.IndexOf(".tmot") >= 0)
							{
								mot.loadRawData(file, this, null);
							}
							else
							{
								mot.loadRawData(file, this, mTemplateData);
							}

							// モーション登録
							mMotionDictionary[mot.Name] = mMotionList.Count;
							mMotionList.Add(mot);
						}
					}
				}
			}
		}

		// 人型データの保存
		public void saveRawData(string path)
		{
			// Writes the same four sections loadRawData reads, in an order that lets it read them
			// back: name first, then images, parts and motions.
			RawData data = new RawData();
			RawData.Node character_data = new RawData.Node("CharaInfo");
			character_data.addChild("Name", DollName);

			// 読み込んだデータに追記
			data.addNode(character_data);

			// 画像情報保存
			{
				RawData.Node texture_info = new RawData.Node("ImageList");
				int idx = 0;
				foreach (MelbeFen.Graphics.AnimationTexture texture in mTextureList)
				{
					RawData.Node image_info = new RawData.Node("ImageInfo");

					// Index is written as the list position, which is also what loadRawData uses
					// as the texture slot.
					image_info.addChild("Index", idx);

					// 絶対パス形式で記録されていたら素直に登録
					string texture_path = texture.Path.Replace("//", "/");

					if (!mAbsoluteTexture[idx])
					{
						// Relative entries get the folder prefix removed, for example
						// "data/Doll/Sample/body.png" is written as "body.png".
						texture_path = texture_path.Replace("data/Doll/" + DollName + "/", "");
					}

					image_info.addChild("Path", texture_path);

					image_info.addChild("Count", texture.Count);

					image_info.addChild("Center", texture.Center);

					texture_info.addChild(image_info);

					++idx;
				}
				data.addNode(texture_info);
			}

			// 部品情報保存
			RawData.Node parts_info = new RawData.Node("PartsList");
			{
				parts_info.addChild("Count", mPartsList.Count);
				{
					int idx = 0;
					foreach (Parts parts in mPartsList)
					{
						RawData.Node one_part_info = new RawData.Node("PartInfo");

						one_part_info.addChild("Index", idx);

						one_part_info.addChild("Name", parts.name);

						// Finds the part's texture by a linear scan of the texture list; when it
						// appears more than once the last position wins, and -1 means no texture.
						int sprite_idx = -1;
						{
							int seek_idx = 0;
							foreach (MelbeFen.Graphics.AnimationTexture texture in mTextureList)
							{
								if (texture == parts.Texture) { sprite_idx = seek_idx; }
								++seek_idx;
							}
						}
						one_part_info.addChild("Sprite", sprite_idx);

						// Parent, offset rate and parent-scale flags are written only for parts
						// that have a parent, using Unity's object truth test.
						if (parts.Parent)
						{
							one_part_info.addChild("Parent", parts.Parent.name);
							one_part_info.addChild("ParentOffsetRate", parts.ParentOffsetRate);
							one_part_info.addChild("IsApplyParentScale", parts.IsApplyParentScale);
						}

						one_part_info.addChild("IsBaseDoll", parts.IsBaseDoll);

						parts_info.addChild(one_part_info);

						++idx;
					}
					data.addNode(parts_info);

					// モーション情報保存
					RawData.Node motion_info = new RawData.Node("MotionList");
					{
						// Motion files go next to the output file, and a "Motion" subfolder is
						// created for newly made motions.
						string base_path = Path.GetDirectoryName(path);
						string template_path = "/Motion";

						// パスがなかったら作成
						if (!Directory.Exists(base_path + template_path))
						{
							Directory.CreateDirectory(base_path + template_path);
						}

						// テンプレートデータがあったら
						if (mTemplateData != null)
						{
							// The template is saved as "<name>.tmot" beside the output file, and
							// its relative path is listed first, which is the order loading needs.
							string template_local_path = "/" + mTemplateData.Name + ".tmot";
							mTemplateData.saveRawData(base_path + template_local_path, this, null);
							motion_info.addChild("TemplateData", template_local_path);
						}

						foreach (MotionData mot in mMotionList)
						{
							// モーションをファイルに保存
							string motion_full_path = "";

							// A motion named like the template is listed under the template's
							// .tmot path and is not saved again.
							if (mTemplateData != null && mTemplateData.Name == mot.Name)
							{
								motion_full_path = "/" + mTemplateData.Name + ".tmot";
							}
							else
							{
								if (mot.Path != null)
								{
									// アセットロードのもの
									motion_full_path = (mot.Path.Replace("data/Doll/" + DollName, ""));
								}
								else
								{
									// 新規に作成されたもの
									motion_full_path = (template_path + "/" + mot.Name + ".mot");
								}

								// Paths containing ".." are not written, but they are still listed
								// in the MotionList.
								if (motion_full_path.IndexOf("..") < 0)
								{
									mot.saveRawData(base_path + motion_full_path, this, mTemplateData);
								}
							}

							// キャラデータのモーションリストに登録
							motion_info.addChild("Path", motion_full_path);
						}
						data.addNode(motion_info);

						// The character file is written only after all motion files have been
						// saved.
						data.save(path);
					}
				}
			}
		}

		// 旧形式
		public void loadDoll(string doll_name)
		{
			// DollName is set first because every path below, and inside loadRawData, is built
			// from it.
			DollName = doll_name;

			// 人型オブジェクトの追加
			if (System.IO.File.Exists(("data/Doll/" + DollName + "/chara.dat")))
			{
				// When the node-tree file exists it alone is read and initDoll does the setup;
				// otherwise the legacy files are read in dependency order, textures before parts,
				// and the template before motions.
				RawData data = new RawData();
				data.load(("data/Doll/" + DollName + "/chara.dat"));

				loadRawData(data);
				// 人型の初期化
				initDoll();
			}
			// ↓昔の形式
			else
			{
				// 画像の読み込み
				loadImages_(("data/Doll/" + DollName + "/image.dat"));

				// 人型の基本データ読み込み
				loadBaseData_(("data/Doll/" + DollName + "/chrbase.dat"));

				// 人型のパーツデータ読み込み
				loadPartData_(("data/Doll/" + DollName + "/chrpart.dat"));

				// テンプレートデータ読み込み
				loadTemplateData_(("data/Doll/" + DollName + "/template"));

				// 人型のモーションデータ読み込み
				loadMotionData_(("data/Doll/" + DollName + "/motion.dat"), mTemplateData);

				// 人型の処理リスト更新
				setupProcessList_();

				// first frame
				foreach (Parts p in mProcessList) { p.updateStatus(true); }
				// Runs the same three passes as initDoll so the parts have valid status and
				// positions before the first Update.
				foreach (Parts p in mProcessList) { p.postUpdateStatus(); }
				foreach (Parts p in mProcessList) { p.updatePosition(); }
			}

			// レイヤの変更
			foreach (Parts p in mProcessList)
			{
				// The parts take the layer that Start assigns to the doll itself.
				p.gameObject.layer = (int)Layer.LayerId.Character;
			}
		}

		// 人型初期化
		public void initDoll()
		{
			// Resets playback to motion 0, key 0, then rebuilds the process list and runs one full
			// pass so the parts show their starting pose.
			MotionStep = 0;
			MotionIndex = 0;
			KeyFrameIndex = 0;

			// run process
			setupProcessList_();

			// initial frame
			foreach (Parts p in mProcessList) { p.updateStatus(true); }
			// Each pass finishes on every part before the next pass starts, always in parent-first
			// process order.
			foreach (Parts p in mProcessList) { p.postUpdateStatus(); }
			foreach (Parts p in mProcessList) { p.updatePosition(); }
		}

		// モーション変更
		public void changeMotion(string mot_name, int key, float step = 0, bool is_force = false)
		{
			int idx = -1;
			// An unknown name only logs a message; any pending reservation is left as it was.
			if (mMotionDictionary.TryGetValue(mot_name, out idx))
			{
				changeMotion(idx, key, step, is_force);
			}
			else
			{
				Logger.AddLog("Doll", ("モーション[" + mot_name + "]が見つかりません"));
			}
		}
		public void changeMotion(int mot, int key, float step, bool is_force = false)
		{
			// 予約済みなら強制指定時のみ上書きする
			if (!mIsReserveChangeMotion | is_force)
			{
				// The non-short-circuit test lets a forced call overwrite a pending reservation,
				// while an unforced one is ignored until Update applies and clears the current
				// reservation.
				mIsReserveChangeMotion = true;

				mReserveMotionIdx = mot;
				mReserveKeyfrmIdx = key;
				mReserveStep = step;
			}
		}
		// 人型オブジェクト専用のモーション変更
		public bool changeOtherMotion(int mot_idx, int key, float step, bool is_force = false)
		{
			// Asks for the change only when it targets another motion and no blend is running;
			// true means the request was passed on, even if a pending reservation then ignores it.
			if (this.MotionIndex != mot_idx && !this.IsChangingMotion)
			{
				changeMotion(mot_idx, key, step, is_force);
				return true;
			}
			return false;
		}

		// 人型オブジェクト専用のモーション変更
		public bool changeOtherMotion(string mot_name, int key = 0, float step = 0, bool is_force = false)
		{
			// Compares against the current motion name, so asking again for the motion already
			// playing returns false and does not restart it.
			if (this.CurrentMotionName != mot_name && !this.IsChangingMotion)
			{
				this.changeMotion(mot_name, key, step, is_force);
				return true;
			}
			return false;
		}

		// モーションデータの取得
		public MotionData getMotionData()
		{
			return mMotionList[MotionIndex];
		}

		// 指定番号のモーションデータの取得
		public MotionData getMotionData(int mot_idx)
		{
			return mMotionList[mot_idx];
		}

		// テンプレートリストの取得
		public MotionData getTemplateData()
		{
			return mTemplateData;
		}

		// オリジナルデータから新規パーツ分の要素を追加
		public void addPartsToMotionData()
		{
            foreach (MotionData data in mMotionList)
            {
                // Each motion adds the new part entries with the template as its source.
                data.addParts(mTemplateData);
            }
		}

		// 新キーフレーム追加
		public void addKeyFrame()
		{
            // Appends a key to the current motion, using the template.
            getMotionData().addKeyFrame(true, mTemplateData);
		}

		// 指定したパスのテクスチャを取得する
		public MelbeFen.Graphics.AnimationTexture searchTexture(string path)
		{
			foreach (MelbeFen.Graphics.AnimationTexture t in mTextureList)
			{
				// Compares exact path strings, so a path given with "//" or without the doll
				// folder prefix finds nothing.
				if (path == t.Path) return t;
			}
			return null;
		}

		// 描画処理順リストをパーツリストから作り直す
		public void updatePartsProcessList()
		{
			// Call this after parts are added or re-parented, because Update draws only from the
			// process list.
			setupProcessList_();
		}

		// 部品辞書のみを更新
		public void updatePartsDictionary()
		{
			if (mPartsDictionary == null)
			{
				return;
			}

			// Rebuilds the dictionary from the current part names; duplicate names keep the last
			// part, and nothing happens before a PartsList load has created the dictionary.
			mPartsDictionary.Clear();
			foreach (Parts parts in mPartsList)
			{
				mPartsDictionary[parts.name] = parts;
			}
		}

		// 新規モーション追加
		public void addMotion()
		{
			MotionData new_motion = new MotionData();
			mMotionList.Add(new_motion);
			// The number is the new list position, for example with three motions loaded the new
			// one is "New_Motion_3".
			new_motion.Name = ("New_Motion_" + (mMotionList.Count - 1).ToString());

			// キーフレームを追加
			new_motion.addKeyFrame(false, mTemplateData);
            new_motion.addKeyFrame(true, mTemplateData);

			// Adds one entry set to the new motion for each existing part, so its part count
			// matches the doll.
			foreach (Parts parts in mPartsList)
			{
                new_motion.addParts(mTemplateData);
			}

			// モーション辞書の再構築
			mMotionDictionary.Clear();
			// The whole name-to-index map is rebuilt, so if the generated name already exists it
			// now points to the new motion.
			int idx = 0;
			foreach (MotionData mot in mMotionList)
			{
				mMotionDictionary[mot.Name] = idx;
				++idx;
			}
		}

		// 部品リストから部品インスタンスを取得
		public Parts getPart(int idx) { return mPartsList[idx]; }
		/// <summary>
		/// Throws for a name that is not in the dictionary, and fails for dolls loaded from legacy
		/// files, which never create one.
		/// </summary>
		public Parts getPart(string name) { return mPartsDictionary[name]; }

		// 指定した名称のパーツリスト中のインデックスを取得する
		public int searchPartIndex(string name)
		{
			if (mPartsDictionary == null)
			{
				return -1;
			}

			Parts parts = null;

			if (mPartsDictionary.TryGetValue(name, out parts))
			{
				// The index comes from a linear search of the part list, so it stays right after
				// parts are reordered, provided the dictionary has been refreshed.
				return mPartsList.IndexOf(parts);
			}

			return -1;
		}

		// 座標へ加算
		public void addOffsetPart(int idx, Vector2 offset)
		{
			// Assigns rather than accumulates: a second call replaces the first offset; the same
			// holds for the angle and scale setters below.
			mPartsList[idx].Offset.ValueOffset = offset;
		}

		// 角度へ加算
		public void addAnglePart(int idx, float angle)
		{
			mPartsList[idx].DrawAngle.ValueOffset = angle;
		}

		// スケールへ加算
		public void addScaleLTPart(int idx, Vector2 scale)
		{
			mPartsList[idx].ScaleLT.ValueOffset = scale;
		}
		public void addScaleRTPart(int idx, Vector2 scale)
		{
			mPartsList[idx].ScaleRT.ValueOffset = scale;
		}
		public void addScaleLBPart(int idx, Vector2 scale)
		{
			mPartsList[idx].ScaleLB.ValueOffset = scale;
		}
		public void addScaleRBPart(int idx, Vector2 scale)
		{
			mPartsList[idx].ScaleRB.ValueOffset = scale;
		}

		// 表示データの差し替え
		public void setIndexPart(int idx, int index)
		{
			// Writes the forced value of the image index, the same field getPartIndex reads back
			// through Value.
			mPartsList[idx].Index.ValueForce = index;
		}

		//---------------------------------------------------------------
		// イベント時処理
		//---------------------------------------------------------------

		private static List<bool> DollIndex = new List<bool>();

		// 開始時処理
		protected override void Start()
		{
			// Builds the physics point and collision from the current position, so the transform
			// must be placed before Start runs.
			base.Start();

			// 物理点の作成
			{
				// The physics point is a separate GameObject, which OnDestroy removes along with
				// the parts.
				GameObject point_obj = new GameObject(this.name + "_CharaController");
				point_obj.transform.position = transform.position;

				MainCharaPoint = point_obj.AddComponent<CharaPoint>();
				MainCollision = new CollisionBase(transform.position, 64.0f);
				MainCollision.Parent = this.gameObject;
			}

			// レイヤの変更
			gameObject.layer = (int)Layer.LayerId.Character;

			// 人型の表示順序を決める
			DollOrder = -1;
			{
				// Scans every slot and keeps the last free one it finds; for example with slots
				// [true, false, false] DollOrder becomes 2000.
				int count = 0;
				foreach (bool item in DollIndex)
				{
					if (!item)
					{
						DollOrder = count * 1000;
					}
					count++;
				}
				// With no free slot a new one is added at the end, for example the fourth doll
				// gets 3000.
				if (DollOrder == -1)
				{
					DollOrder = DollIndex.Count * 1000;
					DollIndex.Add(true);
				}
				else
				{
					DollIndex[DollOrder / 1000] = true;
				}
			}
		}

		/// <summary>
		/// Frees the depth slot for the next doll and destroys the part and physics-point objects
		/// that were created outside this GameObject.
		/// </summary>
		protected virtual void OnDestroy()
		{
			// 削除時に表示順ロックを解除
			DollIndex[DollOrder / 1000] = false;

			// 登録したパーツを削除する
			foreach (Parts parts in mPartsList)
			{
				Destroy(parts.gameObject);
			}

			Destroy(MainCharaPoint.gameObject);
		}

		// ループ時処理
		protected override void Update()
		{
			// The order matters: parts and collision update first, then a reserved change starts
			// its blend, then skipping is decided, then movement, part passes and motion playback
			// run.
			base.Update();

			// パーツの座標計算
			foreach (Parts parts in mPartsList)
			{
				// Runs on every part in list order, whether or not it is in the process list.
				parts.updateParts();
			}

			// 当たり判定の座標更新
			{
				MainCollision.update();
			}

			// モーション変更予約があったら変更
			if (mIsReserveChangeMotion)
			{
				// Only one reservation is applied per frame; the fields are reset so a new
				// unforced changeMotion can take effect.
				changeMotionImpl_(mReserveMotionIdx, mReserveKeyfrmIdx, mReserveStep);
				mIsReserveChangeMotion = false;
				mReserveMotionIdx = -1;
				mReserveKeyfrmIdx = -1;
				mReserveStep = 0;
			}

			// フレームスキップ判定
			IsFrameSkip = (mSkipCounter != 0);

			// 予約で指定されていたら、たとえスキップ対象のフレームでも処理を行う
			if (IsReservedForceUpdateFrame)
			{
				// A reserved forced update un-skips this frame but leaves the counter running, so
				// the skip pattern keeps its timing.
				IsFrameSkip = false;
				IsReservedForceUpdateFrame = false;
			}

			{
				// With an interval of 3 the counter runs 0,1,2,0, so only frames that start at 0
				// are drawn, one frame in three.
				if (++mSkipCounter >= mSkipInterval) { mSkipCounter = 0; }

				// 絶対座標の移動などの処理
				moveProcess_();

				// 情報の更新
				foreach (Parts parts in mProcessList) { parts.updateStatus(!IsFrameSkip); }
				// All parts finish updateStatus before any postUpdateStatus, and positions come
				// last.
				foreach (Parts parts in mProcessList) { parts.postUpdateStatus(); }
				foreach (Parts parts in mProcessList) { parts.updatePosition(); }

				// モーションの変更
				motionChangeProcess_();
			}
		}

		// イベントの更新
		protected void updateEvent()
		{
			// モーション変更中はイベントは発生しない
			if (this.IsChangingMotion)
			{
				// No events are reported while a blend is counting down.
				CurrentMotionEvent = null;
				return;
			}

			// 現在のモーション
			MotionData mot = mMotionList[MotionIndex];

			if (mot.EventList.Count == 0)
			{
				// モーションにイベントがない場合は終了
				CurrentMotionEvent = null;
				return;
			}

			// 発生したイベントのリストを作っていく
			List<string> list = new List<string>();

			foreach (EventData ev in mot.EventList)
			{
				// Labels match only when their step equals MotionStep exactly as a float, so a
				// playback speed that steps past a value misses that event.
				if (ev.Step == MotionStep)
				{
					list.Add(ev.Label);
				}

				if (ev.Step > MotionStep)
				{
					// 注意：このブロックはリストをステップ順に並べる前提で書いています
					break;
				}
			}

			if (list.Count > 0)
			{
				// 発生しているイベントがあったらリストをセット
				CurrentMotionEvent = list;
			}
			else
			{
				CurrentMotionEvent = null;
			}
		}

		//---------------------------------------------------------------
		// メソッド
		//---------------------------------------------------------------

		/// <summary>
		/// 画像の読み込み
		/// </summary>
		private void loadImages_(string path)
		{
			// Each line holds frame count, center x, center y and path separated by commas; any
			// read or parse error stops the loop, keeps the textures already added and logs the
			// exception.
			FileInfo info = new FileInfo(path);
			try
			{
				using (StreamReader sr = new StreamReader(info.OpenRead(), Encoding.UTF8))
				{
					while (!sr.EndOfStream)
					{
						// カンマ区切りで分割し配列で返す
						string[] result = sr.ReadLine().Split(',');

						// 値を取得
						int end_count = int.Parse(result[0]);
						// Parsing uses the current culture, so the decimal separator depends on
						// the system settings.
						Vector2 center = new Vector2(float.Parse(result[1]), float.Parse(result[2]));
						string file_path = result[3];

						// テクスチャを読み込む
						MelbeFen.Graphics.AnimationTexture texture = new MelbeFen.Graphics.AnimationTexture(("data/Doll/" + DollName + "/" + file_path), end_count, center);

						// テクスチャを保持
						mTextureList.Add(texture);
						// Paths here already carry the doll folder prefix and are marked absolute,
						// so saveRawData writes them out in full.
						mAbsoluteTexture.Add(true);
					}
				}
			}
			catch (Exception e)
			{
				// The error goes to both the game log and the Unity console.
				Logger.AddLog("Doll", e);
				UnityEngine.Debug.Log(e);
			}
		}

		#region 旧形式サポート
		/// <summary>
		/// 基本データの読み込み
		/// </summary>
		private void loadBaseData_(string path)
		{
			// バイナリファイル読み込み
			BinaryData bin = new BinaryData(path);

			// バージョン情報を取得（読み捨て）
			bin.readUnSigned2byte();

			// ファイルのサイズ分だけ情報を取得
			int size = bin.ByteSize;
			// The loop is capped at ByteSize items rather than bytes; the 255 terminator normally
			// ends it first.
			for (int i = 0; i < size; ++i)
			{
				BaseKind kind = (BaseKind)bin.readUnSigned1byte();

				if (kind == BaseKind.cEnd) { break; }

				switch (kind)
				{
					// 部品数
					case BaseKind.cPartsNum:
						{
							int num = bin.readUnSigned1byte();
							for (int j = 0; j < num; ++j)
							{
								// Parts get generated names, for example the third is "Part_2",
								// since the legacy format stores no names.
								Parts parts = addParts();
								parts.name = ("Part_" + j.ToString());
							}
						}
						break;

					case BaseKind.cHPMax: bin.readUnSigned2byte(); break;   // HP値

					case BaseKind.cMaskSprite: bin.readUnSigned1byte(); break;   // マスク画像番号

					case BaseKind.cDrawInterplation: bin.readUnSigned1byte(); break; // 描画補正の有無

					case BaseKind.cDollScale:        // 人型の拡大率
						{
							// The stored value is a percentage, for example 150 reads as 1.5.
							float scale_rate = bin.readUnSigned2byte() / 100.0f;
						} break;

					default: break;
				}
			}
		}

		/// <summary>
		/// 親子データの読み込み
		/// </summary>
		private void loadPartData_(string path)
		{
			// バイナリファイル読み込み
			BinaryData bin = new BinaryData(path);

			// バージョン情報を取得（読み捨て）
			bin.readUnSigned2byte();

			// ファイルのサイズ分だけ情報を取得
			int size = bin.ByteSize;
			// Parts must already exist from loadBaseData_, because each item indexes the part list
			// by its part number byte.
			for (int i = 0; i < size; ++i)
			{
				// 情報項目のタイプを取得
				PartKind kind = (PartKind)bin.readUnSigned1byte();

				if (kind == PartKind.cEnd) { break; }

				// 部品を指定
				int parts_num = bin.readUnSigned1byte();
				// The part number is read before the switch, so every item kind except the
				// terminator carries it.
				Parts parts = mPartsList[parts_num];

				switch (kind)
				{
					// 親情報を登録
					case PartKind.cParent:
						{
							int parent_num = bin.readUnSigned1byte();
							parts.Parent = mPartsList[parent_num];
						}
						break;

					// スプライト情報を登録
					case PartKind.cSprite:
						{
							int tex_num = bin.readUnSigned1byte();
							parts.Texture = mTextureList[tex_num];
						}
						break;

					// 基本人物フラグ
					case PartKind.cIsBaseDoll:
						{
							parts.IsBaseDoll = (bin.readUnSigned1byte() != 0);
						}
						break;

					case PartKind.cParentOffsetRate:
						{
							// Stored in ten-thousandths, for example 5000 reads as 0.5.
							parts.ParentOffsetRate = bin.readUnSigned4byte() / 10000.0f;
						}
						break;

					case PartKind.cIsApplyParentScale:
						{
							parts.IsApplyParentScale = (bin.readUnSigned1byte() != 0);
						}
						break;

					default:
						break;
				}
			}
		}
		/// <summary>
		/// Created only when a PartsList Count node is loaded, so it stays null for dolls loaded
		/// from legacy files.
		/// </summary>
		private Dictionary<string, Parts> mPartsDictionary;
		#endregion

		// 処理リストを組み直す
		private void setupProcessList_()
		{
			// 処理リスト作成前にリストを初期化
			mProcessList.Clear();

			// The list is cleared first so that earlier entries and removed parts do not stay in
			// it.
			foreach (Parts parts in mPartsList)
			{
				setupProcessListImpl_(parts);
			}
		}

		// 処理リスト構築の実体
		private void setupProcessListImpl_(Parts parts)
		{
			// Recursing to the parent first makes every part come after its parent; siblings go in
			// reverse, for example A with children B then C gives [A, C, B]. Parent links must not
			// form a loop, since the recursion follows them with no visited check.
			if (parts.Parent != null)
			{
				Parts parent = parts.Parent;

				// 親をまず処理するようにする
				setupProcessListImpl_(parent);

				// 親の位置を取得
				int parent_idx = mProcessList.IndexOf(parent);

				// もし自分が処理リストに登録されていなかったら
				if ((mProcessList.IndexOf(parts) < 0) && (0 <= parent_idx))
				{
					// 親の直後に登録
					mProcessList.Insert((parent_idx + 1), parts);
				}
			}
			else
			{
				if (mProcessList.IndexOf(parts) < 0)
				{
					// 親がいないもののみ処理リストに登録
					mProcessList.Add(parts);
				}
			}
		}

		/// <summary>
		/// モーションの読み込み
		/// </summary>
		private void loadMotionData_(string path, MotionData template_data = null)
		{
			// Each line is a motion path relative to the doll folder; its line number becomes the
			// index in the dictionary, and a read error stops at that line.
			FileInfo info = new FileInfo(path);
			try
			{
				using (StreamReader sr = new StreamReader(info.OpenRead(), Encoding.UTF8))
				{
					int idx = 0;
					{
						while (!sr.EndOfStream)
						{
							// 1行分のパスを取得
							string mot_path = sr.ReadLine();

							// モーションを読み込む
							MotionData mot = new MotionData();
							mot.load(("data/Doll/" + DollName + "/" + mot_path), template_data);

							// モーションを保持
							mMotionList.Add(mot);
							// The counter starts at 0, so the indices match list positions only
							// when the motion list starts empty.
							mMotionDictionary[mot.Name] = idx;

							++idx;
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.AddLog("Doll", e);
				UnityEngine.Debug.Log(e);
			}
		}

		/// <summary>
		/// テンプレートモーションの読み込み
		/// </summary>
		private void loadTemplateData_(string path)
		{
			// テンプレートファイルが見つからない場合は読み込みスキップ
			if (!System.IO.File.Exists(path + ".motbase"))
			{
				// The template is optional; without the ".motbase" file mTemplateData stays as it
				// was.
				return;
			}

			// テンプレートモーションを作成
			mTemplateData = new MotionData();
			mTemplateData.load(path, null);
		}

		// 絶対座標移動などの処理
		private void moveProcess_()
		{
			// アニメーション駆動系の処理
			if (IsAnimDriven && !IsEdit)
			{
				// 移動量の基準値を算出、なければ算出しない
				mPartsList[mAnimDrivenBaseIdx].Offset.ValueView.x = 0;
				// The base part's x offset is cleared in the view because its animated x motion is
				// turned into real movement below; on key 0 the previous frame's value is used
				// again.
				if (KeyFrameIndex != 0)
				{
					MotionData mot = mMotionList[MotionIndex];
					int from_key = (KeyFrameIndex - 1);
					int to_key = (KeyFrameIndex + 0);
					float x = mot.getOffset(mAnimDrivenBaseIdx, to_key).x - mot.getOffset(mAnimDrivenBaseIdx, from_key).x;
					int f = mot.getStep(to_key) - mot.getStep(from_key);
					mMoveReferenceValue = 0;
					if (!IsFrameSkip)
					{
						// Spreads the key's x travel over its frames and scales it by the skip
						// interval, because only drawn frames move: 40 units over 20 steps with
						// interval 2 gives 4 per drawn frame and 0 on skipped ones.
						mMoveReferenceValue = x / f * mSkipInterval;
					}
				}

				// CharaPointに追従するかどうかで変化
				if (IsFollowPhysPoint)
				{
					// Speed is cleared, and the movement is multiplied by Frip (1 by default, so a
					// negative value reverses it) and handed to the physics point, which the
					// transform then follows.
					Speed = Vector3.zero;
					MainCharaPoint.MoveHorizon = (Frip * mMoveReferenceValue);
					transform.position = (MainCharaPoint.getPosition() + CharaPointOffset);
				}
				else
				{
					Vector2 speed = Speed;
					speed.x = (Frip * mMoveReferenceValue);
					Speed = speed;
				}
			}
			else if (IsFollowPhysPoint)
			{
				// 物理点の位置を使うのでスピードは０
				Speed = Vector3.zero;
				// The transform follows the physics point exactly, and Speed is cleared.
				transform.position = (MainCharaPoint.getPosition() + CharaPointOffset);
			}

			// Z座標を適切に設定する
			Vector3 pos = transform.position;
			// Depth comes from the slot taken in Start, for example DollOrder 2000 gives z 0.2,
			// which separates dolls by 0.1 per slot.
			pos.z = (DollOrder * 0.0001f);
			transform.position = pos;
		}

		// モーションの流れを制御
		private void motionChangeProcess_()
		{
			// キーフレームでないとキーフレームフラグを落とす
			IsKeyFrame = false;

			// モーション終了フラグを落とす
			IsEndMotion = false;

			// モーション番号変更中
			if ((--mChangeMotionCounter) <= 0)
			{
				// モーションの反映
				if (mChangeMotIdx != -1)
				{
					// 反映するモーションのインデックスを取得
					applyPartsInfo_(mChangeMotIdx, mChangeKeyIdx);

					// モーションの再生準備
					MotionIndex = mChangeMotIdx;
					// Reached when the countdown begun by changeMotionImpl_ hits zero; the parts
					// are snapped to the target key and playback restarts from that key's step
					// with a fresh skip counter. While the countdown is above zero, no playback
					// happens at all.
					KeyFrameIndex = mChangeKeyIdx;
					MotionStep = mMotionList[MotionIndex].getStep(KeyFrameIndex);
					mChangeMotIdx = -1;
					mChangeKeyIdx = -1;
					mSkipCounter = 0;
				}

				// モーション再生処理
				{
					// 次のタイミングをチェック
					MotionStep += mMotionPlaySpeed;

					// 現在のモーション
					MotionData mot = mMotionList[MotionIndex];

					// モーションの終了判定
					if (MotionStep >= (mot.getStep(KeyFrameIndex) - mMotionPlaySpeed) && KeyFrameIndex >= (mot.getKeyLength() - 1))
					{
						// Fires one play step before the last key's step, for example at step 29
						// when the last key sits at 30 at speed 1; in non-repeat mode it stays set
						// on every later frame.
						IsEndMotion = true;
					}

					// キーフレームの判定
					if (MotionStep >= mot.getStep(KeyFrameIndex))
					{
						// キーフレームフラグを上げる
						IsKeyFrame = true;

						// When the step reaches the target key, interpolation restarts from that
						// key toward the next one.
						int key_from = KeyFrameIndex;
						int key_to = (KeyFrameIndex + 1);

						// キーフレームが終端までいったら
						if (key_to >= mot.getKeyLength())
						{
							// ループフラグがあれば先頭フレームに戻る
							if (IsRepeat)
							{
								// Wrapping restarts at keys 0 to 1, so a repeating motion needs at
								// least two keys.
								MotionStep = 0;

								key_from = 0;
								key_to = 1;
							}
							// ループ設定がなければ終端フレーム止め
							else
							{
								// Holding on the last key makes from and to the same key, so the
								// differences are zero and the pose stays put.
								MotionStep = mot.getStep(KeyFrameIndex);

								key_to = key_from;
							}
						}

						// 次ステップまでの時間を設定
						// The interval to the next key is converted from motion steps into frames at the
						// play speed; a zero-length span is treated as 1 so the per-frame difference below
						// never divides by zero. For example, keys at steps 10 and 30 at speed 1.0 give 20
						// frames of interpolation.
						float step = (mot.getStep(key_to) - mot.getStep(key_from));
						if (step == 0) { step = 1; }
						step /= mMotionPlaySpeed;

						// パーツに差分情報を渡す
						applyPartsInfo_(MotionIndex, key_from);
						// The parts are first snapped exactly to the start key, then given
						// per-frame deltas toward the next key, so rounding does not build up from
						// one key to the next.
						applyPartsInfoDiff_(MotionIndex, key_from, MotionIndex, key_to, step);

						// ステップを再設定
						MotionStep = mot.getStep(key_from);
						// The skip interval is taken from the start key, so each span can draw at
						// its own rate.
						mSkipInterval = mot.getSkip(key_from);

						// 次のキーフレームをセット
						KeyFrameIndex = key_to;
					}
				}

			}
		}

		// モーション変更の反映
		private void changeMotionImpl_(int mot, int key, float step)
		{
			// ステップ値が０の場合は反映を１フレーム後に行う
			if (step == 0)
			{
				// A step of 0 becomes 1, so the differences cover the whole distance in a single
				// frame.
				step = 1;
				mChangeMotionCounter = 0;
			}

			// 次のモーションのパーツ数を取得
			MotionData template = mMotionList[mot];
			int num = getPartsNum();
			for (int i = 0; i < num; ++i)
			{
				Parts part = mPartsList[i];

				// 差分の算出
				part.DrawAngle.ValueDiff = (template.getAngle(i, key) - part.DrawAngle.Value) / step;
				// The deltas point from each part's current value toward the target key, giving a
				// blend from the pose on screen rather than from a stored key.
				part.Offset.ValueDiff = (template.getOffset(i, key) - part.Offset.Value) / step;

				// スケール差分の算出
				part.ScaleLT.ValueDiff = (template.getScaleLT(i, key) - part.ScaleLT.Value) / step;
				part.ScaleRT.ValueDiff = (template.getScaleRT(i, key) - part.ScaleRT.Value) / step;
				part.ScaleLB.ValueDiff = (template.getScaleLB(i, key) - part.ScaleLB.Value) / step;
				part.ScaleRB.ValueDiff = (template.getScaleRB(i, key) - part.ScaleRB.Value) / step;
			}

			// The target is kept here until motionChangeProcess_ applies it when the countdown
			// ends.
			mChangeMotIdx = mot;
			mChangeKeyIdx = key;
			// The countdown is the truncated step, and Update calls motionChangeProcess_ in the
			// same frame, so a step of 4 applies the new motion on the fourth Update, the current
			// one included.
			mChangeMotionCounter = (int)step;
		}

		// モーション情報を反映
		private void applyPartsInfo_(int mot, int key)
		{
			// 変化後のモーションの情報を参照
			MotionData mot_data = mMotionList[mot];

			// Sets every timed and untimed part value straight from the key, with no blending.
			int num = this.getPartsNum();

			for (int i = 0; i < num; ++i)
			{
				Parts parts = mPartsList[i];

				// 差分情報を初期化して反映
				parts.DrawAngle.ValueInner = mot_data.getAngle(i, key);    // 角度
				parts.Offset.ValueInner = mot_data.getOffset(i, key);      // 座標
				parts.ScaleLT.ValueInner = mot_data.getScaleLT(i, key);    // 拡大縮小左上
				parts.ScaleRT.ValueInner = mot_data.getScaleRT(i, key);    // 拡大縮小右上
				parts.ScaleLB.ValueInner = mot_data.getScaleLB(i, key);    // 拡大縮小左下
				parts.ScaleRB.ValueInner = mot_data.getScaleRB(i, key);    // 拡大縮小右下

				parts.Order.ValueInner = mot_data.getOrder(i, key);        // 表示順序
				parts.Index.ValueInner = mot_data.getIndex(i, key);        // ピクチャ番号
				parts.Frip.ValueInner = mot_data.getFrip(i, key);      // 反転フラグ
				parts.IsRagDoll = mot_data.isRagDoll(i, key);				// ラグドールフラグ
				parts.RagDollGravDir = mot_data.getRagDollGravDir(i, key);	// ラグドール重力方向
			}
		}

		// パーツに差分情報を渡す
		private void applyPartsInfoDiff_(int mot_from, int key_from, int mot_to, int key_to, float step)
		{
			MotionData mot_data_from = mMotionList[mot_from];
			MotionData mot_data_to = mMotionList[mot_to];

			// The loop counts parts from the target motion; an exception on one part is logged and
			// the remaining parts are still handled.
			int num = mot_data_to.getPartsNum();

			for (int i = 0; i < num; ++i)
			{
				try
				{
					Parts parts = mPartsList[i];

					// XY座標の更新
					parts.DrawAngle.ValueDiff = (mot_data_to.getAngle(i, key_to) - mot_data_from.getAngle(i, key_from)) / step;
					parts.Offset.ValueDiff = (mot_data_to.getOffset(i, key_to) - mot_data_from.getOffset(i, key_from)) / step;

					// 4方向のスケールを更新
					parts.ScaleLT.ValueDiff = (mot_data_from.getScaleLT(i, key_to) - mot_data_from.getScaleLT(i, key_from)) / step;
					parts.ScaleRT.ValueDiff = (mot_data_from.getScaleRT(i, key_to) - mot_data_from.getScaleRT(i, key_from)) / step;
					parts.ScaleLB.ValueDiff = (mot_data_from.getScaleLB(i, key_to) - mot_data_from.getScaleLB(i, key_from)) / step;
					parts.ScaleRB.ValueDiff = (mot_data_from.getScaleRB(i, key_to) - mot_data_from.getScaleRB(i, key_from)) / step;

					// 時間の入らない情報系ここから------
					parts.Frip.ValueInner = mot_data_from.getFrip(i, key_from);                   // 反転フラグ
					parts.Order.ValueInner = mot_data_from.getOrder(i, key_from);                 // オブジェクトでの表示順序
					parts.Index.ValueInner = mot_data_from.getIndex(i, key_from);                 // 最終的な表示に利用するイメージ番号

					parts.IsRagDoll = mot_data_from.isRagDoll(i, key_from);						  // ラグドールフラグ
					parts.RagDollGravDir = mot_data_from.getRagDollGravDir(i, key_from);		  // ラグドール用重力方向
				}
				catch (Exception e)
				{
					// Errors here are logged without stopping the frame.
					Logger.AddLog("Error", e);
				}
			}
		}

		//---------------------------------------------------------------
		// メンバ変数
		//---------------------------------------------------------------

		// スキップ判定カウンタ
		private int mSkipCounter;

		// スキップ判定間隔
		private int mSkipInterval = 1;

		// モーション変更までの残りフレーム数
		private int mChangeMotionCounter;

		// 予約されているモーション番号
		private int mChangeMotIdx = -1;
		/// <summary>
		/// -1 in both means no blend target is pending.
		/// </summary>
		private int mChangeKeyIdx = -1;

		// モーション再生速度
		private float mMotionPlaySpeed = 1.0f;

		// 人型のモーションリストをまとめたもの
		private List<MotionData> mMotionList = new List<MotionData>();
		/// <summary>
		/// Maps a motion name to its list position; loadRawData and addMotion keep it in step with
		/// the list.
		/// </summary>
		private Dictionary<string, int> mMotionDictionary = new Dictionary<string, int>();

		// アニメーション駆動を行うパーツの指定
		private int mAnimDrivenBaseIdx = -1;

		// アニメーション駆動の移動量基準値
		private float mMoveReferenceValue;

		// 人型のパーツデータ
		private List<Parts> mPartsList = new List<Parts>();

		// 人型に利用するテクスチャに登録
		private List<AnimationTexture> mTextureList = new List<AnimationTexture>();
		/// <summary>
		/// Runs parallel to the texture list: true means the path is saved in full, false means the
		/// doll folder prefix is stripped on save.
		/// </summary>
		private List<bool> mAbsoluteTexture = new List<bool>();

		// 描画順の処理リスト
		private List<Parts> mProcessList = new List<Parts>();

		// Reserved motion idx/key infomation.
		private bool mIsReserveChangeMotion;
		/// <summary>
		/// Written by changeMotion and read, then reset to these defaults, by Update.
		/// </summary>
		private int mReserveMotionIdx = -1;
		private int mReserveKeyfrmIdx = -1;
		private float mReserveStep;

		// テンプレートモーションデータ
		private MotionData mTemplateData;

		// 生成用のタイプ登録テーブル
		private static Dictionary<string, Type> sTypeTable = new Dictionary<string, Type>();
	}
}
