// Part of the stand-in for the Unity engine (UnityEngine.UIElements): events, callbacks,
// dispatch (trickle-down from the root to the target, then bubble-up), pointer capture and
// manipulators.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum TrickleDown { NoTrickleDown = 0, TrickleDown = 1 }
    public enum PropagationPhase { None, TrickleDown, AtTarget, BubbleUp }
    public enum MouseButton { LeftMouse = 0, RightMouse = 1 }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public interface IEventHandler
    {
    }

    public abstract class EventBase : IDisposable
    {
        // How the event travels; set by each event type the way Unity propagates it.
        internal virtual bool Bubbles => true;
        internal virtual bool TricklesDown => true;
        internal virtual bool SkipsDisabled => false;

        public IEventHandler target { get; set; }
        public IEventHandler currentTarget { get; internal set; }
        public PropagationPhase propagationPhase { get; internal set; }
        public long timestamp { get; internal set; }
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }

        protected EventBase() { timestamp = (long)(Time.unscaledTime * 1000f); }

        public void StopPropagation() { isPropagationStopped = true; }
        public virtual void Dispose() { }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
        /// <summary>
        /// Makes a new event on every call, and Dispose does nothing; in Unity the event comes from
        /// a pool and disposing it returns it there.
        /// </summary>
        public static T GetPooled() => new T();
    }

    public interface IPointerEvent
    {
        int pointerId { get; }
    }

    public static class PointerId
    {
        public const int mousePointerId = 0;
        public const int touchPointerIdBase = 1;
    }

    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        internal override bool SkipsDisabled => true;
        public int pointerId { get; protected set; }
        public string pointerType { get; protected set; } = "mouse";
        public Vector3 position { get; protected set; }
        /// <summary>The position in the space of the element that is handling the event now.</summary>
        public Vector3 localPosition => currentTarget is VisualElement v ? (Vector3)v.WorldToLocal((Vector2)position) : position;
        public int button { get; protected set; }
        public int pressedButtons { get; protected set; }
        public EventModifiers modifiers { get; protected set; }
        public int clickCount { get; protected set; }

        /// <summary>An event from a touch, with the touch's finger as the pointer.</summary>
        public static T GetPooled(Touch touch, EventModifiers modifiers = EventModifiers.None)
        {
            T e = GetPooled();
            e.pointerId = PointerId.touchPointerIdBase + touch.fingerId;
            e.pointerType = "touch";
            e.position = touch.position;
            e.button = 0;
            string phase = touch.phase.ToString();
            e.pressedButtons = phase == "Ended" || phase == "Canceled" ? 0 : 1;
            e.modifiers = modifiers;
            e.clickCount = 1;
            return e;
        }

        /// <summary>A mouse event at a panel position (used by the host).</summary>
        internal static T Make(Vector2 panelPosition, int button, int pressedButtons, int pointerId = PointerId.mousePointerId)
        {
            T e = GetPooled();
            e.pointerId = pointerId;
            e.position = panelPosition;
            e.button = button;
            e.pressedButtons = pressedButtons;
            e.clickCount = 1;
            return e;
        }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerCancelEvent : PointerEventBase<PointerCancelEvent> { }
    public sealed class ClickEvent : PointerEventBase<ClickEvent> { }
    public sealed class PointerEnterEvent : PointerEventBase<PointerEnterEvent> { internal override bool Bubbles => false; }
    public sealed class PointerLeaveEvent : PointerEventBase<PointerLeaveEvent> { internal override bool Bubbles => false; }

    public abstract class PointerCaptureEventBase<T> : EventBase<T> where T : PointerCaptureEventBase<T>, new()
    {
        public IEventHandler relatedTarget { get; protected set; }
        public int pointerId { get; protected set; }
        public static T GetPooled(IEventHandler target, IEventHandler relatedTarget, int pointerId)
        {
            T e = GetPooled();
            e.target = target; e.relatedTarget = relatedTarget; e.pointerId = pointerId;
            return e;
        }
    }

    public sealed class PointerCaptureOutEvent : PointerCaptureEventBase<PointerCaptureOutEvent> { }

    public abstract class KeyboardEventBase<T> : EventBase<T> where T : KeyboardEventBase<T>, new()
    {
        internal override bool SkipsDisabled => true;
        public char character { get; protected set; }
        public KeyCode keyCode { get; protected set; }
        public EventModifiers modifiers { get; protected set; }

        public static T GetPooled(char c, KeyCode keyCode, EventModifiers modifiers)
        {
            T e = GetPooled();
            e.character = c; e.keyCode = keyCode; e.modifiers = modifiers;
            return e;
        }
    }

    public sealed class KeyDownEvent : KeyboardEventBase<KeyDownEvent> { }

    public abstract class FocusEventBase<T> : EventBase<T> where T : FocusEventBase<T>, new()
    {
        public Focusable relatedTarget { get; protected set; }
        public static T GetPooled(IEventHandler target, Focusable relatedTarget)
        {
            T e = GetPooled();
            e.target = target; e.relatedTarget = relatedTarget;
            return e;
        }
    }

    public sealed class FocusInEvent : FocusEventBase<FocusInEvent> { }
    public sealed class FocusOutEvent : FocusEventBase<FocusOutEvent> { }

    public sealed class GeometryChangedEvent : EventBase<GeometryChangedEvent>
    {
        internal override bool Bubbles => false;
        internal override bool TricklesDown => false;
        public Rect oldRect { get; private set; }
        public Rect newRect { get; private set; }
        public static GeometryChangedEvent GetPooled(Rect oldRect, Rect newRect)
        {
            GeometryChangedEvent e = GetPooled();
            e.oldRect = oldRect; e.newRect = newRect;
            return e;
        }
    }

    public interface IChangeEvent { }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>, IChangeEvent
    {
        public T previousValue { get; private set; }
        public T newValue { get; private set; }
        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            ChangeEvent<T> e = GetPooled();
            e.previousValue = previousValue; e.newValue = newValue;
            return e;
        }
    }

    /// <summary>Anything that can hold callbacks and receive events.</summary>
    public abstract class CallbackEventHandler : IEventHandler
    {
        private sealed class Entry
        {
            public Type Type; public Delegate Callback; public TrickleDown Phase;
            public Action<EventBase> Invoke; public bool Removed;
        }
        private List<Entry> _callbacks;

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (callback == null) throw new ArgumentException("callback parameter is null");
            _callbacks ??= new List<Entry>();
            foreach (Entry x in _callbacks)
                if (x.Type == typeof(TEventType) && x.Phase == useTrickleDown && x.Callback.Equals(callback)) return;
            _callbacks.Add(new Entry
            {
                Type = typeof(TEventType), Callback = callback, Phase = useTrickleDown,
                Invoke = e => callback((TEventType)e),
            });
            OnCallbackRegistered(typeof(TEventType));
        }

        public void UnregisterCallback<TEventType>(EventCallback<TEventType> callback, TrickleDown useTrickleDown = TrickleDown.NoTrickleDown)
            where TEventType : EventBase<TEventType>, new()
        {
            if (_callbacks == null) return;
            for (int i = _callbacks.Count - 1; i >= 0; i--)
            {
                Entry x = _callbacks[i];
                if (x.Type != typeof(TEventType) || x.Phase != useTrickleDown || !x.Callback.Equals(callback)) continue;
                x.Removed = true;
                _callbacks.RemoveAt(i);
            }
        }

        internal virtual void OnCallbackRegistered(Type eventType) { }

        /// <summary>Runs this handler's callbacks of one phase for the event.</summary>
        internal void Invoke(EventBase e, TrickleDown phase)
        {
            if (_callbacks == null) return;
            Type t = e.GetType();
            foreach (Entry x in _callbacks.ToArray())
            {
                if (x.Type != t || x.Phase != phase || x.Removed) continue;
                x.Invoke(e);
                if (e.isImmediatePropagationStopped) return;
            }
        }

        /// <summary>Sends an event through the panel this handler is in; the event's target is
        /// this handler unless one was set. Events sent to an element outside any panel are
        /// dropped, as in Unity.</summary>
        public void SendEvent(EventBase e)
        {
            if (e == null) return;
            e.target ??= this;
            EventDispatch.Dispatch(e);
        }
    }

    internal static class EventDispatch
    {
        internal static void Dispatch(EventBase e)
        {
            var target = e.target as VisualElement;
            if (target == null)
            {
                if (e.target is CallbackEventHandler h) { e.currentTarget = h; e.propagationPhase = PropagationPhase.AtTarget; Run(h, e, TrickleDown.TrickleDown); Run(h, e, TrickleDown.NoTrickleDown); }
                return;
            }
            if (target.panel == null) return;

            // A captured pointer sends its events to the capturing element.
            if (e is IPointerEvent pe && !(e is PointerEnterEvent) && !(e is PointerLeaveEvent)
                && PointerCaptureHelper.GetCapturingElement(pe.pointerId) is VisualElement cap && cap.panel != null)
            {
                target = cap;
                e.target = cap;
            }

            var path = new List<VisualElement>();
            for (VisualElement a = target; a != null; a = a.hierarchy.parent) path.Add(a);
            path.Reverse(); // root .. target
            try
            {
                // Trickle-down: from the root to the target.
                for (int i = 0; i < path.Count && !e.isPropagationStopped; i++)
                {
                    VisualElement v = path[i];
                    if (v != target && !e.TricklesDown) continue;
                    e.currentTarget = v;
                    e.propagationPhase = v == target ? PropagationPhase.AtTarget : PropagationPhase.TrickleDown;
                    Run(v, e, TrickleDown.TrickleDown);
                }
                // Bubble-up: from the target to the root.
                for (int i = path.Count - 1; i >= 0 && !e.isPropagationStopped; i--)
                {
                    VisualElement v = path[i];
                    if (v != target && !e.Bubbles) break;
                    e.currentTarget = v;
                    e.propagationPhase = v == target ? PropagationPhase.AtTarget : PropagationPhase.BubbleUp;
                    Run(v, e, TrickleDown.NoTrickleDown);
                }
            }
            finally
            {
                e.currentTarget = null;
                e.propagationPhase = PropagationPhase.None;
            }

            // After a release with no buttons held, the pointer capture ends, as in Unity.
            if (e is PointerUpEvent up && up.pressedButtons == 0 && PointerCaptureHelper.GetCapturingElement(up.pointerId) != null)
                PointerCaptureHelper.ReleasePointerInternal(up.pointerId);
        }

        private static void Run(CallbackEventHandler h, EventBase e, TrickleDown phase)
        {
            if (e.SkipsDisabled && h is VisualElement v && !v.enabledInHierarchy) return;
            h.Invoke(e, phase);
        }
    }

    /// <summary>Pointer capture, kept per pointer id.</summary>
    public static class PointerCaptureHelper
    {
        private static readonly Dictionary<int, IEventHandler> _captures = new Dictionary<int, IEventHandler>();

        public static bool HasPointerCapture(this IEventHandler handler, int pointerId) =>
            handler != null && _captures.TryGetValue(pointerId, out IEventHandler h) && h == handler;

        /// <summary>
        /// Only the previous holder is told, through PointerCaptureOutEvent; Unity also sends
        /// PointerCaptureEvent to the element that takes the capture.
        /// </summary>
        public static void CapturePointer(this IEventHandler handler, int pointerId)
        {
            if (handler == null) return;
            if (_captures.TryGetValue(pointerId, out IEventHandler old) && old == handler) return;
            if (old != null) ReleasePointerInternal(pointerId);
            _captures[pointerId] = handler;
        }

        public static void ReleasePointer(this IEventHandler handler, int pointerId)
        {
            if (HasPointerCapture(handler, pointerId)) ReleasePointerInternal(pointerId);
        }

        public static IEventHandler GetCapturingElement(int pointerId) =>
            _captures.TryGetValue(pointerId, out IEventHandler h) ? h : null;

        internal static void ReleasePointerInternal(int pointerId)
        {
            if (!_captures.TryGetValue(pointerId, out IEventHandler old)) return;
            _captures.Remove(pointerId);
            using PointerCaptureOutEvent e = PointerCaptureOutEvent.GetPooled(old, null, pointerId);
            (old as CallbackEventHandler)?.SendEvent(e);
        }

        /// <summary>Drops the captures held by an element that leaves its panel.</summary>
        internal static void ReleaseAllOf(VisualElement subtree)
        {
            foreach (var kv in new List<KeyValuePair<int, IEventHandler>>(_captures))
                if (kv.Value is VisualElement v && (v == subtree || subtree.Contains(v))) _captures.Remove(kv.Key);
        }
    }

    public interface IManipulator
    {
        VisualElement target { get; set; }
    }

    public abstract class Manipulator : IManipulator
    {
        private VisualElement _target;
        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();
        public VisualElement target
        {
            get => _target;
            set
            {
                if (_target != null) UnregisterCallbacksFromTarget();
                _target = value;
                if (_target != null) RegisterCallbacksOnTarget();
            }
        }
    }

    /// <summary>Runs its action when the element it is on gets a ClickEvent (from the element
    /// itself or one of its children) while enabled.</summary>
    public class Clickable : Manipulator
    {
        public event Action clicked;
        public event Action<EventBase> clickedWithEventInfo;

        public Clickable(Action handler) { clicked = handler; }

        /// <summary>
        /// Unity's Clickable watches the press, move and release itself (pointer and mouse down,
        /// move and up) and fires on a release over its target, rather than listening for
        /// ClickEvent as this stub does.
        /// </summary>
        protected override void RegisterCallbacksOnTarget() => target.RegisterCallback<ClickEvent>(OnClick);
        protected override void UnregisterCallbacksFromTarget() => target.UnregisterCallback<ClickEvent>(OnClick);

        private void OnClick(ClickEvent e)
        {
            if (target == null || !target.enabledInHierarchy) return;
            clickedWithEventInfo?.Invoke(e);
            clicked?.Invoke();
        }
    }

    public static class VisualElementExtensions
    {
        public static void AddManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null) manipulator.target = ele;
        }

        public static void RemoveManipulator(this VisualElement ele, IManipulator manipulator)
        {
            if (manipulator != null && manipulator.target == ele) manipulator.target = null;
        }
    }
}
