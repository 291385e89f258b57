using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Sound
{
	/// <summary>
	/// BGMの管理
	/// </summary>
	public class BgmMgr : MonoBehaviour
	{
		/// <summary>
		/// 音声ソースの数
		/// </summary>
		private const int cSize = 3;

		/// <summary>
		/// 音声ソース
		/// </summary>
		private List<AudioSource> mSourceList = new List<AudioSource>();

		/// <summary>
		/// 音量
		/// </summary>
		private float mVolume = 0.5f;
		public static BgmMgr instance;

		/// <summary>
		/// 音声の音量
		/// </summary>
		/// <param name="volume">音量</param>
		public void setVolume(float volume)
		{
			mVolume = volume;

			foreach (var source in mSourceList)
			{
				source.volume = mVolume;
			}
		}

		/// <summary>
		/// 生成
		/// </summary>
		void Awake()
		{
			// The first instance becomes the singleton and survives scene loads.
			if (instance == null)
			{
				instance = this; // static変数に自身を代入
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Destroy(gameObject);
			}

			// サウンドソース生成
			for (int i = 0; i < cSize; i++)
			{
				// There are three BGM tracks, so the track index must be 0 to 2.
				mSourceList.Add(gameObject.AddComponent<AudioSource>());
			}

			// 音量を設定
			setVolume(mVolume);
		}

		public AudioSource getAudioSource(int track = 0)
		{
			return mSourceList[track];
		}

		/// <summary>
		/// サウンドのロード
		/// </summary>
		/// <param name="key">参照キー</param>
		/// <param name="path">パス</param>
		public void loadSound(string key, string path)
		{
			// Keys that load the same path share one cached BgmData.
			mBgm[key] = BgmDataCache.load(path);
		}

		/// <summary>
		/// サウンドの再生
		/// </summary>
		/// <param name="key">参照キー</param>
		public void playSound(string key)
		{
			if (mBgm.ContainsKey(key) == true)
			{
				// Playback always uses track 0, so starting a new BGM replaces whatever clip that
				// source held.
				mBgm[key].play(getAudioSource());
			}
		}

		/// <summary>
		/// サウンドの停止
		/// </summary>
		/// <param name="key">参照キー</param>
		public void stopSound(string key)
		{
			if (mBgm.ContainsKey(key) == true)
			{
				mBgm[key].stop(getAudioSource());
			}
		}

		private Dictionary<string, BgmData> mBgm = new Dictionary<string, BgmData>();
	}
}
