// Stand-in for the engine's immediate GUI: it draws nothing, but records what each OnGUI pass
// draws (texture or text, rect, colour, depth) so that the host can read the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public class GUIStyle
    {
        public int fontSize;
        public bool wordWrap;
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public class Drawn
    {
        public Texture texture;
        public string text;
        public Rect rect;
        public Color color;
        public int depth;
        public Matrix4x4 matrix;
        public override string ToString() { return (text ?? (texture != null ? texture.name : "(no texture)")) + " at " + rect; }
    }

    public static class GUI
    {
        public static readonly List<Drawn> drawn = new List<Drawn>();
        public static int depth;
        public static Color color = Color.white, backgroundColor = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin = new GUISkin();

        internal static void BeginFrame() { drawn.Clear(); depth = 0; color = Color.white; backgroundColor = Color.white; matrix = Matrix4x4.identity; }
        internal static void Reset() { BeginFrame(); skin = new GUISkin(); }

        static void Record(Texture t, string text, Rect r)
        {
            drawn.Add(new Drawn { texture = t, text = text, rect = r, color = color, depth = depth, matrix = matrix });
        }

        public static void DrawTexture(Rect position, Texture image) { Record(image, null, position); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { Record(image, null, position); }
        public static void Label(Rect position, string text, GUIStyle style) { Record(null, text, position); }
        public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }
        // True when the mouse went down this frame inside the rect (GUI rects have y down).
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record(null, text, position);
            var mouse = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            return Input.GetMouseButtonDown(0) && position.Contains(mouse);
        }
    }

    public static class GUIUtility
    {
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { GUI.matrix = Matrix4x4.RotateAbout(angle, pivotPoint) * GUI.matrix; }
    }
}
