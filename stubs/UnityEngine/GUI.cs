// Part of the plain stand-in for the Unity engine (not Unity's code; nothing is rendered or heard): immediate-mode GUI answering click: tokens.
namespace UnityEngine
{
	public enum EventType { Repaint = 7 }

	// OnGUI runs once a frame in the stand-in, always as the Repaint event.
	public sealed class Event
	{
		public static Event current { get; } = new Event();
		public EventType type => EventType.Repaint;
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		public delegate void WindowFunction(int id);

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			func(id);
			return clientRect;
		}

		// True only in a frame whose line holds click:<text> (and while GUI.enabled).
		public static bool Button(Rect position, string text) => enabled && Input.isClicked_(text);
		public static bool Button(Rect position, Texture image) => false;
		public static bool Toggle(Rect position, bool value, string text) => enabled && Input.isClicked_(text) ? !value : value;
		public static string TextField(Rect position, string text, int maxLength) =>
			text != null && maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		public static void Label(Rect position, string text) { }
		public static void Box(Rect position, string text) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
		public static void EndScrollView() { }
		public static void DragWindow() { }
	}
}
