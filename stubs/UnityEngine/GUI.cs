// Stand-in for the Unity engine's immediate-mode GUI (OnGUI code): GUI and GUILayout record what
// is drawn each frame, and a Button or Toolbar entry returns true when the start program clicked
// it by its text.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name = "";
		public GUIStyle() { }
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public static class GUI
	{
		static List<string> drawing = new List<string>();
		static readonly Queue<string> clicks = new Queue<string>();
		static string click;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;

		/// <summary>What the last frame's OnGUI code drew, one line an element.</summary>
		public static IList<string> LastFrame { get; private set; } = new List<string>();
		/// <summary>Queues a click on the button or toolbar entry with this text.</summary>
		public static void Click(string text) { lock (clicks) clicks.Enqueue(text); }

		internal static void BeginFrame()
		{
			drawing = new List<string>();
			lock (clicks) click = clicks.Count > 0 ? clicks.Dequeue() : null;
		}
		internal static void EndFrame()
		{
			LastFrame = drawing;
			if (click != null) Debug.LogWarning("gui: nothing drawn reads \"" + click + "\"");
			click = null;
		}
		internal static void Reset() { lock (clicks) clicks.Clear(); drawing = new List<string>(); LastFrame = new List<string>(); click = null; }

		static string Text(Texture image) { return image == null ? "" : image.name; }
		internal static void Record(string kind, string text) { drawing.Add(kind + ": " + text); }
		internal static bool Pressed(string kind, string text)
		{
			Record(kind, text);
			if (click == null || click != text || !enabled) return false;
			click = null;
			return true;
		}

		public static void Label(Rect position, string text) { Record("label", text); }
		public static void Box(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Record("box", text); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", Text(image)); }
		/// <summary>
		/// Buttons here ignore position and style. One returns true only in the first OnGUI pass
		/// after GUI.Click queued its exact text, and only for the first control drawn with that
		/// text. In Unity, a button reacts to the mouse or a touch inside its rectangle.
		/// </summary>
		public static bool Button(Rect position, string text) { return Pressed("button", text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Pressed("button", text); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed("button", Text(image)); }
		/// <summary>
		/// Groups and layout areas do nothing in this stub. In Unity they offset and clip the
		/// controls drawn inside them.
		/// </summary>
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }

		internal static int Toolbar(int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++)
				if (Pressed(i == selected ? "toolbar*" : "toolbar", texts[i])) selected = i;
			return selected;
		}
	}

	public class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("label", text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Pressed("button", text); }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.Toolbar(selected, texts); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
	}
}
