// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): textures, meshes, materials, camera as holders.
namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
		public Vector2 texelSize => new Vector2(1f / width, 1f / height);
	}

	public class Texture2D : Texture
	{
		private static Texture2D sWhite;
		public static Texture2D whiteTexture => sWhite ?? (sWhite = new Texture2D(4, 4));

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public void SetPixel(int x, int y, Color color) { }
		/// <summary>
		/// Gives blockWidth*blockHeight default colors, all zero, whatever was set; Unity returns
		/// the texture's pixels.
		/// </summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => new Color[blockWidth * blockHeight];
		public void SetPixels(Color[] colors) { }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }

		/// <summary>Reads only the size from a PNG header (IHDR width/height, big-endian at bytes 16..23).</summary>
		public bool LoadImage(byte[] data)
		{
			// Unity also loads JPG data; here anything without PNG at bytes 1 to 3 returns false.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}
	}

	public class RenderTexture : Texture
	{
		private bool mCreated;
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
		public bool IsCreated() => mCreated;
		public bool Create() => mCreated = true;
	}

	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) { }
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; }
		public Vector2[] uv { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Always gives a new Shader, even for a name no shader has; Unity returns null there.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public void SetVector(string name, Vector4 value) { }
		public void SetFloat(string name, float value) { }
	}

	public class Renderer : Component
	{
		private Material mMaterial;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material material { get => mMaterial ?? (mMaterial = new Material(Shader.Find("Standard"))); set => mMaterial = value; }
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	/// <summary>A holder; ScreenToWorldPoint maps an orthographic view of pixelWidth x pixelHeight.</summary>
	public sealed class Camera : Component
	{
		/// <summary>
		/// Fixed at 800 by 600; Unity reports the camera's real pixel size.
		/// </summary>
		public int pixelWidth => 800;
		public int pixelHeight => 600;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float k = 2f * orthographicSize / pixelHeight;
			var c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2f) * k, c.y + (p.y - pixelHeight / 2f) * k, c.z + p.z);
		}
	}
}
