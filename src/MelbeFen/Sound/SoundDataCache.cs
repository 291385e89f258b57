/*
 * Keeps one SoundData per path, created and loaded on first request and returned unchanged
 * afterwards, so each path is read once.
 */
using System.Collections.Generic;

namespace MelbeFen.Sound
{
	/// <summary>
	/// SEのキャッシュ
	/// 同じSoundDataは二度と読まれない
	/// </summary>
	public class SoundDataCache
	{
		public static SoundData load(string key)
		{
			SoundData raw = null;

			if (mCache.TryGetValue(key, out raw) == false)
			{
				// 存在しないなら生成
				raw = new SoundData();
				raw.load(key);
				mCache.Add(key, raw);
			}

			return raw;
		}

		private static Dictionary<string, SoundData> mCache = new Dictionary<string, SoundData>();
	}
}
