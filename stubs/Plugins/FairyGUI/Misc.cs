// Stand-in for FairyGUI's display and resource wrappers (DisplayObject, GoWrapper, NTexture, NAudioClip, UIConfig, FontManager, StageCamera): they only hold what they are given.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        GameObject _gameObject;
        public bool visible = true;
        public Vector3 position;

        /// <summary>Made on first use (nothing is drawn); the caller may destroy it.</summary>
        public GameObject gameObject
        {
            get { return _gameObject ?? (_gameObject = new GameObject("DisplayObject")); }
        }
    }

    /// <summary>Holds a GameObject placed in the UI (an effect); nothing is drawn.</summary>
    public class GoWrapper : DisplayObject
    {
        public GameObject wrapTarget { get; private set; }

        public GoWrapper(GameObject go) { wrapTarget = go; }
    }

    public class NTexture
    {
        public Texture nativeTexture { get; private set; }

        public NTexture(Texture texture) { nativeTexture = texture; }
    }

    public class NAudioClip
    {
        public AudioClip nativeClip;

        public NAudioClip(AudioClip clip) { nativeClip = clip; }
    }

    public static class UIConfig
    {
        public static NAudioClip buttonSound;
        public static string defaultFont = "";
    }

    public class BaseFont
    {
        public string name;
    }

    public static class FontManager
    {
        static readonly Dictionary<string, BaseFont> _fonts = new Dictionary<string, BaseFont>();

        public static void RegisterFont(BaseFont font, string alias = null)
        {
            _fonts[alias ?? font.name] = font;
        }

        public static BaseFont GetFont(string name)
        {
            BaseFont font;
            return _fonts.TryGetValue(name, out font) ? font : new BaseFont { name = name };
        }
    }

    public class StageCamera
    {
        /// <summary>No separate UI camera exists here: the main camera stands in.</summary>
        public static Camera main { get { return Camera.main; } }
    }

    public enum RelationType
    {
        Size
    }
}
