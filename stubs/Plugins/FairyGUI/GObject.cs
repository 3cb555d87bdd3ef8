// Stand-in for FairyGUI's GObject and GComponent: a plain object tree (position, size, visibility, children, controllers, transitions); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class GObject
    {
        public string name = "";
        public float x, y, width, height, rotation, pivotX, pivotY;
        public float scaleX = 1, scaleY = 1, alpha = 1;
        public bool pivotAsAnchor;
        /// <summary>The object's own flag, as in FairyGUI; see <see cref="shown"/> for what is on screen.</summary>
        public bool visible = true;
        public bool touchable = true;
        public bool grayed;
        /// <summary>The group this object belongs to (a sibling GGroup), or null.</summary>
        public GGroup group;

        EventListener _onClick;
        DisplayObject _displayObject;

        public GComponent parent { get; internal set; }
        public bool isDisposed { get; private set; }
        public virtual string text { get; set; }

        public EventListener onClick { get { return _onClick ?? (_onClick = new EventListener(this, "onClick")); } }
        public DisplayObject displayObject { get { return _displayObject ?? (_displayObject = new DisplayObject()); } }

        /// <summary>The display gear: a controller of the parent and the pages this object shows on (null: every page).</summary>
        internal string gearController;
        internal int[] gearPages;

        /// <summary>Visible, on a page of its display gear, and not hidden by its group (FairyGUI's internalVisible).</summary>
        public bool internalVisible { get { return visible && GearShows && (group == null || group.internalVisible); } }

        bool GearShows
        {
            get
            {
                Controller c = gearController == null || parent == null ? null : parent.GetController(gearController);
                return c == null || Array.IndexOf(gearPages, c.selectedIndex) >= 0;
            }
        }

        /// <summary>Effectively on screen: it and every ancestor up to GRoot are internally visible.</summary>
        public bool shown
        {
            get
            {
                for (GObject o = this; o != null; o = o.parent)
                {
                    if (!o.internalVisible)
                        return false;
                    if (o is GRoot)
                        return true;
                }
                return false;
            }
        }

        public Vector2 xy
        {
            get { return new Vector2(x, y); }
            set { x = value.x; y = value.y; }
        }

        public Vector3 position
        {
            get { return new Vector3(x, y, 0); }
            set { x = value.x; y = value.y; }
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
            set { SetSize(value.x, value.y); }
        }

        public Vector2 scale
        {
            get { return new Vector2(scaleX, scaleY); }
            set { scaleX = value.x; scaleY = value.y; }
        }

        public void SetSize(float w, float h)
        {
            width = w;
            height = h;
        }

        /// <summary>Relations keep sizes in step in FairyGUI; nothing is laid out here.</summary>
        public void AddRelation(GObject target, RelationType relationType) { }

        public GComponent asCom { get { return this as GComponent; } }
        public GButton asButton { get { return this as GButton; } }
        public GTextField asTextField { get { return this as GTextField; } }
        public GImage asImage { get { return this as GImage; } }
        public GLoader asLoader { get { return this as GLoader; } }
        public GGraph asGraph { get { return this as GGraph; } }
        public GGroup asGroup { get { return this as GGroup; } }
        public GProgressBar asProgress { get { return this as GProgressBar; } }
        public GList asList { get { return this as GList; } }

        /// <summary>
        /// A click on this object: a button with a related controller first selects its page, then its
        /// onClick listeners get an EventContext whose sender is the object (data null), then the click
        /// bubbles to each ancestor alike; where an ancestor is an item of a GList, that list's
        /// onClickItem fires with the item as data.
        /// </summary>
        public void FireClick()
        {
            for (GObject o = this; o != null; o = o.parent)
            {
                GButton button = o as GButton;
                if (button != null && button.relatedController != null && o.parent != null)
                    o.parent.GetController(button.relatedController).selectedIndex = button.relatedPage;
                if (o._onClick != null)
                    o._onClick.Call();
                GList list = o.parent as GList;
                if (list != null)
                    list.CallClickItem(o);
            }
        }

        public void RemoveFromParent()
        {
            if (parent != null)
                parent.RemoveChild(this);
        }

        // Translation only (plus the pivot offset where the pivot is the anchor).
        public Vector2 LocalToGlobal(Vector2 pt)
        {
            for (GObject o = this; o != null && !(o is GRoot); o = o.parent)
            {
                pt += o.xy;
                if (o.pivotAsAnchor)
                    pt -= new Vector2(o.width * o.pivotX, o.height * o.pivotY);
            }
            return pt;
        }

        public Vector2 GlobalToLocal(Vector2 pt)
        {
            return pt - LocalToGlobal(Vector2.zero);
        }

        public Rect TransformRect(Rect rect, GObject targetSpace)
        {
            Vector2 p = LocalToGlobal(new Vector2(rect.x, rect.y));
            if (targetSpace != null)
                p = targetSpace.GlobalToLocal(p);
            return new Rect(p.x, p.y, rect.width, rect.height);
        }

        public GTweener TweenMove(Vector2 endValue, float duration)
        {
            return GTween.To(xy, endValue, duration).Bind(this, t => xy = t.value.vec2);
        }

        public GTweener TweenMoveY(float endValue, float duration)
        {
            return GTween.To(y, endValue, duration).Bind(this, t => y = t.value.x);
        }

        public GTweener TweenScale(Vector2 endValue, float duration)
        {
            return GTween.To(scale, endValue, duration).Bind(this, t => scale = t.value.vec2);
        }

        public GTweener TweenFade(float endValue, float duration)
        {
            return GTween.To(alpha, endValue, duration).Bind(this, t => alpha = t.value.x);
        }

        public GTweener TweenRotate(float endValue, float duration)
        {
            return GTween.To(rotation, endValue, duration).Bind(this, t => rotation = t.value.x);
        }

        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            RemoveFromParent();
        }

        public override string ToString()
        {
            return GetType().Name + " " + name;
        }
    }

    public class GComponent : GObject
    {
        readonly List<GObject> _children = new List<GObject>();

        public List<Controller> Controllers { get; } = new List<Controller>();
        public List<Transition> Transitions { get; } = new List<Transition>();

        public int numChildren { get { return _children.Count; } }

        public GObject AddChild(GObject child)
        {
            return AddChildAt(child, _children.Count);
        }

        /// <summary>Adding an object that is already a child only moves it to the index.</summary>
        public GObject AddChildAt(GObject child, int index)
        {
            if (child.parent == this)
            {
                _children.Remove(child);
                _children.Insert(Math.Min(index, _children.Count), child);
                return child;
            }
            child.RemoveFromParent();
            _children.Insert(index, child);
            child.parent = this;
            ChildAdded(child);
            return child;
        }

        public GObject RemoveChild(GObject child, bool dispose = false)
        {
            if (child.parent == this)
            {
                _children.Remove(child);
                child.parent = null;
                ChildRemoved(child);
            }
            if (dispose)
                child.Dispose();
            return child;
        }

        protected virtual void ChildAdded(GObject child) { }
        protected virtual void ChildRemoved(GObject child) { }

        /// <summary>The first child of that name, or null.</summary>
        public GObject GetChild(string name)
        {
            return _children.Find(c => c.name == name);
        }

        public GObject GetChildAt(int index)
        {
            return _children[index];
        }

        public int GetChildIndex(GObject child)
        {
            return _children.IndexOf(child);
        }

        public GObject[] GetChildren()
        {
            return _children.ToArray();
        }

        public Controller GetController(string name)
        {
            return Controllers.Find(c => c.name == name);
        }

        public Transition GetTransition(string name)
        {
            return Transitions.Find(t => t.name == name);
        }

        /// <summary>Stops the transitions of this component and of every component under it.</summary>
        internal void StopTransitions()
        {
            foreach (Transition t in Transitions)
                t.Stop();
            foreach (GObject c in _children)
                if (c is GComponent)
                    ((GComponent)c).StopTransitions();
        }

        /// <summary>Disposes the children but keeps them in the child list, as FairyGUI does, so GetChild still finds them.</summary>
        public override void Dispose()
        {
            if (isDisposed)
                return;
            foreach (GObject c in _children)
            {
                c.parent = null;
                c.Dispose();
            }
            foreach (Transition t in Transitions)
                t.Stop();
            base.Dispose();
        }
    }
}
