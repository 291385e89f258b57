using UnityEngine;

namespace MelbeFen.Object
{
	/// <summary>
	/// 共通オブジェクト
	/// </summary>
	public class CommonObject : MonoBehaviour
	{
		protected void loadSound(string key, string path)
		{
			// This needs SoundMgr.instance to exist before it is called.
			Sound.SoundMgr.instance.loadSound(key, path);
		}

		protected void playSound(string key)
		{
			Sound.SoundMgr.instance.playSound(key);
		}

		protected void destroy()
		{
			Destroy(gameObject);
		}

		/// <summary>
		/// 速度
		/// </summary>
		public Vector2 Speed { get; set; } = new Vector2(0.0f, 0.0f);

		/// <summary>
		/// 生成
		/// </summary>
		protected virtual void Awake()
		{

		}

		/// <summary>
		/// 開始
		/// </summary>
		protected virtual void Start()
		{
		}

		/// <summary>
		/// 更新
		/// </summary>
		protected virtual void Update()
		{
		}

		protected virtual void LateUpdate()
		{
			// 移動反映
			this.transform.Translate(Speed.x, Speed.y, 0.0f);
		}

	}
}
