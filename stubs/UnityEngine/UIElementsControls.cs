// Part of the stand-in for the Unity engine (UnityEngine.UIElements): the controls (text,
// buttons, fields, toggles, dropdowns, sliders, radio groups, scroll views, images). Their inner
// elements carry Unity's class names so code that walks the tree finds what it expects.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public interface INotifyValueChanged<T>
    {
    }

    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler h) { h.RegisterCallback(callback); return true; }
            return false;
        }
    }

    public class TextElement : VisualElement
    {
        public static readonly string ussClassName = "unity-text-element";
        private string _text = "";

        public TextElement() { AddToClassList(ussClassName); }

        public virtual string text
        {
            get => _text;
            set { value ??= ""; if (_text == value) return; _text = value; MarkDirtyRepaint(); }
        }

        /// <summary>A rough size: each character is 0.55 × the font size wide, a line is 1.2 × the
        /// font size high; with a width given (Exactly/AtMost), long lines wrap.</summary>
        public Vector2 MeasureTextSize(string textToMeasure, float width, MeasureMode widthMode, float height, MeasureMode heightMode)
        {
            float fs = resolvedStyle.fontSize, charW = fs * 0.55f, lineH = fs * 1.2f;
            string t = textToMeasure ?? "";
            float widest = 0f;
            int lines = 0;
            bool wrap = widthMode != MeasureMode.Undefined && width > 0f;
            foreach (string line in t.Split('\n'))
            {
                float w = line.Length * charW;
                if (wrap && w > width) { lines += (int)Math.Ceiling(w / width); w = width; }
                else lines++;
                widest = Math.Max(widest, w);
            }
            float rw = widthMode == MeasureMode.Exactly ? width : widthMode == MeasureMode.AtMost ? Math.Min(widest, width) : widest;
            float rh = lines * lineH;
            if (heightMode == MeasureMode.Exactly) rh = height;
            else if (heightMode == MeasureMode.AtMost) rh = Math.Min(rh, height);
            return new Vector2(rw, rh);
        }

        public override string ToString() => base.ToString() + " \"" + text + "\"";
    }

    public class Label : TextElement
    {
        public new static readonly string ussClassName = "unity-label";
        public Label() : this(string.Empty) { }
        public Label(string text) { AddToClassList(ussClassName); this.text = text; }
    }

    public class Button : TextElement
    {
        public new static readonly string ussClassName = "unity-button";
        private Clickable _clickable;

        public Button() : this(null) { }

        public Button(Action clickEvent)
        {
            AddToClassList(ussClassName);
            focusable = true;
            clickable = new Clickable(clickEvent);
        }

        public Clickable clickable
        {
            get => _clickable;
            set
            {
                if (_clickable != null && _clickable.target == this) this.RemoveManipulator(_clickable);
                _clickable = value;
                if (_clickable != null) this.AddManipulator(_clickable);
            }
        }
    }

    public class Image : VisualElement
    {
        public static readonly string ussClassName = "unity-image";
        public Image() { AddToClassList(ussClassName); }
        public Texture image { get; set; }
        public ScaleMode scaleMode { get; set; } = ScaleMode.ScaleToFit;
    }

    /// <summary>A control with a value and an optional label. Setting <c>value</c> to something
    /// new sends ChangeEvent&lt;T&gt; when the control is in a panel.</summary>
    public abstract class BaseField<TValueType> : VisualElement, INotifyValueChanged<TValueType>
    {
        public static readonly string ussClassName = "unity-base-field";
        public static readonly string labelUssClassName = "unity-base-field__label";
        public static readonly string inputUssClassName = "unity-base-field__input";

        private TValueType _value;
        internal readonly VisualElement visualInput;

        public Label labelElement { get; }

        protected BaseField(string label, VisualElement visualInput)
        {
            AddToClassList(ussClassName);
            focusable = true;
            labelElement = new Label();
            labelElement.AddToClassList(labelUssClassName);
            this.label = label;
            if (visualInput != null)
            {
                this.visualInput = visualInput;
                visualInput.AddToClassList(inputUssClassName);
                hierarchy.Add(visualInput);
            }
        }

        /// <summary>As in Unity, the label element's own text: whoever rewrites that element (a translation) changes the label.</summary>
        public string label
        {
            get => labelElement.text;
            set
            {
                labelElement.text = value ?? "";
                if (string.IsNullOrEmpty(value)) labelElement.RemoveFromHierarchy();
                else if (labelElement.hierarchy.parent != this) hierarchy.Insert(0, labelElement);
            }
        }

        protected TValueType rawValue { get => _value; set => _value = value; }

        public virtual TValueType value
        {
            get => _value;
            set
            {
                if (EqualityComparer<TValueType>.Default.Equals(_value, value)) return;
                if (panel == null) { SetValueWithoutNotify(value); return; }
                TValueType previous = _value;
                SetValueWithoutNotify(value);
                using ChangeEvent<TValueType> e = ChangeEvent<TValueType>.GetPooled(previous, _value);
                e.target = this;
                SendEvent(e);
            }
        }

        public virtual void SetValueWithoutNotify(TValueType newValue)
        {
            _value = newValue;
            MarkDirtyRepaint();
        }

        public override string ToString() => base.ToString() + (string.IsNullOrEmpty(label) ? "" : " \"" + label + "\"") + " = " + _value;
    }

    public abstract class TextInputBaseField<TValueType> : BaseField<TValueType>
    {
        private bool _password;
        private char _mask = '*';
        internal int cursorIndexInternal, selectIndexInternal;

        /// <summary>The element showing the text (masked for password fields).</summary>
        internal readonly TextElement textElement;

        protected TextInputBaseField(string label, VisualElement input) : base(label, input)
        {
            textElement = new TextElement();
            input.hierarchy.Add(textElement);
        }

        /// <summary>
        /// maxLength is only stored in this stub and never limits the text, whereas Unity limits
        /// the text to it when it is zero or more.
        /// </summary>
        public int maxLength { get; set; } = -1;
        public bool isPasswordField { get => _password; set { _password = value; ShowText(); } }
        public char maskChar { get => _mask; set { _mask = value; ShowText(); } }

        public abstract string text { get; set; }

        public void SelectRange(int cursorIndex, int selectionIndex)
        {
            int n = text?.Length ?? 0;
            cursorIndexInternal = Math.Clamp(cursorIndex, 0, n);
            selectIndexInternal = Math.Clamp(selectionIndex, 0, n);
        }

        internal void ShowText()
        {
            if (textElement == null) return;
            string t = text ?? "";
            textElement.text = _password ? new string(_mask, t.Length) : t;
        }
    }

    public class TextField : TextInputBaseField<string>
    {
        public new static readonly string ussClassName = "unity-text-field";

        public TextField() : this(null) { }

        public TextField(string label) : base(label, MakeInput())
        {
            AddToClassList(ussClassName);
            SetValueWithoutNotify("");
        }

        private static VisualElement MakeInput()
        {
            var input = new VisualElement { name = "unity-text-input" };
            input.AddToClassList("unity-text-field__input");
            input.AddToClassList("unity-base-text-field__input");
            return input;
        }

        public bool multiline { get; set; }

        public override string text { get => value ?? ""; set => this.value = value; }

        public override void SetValueWithoutNotify(string newValue)
        {
            base.SetValueWithoutNotify(newValue ?? "");
            ShowText();
        }
    }

    public class Toggle : BaseField<bool>
    {
        public new static readonly string ussClassName = "unity-toggle";
        public static readonly string checkmarkUssClassName = "unity-toggle__checkmark";
        public static readonly string textUssClassName = "unity-toggle__text";
        private Label _textElement;

        public Toggle() : this(null) { }

        public Toggle(string label) : base(label, new VisualElement())
        {
            AddToClassList(ussClassName);
            visualInput.AddToClassList("unity-toggle__input");
            var check = new VisualElement();
            check.AddToClassList(checkmarkUssClassName);
            visualInput.hierarchy.Add(check);
            RegisterCallback<ClickEvent>(_ => { if (enabledInHierarchy) value = !value; });
        }

        /// <summary>Optional text shown after the check mark.</summary>
        public string text
        {
            get => _textElement?.text;
            set
            {
                if (_textElement == null)
                {
                    _textElement = new Label();
                    _textElement.AddToClassList(textUssClassName);
                    visualInput.hierarchy.Add(_textElement);
                }
                _textElement.text = value;
            }
        }

        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            EnableInClassList("unity-toggle--checked", newValue);
        }
    }

    /// <summary>One choice of a RadioButtonGroup; clicking it selects it in its group.</summary>
    public class RadioButton : BaseField<bool>
    {
        public new static readonly string ussClassName = "unity-radio-button";
        private readonly Label _text;
        internal Action chosen;

        public RadioButton() : this(null) { }

        public RadioButton(string label) : base(label, new VisualElement())
        {
            AddToClassList(ussClassName);
            visualInput.AddToClassList("unity-radio-button__input");
            _text = new Label();
            _text.AddToClassList("unity-radio-button__text");
            visualInput.hierarchy.Add(_text);
            RegisterCallback<ClickEvent>(_ =>
            {
                if (!enabledInHierarchy) return;
                if (chosen != null) chosen(); else value = true;
            });
        }

        public string text { get => _text.text; set => _text.text = value; }

        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            EnableInClassList("unity-radio-button--checked", newValue);
        }
    }

    /// <summary>A set of radio buttons; its value is the index of the chosen one (-1: none).</summary>
    public class RadioButtonGroup : BaseField<int>
    {
        public new static readonly string ussClassName = "unity-radio-button-group";
        private readonly List<string> _choices = new List<string>();
        private readonly List<RadioButton> _buttons = new List<RadioButton>();

        public RadioButtonGroup() : this(null, null) { }

        public RadioButtonGroup(string label, List<string> radioButtonChoices = null) : base(label, new VisualElement())
        {
            AddToClassList(ussClassName);
            visualInput.AddToClassList("unity-radio-button-group__container");
            SetValueWithoutNotify(-1);
            choices = radioButtonChoices;
        }

        public IEnumerable<string> choices
        {
            get => _choices.ToArray();
            set
            {
                _choices.Clear();
                if (value != null) _choices.AddRange(value);
                foreach (RadioButton b in _buttons) b.RemoveFromHierarchy();
                _buttons.Clear();
                for (int i = 0; i < _choices.Count; i++)
                {
                    int index = i;
                    var b = new RadioButton { text = _choices[i] };
                    b.chosen = () => this.value = index;
                    b.SetValueWithoutNotify(index == rawValue);
                    _buttons.Add(b);
                    visualInput.hierarchy.Add(b);
                }
            }
        }

        public override void SetValueWithoutNotify(int newValue)
        {
            base.SetValueWithoutNotify(newValue);
            for (int i = 0; i < _buttons.Count; i++) _buttons[i].SetValueWithoutNotify(i == newValue);
        }
    }

    /// <summary>A drop-down list of strings; the value is the chosen string.</summary>
    public class DropdownField : BaseField<string>
    {
        public new static readonly string ussClassName = "unity-base-popup-field";
        private readonly TextElement _shown;

        public DropdownField() : this(null) { }
        public DropdownField(string label) : this(label, null, -1) { }
        public DropdownField(List<string> choices, int defaultIndex) : this(null, choices, defaultIndex) { }

        public DropdownField(string label, List<string> choices, int defaultIndex) : base(label, new VisualElement())
        {
            AddToClassList(ussClassName);
            AddToClassList("unity-popup-field");
            visualInput.AddToClassList("unity-base-popup-field__input");
            _shown = new TextElement();
            _shown.AddToClassList("unity-base-popup-field__text");
            visualInput.hierarchy.Add(_shown);
            var arrow = new VisualElement();
            arrow.AddToClassList("unity-base-popup-field__arrow");
            visualInput.hierarchy.Add(arrow);
            this.choices = choices ?? new List<string>();
            if (defaultIndex >= 0 && defaultIndex < this.choices.Count) SetValueWithoutNotify(this.choices[defaultIndex]);
        }

        public List<string> choices { get; set; }

        public override void SetValueWithoutNotify(string newValue)
        {
            base.SetValueWithoutNotify(newValue);
            if (_shown != null) _shown.text = newValue ?? "";
        }
    }

    /// <summary>A horizontal slider; its value is kept between lowValue and highValue.</summary>
    public class Slider : BaseField<float>
    {
        public new static readonly string ussClassName = "unity-slider";
        private float _low, _high;

        public Slider() : this(0f, 10f) { }

        public Slider(float start, float end) : base(null, new VisualElement())
        {
            AddToClassList(ussClassName);
            visualInput.AddToClassList("unity-base-slider__input");
            _low = start; _high = end;
            SetValueWithoutNotify(start);
        }

        private float Clamp(float v) => _low <= _high ? Math.Clamp(v, _low, _high) : Math.Clamp(v, _high, _low);

        public override float value { get => base.value; set => base.value = Clamp(value); }

        public override void SetValueWithoutNotify(float newValue) => base.SetValueWithoutNotify(Clamp(newValue));
    }

    public enum ScrollViewMode { Vertical, Horizontal, VerticalAndHorizontal }
    /// <summary>
    /// This stub lacks AlwaysVisible, which Unity's ScrollerVisibility has between Auto and Hidden.
    /// </summary>
    public enum ScrollerVisibility { Auto, Hidden }

    /// <summary>A scroll view: viewport (unity-scroll-view__content-viewport) holding the content
    /// container (unity-scroll-view__content-container) that Add puts children into.</summary>
    public class ScrollView : VisualElement
    {
        public static readonly string ussClassName = "unity-scroll-view";
        public static readonly string viewportUssClassName = "unity-scroll-view__content-viewport";
        public static readonly string contentUssClassName = "unity-scroll-view__content-container";

        private readonly VisualElement _content;
        private ScrollViewMode _mode;
        private Vector2 _offset;

        public ScrollView() : this(ScrollViewMode.Vertical) { }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
            AddToClassList(ussClassName);
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            contentViewport.AddToClassList(viewportUssClassName);
            hierarchy.Add(contentViewport);
            _content = new VisualElement { name = "unity-content-container" };
            _content.AddToClassList(contentUssClassName);
            contentViewport.hierarchy.Add(_content);
            mode = scrollViewMode;
        }

        public VisualElement contentViewport { get; }
        public override VisualElement contentContainer => _content;

        public ScrollViewMode mode
        {
            get => _mode;
            set
            {
                _mode = value;
                EnableInClassList("unity-scroll-view--vertical", value == ScrollViewMode.Vertical);
                EnableInClassList("unity-scroll-view--horizontal", value == ScrollViewMode.Horizontal);
                EnableInClassList("unity-scroll-view--vertical-horizontal", value == ScrollViewMode.VerticalAndHorizontal);
            }
        }

        public ScrollerVisibility horizontalScrollerVisibility { get; set; } = ScrollerVisibility.Auto;
        public ScrollerVisibility verticalScrollerVisibility { get; set; } = ScrollerVisibility.Auto;

        /// <summary>Kept between 0 and how far the content extends past the viewport.</summary>
        public Vector2 scrollOffset
        {
            get => _offset;
            set
            {
                Rect c = _content.layout, v = contentViewport.layout;
                float mx = Math.Max(0f, c.width - v.width), my = Math.Max(0f, c.height - v.height);
                _offset = new Vector2(Math.Clamp(value.x, 0f, mx), Math.Clamp(value.y, 0f, my));
            }
        }
    }
}
