using System;
using System.Collections.Generic;
using FairyGUI;
using Util;

namespace FUIFramework
{
    /// <summary>Goes to a panel: makes its PanelBase class once, adds its packages, shows its first window.</summary>
    public class PanelManager : Singleton<PanelManager>
    {
        readonly Dictionary<string, PanelBase> _panels = new Dictionary<string, PanelBase>();

        public void GoToPanel(string name, object data)
        {
            PanelBase panel;
            if (!_panels.TryGetValue(name, out panel))
            {
                panel = (PanelBase)Activator.CreateInstance(UiManager.FindType(name));
                foreach (string path in panel.AssetsGroup)
                    UIPackage.AddPackage(path);
                _panels[name] = panel;
            }
            UiManager.Instance.ShowWind(panel.FirstWinName);
        }
    }
}
