/*
 * Loads a sprite sheet PNG and cuts it into Count separate textures of equal width, left to right.
 * If the file is missing, the frame list stays empty and IsValid is false. getImage turns a
 * fractional frame position into one of these textures.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphics
{
	/// <summary>
	/// アニメーション画像。ファイルは count 枚のコマを横に並べた PNG
	/// </summary>
	public class AnimationTexture
	{
		private List<Texture2D> mImages = new List<Texture2D>();

		public string Path { get; private set; }
		public int Count { get; private set; }

		// 画像内の中心点（ピクセル）
		public Vector2 Center { get; set; }
		public Vector2 Pivot { get { return Center; } }

		// コマごとに別テクスチャなので UV のずれは無い
		public Vector2 Offset { get { return Vector2.zero; } }

		// ファイルが読めたかどうか
		public bool IsValid { get { return mImages.Count > 0; } }

		public AnimationTexture(string path, int count, Vector2 center)
		{
			Path = path;
			Count = count;
			Center = center;

			Texture2D sheet = Image.loadTexture(path);
			if (sheet == null) { return; }

			// Uses integer division: a 256-pixel sheet with 4 frames gives 64 each, while a
			// 250-pixel sheet gives 62 each and leaves its last 2 columns unused.
			int width = sheet.width / count;
			for (int i = 0; i < count; ++i)
			{
				var frame = new Texture2D(width, sheet.height);
				frame.SetPixels(sheet.GetPixels(i * width, 0, width, sheet.height));
				frame.Apply();
				mImages.Add(frame);
			}
		}

		// コマ番号は範囲に収める。読めていなければ null
		public Texture2D getImage(float index)
		{
			if (!IsValid) { return null; }
			// The index is truncated and then clamped: with 4 frames, 2.7 gives frame 2, -1 gives
			// frame 0 and 10 gives frame 3.
			return mImages[Mathf.Clamp((int)index, 0, mImages.Count - 1)];
		}
	}
}
