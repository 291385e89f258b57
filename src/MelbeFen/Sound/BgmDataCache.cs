/*
 * Keeps one BgmData per path, loading it on first request; later requests for that path return the
 * same instance.
 */
using System.Collections.Generic;

namespace MelbeFen.Sound
{
	/// <summary>
	/// BGMのキャッシュ
	/// 同じBgmDataは二度と読まれない
	/// </summary>
	public class BgmDataCache
	{
		public static BgmData load(string key)
		{
			BgmData raw = null;

			if (mCache.TryGetValue(key, out raw) == false)
			{
				// 存在しないなら生成
				raw = new BgmData();
				raw.load(key);
				mCache.Add(key, raw);
			}

			return raw;
		}

		private static Dictionary<string, BgmData> mCache = new Dictionary<string, BgmData>();
	}
}
