// Stand-in for the Unity engine's rendering types (UnityEngine): renderers, sprite renderers, render textures,
// 32-bit colours and HTML colour parsing. Nothing is drawn: components keep their values.
using System;
using System.Globalization;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private static Material _defaultMaterial;
        private Material _material;
        private int _materialOwner;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        /// <summary>The asset shared with other renderers (Sprites-Default unless set).</summary>
        public Material sharedMaterial
        {
            get => _material ??= _defaultMaterial ??= new Material { name = "Sprites-Default" };
            set
            {
                _material = value;
                _materialOwner = 0;
            }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (_materialOwner != GetInstanceID() && sharedMaterial != null)
                {
                    _material = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    _materialOwner = GetInstanceID();
                }
                return _material;
            }
            set
            {
                _material = value;
                _materialOwner = GetInstanceID();
            }
        }

        /// <summary>
        /// Unity makes isVisible true when some camera renders the renderer; this stub only checks
        /// that it is enabled and that its game object is active in the hierarchy.
        /// </summary>
        public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>
        /// Create reports success and Release does nothing here, whereas Unity's allocate and free
        /// the texture on the graphics device.
        /// </summary>
        public bool Create() => true;
        public void Release() { }
    }

    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        private static byte ToByte(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255f);

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        public bool Equals(Color32 other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color32 c && Equals(c);
        public override int GetHashCode() => (r << 24) | (g << 16) | (b << 8) | a;
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class ColorUtility
    {
        /// <summary>Reads #RGB, #RRGGBB, #RGBA, #RRGGBBAA and Unity's colour names.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString))
                return false;
            if (htmlString[0] != '#')
            {
                switch (htmlString.ToLowerInvariant())
                {
                    case "red": color = new Color(1, 0, 0); return true;
                    case "cyan": case "aqua": color = new Color(0, 1, 1); return true;
                    case "blue": color = new Color(0, 0, 1); return true;
                    case "darkblue": color = new Color(0, 0, 160 / 255f); return true;
                    case "lightblue": color = new Color(173 / 255f, 216 / 255f, 230 / 255f); return true;
                    case "purple": color = new Color(128 / 255f, 0, 128 / 255f); return true;
                    case "yellow": color = new Color(1, 1, 0); return true;
                    case "lime": color = new Color(0, 1, 0); return true;
                    case "fuchsia": case "magenta": color = new Color(1, 0, 1); return true;
                    case "white": color = new Color(1, 1, 1); return true;
                    case "silver": color = new Color(192 / 255f, 192 / 255f, 192 / 255f); return true;
                    case "grey": case "gray": color = new Color(128 / 255f, 128 / 255f, 128 / 255f); return true;
                    case "black": color = new Color(0, 0, 0); return true;
                    case "orange": color = new Color(1, 165 / 255f, 0); return true;
                    case "brown": color = new Color(165 / 255f, 42 / 255f, 42 / 255f); return true;
                    case "maroon": color = new Color(128 / 255f, 0, 0); return true;
                    case "green": color = new Color(0, 128 / 255f, 0); return true;
                    case "olive": color = new Color(128 / 255f, 128 / 255f, 0); return true;
                    case "navy": color = new Color(0, 0, 128 / 255f); return true;
                    case "teal": color = new Color(0, 128 / 255f, 128 / 255f); return true;
                    default: return false;
                }
            }
            var hex = htmlString.Substring(1);
            if ((hex.Length != 3 && hex.Length != 4 && hex.Length != 6 && hex.Length != 8) ||
                !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _))
                return false;
            if (hex.Length <= 4)
            {
                var wide = "";
                foreach (var ch in hex)
                    wide += new string(ch, 2);
                hex = wide;
            }
            if (hex.Length == 6)
                hex += "FF";
            byte Byte(int i) => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            color = new Color32(Byte(0), Byte(1), Byte(2), Byte(3));
            return true;
        }
    }
}
