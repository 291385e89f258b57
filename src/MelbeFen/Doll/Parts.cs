/*
 * Stores one body part's animated values and turns them into a drawn mesh pose each frame. Each
 * value keeps an inner value that is advanced by a per-step diff, an offset added on top of it,
 * and a view copy that drawing reads. updateStatus advances the inner values, updateParts runs the
 * follower callbacks and then refreshes the view copies, postUpdateStatus eases the ragdoll angle,
 * and updatePosition combines the part's pose with its parent's. A parent's updatePosition must
 * run before its children's, because the children read its position, angle and averaged scale.
 */
using System;
using UnityEngine;

namespace MelbeFen.Doll
{
	/// <summary>
	/// 人型の部品
	/// </summary>
	public class Parts : Object.MeshObject
	{
		// 補間する値 (Value = ValueInner + ValueOffset, ValueView = 表示中の値)
		public class FloatValue
		{
			public float ValueInner, ValueDiff, ValueOffset, ValueView;
			public float Value { get { return ValueInner + ValueOffset; } }
		}
		public class Vector2Value
		{
			public Vector2 ValueInner, ValueDiff, ValueOffset, ValueView;
			public Vector2 Value { get { return ValueInner + ValueOffset; } }
			public Vector2Value(Vector2 init) { ValueInner = ValueView = init; }
		}
		public class IntValue
		{
			public int ValueInner, ValueView;
			public int ValueForce = -1;
			/// <summary>
			/// A ValueForce of 0 or more overrides the animated value, so ValueForce 3 yields 3
			/// whatever ValueInner holds; the default of -1 means no override.
			/// </summary>
			public int Value { get { return ValueForce >= 0 ? ValueForce : ValueInner; } }
		}

		public DollObject Root { get; set; }
		public Parts Parent { get; set; }
		public float ParentOffsetRate { get; set; } = 1.0f;
		public bool IsApplyParentScale { get; set; }
		public bool IsBaseDoll { get; set; }
		public Texture2D SubTexture { get; set; }
		public bool IsRagDoll { get; set; }
		public float RagDollGravDir { get; set; } = -90.0f;

		/// <summary>
		/// 毎フレームの追従処理 (当たり判定の update など)
		/// </summary>
		public event Action UpdateCallBack;

		public Vector2Value Offset = new Vector2Value(Vector2.zero);
		public FloatValue DrawAngle = new FloatValue();
		public Vector2Value ScaleLT = new Vector2Value(Vector2.one);
		public Vector2Value ScaleRT = new Vector2Value(Vector2.one);
		public Vector2Value ScaleLB = new Vector2Value(Vector2.one);
		public Vector2Value ScaleRB = new Vector2Value(Vector2.one);
		public IntValue Index = new IntValue();
		public IntValue Order = new IntValue();
		public Vector2Value Frip = new Vector2Value(Vector2.one);

		// データ空間(左向き, y上, 反時計回り)での姿勢
		private Vector2 mPos;
		private float mAngle;
		private Vector2 mScale = Vector2.one;
		private float mRagAngle;
		private bool mIsUpdate;

		/// <summary>
		/// 前フレームの姿勢で追従物を更新し、表示値を取り込む
		/// </summary>
		public void updateParts()
		{
			// The callbacks run before the view copies refresh, so they see the pose left by the
			// last updatePosition.
			UpdateCallBack?.Invoke();

			// When updateStatus was last given false, the view copies stay frozen while the inner
			// values keep advancing.
			if (mIsUpdate)
			{
				Offset.ValueView = Offset.Value;
				DrawAngle.ValueView = DrawAngle.Value;
				ScaleLT.ValueView = ScaleLT.Value;
				ScaleRT.ValueView = ScaleRT.Value;
				ScaleLB.ValueView = ScaleLB.Value;
				ScaleRB.ValueView = ScaleRB.Value;
				Index.ValueView = Index.Value;
				Order.ValueView = Order.Value;
				Frip.ValueView = Frip.Value;
			}
		}

		/// <summary>
		/// 差分を進める
		/// </summary>
		public void updateStatus(bool isUpdate)
		{
			mIsUpdate = isUpdate;
			DrawAngle.ValueInner += DrawAngle.ValueDiff;
			Offset.ValueInner += Offset.ValueDiff;
			ScaleLT.ValueInner += ScaleLT.ValueDiff;
			ScaleRT.ValueInner += ScaleRT.ValueDiff;
			ScaleLB.ValueInner += ScaleLB.ValueDiff;
			ScaleRB.ValueInner += ScaleRB.ValueDiff;
		}

		/// <summary>
		/// ラグドール: 重力方向へ垂れ下がるよう角度を寄せる
		/// </summary>
		public void postUpdateStatus()
		{
			if (!IsRagDoll)
			{
				// Resetting the angle makes a part that leaves ragdoll mode snap straight back to
				// its keyframe angle.
				mRagAngle = 0;
				return;
			}
			// Uses the parent's angle from its last updatePosition, scaled the same way
			// updatePosition scales it.
			float parent_angle = (Parent != null ? Parent.mAngle * ParentOffsetRate : 0);
			// Once the ragdoll angle reaches this target, the final angle in updatePosition
			// becomes RagDollGravDir + 90. With the default of -90, the part hangs at 0 degrees
			// whatever its parent and keyframe angles are.
			float target = RagDollGravDir + 90.0f - parent_angle - DrawAngle.ValueView;
			// Closes 20% of the remaining gap on each call: going from 0 toward 50, it reads 10,
			// 18 and then 26.4.
			mRagAngle += (target - mRagAngle) * 0.2f;
		}

		/// <summary>
		/// 親と人型から表示姿勢を求める
		/// </summary>
		public void updatePosition()
		{
			Vector2 ofs = Offset.ValueView;
			// The four corner scales are averaged, so LT (2, 1) with the other three at (1, 1)
			// gives (1.25, 1); children use this average when IsApplyParentScale is set.
			mScale = (ScaleLT.ValueView + ScaleRT.ValueView + ScaleLB.ValueView + ScaleRB.ValueView) * 0.25f;
			if (Parent == null)
			{
				mPos = ofs;
				mAngle = DrawAngle.ValueView + mRagAngle;
			}
			else
			{
				if (IsApplyParentScale)
				{
					// The offset is stretched by the parent's averaged scale: (10, 4) under a
					// scale of (2, 1) becomes (20, 4).
					ofs = new Vector2(ofs.x * Parent.mScale.x, ofs.y * Parent.mScale.y);
				}
				float rad = Parent.mAngle * Mathf.Deg2Rad;
				float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
				// Rotates the offset counterclockwise by the parent's angle: with the parent at 90
				// degrees, (10, 0) becomes (0, 10) from the parent's position.
				mPos = Parent.mPos + new Vector2(ofs.x * cos - ofs.y * sin, ofs.x * sin + ofs.y * cos);
				mAngle = Parent.mAngle * ParentOffsetRate + DrawAngle.ValueView + mRagAngle;
			}

			int frip = Root.Frip;
			Vector3 root_pos = Root.transform.position;
			// Root.Frip multiplies the x offset, the angle and the x scale, so a value of -1
			// mirrors the part around the doll's root position.
			Position = new Vector3(root_pos.x + mPos.x * frip, root_pos.y + mPos.y, root_pos.z);
			Angle = mAngle * frip;
			Scale = new Vector3(frip * Frip.ValueView.x, Frip.ValueView.y, 1.0f);
			DrawOrder = Root.DollOrder + Order.ValueView;
			DrawIndex = Index.ValueView;

			// Corner offsets are measured from unit scale, so a corner scale of (1.2, 1) gives an
			// offset of (0.2, 0).
			VtxOffsetLT = ScaleLT.ValueView - Vector2.one;
			VtxOffsetRT = ScaleRT.ValueView - Vector2.one;
			VtxOffsetLB = ScaleLB.ValueView - Vector2.one;
			VtxOffsetRB = ScaleRB.ValueView - Vector2.one;
		}
	}
}
