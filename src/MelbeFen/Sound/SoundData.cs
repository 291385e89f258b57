/*
 * Holds one sound-effect clip, loaded from a disk file through a blocking web request or, when no
 * such file exists, from Resources with the extension removed; play starts it once on the given
 * source.
 */
using UnityEngine;

namespace MelbeFen.Sound
{
	/// <summary>
	/// 効果音情報
	/// </summary>
	public class SoundData
	{
		/// <summary>
		/// 音声情報
		/// </summary>
		private AudioClip mAudioClip;

		/// <summary>
		/// 読み込み
		/// </summary>
		/// <param name="path">パス指定</param>
		public bool load(string path)
		{
			Debug.Logger.AddLog("Sound", "Load :" + path);

			if (System.IO.File.Exists(path) == true)
			{
				// ファイルから読み込む場合
				string url = @"file:///" + UnityEngine.Application.dataPath + @"/../" + path;
				var request = new UnityEngine.Networking.UnityWebRequest(url, "GET", new UnityEngine.Networking.DownloadHandlerAudioClip(url, AudioType.UNKNOWN), null);
				request.SendWebRequest();
				// Loops until the request finishes, so load does not return before the clip is
				// read.
				while (request.isDone == false)
				{
					//Wait process
				}
				Debug.Logger.AddLog("Sound", "Done. " + url);
				mAudioClip = ((UnityEngine.Networking.DownloadHandlerAudioClip)request.downloadHandler).audioClip;
				request.Dispose();
			}
			else
			{
				// リソースから読み込む場合
				Debug.Logger.AddLog("Sound", "Load From Resources");
				string resourcePath = System.IO.Path.ChangeExtension(path, null);
				mAudioClip = Resources.Load(resourcePath) as AudioClip;
			}

			return true;
		}

		/// <summary>
		/// 再生
		/// </summary>
		/// <param name="source">SEソース</param>
		public void play(AudioSource source)
		{
			// Unlike BgmData, loop is not touched, so the source keeps whatever loop setting it
			// already has.
			source.clip = mAudioClip;
			source.Play();
		}
	}
}
