/*
 * Holds the doll being edited, forwards the edit properties to it and runs file input and output
 * through the dialog delegates on Framework. Awake publishes the static instance and adds three
 * tool windows to the same GameObject. Start restores their layout from one shared file, and
 * OnDestroy, saveData and overWriteData write it back. EditDollObject must be set before any
 * forwarding property or file command is used.
 */
using UnityEngine;
using MelbeFen.File;
using MelbeFen.ToolBase;

namespace MelbeFen.Doll.Tool
{
	/// <summary>
	/// ドールエディタ: 編集対象のドールと3つのウインドウ、ファイル入出力
	/// </summary>
	public class DollEditor : MonoBehaviour
	{
		public static DollEditor instance { get; private set; }

		/// <summary>
		/// 編集対象
		/// </summary>
		public DollObject EditDollObject { get; set; }

		public bool IsEdit
		{
			get { return EditDollObject.IsEdit; }
			set { EditDollObject.IsEdit = value; }
		}

		public bool IsRepeat
		{
			get { return EditDollObject.IsRepeat; }
			set { EditDollObject.IsRepeat = value; }
		}

		/// <summary>
		/// 編集モーション。設定するとそのモーションを再生する
		/// </summary>
		public int EditMotion
		{
			get { return EditDollObject.MotionIndex; }
			set { EditDollObject.changeMotion(value, 0, 0, true); }
		}

		public int EditPart { get; set; }

		/// <summary>
		/// 編集キーフレーム: 再生中のキーフレーム
		/// </summary>
		public int EditKeyFrame { get { return EditDollObject.KeyFrameIndex; } }

		// ウインドウ位置の保存先
		private const string cWindowInfoPath = "data/System/DollEditor.win";

		// 読み込み元のファイル（null なら loadDoll の場所）
		private string mDataPath;

		private ToolWindow[] mWindows;

		void Awake()
		{
			instance = this;
			mWindows = new ToolWindow[] {
				gameObject.AddComponent<MainWindow>(),
				gameObject.AddComponent<MotionWindow>(),
				gameObject.AddComponent<PartsWindow>(),
			};
		}

		void Start()
		{
			// When no layout file exists, the windows keep their own starting positions.
			if (System.IO.File.Exists(cWindowInfoPath))
			{
				foreach (ToolWindow w in mWindows) { w.loadWindowInfo(cWindowInfoPath); }
			}
		}

		void OnDestroy()
		{
			saveWindowInfo_();
		}

		/// <summary>
		/// 読込
		/// </summary>
		public void loadData()
		{
			// Each path the dialog returns is loaded in turn, so with several selected files the
			// last one stays loaded and becomes the overwrite target; an empty list does nothing.
			foreach (string path in Framework.OpenLoadFileDialog("chara.dat|chara.dat"))
			{
				RawData data = new RawData();
				data.load(path);
				EditDollObject.loadRawData(data);
				EditDollObject.initDoll();
				mDataPath = path;
			}
		}

		/// <summary>
		/// 保存（chara.dat とモーションファイル）
		/// </summary>
		public void saveData()
		{
			foreach (string path in Framework.OpenSaveFileDialog("chara.dat|chara.dat"))
			{
				EditDollObject.saveRawData(path);
			}
			// The window layout is saved even when the save dialog returns no path.
			saveWindowInfo_();
		}

		/// <summary>
		/// 上書: 読み込み元へ保存
		/// </summary>
		public void overWriteData()
		{
			// Before anything has been loaded, a doll named Hero is written to
			// data/Doll/Hero/chara.dat.
			EditDollObject.saveRawData(mDataPath ?? ("data/Doll/" + EditDollObject.DollName + "/chara.dat"));
			saveWindowInfo_();
		}

		/// <summary>
		/// 単保存: 現在のモーションのみ
		/// </summary>
		public void saveCurrentMotionData()
		{
			var mot = EditDollObject.getMotionData();
			var template = EditDollObject.getTemplateData();
			foreach (string path in Framework.OpenSaveFileDialog("*.mot|*.mot"))
			{
				// テンプレート自身はテンプレートなしで保存する（saveRawData と同じ）
				mot.saveRawData(path, EditDollObject, (template != null && template.Name == mot.Name) ? null : template);
			}
		}

		private void saveWindowInfo_()
		{
			BinaryData data = new BinaryData();
			// All windows append their layout to one buffer in array order, and it is then saved
			// as a single file.
			foreach (ToolWindow w in mWindows) { w.saveWindowInfo(ref data); }
			// Creates the data/System directory if it is missing, so the save that follows can
			// write the file.
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(cWindowInfoPath));
			data.save(cWindowInfoPath);
		}
	}
}
