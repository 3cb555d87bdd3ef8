// Stand-in for FairyGUI's widgets (GButton, GTextField, GImage, GLoader, GGraph, GGroup, GProgressBar, GList), Controller and Transition: state only, nothing is drawn.
using System;
using UnityEngine;

namespace FairyGUI
{
    public class GTextField : GObject
    {
    }

    public class GImage : GObject
    {
        public float fillAmount = 1;
    }

    public class GLoader : GObject
    {
        NTexture _texture;

        /// <summary>Kept as given (e.g. "ui://MainPanel/signin_1"); nothing is loaded.</summary>
        public string url;

        public NTexture texture
        {
            get { return _texture; }
            set { _texture = value; url = null; }
        }
    }

    public class GGraph : GObject
    {
        public DisplayObject nativeObject { get; private set; }

        public void SetNativeObject(DisplayObject obj)
        {
            nativeObject = obj;
        }
    }

    /// <summary>Members are siblings whose <c>group</c> is this; hiding the group hides them.</summary>
    public class GGroup : GObject
    {
    }

    public class GButton : GComponent
    {
        string _title, _icon;
        /// <summary>A controller of the parent and the page that a click selects (null: none).</summary>
        internal string relatedController;
        internal int relatedPage;

        /// <summary>Also sets the text of a child named "title".</summary>
        public string title
        {
            get { return _title; }
            set
            {
                _title = value;
                GObject t = GetChild("title");
                if (t != null)
                    t.text = value;
            }
        }

        public override string text
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>Also sets the url of a child loader named "icon".</summary>
        public string icon
        {
            get { return _icon; }
            set
            {
                _icon = value;
                GLoader l = GetChild("icon") as GLoader;
                if (l != null)
                    l.url = value;
            }
        }
    }

    public class GProgressBar : GComponent
    {
        double _value, _max = 100;
        GTweener _tweener;

        public double value
        {
            get { return _value; }
            set { _value = value; UpdateTitle(); }
        }

        public double max
        {
            get { return _max; }
            set { _max = value; UpdateTitle(); }
        }

        /// <summary>Runs the value to the target by frames (linear); a running value tween is dropped.</summary>
        public GTweener TweenValue(double value, float duration)
        {
            if (_tweener != null)
                _tweener.Kill();
            _tweener = GTween.ToDouble(_value, value, duration).SetEase(EaseType.Linear).Bind(this, t => this.value = t.value.d);
            return _tweener;
        }

        // A child named "title" shows the percent, as FairyGUI's default title type.
        void UpdateTitle()
        {
            GObject t = GetChild("title");
            if (t != null)
                t.text = Mathf.FloorToInt((float)(_max > 0 ? Math.Min(Math.Max(_value / _max, 0), 1) : 0) * 100) + "%";
        }
    }

    public delegate void ListItemRenderer(int index, GObject item);

    public class GList : GComponent
    {
        EventListener _onClickItem;

        /// <summary>URL of the item numItems creates, e.g. "ui://MainPanel/RankItem".</summary>
        public string defaultItem;
        public ListItemRenderer itemRenderer;
        public bool draggable;

        public EventListener onClickItem { get { return _onClickItem ?? (_onClickItem = new EventListener(this, "onClickItem")); } }

        /// <summary>
        /// Setting it keeps the first n items (placed in advance or made before), disposes the rest, adds
        /// new items from defaultItem up to n, then calls itemRenderer for every item.
        /// </summary>
        public int numItems
        {
            get { return numChildren; }
            set
            {
                while (numChildren > value)
                    RemoveChild(GetChildAt(numChildren - 1), true);
                while (numChildren < value)
                {
                    GObject item = UIPackage.CreateObjectFromURL(defaultItem);
                    if (item == null)
                        throw new InvalidOperationException("FairyGUI: list '" + name + "' has no default item '" + defaultItem + "'");
                    AddChild(item);
                }
                if (itemRenderer != null)
                    for (int i = 0; i < value; i++)
                        itemRenderer(i, GetChildAt(i));
            }
        }

        internal void CallClickItem(GObject item)
        {
            if (_onClickItem != null)
                _onClickItem.Call(item);
        }
    }

    public class Controller
    {
        int _selectedIndex;
        EventListener _onChanged;

        public string name;
        public GComponent parent { get; internal set; }
        public int pageCount { get; internal set; }

        public EventListener onChanged { get { return _onChanged ?? (_onChanged = new EventListener(this, "onChanged")); } }

        /// <summary>Throws ArgumentOutOfRangeException outside 0..pageCount-1; onChanged fires on a change.</summary>
        public int selectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value < 0 || value >= pageCount)
                    throw new ArgumentOutOfRangeException("selectedIndex", value, "controller '" + name + "' has " + pageCount + " pages");
                if (value == _selectedIndex)
                    return;
                _selectedIndex = value;
                if (_onChanged != null)
                    _onChanged.Call();
            }
        }
    }

    public delegate void PlayCompleteCallback();

    /// <summary>Plays for its duration of frame time, then calls back; it stops when its window hides.</summary>
    public class Transition
    {
        float _elapsed;
        PlayCompleteCallback _onComplete;

        public string name;
        public float duration;
        public bool playing { get; private set; }

        public void Play()
        {
            Play(null);
        }

        public void Play(PlayCompleteCallback onComplete)
        {
            Stop();
            playing = true;
            _elapsed = 0;
            _onComplete = onComplete;
            StageEngine.inst.Add(this);
        }

        /// <summary>Stops without calling back.</summary>
        public void Stop()
        {
            playing = false;
            _onComplete = null;
        }

        internal void Tick(float dt)
        {
            if (!playing)
                return;
            _elapsed += dt;
            if (_elapsed < duration)
                return;
            PlayCompleteCallback cb = _onComplete;
            Stop();
            if (cb != null)
                cb();
        }
    }
}
