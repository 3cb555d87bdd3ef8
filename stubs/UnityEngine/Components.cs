// Stand-in for Unity's built-in components and assets: renderers, sprites, textures, colliders, camera, UI image.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>Keeps the bytes; reads width and height from a PNG header when there is one.</summary>
        public bool LoadImage(byte[] bytes)
        {
            data = bytes;
            if (bytes != null && bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                width = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                height = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
            }
            // Any non-empty bytes count as loaded here, and a JPG keeps the old size, whereas
            // Unity decodes PNG or JPG data and returns false for data it cannot decode.
            return bytes != null && bytes.Length > 0;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => new System.IO.StreamReader(new System.IO.MemoryStream(data), true).ReadToEnd();
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class AudioClip : Object
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size => Vector2.zero;

        /// <summary>World-space box: centre and half extents from position and lossyScale.</summary>
        internal (Vector2 c, Vector2 h) Box
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 c = (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
                return (c, new Vector2(Math.Abs(Size.x * s.x) / 2, Math.Abs(Size.y * s.y) / 2));
            }
        }
        /// <summary>
        /// The box stays axis-aligned and ignores rotation, unlike Unity's collider, which turns
        /// with its transform.
        /// </summary>
        public bool OverlapPoint(Vector2 p)
        {
            var (c, h) = Box;
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;

        /// <summary>
        /// Unity finds the main camera by the MainCamera tag only; this stub also accepts a camera
        /// whose object is named "Main Camera".
        /// </summary>
        public static Camera main => Engine.Live(typeof(Camera)).Cast<Camera>()
            .FirstOrDefault(c => c.on && (c.go.tag == "MainCamera" || c.go.name == "Main Camera"));

        float Unit => 2 * orthographicSize / Screen.height;   // world units per pixel

        /// <summary>
        /// Orthographic math is used even when orthographic is false; Unity projects through the
        /// perspective frustum in that case.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * Unit, c.y + (p.y - Screen.height / 2f) * Unit, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / Unit + Screen.width / 2f, (p.y - c.y) / Unit + Screen.height / 2f, p.z - c.z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public Color color = Color.white;
        public bool preserveAspect;
        public float fillAmount = 1;
    }
}
