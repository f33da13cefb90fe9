// Part of the stand-in for the Unity engine: the Input System (UnityEngine.InputSystem) as the
// game reads it — Keyboard, Mouse, Pointer, Touchscreen and their controls. Nothing is read
// from real hardware: the host sets the state through EngineHost (PressKey, SetPointerPosition,
// SetMouseButton, Scroll), and the changes take effect at the start of the next frame, so "this
// frame" flags are exact.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Utilities
{
    public readonly struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] _a;
        public ReadOnlyArray(TValue[] array) { _a = array ?? Array.Empty<TValue>(); }
        public int Count => _a?.Length ?? 0;
        public TValue this[int index] => _a[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)(_a ?? Array.Empty<TValue>())).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem
{
    // Same order as Unity's Key enum.
    public enum Key
    {
        None = 0, Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash, LeftBracket, RightBracket,
        Minus, Equals, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta, ContextMenu, Escape,
        LeftArrow, RightArrow, UpArrow, DownArrow, Backspace, PageDown, PageUp, Home, End, Insert, Delete,
        CapsLock, NumLock, PrintScreen, ScrollLock, Pause, NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus,
        NumpadMinus, NumpadPeriod, NumpadEquals, Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6,
        Numpad7, Numpad8, Numpad9, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, OEM1, OEM2, OEM3, OEM4, OEM5,
        IMESelected
    }

    public abstract class InputControl
    {
        public string name { get; internal set; } = "";
        public string displayName { get; internal set; } = "";
        public string shortDisplayName { get; internal set; }
        public InputDevice device { get; internal set; }
        public string path => device != null && !ReferenceEquals(device, this) ? "/" + device.name + "/" + name : "/" + name;
        public override string ToString() => GetType().Name + ":" + path;
    }

    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        public abstract TValue ReadValue();
    }

    public abstract class InputDevice : InputControl
    {
    }

    public class Keyboard : InputDevice
    {
        static readonly Keyboard _current = new Keyboard();
        /// <summary>
        /// In this stub this is always one fixed instance and never null, whereas the Input
        /// System's Keyboard.current is null when no keyboard is present.
        /// </summary>
        public static Keyboard current => _current;
        readonly Dictionary<Key, KeyControl> _keys = new Dictionary<Key, KeyControl>();
        readonly KeyControl[] _all;

        Keyboard()
        {
            name = "Keyboard"; displayName = "Keyboard"; device = this;
            var list = new List<KeyControl>();
            foreach (Key k in Enum.GetValues(typeof(Key)))
            {
                if (k == Key.None || k == Key.IMESelected || _keys.ContainsKey(k)) continue;
                var c = new KeyControl(k, this);
                _keys[k] = c;
                list.Add(c);
            }
            _all = list.ToArray();
        }

        public KeyControl this[Key key]
        {
            get
            {
                if (_keys.TryGetValue(key, out var c)) return c;
                throw new ArgumentOutOfRangeException(nameof(key), key, "Key has no control on this keyboard");
            }
        }
        public ReadOnlyArray<KeyControl> allKeys => new ReadOnlyArray<KeyControl>(_all);

        /// <summary>
        /// This stub has named properties for these keys only, while the Input System's Keyboard
        /// has one per key (spaceKey, aKey and so on); any other key is reached through the
        /// indexer.
        /// </summary>
        public KeyControl enterKey => this[Key.Enter];
        public KeyControl escapeKey => this[Key.Escape];
        public KeyControl numpadEnterKey => this[Key.NumpadEnter];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl digit1Key => this[Key.Digit1];
        public KeyControl digit2Key => this[Key.Digit2];
        public KeyControl digit3Key => this[Key.Digit3];
        public KeyControl digit4Key => this[Key.Digit4];
        public KeyControl digit5Key => this[Key.Digit5];
        public KeyControl digit6Key => this[Key.Digit6];
        public KeyControl digit7Key => this[Key.Digit7];
    }

    public class Pointer : InputDevice
    {
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public ButtonControl press { get; }
        protected Pointer(string name)
        {
            this.name = name; displayName = name; device = this;
            position = new Vector2Control("position", this);
            delta = new Vector2Control("delta", this);
            press = new ButtonControl("press", "Press", this);
        }
        public static Pointer current => HostInput.CurrentPointer;
    }

    public class Mouse : Pointer
    {
        static readonly Mouse _current = new Mouse();
        /// <summary>
        /// This is always the same instance and never null here, while in the Input System
        /// Mouse.current is null when no mouse is present.
        /// </summary>
        public static new Mouse current => _current;
        public Vector2Control scroll { get; }
        public ButtonControl leftButton => press;
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl backButton { get; }
        public ButtonControl forwardButton { get; }
        Mouse() : base("Mouse")
        {
            scroll = new Vector2Control("scroll", this);
            rightButton = new ButtonControl("rightButton", "Right Button", this);
            middleButton = new ButtonControl("middleButton", "Middle Button", this);
            backButton = new ButtonControl("backButton", "Back", this);
            forwardButton = new ButtonControl("forwardButton", "Forward", this);
        }
    }

    public class Touchscreen : Pointer
    {
        internal static readonly Touchscreen _instance = new Touchscreen();
        internal static bool _enabled;
        public static new Touchscreen current => _enabled ? _instance : null;
        readonly TouchControl[] _touches;
        public ReadOnlyArray<TouchControl> touches => new ReadOnlyArray<TouchControl>(_touches);
        // The first touch that is down, else touch 0.
        public TouchControl primaryTouch => _touches.FirstOrDefault(t => t.press.isPressed) ?? _touches[0];
        Touchscreen() : base("Touchscreen")
        {
            _touches = Enumerable.Range(0, 10).Select(i => new TouchControl(i, this)).ToArray();
        }
    }

    // Host-side state: changes queue until the next frame starts, then hold for that frame.
    internal static class HostInput
    {
        static readonly List<Action<int>> _pending = new List<Action<int>>();
        static readonly List<ButtonControl> _tapped = new List<ButtonControl>();
        static readonly object _lock = new object();
        static Vector2 _scroll, _lastMouse;
        static Pointer _lastPointer;

        internal static Pointer CurrentPointer => _lastPointer ?? Mouse.current;

        static void Queue(Action<int> a) { lock (_lock) _pending.Add(a); }

        internal static void Press(Key key) => Queue(f =>
        {
            var c = Keyboard.current[key];
            if (c.isPressed) return;
            c.Down(f);
            _tapped.Add(c);
        });
        internal static void SetPointer(Vector2 p) { Mouse.current.position.Set(p); _lastPointer = Mouse.current; }
        internal static void SetMouseButton(int button, bool down) => Queue(f =>
        {
            var m = Mouse.current;
            var b = button == 0 ? m.leftButton : button == 1 ? m.rightButton : button == 2 ? m.middleButton : button == 3 ? m.backButton : m.forwardButton;
            if (down && !b.isPressed) b.Down(f);
            else if (!down && b.isPressed) b.Up(f);
            _lastPointer = m;
        });
        internal static void Scroll(Vector2 d) { lock (_lock) _scroll += d; }

        internal static void BeginFrame()
        {
            int f = Time.frameCount;
            List<Action<int>> todo;
            lock (_lock) { todo = _pending.ToList(); _pending.Clear(); }
            foreach (var a in todo) a(f);
            var m = Mouse.current;
            Vector2 pos = m.position.ReadValue();
            m.delta.Set(pos - _lastMouse);
            _lastMouse = pos;
            lock (_lock) { m.scroll.Set(_scroll); _scroll = Vector2.zero; }
        }

        internal static void EndFrame()
        {
            int f = Time.frameCount;
            // A tapped key goes up after its frame; wasReleasedThisFrame shows in the next frame.
            foreach (var c in _tapped) c.Up(f + 1);
            _tapped.Clear();
            Mouse.current.scroll.Set(Vector2.zero);
        }

        internal static void ResetAll()
        {
            lock (_lock) { _pending.Clear(); _scroll = Vector2.zero; }
            _tapped.Clear();
            foreach (var k in Keyboard.current.allKeys) k.ResetState();
            var m = Mouse.current;
            foreach (var b in new[] { m.leftButton, m.rightButton, m.middleButton, m.backButton, m.forwardButton }) b.ResetState();
            m.position.Set(Vector2.zero); m.delta.Set(Vector2.zero); m.scroll.Set(Vector2.zero);
            _lastMouse = Vector2.zero;
            var ts = Touchscreen._instance;
            foreach (var t in ts.touches) { t.press.ResetState(); t.position.Set(Vector2.zero); t.delta.Set(Vector2.zero); }
            ts.press.ResetState();
            Touchscreen._enabled = false;
            _lastPointer = null;
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl<float>
    {
        internal float _value;
        public override float ReadValue() => _value;
    }

    public class ButtonControl : AxisControl
    {
        bool _down;
        int _pressFrame = -1, _releaseFrame = -1;
        internal ButtonControl() { }
        internal ButtonControl(string name, string display, InputDevice dev) { this.name = name; displayName = display; device = dev; }
        public virtual bool isPressed => _down;
        public virtual bool wasPressedThisFrame => _pressFrame == Time.frameCount && Time.frameCount > 0;
        public virtual bool wasReleasedThisFrame => _releaseFrame == Time.frameCount && Time.frameCount > 0;
        internal void Down(int frame) { _down = true; _value = 1f; _pressFrame = frame; }
        internal void Up(int frame) { _down = false; _value = 0f; _releaseFrame = frame; }
        internal void ResetState() { _down = false; _value = 0f; _pressFrame = _releaseFrame = -1; }
    }

    public class KeyControl : ButtonControl
    {
        public Key keyCode { get; }
        internal KeyControl(Key key, InputDevice dev)
        {
            keyCode = key;
            device = dev;
            name = char.ToLowerInvariant(key.ToString()[0]) + key.ToString().Substring(1);
            displayName = DisplayNameOf(key);
            shortDisplayName = displayName;
        }

        // What a US layout shows on the key cap.
        static string DisplayNameOf(Key k)
        {
            string s = k.ToString();
            if (k >= Key.A && k <= Key.Z) return s;
            if (k >= Key.Digit1 && k <= Key.Digit0) return s.Substring(5);
            if (k >= Key.Numpad0 && k <= Key.Numpad9) return "Num " + s.Substring(6);
            switch (k)
            {
                case Key.Backquote: return "`";
                case Key.Quote: return "'";
                case Key.Semicolon: return ";";
                case Key.Comma: return ",";
                case Key.Period: return ".";
                case Key.Slash: return "/";
                case Key.Backslash: return "\\";
                case Key.LeftBracket: return "[";
                case Key.RightBracket: return "]";
                case Key.Minus: return "-";
                case Key.Equals: return "=";
                case Key.LeftCtrl: return "Left Control";
                case Key.RightCtrl: return "Right Control";
                case Key.Escape: return "Escape";
                case Key.NumpadEnter: return "Num Enter";
                case Key.NumpadDivide: return "Num /";
                case Key.NumpadMultiply: return "Num *";
                case Key.NumpadPlus: return "Num +";
                case Key.NumpadMinus: return "Num -";
                case Key.NumpadPeriod: return "Num .";
                case Key.NumpadEquals: return "Num =";
            }
            return Regex.Replace(s, "(?<=[a-z])(?=[A-Z])", " ");
        }
    }

    public class Vector2Control : InputControl<Vector2>
    {
        Vector2 _v;
        internal Vector2Control(string name, InputDevice dev) { this.name = name; displayName = name; device = dev; }
        public override Vector2 ReadValue() => _v;
        internal void Set(Vector2 v) => _v = v;
    }

    public struct TouchState
    {
        public int touchId;
        public Vector2 position, delta;
        public UnityEngine.InputSystem.TouchPhase phase;
    }

    public class TouchControl : InputControl<TouchState>
    {
        public ButtonControl press { get; }
        public Vector2Control position { get; }
        public Vector2Control delta { get; }
        public int touchIdValue { get; }
        internal TouchControl(int index, InputDevice dev)
        {
            name = "touch" + index; displayName = "Touch #" + index; device = dev; touchIdValue = index + 1;
            press = new ButtonControl("press", "Press", dev);
            position = new Vector2Control("position", dev);
            delta = new Vector2Control("delta", dev);
        }
        public override TouchState ReadValue() => new TouchState
        {
            touchId = touchIdValue,
            position = position.ReadValue(),
            delta = delta.ReadValue(),
            phase = press.wasPressedThisFrame ? UnityEngine.InputSystem.TouchPhase.Began
                  : press.wasReleasedThisFrame ? UnityEngine.InputSystem.TouchPhase.Ended
                  : press.isPressed ? UnityEngine.InputSystem.TouchPhase.Moved : UnityEngine.InputSystem.TouchPhase.None,
        };
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// This stub has only these four phases, while the Input System's TouchPhase also has Canceled
    /// and Stationary, so a held touch that does not move reads as Moved in TouchControl.ReadValue.
    /// </summary>
    public enum TouchPhase { None = 0, Began = 1, Moved = 2, Ended = 3 }
}
