// Stand-in for FairyGUI's UIPackage: reads the package description (Resources "<path>_fui", XML, see the format notes) and builds fresh object trees from its items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class UIPackage
    {
        static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();

        readonly Dictionary<string, XElement> _items = new Dictionary<string, XElement>();

        public string name { get; private set; }
        public string assetPath { get; private set; }

        /// <summary>Loads "<assetPath>_fui" once; the package is then known by its name.</summary>
        public static UIPackage AddPackage(string assetPath)
        {
            UIPackage pkg = _packages.Values.FirstOrDefault(p => p.assetPath == assetPath);
            if (pkg != null)
                return pkg;
            TextAsset asset = Resources.Load<TextAsset>(assetPath + "_fui");
            if (asset == null)
                throw new Exception("FairyGUI: Cannot load ui package in '" + assetPath + "'");
            // The description is parsed as XML text, whereas FairyGUI's own packages are in a
            // binary format; each top-level element becomes an item keyed by its name attribute.
            XElement root = XDocument.Parse(asset.text).Root;
            pkg = new UIPackage { name = (string)root.Attribute("name"), assetPath = assetPath };
            foreach (XElement e in root.Elements())
                pkg._items[(string)e.Attribute("name")] = e;
            _packages[pkg.name] = pkg;
            return pkg;
        }

        public static UIPackage GetByName(string name)
        {
            UIPackage pkg;
            return _packages.TryGetValue(name, out pkg) ? pkg : null;
        }

        public static string GetItemURL(string pkgName, string resName)
        {
            // The URL is joined from the names as given, with no lookup, so it is never null;
            // FairyGUI looks the package and item up, returns null when either is unknown, and
            // builds the URL from their ids.
            return "ui://" + pkgName + "/" + resName;
        }

        /// <summary>A fresh tree of the item, or null (logged) when the package or item is missing.</summary>
        public static GObject CreateObject(string pkgName, string resName)
        {
            UIPackage pkg = GetByName(pkgName);
            XElement item = null;
            if (pkg == null || !pkg._items.TryGetValue(resName, out item))
            {
                Debug.LogError("FairyGUI: resource not found - " + resName + " in " + pkgName);
                return null;
            }
            return pkg.Build(item, true);
        }

        public static GObject CreateObjectFromURL(string url)
        {
            if (url == null || !url.StartsWith("ui://"))
                return null;
            string[] parts = url.Substring(5).Split('/');
            return parts.Length == 2 ? CreateObject(parts[0], parts[1]) : null;
        }

        static GObject New(string kind)
        {
            switch (kind)
            {
                case "component": return new GComponent();
                case "button": return new GButton();
                case "text": return new GTextField();
                case "image": return new GImage();
                case "loader": return new GLoader();
                case "graph": return new GGraph();
                case "group": return new GGroup();
                case "progress": return new GProgressBar();
                case "list": return new GList();
                default:
                    Debug.LogError("FairyGUI: unknown element <" + kind + ">");
                    return new GObject();
            }
        }

        // el is the element; with src, the copied item supplies what el leaves out.
        GObject Build(XElement el, bool top)
        {
            XElement item = null;
            string src = (string)el.Attribute("src");
            if (src != null && !_items.TryGetValue(src, out item))
                Debug.LogError("FairyGUI: src item not found - " + src + " in " + name);
            Func<string, string> a = n => (string)el.Attribute(n) ?? (item == null ? null : (string)item.Attribute(n));

            string kind = el.Name.LocalName;
            if (item != null && kind == "component")
                kind = item.Name.LocalName;
            GObject obj = New(kind);
            obj.name = a("name") ?? "";

            GComponent com = obj as GComponent;
            if (com != null)
                AddChildren(com, item == null ? el.Elements() : item.Elements().Concat(el.Elements()), null);

            Vector2 v;
            if (Pair(a("xy"), out v))
                obj.xy = v;
            // A missing size becomes a fixed 720x1280 for a top-level or copied component and
            // 100x100 for anything else, where FairyGUI takes each object's size from the package.
            if (Pair(a("size"), out v))
                obj.size = v;
            else
                obj.size = (top || item != null) && com != null ? new Vector2(720, 1280) : new Vector2(100, 100);
            obj.visible = a("visible") != "false";
            obj.touchable = a("touchable") != "false";
            obj.grayed = a("grayed") == "true";
            if (a("alpha") != null)
                obj.alpha = Num(a("alpha"));
            if (a("text") != null)
                obj.text = a("text");
            string[] gear = a("gear") == null ? null : a("gear").Split(':');
            if (gear != null)
            {
                obj.gearController = gear[0];
                obj.gearPages = Array.ConvertAll(gear[1].Split(','), int.Parse);
            }

            if (obj is GButton)
            {
                if (a("title") != null)
                    ((GButton)obj).title = a("title");
                if (a("icon") != null)
                    ((GButton)obj).icon = a("icon");
                string[] selects = a("selects") == null ? null : a("selects").Split(':');
                if (selects != null)
                {
                    ((GButton)obj).relatedController = selects[0];
                    ((GButton)obj).relatedPage = int.Parse(selects[1]);
                }
            }
            else if (obj is GLoader)
                ((GLoader)obj).url = a("url");
            else if (obj is GProgressBar)
            {
                GProgressBar p = (GProgressBar)obj;
                if (a("max") != null)
                    p.max = Num(a("max"));
                p.value = a("value") != null ? Num(a("value")) : 0;
            }
            else if (obj is GList && a("item") != null)
                ((GList)obj).defaultItem = GetItemURL(name, a("item"));
            return obj;
        }

        // Elements nested in a <group> become siblings of the group, with it as their group.
        void AddChildren(GComponent com, IEnumerable<XElement> els, GGroup group)
        {
            foreach (XElement c in els)
            {
                string n = (string)c.Attribute("name") ?? "";
                switch (c.Name.LocalName)
                {
                    case "controller":
                        com.Controllers.Add(new Controller { name = n, parent = com, pageCount = (int)Num((string)c.Attribute("pages") ?? "2") });
                        break;
                    case "transition":
                        com.Transitions.Add(new Transition { name = n, duration = Num((string)c.Attribute("duration") ?? "0") });
                        break;
                    default:
                        GObject child = Build(c, false);
                        child.group = group;
                        com.AddChild(child);
                        if (child is GGroup)
                            AddChildren(com, c.Elements(), (GGroup)child);
                        break;
                }
            }
        }

        static float Num(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        static bool Pair(string s, out Vector2 v)
        {
            v = Vector2.zero;
            if (s == null)
                return false;
            string[] p = s.Split(',');
            v = new Vector2(Num(p[0]), Num(p[1]));
            return true;
        }
    }
}
