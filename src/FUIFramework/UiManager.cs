using System;
using System.Collections.Generic;
using System.Linq;
using Util;

namespace FUIFramework
{
    /// <summary>Opens the views (UiBase classes of the game) by class name, one instance each.</summary>
    public class UiManager : Singleton<UiManager>
    {
        readonly Dictionary<string, UiBase> _windows = new Dictionary<string, UiBase>();

        /// <summary>Makes the view of that class name once and shows it; an open one only comes to the front.</summary>
        public UiBase ShowWind(string name)
        {
            UiBase win;
            if (!_windows.TryGetValue(name, out win))
            {
                win = (UiBase)Activator.CreateInstance(FindType(name));
                _windows[name] = win;
            }
            win.Show();
            return win;
        }

        public bool IsOpenWindow(string name)
        {
            UiBase win;
            return _windows.TryGetValue(name, out win) && win.isShowing;
        }

        /// <summary>The view made for that name (open or not), or null.</summary>
        public UiBase GetWindow(string name)
        {
            UiBase win;
            return _windows.TryGetValue(name, out win) ? win : null;
        }

        /// <summary>
        /// Hides (OnHide runs) and disposes every view made so far; a view opened by another's OnHide
        /// goes too. The next ShowWind makes a new one.
        /// </summary>
        public void DeleteAllWindows()
        {
            while (_windows.Count > 0)
            {
                List<UiBase> wins = _windows.Values.ToList();
                _windows.Clear();
                foreach (UiBase w in wins)
                    w.Dispose();
            }
        }

        internal static Type FindType(string name)
        {
            Type type = typeof(UiManager).Assembly.GetType(name)
                ?? typeof(UiManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == name);
            if (type == null)
                throw new ArgumentException("FUIFramework: no class named " + name);
            return type;
        }
    }
}
