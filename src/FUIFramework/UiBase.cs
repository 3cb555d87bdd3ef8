using System.Collections.Generic;
using FairyGUI;

namespace FUIFramework
{
    /// <summary>
    /// A view: a FairyGUI window whose content pane is the package item WinName of the package
    /// PanelName, made at the first Show. UiObjs holds the content pane's direct children by name,
    /// UiCtrls its controllers, UiTions the transitions named in TionNameArray.
    /// </summary>
    public abstract class UiBase : Window
    {
        public abstract string WinName { get; }
        public abstract string PanelName { get; }
        public virtual string[] TionNameArray { get { return new string[0]; } }

        public Dictionary<string, GObject> UiObjs = new Dictionary<string, GObject>();
        public Dictionary<string, Controller> UiCtrls = new Dictionary<string, Controller>();
        public Dictionary<string, Transition> UiTions = new Dictionary<string, Transition>();

        protected UiBase()
        {
            name = WinName;
        }

        /// <summary>Views call Unity's Destroy unqualified (SignInView), as a MonoBehaviour would.</summary>
        protected static void Destroy(UnityEngine.Object obj, float t = 0)
        {
            UnityEngine.Object.Destroy(obj, t);
        }

        protected override void OnInit()
        {
            contentPane = UIPackage.CreateObject(PanelName, WinName).asCom;
            foreach (GObject child in contentPane.GetChildren())
                UiObjs[child.name] = child;
            foreach (Controller c in contentPane.Controllers)
                UiCtrls[c.name] = c;
            foreach (string t in TionNameArray)
                UiTions[t] = contentPane.GetTransition(t);
        }
    }
}
