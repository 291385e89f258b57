/*
 * Draws a texture frame on a mesh built in code: Awake builds a unit square out of an 8×8 grid of
 * quads, and each LateUpdate, after DrawObject has reset the transform from Position, Angle and
 * Scale, stretches it to the current frame's pixel size and pushes texture, order, color and
 * corner offsets to the material. Setting Texture or Center marks a dirty flag so the texture
 * offset is uploaded only after a change. The corner getters compute the rotated, scaled corners
 * from frame 0, and isContain tests a point against them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Object
{
	/// <summary>
	/// メッシュオブジェクト
	/// </summary>
	[RequireComponent(typeof(MeshRenderer))]
	[RequireComponent(typeof(MeshFilter))]
	public class MeshObject : DrawObject
	{
		// 変形させる頂点のX
		protected Vector2 VtxOffsetLT { get; set; } = new Vector2(0, 0);
		protected Vector2 VtxOffsetRT { get; set; } = new Vector2(0, 0);
		protected Vector2 VtxOffsetLB { get; set; } = new Vector2(0, 0);
		protected Vector2 VtxOffsetRB { get; set; } = new Vector2(0, 0);

		/// <summary>
		/// 真ん中位置
		/// </summary>
		public Vector2 Center
		{
			get
			{
				return Texture.Center;
			}
			set
			{
				// Center lives on the texture, so Texture must be assigned, for instance by
				// loadImage, before this is read or set.
				mIsTextureDirty = true;
				Texture.Center = value;
			}
		}

		/// <summary>
		/// 描画内容
		/// </summary>
		private bool mIsTextureDirty = false;
		private Graphics.AnimationTexture mTexture;
		public Graphics.AnimationTexture Texture
		{
			get
			{
				return mTexture;
			}
			set
			{
				mIsTextureDirty = true;
				mTexture = value;
			}
		}

		/// <summary>
		/// メッシュ
		/// </summary>
		protected Mesh Mesh { get; set; }

		/// <summary>
		/// メッシュレンダラー
		/// </summary>
		protected MeshRenderer MeshRenderer { get; set; }

		/// <summary>
		/// メッシュフィルター
		/// </summary>
		protected MeshFilter MeshFilter { get; set; }

		/// <summary>
		/// 画像を読み込む
		/// </summary>
		/// <param name="path">パス</param>
		/// <param name="num">分割枚数</param>
		public virtual void loadImage(string path, int num, Vector2 center)
		{
			Texture = new Graphics.AnimationTexture(path, num, center);
		}

		/// <summary>
		/// 含まれているかどうか
		/// </summary>
		public bool isContain(Vector3 pos)
		{
			//0 1
			//3 2
			var p0 = getTL();
			var p1 = getTR();
			var p2 = getBL();
			var p3 = getBR();

			// Each product is negative when pos lies on the inner side of one edge; only all four
			// negative counts as inside, so a point exactly on an edge returns false.
			float step_p0_p1 = Math.dotProduct(pos - new Vector3(p0.x, p0.y), p0 - p2);
			float step_p1_p0 = Math.dotProduct(pos - new Vector3(p1.x, p1.y), p1 - p0);
			float step_p2_p3 = Math.dotProduct(pos - new Vector3(p2.x, p2.y), p2 - p3);
			float step_p3_p2 = Math.dotProduct(pos - new Vector3(p3.x, p3.y), p3 - p1);

			if(step_p0_p1 < 0.0f && step_p1_p0 < 0.0f && step_p2_p3 < 0.0f && step_p3_p2 < 0.0f)
			{
				return true;
			}

			return false;
		}

		public Rect getRect()
		{
			int width = Texture.getImage(0).width;
			int height = Texture.getImage(0).height;
			var size = new Vector2(width, height);
			var scale_size = new Vector2(size.x * Scale.x, size.y * Scale.y);
			return new Rect(new Vector2(Position.x, Position.y) - Texture.Pivot - new Vector2(0, scale_size.y), scale_size);
		}

		public virtual Vector2 getTL()
		{
			var size = Texture.getImage(0).texelSize;
			// Local offset of the top-left corner from Position: the pivot scaled by texel size
			// plus Center, both negated.
			float ofs_x = -Texture.Pivot.x * size.x - Texture.Center.x;
			float ofs_y = -Texture.Pivot.y * size.y - Texture.Center.y;

			// The x offset runs along Angle and the y offset along Angle - 90, each multiplied by
			// Scale, rotating the corner about Position.
			float x = Position.x + (Math.lengthdir_x(ofs_x * Scale.x, Angle) + Math.lengthdir_x(ofs_y * Scale.y, Angle - 90));
			float y = Position.y + (Math.lengthdir_y(ofs_x * Scale.x, Angle) + Math.lengthdir_y(ofs_y * Scale.y, Angle - 90));

			return new Vector2(x, y);
		}
		public virtual Vector2 getTR()
		{
			var size = Texture.getImage(0).texelSize;
			float ofs_x = -Texture.Pivot.x * size.x - Texture.Center.x;
			float ofs_y = -Texture.Pivot.y * size.y - Texture.Center.y;
			float width = Texture.getImage(0).width + ofs_x;

			float x = Position.x + (Math.lengthdir_x(width * Scale.x, Angle) + Math.lengthdir_x(ofs_y * Scale.y, Angle - 90));
			float y = Position.y + (Math.lengthdir_y(width * Scale.x, Angle) + Math.lengthdir_y(ofs_y * Scale.y, Angle - 90));

			return new Vector2(x, y);
		}
		public virtual Vector2 getBL()
		{
			var size = Texture.getImage(0).texelSize;
			float ofs_x = -Texture.Pivot.x * size.x - Texture.Center.x;
			float ofs_y = -Texture.Pivot.y * size.y - Texture.Center.y;
			float height = Texture.getImage(0).height + ofs_y;

			float x = Position.x + (Math.lengthdir_x(ofs_x * Scale.x, Angle) + Math.lengthdir_x(height * Scale.y, Angle - 90));
			float y = Position.y + (Math.lengthdir_y(ofs_x * Scale.x, Angle) + Math.lengthdir_y(height * Scale.y, Angle - 90));

			return new Vector2(x, y);
		}
		public virtual Vector2 getBR()
		{
			var size = Texture.getImage(0).texelSize;
			float ofs_x = -Texture.Pivot.x * size.x - Texture.Center.x;
			float ofs_y = -Texture.Pivot.y * size.y - Texture.Center.y;
			float width = Texture.getImage(0).width + ofs_x;
			float height = Texture.getImage(0).height + ofs_y;

			float x = Position.x + (Math.lengthdir_x(width * Scale.x, Angle) + Math.lengthdir_x(height * Scale.y, Angle - 90));
			float y = Position.y + (Math.lengthdir_y(width * Scale.x, Angle) + Math.lengthdir_y(height * Scale.y, Angle - 90));

			return new Vector2(x, y);
		}

		/// <summary>
		/// 生成
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			Mesh = new Mesh();

			// 線分の頂点座標を作る
			List<Vector3> vertexpos_list = new List<Vector3>();
			// Each of the 64 cells gets its own four vertices, ordered top-left, bottom-left,
			// top-right, bottom-right, spanning -0.5 to 0.5 in 0.125 steps; cell x=1, y=0 yields
			// (-0.375,0.5), (-0.375,0.375), (-0.25,0.5), (-0.25,0.375), for 256 vertices in all.
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					float pos_x = -0.5f + 0.125f * x;
					float pos_y = +0.5f - 0.125f * y;
					vertexpos_list.Add(new Vector3(pos_x, pos_y));
					vertexpos_list.Add(new Vector3(pos_x, pos_y - 0.125f));
					vertexpos_list.Add(new Vector3(pos_x + 0.125f, pos_y));
					vertexpos_list.Add(new Vector3(pos_x + 0.125f, pos_y - 0.125f));
				}
			}
			Mesh.vertices = vertexpos_list.ToArray();

			//頂点を繋げていく
			List<int> triangle_list = new List<int>();
			int current = 0;
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					// Two triangles per cell, (0,1,2) and (2,1,3) from the cell's first vertex,
					// which is why current advances by four; they depend on the vertex order
					// above.
					triangle_list.Add(current + 0); triangle_list.Add(current + 1); triangle_list.Add(current + 2);
					triangle_list.Add(current + 2); triangle_list.Add(current + 1); triangle_list.Add(current + 3);
					current += 4;
				}
			}
			Mesh.triangles = triangle_list.ToArray();

			List<Vector2> uv_list = new List<Vector2>();
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					// UVs follow the same grid over 0..1 with v starting at 1 on the top row, so
					// each vertex samples the matching point of the texture.
					float pos_x = 0.0f + 0.125f * x;
					float pos_y = 1.0f - 0.125f * y;
					uv_list.Add(new Vector3(pos_x, pos_y));
					uv_list.Add(new Vector3(pos_x, pos_y - 0.125f));
					uv_list.Add(new Vector3(pos_x + 0.125f, pos_y));
					uv_list.Add(new Vector3(pos_x + 0.125f, pos_y - 0.125f));
				}
			}
			Mesh.uv = uv_list.ToArray();

			MeshRenderer = GetComponent<MeshRenderer>();
			MeshFilter = GetComponent<MeshFilter>();
			// The filter shares this mesh, whose bounds are then set to the largest float extent
			// so it is not culled.
			MeshFilter.sharedMesh = Mesh;

			//描画範囲設定
			Mesh.bounds = new Bounds(Vector3.zero, new Vector3(float.MaxValue, float.MaxValue));
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (Texture != null)
			{
				//画像を大きくする
				Texture2D texture = Texture.getImage(DrawIndex);
				// DrawObject.LateUpdate has just reset localScale to Scale, so this multiply does
				// not build up across frames: Scale (1,1) with a 64×32 frame gives a local scale
				// of (64,32) over the unit mesh.
				Vector3 local = this.transform.localScale;
				local.x *= texture.width;
				local.y *= texture.height;
				this.transform.localScale = local;

				//フレームの位置を変更
				MeshRenderer.sortingOrder = DrawOrder;
				// Renderer.material gives this renderer its own material instance, so these
				// settings affect only this object.
				MeshRenderer.material.mainTexture = texture;
				// Corner offsets are packed per axis in the order LT, RT, LB, RB.
				MeshRenderer.material.SetVector("_VtxOffsetX", new Vector4(VtxOffsetLT.x, VtxOffsetRT.x, VtxOffsetLB.x, VtxOffsetRB.x));
				MeshRenderer.material.SetVector("_VtxOffsetY", new Vector4(VtxOffsetLT.y, VtxOffsetRT.y, VtxOffsetLB.y, VtxOffsetRB.y));
				MeshRenderer.material.color = Color;

				// The offset is uploaded only after Texture or Center changed, then the flag is
				// cleared.
				if (mIsTextureDirty)
				{
					Vector2 offset = Texture.Offset;

					//_OffsetX + _UScale * uvs.u の演算が挟まる

					MeshRenderer.material.SetFloat("_OffsetX", offset.x);
					MeshRenderer.material.SetFloat("_OffsetY", offset.y);

					mIsTextureDirty = false;
				}
			}
		}
	}
}
