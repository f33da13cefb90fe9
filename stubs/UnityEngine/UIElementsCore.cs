// Part of the stand-in for the Unity engine (UnityEngine.UIElements): the element tree
// (VisualElement), focus, the panel, queries, style sheets and the UIDocument component.
// There is no layout engine: an element's rectangle comes from its inline left/top/width/height
// when those are pixels or percentages, otherwise it is zero.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum PickingMode { Position, Ignore }

    public abstract class Focusable : CallbackEventHandler
    {
        public abstract FocusController focusController { get; }
        public bool focusable { get; set; }
        public virtual bool canGrabFocus => focusable;
        /// <summary>
        /// Does nothing in this stub, and VisualElement overrides it below; in Unity,
        /// Focusable.Focus itself asks the focus controller to move the focus to this element when
        /// it can take it.
        /// </summary>
        public virtual void Focus() { }
        public virtual void Blur() { }
    }

    /// <summary>Keeps the focused element of a panel and sends FocusOut/FocusIn when it changes.</summary>
    public class FocusController
    {
        public Focusable focusedElement { get; private set; }

        /// <summary>
        /// Only FocusOutEvent and FocusInEvent are sent here, each to its own element; Unity also
        /// sends BlurEvent and FocusEvent. No focus change is made while the events run beyond the
        /// one assigned first.
        /// </summary>
        internal void SwitchFocus(Focusable f)
        {
            Focusable old = focusedElement;
            if (old == f) return;
            focusedElement = f;
            if (old != null) { using FocusOutEvent e = FocusOutEvent.GetPooled(old, f); old.SendEvent(e); }
            if (f != null && focusedElement == f) { using FocusInEvent e = FocusInEvent.GetPooled(f, old); f.SendEvent(e); }
        }

        /// <summary>Clears the focus without events (the focused element left the panel).</summary>
        internal void Drop() { focusedElement = null; }
    }

    public interface IPanel
    {
        VisualElement visualTree { get; }
        FocusController focusController { get; }
        VisualElement Pick(Vector2 point);
    }

    /// <summary>The panel of one UIDocument; its visual tree is the document's root element.</summary>
    internal sealed class RuntimePanel : IPanel
    {
        internal readonly UIDocument Document;
        public VisualElement visualTree { get; }
        public FocusController focusController { get; } = new FocusController();

        internal RuntimePanel(UIDocument document)
        {
            Document = document;
            visualTree = new VisualElement { name = "UIDocument-container" };
            visualTree.AddToClassList("unity-ui-document__root");
            visualTree._ownerPanel = this;
        }

        internal float Scale
        {
            get
            {
                PanelSettings s = Document != null ? Document.panelSettings : null;
                float k = s != null ? s.scale : 1f;
                return k > 0f ? k : 1f;
            }
        }

        internal Rect Bounds => new Rect(0f, 0f, Screen.width / Scale, Screen.height / Scale);

        public VisualElement Pick(Vector2 point) => PickIn(visualTree, point);

        private static VisualElement PickIn(VisualElement e, Vector2 point)
        {
            if (e.resolvedStyle.display == DisplayStyle.None) return null;
            for (int i = e.hierarchy.childCount - 1; i >= 0; i--)
            {
                VisualElement hit = PickIn(e.hierarchy[i], point);
                if (hit != null) return hit;
            }
            if (e.pickingMode == PickingMode.Position && e.resolvedStyle.visibility != Visibility.Hidden
                && e.worldBound.Contains(point)) return e;
            return null;
        }
    }

    public static class RuntimePanelUtils
    {
        /// <summary>A screen position (origin top-left, in pixels) in the panel's coordinates.</summary>
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition)
        {
            float k = panel is RuntimePanel p ? p.Scale : 1f;
            return new Vector2(screenPosition.x / k, screenPosition.y / k);
        }
    }

    public interface IVisualElementScheduledItem
    {
        void Pause();
        IVisualElementScheduledItem StartingIn(long delayMs);
        IVisualElementScheduledItem Every(long intervalMs);
    }

    public interface IVisualElementScheduler
    {
        IVisualElementScheduledItem Execute(Action timerUpdateEvent);
    }

    public class MeshGenerationContext
    {
        public Painter2D painter2D { get; } = new Painter2D();
    }

    public class VisualElement : Focusable, IVisualElementScheduler
    {
        public enum MeasureMode { Undefined, Exactly, AtMost }

        public static readonly string disabledUssClassName = "unity-disabled";

        private readonly List<VisualElement> _children = new List<VisualElement>();
        private VisualElement _hierarchyParent, _logicalParent;
        internal IPanel _ownerPanel;
        private List<string> _classes;
        private InlineStyle _style;
        private ResolvedStyle _resolved;
        private List<StyleSheet> _styleSheets;
        internal List<ScheduledItem> _pendingItems;
        internal bool _watchesGeometry;
        internal Rect _lastLayout = new Rect(float.NaN, float.NaN, float.NaN, float.NaN);
        internal int _repaintCount;

        public VisualElement() { }

        public string name { get; set; }
        public PickingMode pickingMode { get; set; } = PickingMode.Position;
        public string tooltip { get; set; } = "";
        public LanguageDirection languageDirection { get; set; } = LanguageDirection.Inherit;
        public IStyle style => _style ??= new InlineStyle();
        public IResolvedStyle resolvedStyle => _resolved ??= new ResolvedStyle(this);
        public Action<MeshGenerationContext> generateVisualContent { get; set; }
        public IVisualElementScheduler schedule => this;
        public VisualElementStyleSheetSet styleSheets => new VisualElementStyleSheetSet(this);
        internal List<StyleSheet> StyleSheetList => _styleSheets ??= new List<StyleSheet>();

        // ---------------- hierarchy ----------------

        /// <summary>The physical tree: every child, including a control's own inner elements.</summary>
        public struct Hierarchy
        {
            private readonly VisualElement _owner;
            internal Hierarchy(VisualElement owner) { _owner = owner; }

            public VisualElement parent => _owner._hierarchyParent;
            public int childCount => _owner._children.Count;
            public VisualElement this[int index] => _owner._children[index];
            public void Add(VisualElement child) => Insert(_owner._children.Count, child);

            public void Insert(int index, VisualElement child)
            {
                if (child == null) throw new ArgumentException("Cannot insert null child");
                if (index < 0 || index > _owner._children.Count) throw new ArgumentOutOfRangeException(nameof(index));
                if (child == _owner || child.Contains(_owner)) throw new InvalidOperationException("Cannot insert an element into its own subtree");
                if (child._hierarchyParent == _owner)
                {
                    int at = _owner._children.IndexOf(child);
                    _owner._children.RemoveAt(at);
                    if (at < index) index--;
                }
                else child.RemoveFromHierarchy();
                _owner._children.Insert(index, child);
                child._hierarchyParent = _owner;
                child._logicalParent = _owner;
                if (_owner.panel != null) UIElementsRuntime.OnAttached(child);
            }

            public void Remove(VisualElement child)
            {
                if (child == null) throw new ArgumentException("Cannot remove null child");
                if (child._hierarchyParent != _owner) throw new ArgumentException("This VisualElement is not my child");
                RemoveAt(_owner._children.IndexOf(child));
            }

            public void RemoveAt(int index)
            {
                if (index < 0 || index >= _owner._children.Count) throw new ArgumentOutOfRangeException(nameof(index));
                VisualElement child = _owner._children[index];
                IPanel p = _owner.panel;
                _owner._children.RemoveAt(index);
                child._hierarchyParent = null;
                child._logicalParent = null;
                if (p != null) UIElementsRuntime.OnDetached(p, child);
            }

            public void Clear()
            {
                for (int i = _owner._children.Count - 1; i >= 0; i--) RemoveAt(i);
            }

            internal void BringToFront(VisualElement child)
            {
                if (_owner._children.Remove(child)) _owner._children.Add(child);
            }
        }

        public Hierarchy hierarchy => new Hierarchy(this);

        /// <summary>The logical parent: the element whose Add put this one in (for a ScrollView's
        /// content, the ScrollView itself).</summary>
        public VisualElement parent => _logicalParent;
        public virtual VisualElement contentContainer => this;

        public IPanel panel
        {
            get
            {
                VisualElement a = this;
                while (a._hierarchyParent != null) a = a._hierarchyParent;
                return a._ownerPanel;
            }
        }

        public void Add(VisualElement child)
        {
            if (child == null) throw new ArgumentException("Cannot add null child");
            VisualElement c = contentContainer;
            if (c == null) throw new InvalidOperationException("You can't add directly to this VisualElement. Use hierarchy.Add() if you know what you're doing.");
            if (c == this) hierarchy.Add(child); else c.Add(child);
            child._logicalParent = this;
        }

        public void Insert(int index, VisualElement element)
        {
            if (element == null) throw new ArgumentException("Cannot insert null element");
            VisualElement c = contentContainer;
            if (c == null) throw new InvalidOperationException("You can't add directly to this VisualElement. Use hierarchy.Add() if you know what you're doing.");
            if (c == this) hierarchy.Insert(index, element); else c.Insert(index, element);
            element._logicalParent = this;
        }

        public void RemoveAt(int index)
        {
            VisualElement c = contentContainer;
            if (c == this) hierarchy.RemoveAt(index); else c?.RemoveAt(index);
        }

        public void Clear()
        {
            VisualElement c = contentContainer;
            if (c == this) hierarchy.Clear(); else c?.Clear();
        }

        public int childCount
        {
            get { VisualElement c = contentContainer; return c == this ? _children.Count : c != null ? c.childCount : 0; }
        }

        public VisualElement this[int key]
        {
            get { VisualElement c = contentContainer; return c == this ? _children[key] : c[key]; }
        }

        public IEnumerable<VisualElement> Children()
        {
            VisualElement c = contentContainer;
            return c == this ? _children.ToArray() : c != null ? c.Children() : Array.Empty<VisualElement>();
        }

        public void RemoveFromHierarchy()
        {
            if (_hierarchyParent != null) _hierarchyParent.hierarchy.Remove(this);
        }

        public void BringToFront()
        {
            if (_hierarchyParent != null) _hierarchyParent.hierarchy.BringToFront(this);
        }

        public T GetFirstAncestorOfType<T>() where T : class
        {
            for (VisualElement a = _hierarchyParent; a != null; a = a._hierarchyParent)
                if (a is T t) return t;
            return null;
        }

        public bool Contains(VisualElement e)
        {
            for (VisualElement a = e?._hierarchyParent; a != null; a = a._hierarchyParent)
                if (a == this) return true;
            return false;
        }

        // ---------------- classes ----------------

        public void AddToClassList(string className)
        {
            if (string.IsNullOrEmpty(className)) return;
            _classes ??= new List<string>();
            if (!_classes.Contains(className)) _classes.Add(className);
        }

        public void RemoveFromClassList(string className) { _classes?.Remove(className); }

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) AddToClassList(className); else RemoveFromClassList(className);
        }

        public bool ClassListContains(string cls) => _classes != null && _classes.Contains(cls);

        public IEnumerable<string> GetClasses() => _classes != null ? _classes.ToArray() : Array.Empty<string>();

        // ---------------- enabled state and focus ----------------

        public bool enabledSelf { get; private set; } = true;

        public bool enabledInHierarchy
        {
            get
            {
                for (VisualElement a = this; a != null; a = a._hierarchyParent)
                    if (!a.enabledSelf) return false;
                return true;
            }
        }

        public void SetEnabled(bool value)
        {
            enabledSelf = value;
            EnableInClassList(disabledUssClassName, !value);
        }

        public override FocusController focusController => panel?.focusController;

        public override bool canGrabFocus => focusable && enabledInHierarchy && panel != null && UIHost.IsDisplayed(this);

        public override void Focus()
        {
            if (canGrabFocus) focusController.SwitchFocus(this);
        }

        public override void Blur()
        {
            FocusController fc = focusController;
            if (fc != null && fc.focusedElement == this) fc.SwitchFocus(null);
        }

        // ---------------- geometry (no layout engine) ----------------

        private static bool IsSet(StyleLength s) => s.keyword == StyleKeyword.Undefined;
        private static float Len(StyleLength s, float of) => ResolvedStyle.Px(s, of);

        private static float Size(StyleLength size, StyleLength min, StyleLength max, float of)
        {
            float v = IsSet(size) ? Len(size, of) : 0f;
            if (IsSet(max)) v = Math.Min(v, Len(max, of));
            if (IsSet(min)) v = Math.Max(v, Len(min, of));
            return Math.Max(0f, v);
        }

        /// <summary>The rectangle relative to the parent, from the inline left/top/right/bottom and
        /// width/height (pixels or percentages of the parent); the root fills its panel.</summary>
        public Rect layout
        {
            // Margins, flex settings and style sheet rules are not read, so siblings with no
            // inline position all sit at their parent's origin and overlap, where Unity's layout
            // engine would place them one after another.
            get
            {
                if (_hierarchyParent == null)
                {
                    if (_ownerPanel is RuntimePanel rp) return rp.Bounds;
                    return new Rect(0f, 0f, Size(style.width, style.minWidth, style.maxWidth, 0f), Size(style.height, style.minHeight, style.maxHeight, 0f));
                }
                IStyle s = style;
                Rect p = _hierarchyParent.layout;
                bool abs = s.position.keyword == StyleKeyword.Undefined && s.position.value == Position.Absolute;
                float w = Size(s.width, s.minWidth, s.maxWidth, p.width);
                float h = Size(s.height, s.minHeight, s.maxHeight, p.height);
                if (abs && !IsSet(s.width) && IsSet(s.left) && IsSet(s.right))
                    w = Math.Max(0f, p.width - Len(s.left, p.width) - Len(s.right, p.width));
                if (abs && !IsSet(s.height) && IsSet(s.top) && IsSet(s.bottom))
                    h = Math.Max(0f, p.height - Len(s.top, p.height) - Len(s.bottom, p.height));
                float x = IsSet(s.left) ? Len(s.left, p.width) : abs && IsSet(s.right) ? p.width - Len(s.right, p.width) - w : 0f;
                float y = IsSet(s.top) ? Len(s.top, p.height) : abs && IsSet(s.bottom) ? p.height - Len(s.bottom, p.height) - h : 0f;
                return new Rect(x, y, w, h);
            }
        }

        private static float Num(StyleFloat f) => f.keyword == StyleKeyword.Undefined ? f.value : 0f;

        /// <summary>The layout rectangle less borders and padding, in the element's own space.</summary>
        public Rect contentRect
        {
            get
            {
                Rect l = layout;
                IStyle s = style;
                float of = _hierarchyParent != null ? _hierarchyParent.layout.width : l.width;
                float left = Num(s.borderLeftWidth) + Len(s.paddingLeft, of), right = Num(s.borderRightWidth) + Len(s.paddingRight, of);
                float top = Num(s.borderTopWidth) + Len(s.paddingTop, of), bottom = Num(s.borderBottomWidth) + Len(s.paddingBottom, of);
                return new Rect(left, top, Math.Max(0f, l.width - left - right), Math.Max(0f, l.height - top - bottom));
            }
        }

        private Vector2 WorldOrigin()
        {
            float x = 0f, y = 0f;
            for (VisualElement a = this; a != null; a = a._hierarchyParent)
            {
                Rect l = a.layout;
                x += l.x; y += l.y;
            }
            return new Vector2(x, y);
        }

        /// <summary>The layout rectangle in panel coordinates.</summary>
        public Rect worldBound
        {
            get { Rect l = layout; Vector2 o = WorldOrigin(); return new Rect(o.x, o.y, l.width, l.height); }
        }

        public Rect LocalToWorld(Rect r) { Vector2 o = WorldOrigin(); return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
        public Vector2 WorldToLocal(Vector2 p) { Vector2 o = WorldOrigin(); return new Vector2(p.x - o.x, p.y - o.y); }

        // ---------------- drawing (kept, not drawn) and scheduling ----------------

        public void MarkDirtyRepaint() { _repaintCount++; }

        IVisualElementScheduledItem IVisualElementScheduler.Execute(Action timerUpdateEvent)
        {
            var item = new ScheduledItem(this, timerUpdateEvent);
            item.Resume();
            return item;
        }

        internal override void OnCallbackRegistered(Type eventType)
        {
            if (eventType == typeof(GeometryChangedEvent) && !_watchesGeometry)
            {
                _watchesGeometry = true;
                if (panel != null) UIElementsRuntime.WatchGeometry(this);
            }
        }

        public override string ToString() => GetType().Name + (string.IsNullOrEmpty(name) ? "" : " " + name);
    }

    public static class UQueryExtensions
    {
        public static T Q<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
        {
            T found = null;
            UQueryBuilder<T>.Walk(e, name, className, x => { found = x; return false; });
            return found;
        }

        public static VisualElement Q(this VisualElement e, string name = null, string className = null) => Q<VisualElement>(e, name, className);

        public static UQueryBuilder<T> Query<T>(this VisualElement e, string name = null, string className = null) where T : VisualElement
            => new UQueryBuilder<T>(e, name, className);
    }

    /// <summary>A query over an element and everything below it (physical tree, depth first).</summary>
    public struct UQueryBuilder<T> where T : VisualElement
    {
        private readonly VisualElement _root;
        private readonly string _name, _className;

        internal UQueryBuilder(VisualElement root, string name, string className) { _root = root; _name = name; _className = className; }

        public void ForEach(Action<T> funcCall)
        {
            var found = new List<T>();
            Walk(_root, _name, _className, x => { found.Add(x); return true; });
            foreach (T x in found) funcCall(x);
        }

        internal static void Walk(VisualElement root, string name, string className, Func<T, bool> onMatch)
        {
            if (root == null) return;
            var stack = new Stack<VisualElement>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                VisualElement e = stack.Pop();
                if (e is T t && (name == null || e.name == name) && (className == null || e.ClassListContains(className)))
                    if (!onMatch(t)) return;
                for (int i = e.hierarchy.childCount - 1; i >= 0; i--) stack.Push(e.hierarchy[i]);
            }
        }
    }

    /// <summary>Style sheets are kept on the element but not read (no USS is parsed).</summary>
    public class StyleSheet : ScriptableObject { }

    public struct VisualElementStyleSheetSet
    {
        private readonly VisualElement _element;
        internal VisualElementStyleSheetSet(VisualElement element) { _element = element; }
        public void Add(StyleSheet styleSheet)
        {
            if (styleSheet == null) throw new ArgumentNullException(nameof(styleSheet));
            if (!_element.StyleSheetList.Contains(styleSheet)) _element.StyleSheetList.Add(styleSheet);
        }
    }

    /// <summary>Panel settings: only the scale is used (constant pixel size).</summary>
    public class PanelSettings : ScriptableObject
    {
        public float scale { get; set; } = 1f;
    }

    /// <summary>Owns a panel; its rootVisualElement is the panel's visual tree, made on first use.</summary>
    public class UIDocument : MonoBehaviour
    {
        private RuntimePanel _panel;
        public PanelSettings panelSettings { get; set; }

        /// <summary>
        /// The panel is made on the first read of this property, whether or not the component is
        /// enabled or has panelSettings; with no settings the panel scale falls back to 1.
        /// </summary>
        public VisualElement rootVisualElement
        {
            get
            {
                if (_panel == null && !_destroyed)
                {
                    _panel = new RuntimePanel(this);
                    UIElementsRuntime.AddPanel(_panel);
                }
                return _panel?.visualTree;
            }
        }

        internal override void OnDestroyed()
        {
            if (_panel != null) UIElementsRuntime.RemovePanel(_panel);
            _panel = null;
            base.OnDestroyed();
        }
    }
}
