// Stand-in for UnityEngine's immediate-mode GUI: draws into a list (GUI.Drawn) that the host prints; the host clicks and types by text.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	// One thing an OnGUI pass drew: kind (Label, Button, TextField, Box, Toggle, Texture), screen rect, text.
	public class GUIItem
	{
		public string kind;
		public Rect rect;
		public string text;
		public override string ToString() { return kind + " \"" + text + "\" " + rect; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
		public float fixedWidth, fixedHeight;
		public Vector2 contentOffset;

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; normal = other.normal; hover = other.hover; active = other.active; focused = other.focused;
			font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			wordWrap = other.wordWrap; richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
		}
		public static GUIStyle none { get { return new GUIStyle(); } }
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle(), button = new GUIStyle(), toggle = new GUIStyle(), label = new GUIStyle(),
			textField = new GUIStyle(), textArea = new GUIStyle(), window = new GUIStyle();
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUISkin() { }
	}

	public static class GUI
	{
		public static List<GUIItem> Drawn = new List<GUIItem>();
		static List<GUIItem> drawing = new List<GUIItem>();
		static readonly List<string> clicks = new List<string>();
		static readonly Queue<string> typed = new Queue<string>();
		static readonly Stack<Vector2> groups = new Stack<Vector2>();
		static GUISkin _skin;

		public static GUISkin skin { get { if (_skin == null) _skin = new GUISkin(); return _skin; } set { _skin = value; } }
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static int depth;
		public static bool enabled = true;
		public static bool changed;

		// Host: the next Button/Toggle drawn with this text reports a click (once).
		public static void ClickNext(string text) { clicks.Add(text); }
		// Host: the next TextField drawn returns this text (once).
		public static void TypeNext(string text) { typed.Enqueue(text); }

		internal static void BeginFrame() { drawing = new List<GUIItem>(); groups.Clear(); }
		internal static void EndFrame() { Drawn = drawing; }
		internal static void Reset()
		{
			Drawn = new List<GUIItem>(); drawing = new List<GUIItem>();
			clicks.Clear(); typed.Clear(); groups.Clear(); _skin = null;
			color = backgroundColor = contentColor = Color.white; depth = 0; enabled = true; changed = false;
		}

		static void Draw(string kind, Rect position, string text)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : Vector2.zero;
			drawing.Add(new GUIItem { kind = kind, rect = new Rect(position.x + o.x, position.y + o.y, position.width, position.height), text = text ?? "" });
		}
		static bool Clicked(string text)
		{
			if (!enabled || !clicks.Remove(text ?? "")) return false;
			changed = true;
			return true;
		}

		public static void Label(Rect position, string text) { Draw("Label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text); }
		public static void Label(Rect position, Texture image) { Draw("Label", position, image != null ? image.name : ""); }
		public static void Box(Rect position, string text) { Draw("Box", position, text); }
		public static void Box(Rect position, string text, GUIStyle style) { Draw("Box", position, text); }
		public static void DrawTexture(Rect position, Texture image) { Draw("Texture", position, image != null ? image.name : ""); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0f) { DrawTexture(position, image); }

		public static bool Button(Rect position, string text) { Draw("Button", position, text); return Clicked(text); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, Texture image) { return Button(position, image != null ? image.name : ""); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, image); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			Draw("Toggle", position, text);
			return Clicked(text) ? !value : value;
		}
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, text); }

		public static string TextField(Rect position, string text) { return TextField(position, text, -1); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return TextField(position, text, maxLength); }
		public static string TextField(Rect position, string text, int maxLength)
		{
			text = text ?? "";
			if (enabled && typed.Count > 0) { text = typed.Dequeue(); changed = true; }
			if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
			Draw("TextField", position, text);
			return text;
		}

		public static void BeginGroup(Rect position)
		{
			Vector2 o = groups.Count > 0 ? groups.Peek() : Vector2.zero;
			groups.Push(new Vector2(o.x + position.x, o.y + position.y));
		}
		public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
	}
}
