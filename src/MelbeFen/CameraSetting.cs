/*
 * Holds the global camera settings that Framework reads on every late update: a zoom factor, a
 * follow target and a screen shake whose size fades linearly to zero. setQuake restarts the shake.
 * updateQuake is meant to be called once per frame, because each call uses up Time.deltaTime of
 * the shake's remaining time.
 */
using UnityEngine;

namespace MelbeFen
{
	/// <summary>
	/// カメラ設定。Framework が毎フレーム Camera に反映する
	/// </summary>
	public static class CameraSetting
	{
		public static float Zoom { get; set; } = 1.0f;

		// 追従対象
		public static GameObject Target { get; set; }

		private static float sQuakePower = 0.0f;
		private static float sQuakeTime = 0.0f;
		private static float sQuakeLength = 0.0f;

		// 画面ブレ設定。揺れ幅 power が time 秒かけて 0 になる
		public static void setQuake(float power, float time)
		{
			sQuakePower = power;
			sQuakeTime = time;
			sQuakeLength = time;
		}

		// 今の揺れ幅で揺らした位置ずれを返し、時間を進める
		public static Vector3 updateQuake()
		{
			if (sQuakeTime <= 0.0f) { return Vector3.zero; }

			// The size falls in proportion to the time left. Example: setQuake(8, 0.5) gives power
			// 8 on the first call and 4 once 0.25 s remain; the time is reduced only after this,
			// so the first call always shakes at full strength.
			float power = sQuakePower * sQuakeTime / sQuakeLength;
			sQuakeTime -= Time.deltaTime;
			// Only x and y are shaken; z stays 0.
			return new Vector3(Random.Range(-power, power), Random.Range(-power, power));
		}
	}
}
