// Stand-in for FairyGUI's GRoot, Window and stage engine: GRoot holds the open windows (topmost last) and a hidden MonoBehaviour ticks tweens and transitions by frames.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GRoot : GComponent
    {
        /// <summary>One per engine run: made again once its holder object is gone (EngineHost.Reset).</summary>
        public static GRoot inst { get { return StageEngine.inst.root; } }

        public float soundVolume = 1;

        public GRoot()
        {
            name = "GRoot";
            SetSize(Screen.width, Screen.height);
        }

        /// <summary>The open windows, topmost first.</summary>
        public List<Window> Windows
        {
            get
            {
                List<Window> list = new List<Window>();
                for (int i = numChildren - 1; i >= 0; i--)
                    if (GetChildAt(i) is Window)
                        list.Add((Window)GetChildAt(i));
                return list;
            }
        }

        /// <summary>Adds the window on top; one already open only moves to the top.</summary>
        public void ShowWindow(Window win)
        {
            AddChild(win);
        }

        public void HideWindowImmediately(Window win)
        {
            if (win.parent == this)
                RemoveChild(win);
        }

        protected override void ChildAdded(GObject child)
        {
            if (child is Window)
                ((Window)child).AddedToRoot();
        }

        protected override void ChildRemoved(GObject child)
        {
            if (child is Window)
                ((Window)child).RemovedFromRoot();
        }
    }

    /// <summary>
    /// OnInit runs once, at the first Show; OnShown on each show; OnHide on each hide. Showing an open
    /// window only brings it to the front.
    /// </summary>
    public class Window : GComponent
    {
        GComponent _contentPane;
        bool _inited;

        public GComponent contentPane
        {
            get { return _contentPane; }
            set
            {
                if (_contentPane == value)
                    return;
                if (_contentPane != null)
                    RemoveChild(_contentPane);
                _contentPane = value;
                if (value != null)
                {
                    AddChild(value);
                    SetSize(value.width, value.height);
                }
            }
        }

        public bool isShowing { get { return parent != null; } }

        public void Show()
        {
            GRoot.inst.ShowWindow(this);
        }

        public void BringToFront()
        {
            if (isShowing)
                parent.AddChild(this);
        }

        public void Hide()
        {
            if (isShowing)
                DoHideAnimation();
        }

        public void HideImmediately()
        {
            GRoot root = parent as GRoot;
            if (root != null)
                root.HideWindowImmediately(this);
        }

        protected virtual void OnInit() { }
        protected virtual void OnShown() { }
        protected virtual void OnHide() { }

        protected virtual void DoShowAnimation()
        {
            OnShown();
        }

        protected virtual void DoHideAnimation()
        {
            HideImmediately();
        }

        internal void AddedToRoot()
        {
            if (_inited)
            {
                DoShowAnimation();
                return;
            }
            OnInit();
            _inited = true;
            if (isShowing)
                DoShowAnimation();
        }

        internal void RemovedFromRoot()
        {
            StopTransitions();
            OnHide();
        }

        public override void Dispose()
        {
            if (isDisposed)
                return;
            HideImmediately();
            base.Dispose();
        }
    }

    /// <summary>The per-run holder of GRoot, ticking GTweener tweens and transitions with Time.deltaTime.</summary>
    public class StageEngine : MonoBehaviour
    {
        static StageEngine _inst;

        readonly List<GTweener> _tweens = new List<GTweener>();
        readonly List<Transition> _transitions = new List<Transition>();
        internal GRoot root;

        static StageEngine()
        {
            EngineHost.Resetting += () => _inst = null;
        }

        internal static StageEngine inst
        {
            get
            {
                if (_inst == null)
                {
                    GameObject go = new GameObject("Stage");
                    DontDestroyOnLoad(go);
                    _inst = go.AddComponent<StageEngine>();
                    _inst.root = new GRoot();
                }
                return _inst;
            }
        }

        internal void Add(GTweener tweener)
        {
            _tweens.Add(tweener);
        }

        internal void Add(Transition transition)
        {
            if (!_transitions.Contains(transition))
                _transitions.Add(transition);
        }

        // Tweens and transitions started during this frame begin on the next one.
        void Update()
        {
            float dt = Time.deltaTime;
            int n = _tweens.Count;
            for (int i = 0; i < n; i++)
                _tweens[i].Tick(dt);
            _tweens.RemoveAll(t => t.killed);
            n = _transitions.Count;
            for (int i = 0; i < n; i++)
                _transitions[i].Tick(dt);
            _transitions.RemoveAll(t => !t.playing);
        }
    }
}
