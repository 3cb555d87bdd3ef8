// Stand-in for FairyGUI's event system (EventListener, EventContext, callbacks): listeners are called directly.
namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventContext
    {
        /// <summary>The object whose listener is being called (the clicked object or an ancestor it bubbled to).</summary>
        public object sender;
        /// <summary>Event data: the item for GList.onClickItem, null for onClick.</summary>
        public object data;
        public string type;
    }

    public class EventListener
    {
        EventCallback0 _callback0;
        EventCallback1 _callback1;

        public object owner { get; private set; }
        public string type { get; private set; }

        public EventListener(object owner, string type)
        {
            this.owner = owner;
            this.type = type;
        }

        public bool isEmpty { get { return _callback0 == null && _callback1 == null; } }

        // As in FairyGUI, adding the same delegate twice keeps one copy.
        public void Add(EventCallback0 callback) { _callback0 -= callback; _callback0 += callback; }
        public void Add(EventCallback1 callback) { _callback1 -= callback; _callback1 += callback; }
        public void Set(EventCallback0 callback) { Clear(); Add(callback); }
        public void Set(EventCallback1 callback) { Clear(); Add(callback); }
        public void Clear() { _callback0 = null; _callback1 = null; }

        public bool Call() { return Call(null); }

        public bool Call(object data)
        {
            if (isEmpty)
                return false;
            EventCallback1 c1 = _callback1;
            EventCallback0 c0 = _callback0;
            if (c1 != null)
                c1(new EventContext { sender = owner, data = data, type = type });
            if (c0 != null)
                c0();
            return true;
        }
    }
}
