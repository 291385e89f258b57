/*
 * Holds one music clip: load reads it from a file on disk through a blocking web request or, when
 * no such file exists, from Resources, and play and stop drive a given AudioSource with it.
 */
using UnityEngine;

namespace MelbeFen.Sound
{
	/// <summary>
	/// BGM情報
	/// </summary>
	public class BgmData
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
			Debug.Logger.AddLog("Bgm", "Load :" + path);

			if (System.IO.File.Exists(path) == true)
			{
				// ファイルから読み込む場合
				string url = @"file:///" + UnityEngine.Application.dataPath + @"/../" + path;
				var request = new UnityEngine.Networking.UnityWebRequest(url, "GET", new UnityEngine.Networking.DownloadHandlerAudioClip(url, AudioType.UNKNOWN), null);
				request.SendWebRequest();
				// Spins until the request completes, so load blocks the calling thread for the
				// whole read.
				while (request.isDone == false)
				{
					//Wait process
				}
				Debug.Logger.AddLog("Bgm", "Done. " + url);
				mAudioClip = ((UnityEngine.Networking.DownloadHandlerAudioClip)request.downloadHandler).audioClip;
				request.Dispose();
			}
			else
			{
				// リソースから読み込む場合
				Debug.Logger.AddLog("Bgm", "Load From Resources");
				// Resources paths carry no extension, so data/x.ogg becomes data/x.
				string resourcePath = System.IO.Path.ChangeExtension(path, null);
				mAudioClip = Resources.Load(resourcePath) as AudioClip;
			}

			return true;
		}

		/// <summary>
		/// 再生
		/// </summary>
		/// <param name="source">BGMソース</param>
		public void play(AudioSource source)
		{
			source.clip = mAudioClip;
			source.loop = true;
			source.Play();
		}

		/// <summary>
		/// 停止
		/// </summary>
		/// <param name="source">BGMソース</param>
		public void stop(AudioSource source)
		{
			// Only stops the source when it still holds this clip, so another track playing there
			// is left alone.
			if (source.clip == mAudioClip)
			{
				source.Stop();
			}
		}
	}
}
