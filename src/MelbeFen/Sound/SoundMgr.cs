using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Sound
{
	/// <summary>
	/// 効果音の管理
	/// </summary>
	public class SoundMgr : MonoBehaviour
	{
		/// <summary>
		/// 音声ソースの数
		/// </summary>
		private const int cSize = 16;

		/// <summary>
		/// 音声ソース
		/// </summary>
		private List<AudioSource> mSourceList = new List<AudioSource>();

		/// <summary>
		/// 音量
		/// </summary>
		private float mVolume = 0.5f;
		public static SoundMgr instance;

		private Dictionary<string, SoundData> mSound = new Dictionary<string, SoundData>();
		private int mCounter = 0;
		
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
				mSourceList.Add(gameObject.AddComponent<AudioSource>());
			}

			// 音量を設定
			setVolume(mVolume);
		}

		public AudioSource getAudioSource()
		{
			// Sources are used round robin, starting from index 1. A 17th overlapping sound reuses
			// and cuts off the source used 16 plays earlier.
			return mSourceList[System.Threading.Interlocked.Increment(ref mCounter) % cSize];
		}

		/// <summary>
		/// サウンドのロード
		/// </summary>
		/// <param name="key">参照キー</param>
		/// <param name="path">パス</param>
		public void loadSound(string key, string path)
		{
			// Keys that load the same path share one cached SoundData.
			mSound[key] = SoundDataCache.load(path);
		}

		/// <summary>
		/// サウンドの再生
		/// </summary>
		/// <param name="key">参照キー</param>
		public void playSound(string key)
		{
			// An unknown key is logged, not thrown.
			if (mSound.ContainsKey(key) == true)
			{
				mSound[key].play(getAudioSource());
			}
			else
			{
				Debug.Logger.AddLog("Sound", "サウンド[" + key + "]は存在しません。");
			}
		}

	}
}
