// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; Renderer, Material, Shader, Texture2D (real pixels), TextMesh, Font and immediate-mode GUI whose buttons are listed in the scene dump.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum MotionVectorGenerationMode { Object = 1, ForceNoMotion = 2 }
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }
    public enum FilterMode { Point = 0, Bilinear = 1 }
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum TextAlignment { Left, Center }
    public enum FontStyle { Normal, Bold }

    public abstract class Renderer : Component
    {
        Material shared, owned;
        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        public Material sharedMaterial { get => shared; set => shared = value; }
        // First access makes an own copy "<name> (Instance)" of the shared material; later accesses return it.
        public Material material
        {
            get
            {
                if (owned == null || !ReferenceEquals(owned, shared))
                {
                    Material src = shared ?? Material.DefaultMaterial;
                    owned = new Material(src) { name = src.name + " (Instance)" };
                    shared = owned;
                }
                return owned;
            }
            set => shared = value;
        }

        // World-space box around the MeshFilter's mesh.
        public Bounds bounds
        {
            get
            {
                // Only a MeshFilter's mesh counts here. A SpriteRenderer, or a renderer without a
                // mesh, gets a zero-size box at its position. Unity bounds whatever the renderer
                // draws, such as the sprite.
                var mf = go.GetComponent<MeshFilter>();
                return mf != null && mf.sharedMesh != null ? WorldBounds(transform, mf.sharedMesh.bounds) : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 lo = local.min, hi = local.max;
            var b = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
            return b;
        }

        internal override void AfterClone() => owned = null;
        protected string MaterialText() =>
            shared == null ? "material=none" : "material=\"" + shared.name + "\" color=" + shared.color.ToString();
    }

    public class MeshRenderer : Renderer
    {
        internal override string DumpDetail() => "MeshRenderer enabled=" + (enabled ? "true " : "false ") + MaterialText();
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        internal override string DumpDetail() => "SpriteRenderer enabled=" + (enabled ? "true" : "false") + " color=" + color;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        Shader() { }
        public static Shader Find(string name)
        {
            // An unknown name makes and caches a new Shader, so this never returns null. Unity
            // returns null for a shader it cannot find.
            if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
            foreach (var kv in source.textures) textures[kv.Key] = kv.Value;
        }

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { set => SetTexture("_MainTex", value); }
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public void SetTexture(string name, Texture value) => textures[name] = value;

        static Material defaultMaterial;
        internal static Material DefaultMaterial => defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
        internal static void ResetDefaults() => defaultMaterial = null;
    }

    public class Texture : Object
    {
        internal int w, h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        Color32[] px;
        public TextureFormat format { get; }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            w = width; h = height; format = textureFormat; name = "";
            px = new Color32[Math.Max(0, width * height)];
            for (int i = 0; i < px.Length; i++) px[i] = Store(new Color32(0, 0, 0, 0));
        }

        Color32 Store(Color32 c) => format == TextureFormat.RGB24 ? new Color32(c.r, c.g, c.b, 255) : c;

        /// <summary>
        /// miplevel is ignored and only the single pixel array is written. A shorter or longer
        /// colors array is copied only as far as both lengths allow.
        /// </summary>
        public void SetPixels32(Color32[] colors, int miplevel = 0) { for (int i = 0; i < px.Length && i < colors.Length; i++) px[i] = Store(colors[i]); }
        /// <summary>
        /// The body is empty because nothing is uploaded anywhere. In Unity this sends the pixel
        /// changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class Font : Object
    {
        public Material material { get; set; }
        public Font(string name) { this.name = name; material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" }; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public bool richText { get; set; } = true;
        internal override string DumpDetail() =>
            "TextMesh text=" + Engine.Q(text) + " color=" + color;
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool wordWrap { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            name = other.name; alignment = other.alignment; fontSize = other.fontSize; fontStyle = other.fontStyle; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
    }

    public sealed class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string styleName)
        {
            if (!styles.TryGetValue(styleName, out var s)) styles[styleName] = s = new GUIStyle { name = styleName };
            return s;
        }
    }

    // Immediate-mode GUI: draws nothing; the buttons of the last OnGUI pass are listed under "GUI" at
    // the end of the scene dump, and a button is clicked on the frame the left mouse button goes down inside it.
    public static class GUI
    {
        internal static readonly List<string> buttons = new List<string>();
        public static GUISkin skin { get; } = new GUISkin { name = "Default" };
        /// <summary>
        /// The style argument is unused. Unity's GUI.Button reports a click when the mouse button
        /// is released over it, not on the press.
        /// </summary>
        public static bool Button(Rect position, string text, GUIStyle style)
        {
            buttons.Add("  Button rect=" + position + " text=" + Engine.Q(text));
            // GUI rectangles count y down from the top of the screen, the mouse up from the bottom.
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
