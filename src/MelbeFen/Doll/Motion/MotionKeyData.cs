/*
 * Plain data holders for a motion: the per-keyframe step and skip, the per-part values of one
 * keyframe, and a step-labelled event.
 */
using UnityEngine;
using System;

namespace MelbeFen.Doll.Motion
{
	internal class BaseData
	{
		public int Step = 0;
		public int Skip = 1;
	}

	internal class PartData
	{
		//----------------------------
		// 描画用データ
		//----------------------------

		// Doll 機能用データ
		public float Angle = 0.0f;
		public int Order = 0;
		public Vector2 Offset = Vector2.zero;
		public int Index = 0;
		public int TemplateIndex;
		public bool IsRagDoll = false;
		/// <summary>
		/// Scales and Frip have no initializer, so they are zero until a loader, addParts or
		/// setPartDefaultValue_ sets them.
		/// </summary>
		public Vector2 ScaleLT;
		public Vector2 ScaleRT;
		public Vector2 ScaleLB;
		public Vector2 ScaleRB;
		public Vector2 Frip;
		public float RagDollGravDir = -90f;
	}

	/// <summary>
	/// イベントデータ
	/// </summary>
	public class EventData
	{
		/// <summary>
		/// ラベル
		/// </summary>
		public string Label = "";

		/// <summary>
		/// ステップ
		/// </summary>
		public int Step = -1;
	}
}
