/*
 * Caches prefabs from Resources.Load by key; each key is loaded at most once, and a failed load
 * caches null so it is not retried.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Object
{
	/// <summary>
	/// プレハブのキャッシュ
	/// 同じプレハブは二度と読まれない
	/// </summary>
	class PrefabCache
	{
		public static GameObject load(string key)
		{
			GameObject raw = null;
			
			if(mCache.TryGetValue(key, out raw) == false)
			{
				// 存在しないなら生成
				raw = (GameObject)Resources.Load(key);
				mCache.Add(key, raw);
			}

			return raw;
		}

		private static Dictionary<string, GameObject> mCache = new Dictionary<string, GameObject>();
	}
}
