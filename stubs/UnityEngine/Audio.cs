// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): audio holders and file:// loading.
using System.IO;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0 }

	public sealed class AudioClip : Object
	{
		internal static AudioClip fromFile_(string path) => new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
	}

	public sealed class AudioSource : Component
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public void Play() { }
		public void Stop() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal virtual void receive_(string url) { }
	}

	public sealed class DownloadHandlerAudioClip : DownloadHandler
	{
		public DownloadHandlerAudioClip(string uri, AudioType audioType) { }
		public AudioClip audioClip { get; private set; }

		internal override void receive_(string url)
		{
			if (!url.StartsWith("file://")) return;
			string path = url.Substring("file://".Length).TrimStart('/');
			if (Path.DirectorySeparatorChar == '/') path = "/" + path;
			audioClip = File.Exists(path) ? AudioClip.fromFile_(path) : null;
		}
	}

	public class UploadHandler
	{
	}

	/// <summary>Reads file:// URLs at once: isDone is true as soon as SendWebRequest returns.</summary>
	public sealed class UnityWebRequest
	{
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			mUrl = url;
			this.downloadHandler = downloadHandler;
		}
		private readonly string mUrl;
		public DownloadHandler downloadHandler { get; }
		public bool isDone { get; private set; }

		public void SendWebRequest()
		{
			downloadHandler?.receive_(mUrl);
			isDone = true;
		}
		public void Dispose() { }
	}
}
