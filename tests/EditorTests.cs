/*
 * Drives the doll editor through scripted frames of the input player and checks what it changes in
 * the edited doll and on disk. Scene copies data and Assets into a temp folder and makes that the
 * working directory, so the editor's writes stay there; Open then puts a DollEditor on a new
 * TemplateDoll and runs one frame. Frame lines hold key names, "mouse:x,y" points with y counted
 * from the bottom of a 600 px screen, and "click:label". Sig flattens a doll into one string, so
 * two dolls can be compared after save and load. BoxWindow and PosWindow are small ToolWindow
 * subclasses for input boxes and stored window positions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelbeFen;
using MelbeFen.Doll;
using MelbeFen.Doll.Motion;
using MelbeFen.Doll.Tool;
using MelbeFen.File;
using MelbeFen.ToolBase;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, which the shared Player, working
	/// directory and static settings need.
	/// </summary>
	[Collection("Player")]
	public class EditorTests
	{
		// a copy of data/ and Assets/ per test: the editor writes there
		static void Scene(string name)
		{
			string dir = Path.Combine(Path.GetTempPath(), "editor_" + name);
			// File.Copy without overwrite throws on an existing file, so the copy left by an
			// earlier run is removed first.
			if (Directory.Exists(dir)) Directory.Delete(dir, true);
			foreach (var f in new[] { "data", "Assets" }.SelectMany(s => Directory.GetFiles(Path.Combine(Game.RepoRoot(), s), "*", SearchOption.AllDirectories)))
			{
				// Strips the root and its separator, e.g. root "/r" and "/r/data/x.dat" give
				// "data/x.dat".
				string to = Path.Combine(dir, f.Substring(Game.RepoRoot().Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(f, to);
			}
			Directory.SetCurrentDirectory(dir);
			Player.Reset();
			// Zoom is static and may still hold a value from an earlier test.
			CameraSetting.Zoom = 1f;
			new GameObject("Framework").AddComponent<Framework>();
			// Registers the name that Open and the save test pass to DollObject.Create.
			DollObject.Regist("TemplateDoll", typeof(TemplateDoll));
		}

		static void Frames(params string[] lines) { foreach (var l in lines) Player.Frame(l); }

		static DollEditor Open()
		{
			var editor = new GameObject("DollEditor").AddComponent<DollEditor>();
			editor.EditDollObject = DollObject.Create("TemplateDoll").GetComponent<DollObject>();
			// One empty frame lets the editor and doll start up before the test acts.
			Player.Frame("");
			return editor;
		}

		/// <summary>
		/// Example: parts Part_0 and Part_1 and a motion Wait with 3 keys and 2 parts, angle 0,
		/// give "Part_0,Part_1|Wait32:0", since the counts are joined as text.
		/// </summary>
		static string Sig(DollObject d) => string.Join(",", Enumerable.Range(0, d.getPartsNum()).Select(i => d.getPart(i).name)) + "|" + string.Join(",",
			Enumerable.Range(0, d.MotionNum).Select(d.getMotionData).Select(m => m.Name + m.getKeyLength() + m.getPartsNum() + ":" + m.getAngle(0, m.getKeyLength() - 1)));

		class BoxWindow : ToolWindow
		{
			/// <summary>
			/// The drag below moves the value by 0.1 per pixel: 20 px take 1.5 to 3.5.
			/// </summary>
			public InputBase<float> Angle = new FloatInputBox(5, 0.1f);
			public InputBase<bool> Rag = new CheckBox("rag");
			public int Hits;
			public override string getName() => "box";
			/// <summary>
			/// Values are read again on every call, so a value set elsewhere is what the boxes
			/// show; they are written back only when update reports a user change.
			/// </summary>
			public override void calcWindow()
			{
				var mot = DollEditor.instance.EditDollObject.getMotionData();
				float angle = mot.getAngle(0, 0);
				bool rag = mot.isRagDoll(0, 0);
				if (Angle.update(ref angle, new Rect(0, 0, 50, 20))) { mot.setAngle(angle, 0, 0); Hits++; }
				if (Rag.update(ref rag, new Rect(0, 20, 50, 20))) { mot.setIsRagDoll(rag, 0, 0); Hits++; }
			}
		}

		class PosWindow : ToolWindow
		{
			public override string getName() => "ドールエディタ";
			/// <summary>
			/// Exposes the protected window rectangle so a test can place the window.
			/// </summary>
			public void moveTo(Vector2 p) { mWindowRect.position = p; }
		}

		[Fact]
		public void BoxEditIsReportedOnceAndIsEditableLocks()
		{
			Scene("box");
			var e = Open();
			var mot = e.EditDollObject.getMotionData();
			var w = e.gameObject.AddComponent<BoxWindow>();
			w.Angle.ParentWindow = w;
			// A known start value for the drag.
			mot.setAngle(1.5f, 0, 0);
			// window at (20, 20) from the top of a 600 px screen: drag the box 20 px right
			Frames("Mouse0 mouse:30,570", "Mouse0 mouse:50,570", "Mouse0 mouse:50,570", "", "");
			// The button stays down for three frames, yet the drag counts once.
			Assert.Equal(1, w.Hits);
			Assert.Equal(3.5f, mot.getAngle(0, 0), 3);
			bool rag = mot.isRagDoll(0, 0);
			Frames("click:rag", "");
			Assert.Equal(2, w.Hits);
			Assert.Equal(!rag, mot.isRagDoll(0, 0));
			// a value changed outside is shown, not reported
			mot.setAngle(-4f, 0, 0);
			Player.Frame("");
			Assert.Equal(-4f, w.Angle.getValue());
			// Locked boxes must ignore both the click and a 60 px drag.
			w.Angle.IsEditable = w.Rag.IsEditable = false;
			Frames("click:rag", "Mouse0 mouse:30,570", "Mouse0 mouse:90,570", "");
			Assert.Equal(2, w.Hits);
			Assert.Equal(!rag, mot.isRagDoll(0, 0));
			Assert.Equal(-4f, mot.getAngle(0, 0));
			// the editor's RagDollDir box: drag it 20 px right at rate 0.5
			Frames("click:編集", "");
			var main = e.GetComponent<ToolWindow>();
			// Reflection reads the main window's private motion input and its float box for the
			// ragdoll gravity direction.
			var box = typeof(ToolWindow).Assembly.GetType("MelbeFen.Doll.Tool.MainWindow+MotionInput").GetField("RagDollGravDir").GetValue(main.GetType().GetField("mMotionInput", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main));
			// Screen point 5 px inside the box: window position plus the box's rectangle position.
			var at = main.getWindowPos() + ((Rect)typeof(InputBase<float>).GetField("mRect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box)).position + new Vector2(5, 5);
			float dir = mot.getRagDollGravDir(e.EditPart, e.EditKeyFrame);
			// Mouse y is flipped with 600 - y because frame lines count y from the bottom.
			Frames($"Mouse0 mouse:{at.x},{600 - at.y}", $"Mouse0 mouse:{at.x + 20},{600 - at.y}", "", "");
			// 20 px at rate 0.5 give 10.
			Assert.Equal(dir + 10f, mot.getRagDollGravDir(e.EditPart, e.EditKeyFrame), 3);
		}

		[Fact]
		public void AddAddsMotionPartAndWhileEditingAKeyFrame()
		{
			Scene("add");
			var d = Open().EditDollObject;
			(int, int, int) count() => (d.MotionNum, d.getPartsNum(), d.getMotionData().getKeyLength());
			var (motions, parts, keys) = count();
			// Outside edit mode one click adds a motion and a part but no key.
			Player.Frame("click:追加");
			Assert.Equal((motions + 1, parts + 1, keys), count());
			Player.Frame("click:編集");
			Assert.True(d.IsEdit);
			Player.Frame("click:追加");
			// In edit mode the second click also adds a key, so keys grow by one only now.
			Assert.Equal((motions + 2, parts + 2, keys + 1), count());
		}

		[Fact]
		public void SaveLoadOverwriteAndSingleMotionSave()
		{
			Scene("save");
			var d = Open().EditDollObject;
			string chara = Path.GetFullPath("data/Doll/TemplateDoll/chara.dat"), one = Path.GetFullPath("one.mot");
			// Both dialogs return chara.dat at once, so no dialog is shown.
			Framework.OpenSaveFileDialog = Framework.OpenLoadFileDialog = f => new List<string> { chara };
			Player.Frame("click:追加");
			var m = d.getMotionData();
			// Gives the new motion's last key a value that Sig picks up.
			m.setAngle(12.5f, 0, m.getKeyLength() - 1);
			string saved = Sig(d);
			// Deleting first means the file can only exist if the save wrote it.
			File.Delete(chara);
			Player.Frame("click:保存");
			Assert.True(File.Exists(chara));

			// A fresh doll loads the saved file; its Sig must match the one taken before saving.
			var d2 = DollObject.Create("TemplateDoll").GetComponent<DollObject>();
			Player.Frame("");
			Assert.Equal(saved, Sig(d2));

			// Changes the doll, so the load must bring it back to the saved Sig.
			d.addMotion();
			Player.Frame("click:読込");
			Assert.Equal(saved, Sig(d));

			File.Delete(chara);
			Player.Frame("click:上書");
			Assert.True(File.Exists(chara));

			// Single-motion save writes to a second path, checked by reading it back with RawData
			// and MotionData.
			Framework.OpenSaveFileDialog = f => new List<string> { one };
			Player.Frame("click:単保存");
			var raw = new RawData();
			raw.load(one);
			var mot = new MotionData();
			mot.loadRawData(raw, d, d.getTemplateData());
			Assert.Equal((m.Name, m.getKeyLength(), 12.5f), (mot.Name, mot.getKeyLength(), mot.getAngle(0, mot.getKeyLength() - 1)));
		}

		[Fact]
		public void WindowPositionsSavedOnCloseReadOnOpen()
		{
			Scene("win");
			// Relative to the scratch copy made by Scene.
			string win = "data/System/DollEditor.win";
			var p = new Vector2(123, 45);
			var pw = new GameObject().AddComponent<PosWindow>();
			pw.moveTo(p);
			var bin = new BinaryData();
			// Writes PosWindow's position into the file the editor's main window is expected to
			// read on open.
			pw.saveWindowInfo(ref bin);
			bin.save(win);

			var e = Open();
			Assert.Equal(p, e.GetComponent<ToolWindow>().getWindowPos());
			File.Delete(win);
			// The file is deleted and the editor destroyed; the frame after that lets the close
			// write it again.
			Object.Destroy(e.gameObject);
			Player.Frame("");
			pw.moveTo(Vector2.zero);
			// PosWindow is moved away first, so a match proves the file holds the saved position.
			pw.loadWindowInfo(win);
			Assert.Equal(p, pw.getWindowPos());
		}
	}
}
