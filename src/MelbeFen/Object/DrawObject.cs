using UnityEngine;

namespace MelbeFen.Object
{
	/// <summary>
	/// 描画要オブジェクト
	/// </summary>
	public class DrawObject : MonoBehaviour
	{
		/// <summary>
		/// 座標
		/// </summary>
		public Vector3 Position { get; set; }

		/// <summary>
		/// 角度
		/// </summary>
		public float Angle { get; set; }

		/// <summary>
		/// 大きさ
		/// </summary>
		public Vector3 Scale { get; set; } = Vector3.one;

		/// <summary>
		/// 色味
		/// </summary>
		public Color Color { get; set; } = Color.white;

		/// <summary>
		/// 描画順位
		/// </summary>
		public int DrawOrder { get; set; }

		/// <summary>
		/// 描画インデックス
		/// </summary>
		public float DrawIndex { get; set; }

		public float RotateReversal
		{
			get
			{
				// The sign of the x scale flips the rotation axis, so a mirrored object rotates
				// the opposite way.
				return transform.localScale.x;
			}
		}

		//MonoBehaviourから継承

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
			updateStatus_();
		}
		
		protected virtual void LateUpdate()
		{
			updateStatus_();
		}

		private void updateStatus_()
		{
			// These properties are pushed every frame, overwriting any direct transform edits.
			transform.position = Position;
			transform.rotation = Quaternion.AngleAxis(Angle, RotateReversal * Vector3.forward);
			// MeshObject multiplies this scale by the texture size afterwards, so this must run
			// first.
			transform.localScale = Scale;
		}
	}
}
