/*
 * Sets up the shared runtime pieces and drives the per-frame camera. Awake creates the sound, BGM
 * and map managers, an orthographic camera and the mouse state. Update polls the mouse, and
 * LateUpdate moves the camera after other Updates have moved its target. OnGUI draws and empties
 * the debug primitive queue. The application must assign the two dialog delegates before any code
 * calls them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen
{
	/// <summary>
	/// フレームワーク本体。Root が最初に追加し、各マネージャとカメラを作る
	/// </summary>
	public class Framework : MonoBehaviour
	{
		public delegate List<string> FileDialog(string filter = "");

		// ファイルダイアログ（アプリ側が設定する）
		public static FileDialog OpenLoadFileDialog { get; set; }
		public static FileDialog OpenSaveFileDialog { get; set; }

		public static bool IsDebugDraw { get; set; }

		public static Camera Camera { get; private set; }

		void Awake()
		{
			// instance は各 Awake で設定されるので、キャラの Awake より先に作る
			new GameObject("SoundMgr").AddComponent<Sound.SoundMgr>();
			new GameObject("BgmMgr").AddComponent<Sound.BgmMgr>();
			new GameObject("MapMgr").AddComponent<Map.MapMgr>();

			Camera = new GameObject("Camera").AddComponent<Camera>();
			Camera.orthographic = true;

			Controller.Mouse.Initialize();
		}

		void Update()
		{
			Controller.Mouse.Update();
		}

		void LateUpdate()
		{
			// 注視点 + 画面ブレ。z は描画物より手前
			Vector3 pos = Camera.transform.position;
			// Without a target, the camera keeps its current position and only the shake offset is
			// added.
			if (CameraSetting.Target != null)
			{
				pos = CameraSetting.Target.transform.position;
			}
			pos += CameraSetting.updateQuake();
			// Fixed at -10 so the camera sits in front of the objects it draws.
			pos.z = -10.0f;
			Camera.transform.position = pos;

			// Zoom 1 で 1 単位 = 1 ピクセル
			Camera.orthographicSize = Camera.pixelHeight * 0.5f * CameraSetting.Zoom;
		}

		void OnGUI()
		{
			// Layout などでは描かない。描いたらキューを空にする
			if (Event.current.type == EventType.Repaint)
			{
				Graphics.Primitive.PrimitiveDrawer.draw(Camera);
			}
		}
	}
}
