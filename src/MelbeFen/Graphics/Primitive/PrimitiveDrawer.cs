/*
 * Collects debug boxes and labels for the current frame in a static queue. The Add methods append
 * items. draw, called by Framework during Repaint, first fills the boxes in world coordinates,
 * then places the labels in screen pixels, and finally clears the queue so each item is shown for
 * one frame only.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelbeFen.Graphics.Primitive
{
	/// <summary>
	/// デバッグ用の簡易図形。今フレーム分を溜め、Framework が描いて消す
	/// </summary>
	public static class PrimitiveDrawer
	{
		private class Item
		{
			public Vector3 Pos;
			public Vector2 Size;
			public Vector2 Offset;
			public string Text;
			public Color Color;
		}

		private static List<Item> sQueue = new List<Item>();

		// 球は外接する正方形で描く
		public static void AddSphere(Vector3 pos, float radius, Color color)
		{
			sQueue.Add(new Item { Pos = pos, Size = new Vector2(radius * 2, radius * 2), Color = color });
		}

		public static void AddCube(Vector3 pos, Vector3 size, Color color)
		{
			// The z size is dropped when converting to Vector2.
			sQueue.Add(new Item { Pos = pos, Size = size, Color = color });
		}

		public static void AddText(Vector3 pos, int size, Vector2 offset, string text, Color color)
		{
			// Labels get a fixed box 200 wide and the font size plus 4 tall.
			sQueue.Add(new Item { Pos = pos, Size = new Vector2(200, size + 4), Offset = offset, Text = text, Color = color });
		}

		// カメラの映す範囲をワールド座標のまま描き、キューを空にする
		public static void draw(Camera camera)
		{
			Vector3 c = camera.transform.position;
			float h = camera.orthographicSize;
			// Half the visible width in world units: a half-height of 360 in a 1280x720 view gives
			// 640.
			float w = h * camera.pixelWidth / camera.pixelHeight;

			GL.PushMatrix();
			// Maps the camera's visible world rectangle onto the pixel matrix, so the rectangles
			// below can be given in world units.
			GL.LoadPixelMatrix(c.x - w, c.x + w, c.y - h, c.y + h);
			foreach (var item in sQueue)
			{
				if (item.Text != null) { continue; }
				// The rectangle is centred on the item's position.
				var rect = new Rect(item.Pos.x - item.Size.x * 0.5f, item.Pos.y - item.Size.y * 0.5f, item.Size.x, item.Size.y);
				UnityEngine.Graphics.DrawTexture(rect, Texture2D.whiteTexture, new Rect(0, 0, 1, 1), 0, 0, 0, 0, item.Color);
			}
			GL.PopMatrix();

			// 文字は画面座標（左上原点）
			foreach (var item in sQueue)
			{
				if (item.Text == null) { continue; }
				// Converts world x to screen pixels: with the camera at x 0, w 640 and a
				// 1280-pixel view, an item at x 0 lands at pixel 640.
				float x = (item.Pos.x - (c.x - w)) / (2 * w) * camera.pixelWidth + item.Offset.x;
				// Flipped because the GUI origin is at the top: an item at the top edge (c.y + h)
				// gets y 0.
				float y = ((c.y + h) - item.Pos.y) / (2 * h) * camera.pixelHeight + item.Offset.y;
				GUI.color = item.Color;
				GUI.Label(new Rect(x, y, item.Size.x, item.Size.y), item.Text);
			}
			GUI.color = Color.white;

			sQueue.Clear();
		}
	}
}
