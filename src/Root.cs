/*
 * Starts a two-character scene. Awake adds the Framework component, hands it WinForms file
 * dialogs, fixes the rate at 30 fps, and spawns a player character and a CPU character that target
 * each other. It can also open a doll editor named by the -edit argument. Each frame, Update
 * centres the camera target between the two characters, eases the zoom toward a distance-based
 * value, and lets keys 1 and 2 swap a side's character type. LateUpdate then advances CharaMgr's
 * hit-stop timer.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MelbeFen;
using MelbeFen.Doll;
using MelbeFen.Doll.Tool;
using MelbeFen.Map;
using UnityEngine;

public class Root : MonoBehaviour
{
	private float mTargetZoom = 1f;

	private CharaBase mChara1;

	private CharaBase mChara2;

	[DllImport("user32.dll")]
	private static extern void SaveFileDialog();

	[DllImport("user32.dll")]
	private static extern void OpenFileDialog();

	private void Awake()
	{
		gameObject.AddComponent<Framework>();
		Framework.OpenLoadFileDialog = openLoadFileDialog;
		Framework.OpenSaveFileDialog = openSaveFileDialog;
		QualitySettings.vSyncCount = 0;
		UnityEngine.Application.targetFrameRate = 30;
		DollObject.Regist("TemplateDoll", typeof(TemplateDoll));
		// -edit <DollName>: open the doll editor on a doll of that name.
		int edit = System.Array.IndexOf(System.Environment.GetCommandLineArgs(), "-edit");
		// The argument after -edit names the doll; the editor is attached only after both
		// characters and the camera target exist.
		DollObject dollObject = edit < 0 ? null : DollObject.Create(System.Environment.GetCommandLineArgs()[edit + 1]).GetComponent<DollObject>();
		GameObject chara1Object = new GameObject();
		mChara1 = chara1Object.AddComponent<Tsukiko>();
		mChara1.setPlayer(0);
		mChara1.IsCPU = false;
		chara1Object.transform.position = new Vector3(-200f, 0f);
		GameObject chara2Object = new GameObject();
		mChara2 = chara2Object.AddComponent<Tomoko>();
		mChara2.setPlayer(1);
		mChara2.IsCPU = true;
		chara2Object.transform.position = new Vector3(200f, 0f);
		// Each character needs the other as its Enemy, so both links are set only after both
		// exist.
		mChara1.Enemy = mChara2;
		mChara2.Enemy = mChara1;
		Particle.Initialize();
		CameraSetting.Zoom = 1f;
		CameraSetting.Target = new GameObject("CameraTarget");
		if (dollObject)
		{
			new GameObject("DollEditor").AddComponent<DollEditor>().EditDollObject = dollObject;
		}
		if (mChara1 && mChara2)
		{
			MapMgr.instance.changeStage("Default", "Default", 0);
		}
	}

	private void Update()
	{
		if (mChara1 && mChara2)
		{
			CameraSetting.Target.transform.position = (mChara1.MainCharaPoint.getPosition() + mChara2.MainCharaPoint.getPosition()) * 0.5f;
			float distance = Mathf.Abs(mChara1.MainCharaPoint.getPosition().x - mChara2.MainCharaPoint.getPosition().x);
			// A distance of 400 or more gives a target of 1, a distance of 80 gives 0.75, and a
			// distance of 0 gives 0.6875.
			mTargetZoom = 1f + Mathf.Clamp(0.25f * (distance - 400f) / 320f, -0.4f, 0f);
			// Closes 1% of the remaining gap each frame, so the zoom drifts rather than snaps.
			CameraSetting.Zoom += (mTargetZoom - CameraSetting.Zoom) * 0.01f;
		}
		if (Input.GetKeyDown(KeyCode.Alpha1))
		{
			// The survivor is unlinked from the old character before it is destroyed, then
			// relinked to the replacement.
			mChara2.Enemy = null;
			bool isCPU = mChara1.IsCPU;
			string dollName = mChara1.DollName;
			Object.Destroy(mChara1.gameObject);
			GameObject charaObject = new GameObject();
			// Toggles the type: a Tomoko becomes a Tsukiko and a Tsukiko becomes a Tomoko.
			switch (dollName)
			{
			case "Tomoko":
				mChara1 = charaObject.AddComponent<Tsukiko>();
				break;
			case "Tsukiko":
				mChara1 = charaObject.AddComponent<Tomoko>();
				break;
			}
			mChara1.setPlayer(0);
			mChara1.IsCPU = isCPU;
			mChara1.Enemy = mChara2;
			mChara2.Enemy = mChara1;
		}
		if (Input.GetKeyDown(KeyCode.Alpha2))
		{
			mChara1.Enemy = null;
			bool isCPU = mChara2.IsCPU;
			string dollName = mChara2.DollName;
			Object.Destroy(mChara2.gameObject);
			GameObject charaObject = new GameObject();
			switch (dollName)
			{
			case "Tomoko":
			case "Tomoko_2P":
				mChara2 = charaObject.AddComponent<Tsukiko>();
				break;
			case "Tsukiko":
				mChara2 = charaObject.AddComponent<Tomoko>();
				break;
			}
			mChara2.setPlayer(1);
			mChara2.IsCPU = isCPU;
			mChara1.Enemy = mChara2;
			mChara2.Enemy = mChara1;
		}
		Framework.IsDebugDraw = Input.GetKey(KeyCode.P);
	}

	private void LateUpdate()
	{
		// Runs after every Update in the frame, so a setHitStop call made in this frame is already
		// seen by this tick.
		CharaMgr.update();
	}

	private List<string> openSaveFileDialog(string filter = "")
	{
		System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
		saveFileDialog.Filter = filter;
		saveFileDialog.ShowDialog();
		return new List<string>(saveFileDialog.FileNames);
	}

	private List<string> openLoadFileDialog(string filter = "")
	{
		System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
		openFileDialog.Filter = filter;
		// Lets the loader return several paths, while the save dialog keeps its single-file
		// default.
		openFileDialog.Multiselect = true;
		openFileDialog.ShowDialog();
		return new List<string>(openFileDialog.FileNames);
	}
}
