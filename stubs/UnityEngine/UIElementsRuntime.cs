// Part of the stand-in for the Unity engine (UnityEngine.UIElements): the per-frame UI work
// (scheduled items, GeometryChangedEvent), the list of live panels, and UIHost, the host's way
// to look at and use the UI (the game's scripts never call it).
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>An action run by UIElementsRuntime.Tick once its time has come, and again every
    /// interval if Every was called; it only runs while its element is in a panel.</summary>
    internal sealed class ScheduledItem : IVisualElementScheduledItem
    {
        private readonly Action _action;
        internal long Due, Delay, Interval = -1;
        internal bool Active, Listed;

        internal ScheduledItem(VisualElement element, Action action) { this.element = element; _action = action; }

        public VisualElement element { get; }

        public IVisualElementScheduledItem StartingIn(long delayMs)
        {
            Delay = Math.Max(0, delayMs);
            Due = UIElementsRuntime.NowMs + Delay;
            return this;
        }

        public IVisualElementScheduledItem Every(long intervalMs)
        {
            Interval = Math.Max(0, intervalMs);
            return this;
        }

        public void Pause() { Active = false; }

        public void Resume()
        {
            Due = UIElementsRuntime.NowMs + Delay;
            if (Active) return;
            Active = true;
            UIElementsRuntime.Schedule(this);
        }

        internal void Run()
        {
            try { _action?.Invoke(); }
            catch (Exception x) { Debug.LogException(x); }
        }
    }

    internal static class UIElementsRuntime
    {
        private static readonly List<RuntimePanel> _panels = new List<RuntimePanel>();
        private static readonly List<VisualElement> _roots = new List<VisualElement>();
        private static readonly List<ScheduledItem> _items = new List<ScheduledItem>();
        private static readonly HashSet<VisualElement> _geometry = new HashSet<VisualElement>();

        internal static long NowMs => (long)(Time.unscaledTimeAsDouble * 1000.0);
        internal static IReadOnlyList<RuntimePanel> Panels => _panels;
        internal static IReadOnlyList<VisualElement> Roots => _roots;

        internal static void AddPanel(RuntimePanel p)
        {
            _panels.Add(p);
            _roots.Add(p.visualTree);
        }

        internal static void RemovePanel(RuntimePanel p)
        {
            _panels.Remove(p);
            _roots.Remove(p.visualTree);
            p.focusController.Drop();
            PointerCaptureHelper.ReleaseAllOf(p.visualTree);
            p.visualTree._ownerPanel = null;
        }

        /// <summary>Lists an active item for running, or parks it on its element until the element
        /// is in a panel.</summary>
        internal static void Schedule(ScheduledItem item)
        {
            if (item.Listed) return;
            if (item.element.panel != null) { _items.Add(item); item.Listed = true; }
            else (item.element._pendingItems ??= new List<ScheduledItem>()).Add(item);
        }

        internal static void WatchGeometry(VisualElement e) => _geometry.Add(e);

        /// <summary>An element (and its subtree) has entered a panel.</summary>
        internal static void OnAttached(VisualElement e)
        {
            var stack = new Stack<VisualElement>();
            stack.Push(e);
            while (stack.Count > 0)
            {
                VisualElement v = stack.Pop();
                if (v._pendingItems != null)
                {
                    List<ScheduledItem> parked = v._pendingItems;
                    v._pendingItems = null;
                    foreach (ScheduledItem it in parked) if (it.Active) Schedule(it);
                }
                if (v._watchesGeometry) _geometry.Add(v);
                for (int i = 0; i < v.hierarchy.childCount; i++) stack.Push(v.hierarchy[i]);
            }
        }

        /// <summary>An element (and its subtree) has left a panel: it loses focus and pointer
        /// capture. Its scheduled items are parked at the next tick.</summary>
        internal static void OnDetached(IPanel p, VisualElement e)
        {
            if (p.focusController.focusedElement is VisualElement f && (f == e || e.Contains(f)))
                p.focusController.Drop();
            PointerCaptureHelper.ReleaseAllOf(e);
        }

        /// <summary>Called by EngineHost once per frame after Update.</summary>
        internal static void Tick()
        {
            long now = NowMs;
            foreach (ScheduledItem it in _items.ToArray())
            {
                if (!it.Active) { _items.Remove(it); it.Listed = false; continue; }
                if (it.element.panel == null)
                {
                    _items.Remove(it); it.Listed = false;
                    (it.element._pendingItems ??= new List<ScheduledItem>()).Add(it);
                    continue;
                }
                if (now < it.Due) continue;
                if (it.Interval < 0) { it.Active = false; _items.Remove(it); it.Listed = false; }
                else it.Due = now + it.Interval;
                it.Run();
            }

            foreach (VisualElement e in new List<VisualElement>(_geometry))
            {
                if (e.panel == null) { _geometry.Remove(e); continue; }
                Rect r = e.layout, old = e._lastLayout;
                if (r == old) continue;
                e._lastLayout = r;
                using GeometryChangedEvent g = GeometryChangedEvent.GetPooled(old, r);
                g.target = e;
                try { e.SendEvent(g); }
                catch (Exception x) { Debug.LogException(x); }
            }
        }
    }

    /// <summary>The host's part: finds the live UI and uses it the way a person would.</summary>
    public static class UIHost
    {
        /// <summary>The root elements of the live UIDocuments.</summary>
        public static IReadOnlyList<VisualElement> Roots => UIElementsRuntime.Roots;

        /// <summary>The focused element of the first panel that has one.</summary>
        public static VisualElement Focused
        {
            get
            {
                foreach (RuntimePanel p in UIElementsRuntime.Panels)
                    if (p.focusController.focusedElement is VisualElement v) return v;
                return null;
            }
        }

        /// <summary>True when the element is in a panel and neither it nor any ancestor has
        /// display None or visibility Hidden.</summary>
        public static bool IsShown(VisualElement e)
        {
            if (e == null || e.panel == null) return false;
            for (VisualElement a = e; a != null; a = a.hierarchy.parent)
                if (a.resolvedStyle.display == DisplayStyle.None || a.resolvedStyle.visibility == Visibility.Hidden) return false;
            return true;
        }

        internal static bool IsDisplayed(VisualElement e)
        {
            for (VisualElement a = e; a != null; a = a.hierarchy.parent)
                if (a.resolvedStyle.display == DisplayStyle.None) return false;
            return true;
        }

        /// <summary>Sends what a real click sends: PointerDownEvent (focus then moves to the
        /// nearest focusable element, or away), PointerUpEvent, then ClickEvent, each with
        /// dispatch. A Button runs its action, a Toggle flips.</summary>
        public static void Click(VisualElement e, int button = 0)
        {
            Press(e, button);
            Release(e, button);
        }

        /// <summary>The button goes down on the element: PointerDownEvent, then focus moves to the
        /// nearest focusable element, or away.</summary>
        public static void Press(VisualElement e, int button = 0)
        {
            if (e == null || e.panel == null) return;
            using (PointerDownEvent down = PointerDownEvent.Make(e.worldBound.center, button, 1 << button)) { down.target = e; e.SendEvent(down); }
            if (e.panel == null) return;

            Focusable f = null;
            for (VisualElement a = e; a != null; a = a.hierarchy.parent)
                if (a.canGrabFocus) { f = a; break; }
            if (f != null) f.Focus();
            else e.focusController?.SwitchFocus(null);
        }

        /// <summary>The button comes up on the element: PointerUpEvent, then for the left button
        /// ClickEvent.</summary>
        public static void Release(VisualElement e, int button = 0)
        {
            if (e == null || e.panel == null) return;
            Vector2 at = e.worldBound.center;
            using (PointerUpEvent up = PointerUpEvent.Make(at, button, 0)) { up.target = e; e.SendEvent(up); }
            if (e.panel == null || button != 0) return;
            using (ClickEvent click = ClickEvent.Make(at, 0, 0)) { click.target = e; e.SendEvent(click); }
        }

        /// <summary>Focuses the field and sets its value as typing would (cut to maxLength; a
        /// single-line field drops line breaks), which sends ChangeEvent&lt;string&gt;.</summary>
        public static void Type(TextField f, string text)
        {
            if (f == null || !f.enabledInHierarchy) return;
            f.Focus();
            string t = text ?? "";
            if (!f.multiline) t = t.Replace("\r", "").Replace("\n", "");
            if (f.maxLength >= 0 && t.Length > f.maxLength) t = t.Substring(0, f.maxLength);
            f.value = t;
            f.SelectRange(t.Length, t.Length);
        }

        /// <summary>Chooses one of the dropdown's choices (ChangeEvent&lt;string&gt; if it differs).</summary>
        public static void Choose(DropdownField d, string choice)
        {
            if (d == null || !d.enabledInHierarchy) return;
            if (d.choices == null || !d.choices.Contains(choice))
                throw new ArgumentException("\"" + choice + "\" is not one of the choices: " + string.Join(", ", d.choices ?? new List<string>()));
            d.Focus();
            d.value = choice;
        }

        /// <summary>Sends a KeyDownEvent to the given element if it is still in a panel, else to
        /// the focused element, or to the first root.</summary>
        public static void KeyDown(KeyCode key, VisualElement to = null)
        {
            VisualElement target = to?.panel != null ? to : Focused;
            if (target == null) { if (Roots.Count == 0) return; target = Roots[0]; }
            using KeyDownEvent e = KeyDownEvent.GetPooled(CharOf(key), key, EventModifiers.None);
            e.target = target;
            target.SendEvent(e);
        }

        private static char CharOf(KeyCode key)
        {
            string n = key.ToString();
            if (n.Length == 1 && char.IsLetter(n[0])) return char.ToLowerInvariant(n[0]);
            if (n.Length == 6 && n.StartsWith("Alpha", StringComparison.Ordinal) && char.IsDigit(n[5])) return n[5];
            if (key == KeyCode.Space) return ' ';
            return '\0';
        }
    }
}
