/*
 * Reads an image file's bytes into a Texture2D; loadTexture is shared with AnimationTexture, and
 * both get null when the file does not exist.
 */
using UnityEngine;

namespace MelbeFen.Graphics
{
	/// <summary>
	/// 画像（.spr は PNG）
	/// </summary>
	public class Image
	{
		public Texture2D Texture { get; private set; }

		public void load(string path)
		{
			Texture = loadTexture(path);
		}

		// ファイルが無ければ null
		internal static Texture2D loadTexture(string path)
		{
			if (!System.IO.File.Exists(path)) { return null; }

			// The 2x2 size is only a starting value; LoadImage resizes the texture to the decoded
			// image.
			var texture = new Texture2D(2, 2);
			texture.LoadImage(System.IO.File.ReadAllBytes(path));
			return texture;
		}
	}
}
