using System.IO;
using System.Runtime.CompilerServices;
using MelbeFen.Graphics.Particle;
using UnityEngine;

namespace Tests
{
	// Starts the game the way the host does, in a fresh scene, from the repository root.
	static class Game
	{
		public static string RepoRoot([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

		public static void Clean()
		{
			Directory.SetCurrentDirectory(RepoRoot());
			Player.Reset();
			// the particle pool is static: drop the elements of earlier scenes
			var pool = typeof(ParticleMgr).GetField("mParticle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			((System.Collections.IList)pool.GetValue(null)).Clear();
		}

		public static void Start()
		{
			Clean();
			new GameObject("Root").AddComponent<Root>();
			Player.Frame("");
		}

		public static void Frames(int n, string line = "") { for (int i = 0; i < n; i++) Player.Frame(line); }

		public static T Find<T>() where T : Object => Object.FindObjectsOfType<T>()[0];
	}
}
