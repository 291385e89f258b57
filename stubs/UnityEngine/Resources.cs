// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): resources, application settings.
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>Assets/Resources/&lt;path&gt;.*: .prefab gives an empty GameObject (not in the scene), a sound file an AudioClip, else null.</summary>
		public static Object Load(string path)
		{
			string full = Application.dataPath + "/Resources/" + path.TrimStart('/');
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (var file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f))
			{
				if (Path.GetFileNameWithoutExtension(file) != name) continue;
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
				case ".prefab": return new GameObject(name, false);
				case ".wav":
				case ".ogg":
				case ".mp3": return AudioClip.fromFile_(file);
				}
			}
			return null;
		}
	}

	public static class Application
	{
		public static string dataPath => Directory.GetCurrentDirectory().Replace('\\', '/') + "/Assets";
		public static int targetFrameRate { get; set; } = -1;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
