// Part of the stand-in for the Unity engine (UnityEngine.UIElements): style values, the inline
// style (IStyle) and the resolved style (IResolvedStyle). Values are only kept; nothing is drawn
// and no USS is read.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// Style values are kept as structs that pair a value with a StyleKeyword: constructors taking
    /// a value set keyword Undefined, which the resolver treats as "set", and any other keyword
    /// leaves the value at its default. Plain values and keywords convert implicitly into these
    /// structs. InlineStyle starts every property at keyword Null. ResolvedStyle reads the
    /// element's inline style on each access, walks up the parents only for font size, text
    /// alignment and white-space, and otherwise falls back to fixed defaults. StyleKeyword here
    /// lacks Initial, which Unity's has.
    /// </summary>
    public enum StyleKeyword { Undefined, Null, Auto, None }
    public enum LengthUnit { Pixel, Percent }
    /// <summary>
    /// Unity's Align begins with Auto, so its default is Auto; this stub has no Auto, and
    /// default(Align), which keyword-only constructors store, is FlexStart.
    /// </summary>
    public enum Align { FlexStart, Center, FlexEnd, Stretch }
    /// <summary>
    /// Only Center exists here, so default(Justify) is Center; in Unity, FlexStart comes first and
    /// SpaceBetween, SpaceAround and SpaceEvenly also exist.
    /// </summary>
    public enum Justify { Center }
    public enum DisplayStyle { Flex, None }
    public enum Visibility { Visible, Hidden }
    public enum Position { Relative, Absolute }
    /// <summary>
    /// Only Row exists here, so default(FlexDirection) is Row; Unity's enum starts with Column and
    /// also has ColumnReverse and RowReverse.
    /// </summary>
    public enum FlexDirection { Row }
    /// <summary>
    /// Unity's Wrap also has NoWrap, which is its default, and WrapReverse; here default(Wrap) is
    /// Wrap.
    /// </summary>
    public enum Wrap { Wrap }
    public enum WhiteSpace { Normal, NoWrap }
    /// <summary>
    /// Unity's Overflow starts with Visible; with only Hidden here, default(Overflow) is Hidden.
    /// </summary>
    public enum Overflow { Hidden }
    /// <summary>
    /// Unity's TextOverflow starts with Clip; here the only value, and so the default, is Ellipsis.
    /// </summary>
    public enum TextOverflow { Ellipsis }
    public enum TextGeneratorType { Standard, Advanced }
    /// <summary>
    /// Unity's LanguageDirection also has LTR between Inherit and RTL; here RTL has the value 1
    /// rather than 2.
    /// </summary>
    public enum LanguageDirection { Inherit, RTL }
    /// <summary>
    /// Unity's AngleUnit also has Gradian, Radian and Turn; here Degree is the only unit, so every
    /// Angle built is in degrees.
    /// </summary>
    public enum AngleUnit { Degree }

    public struct Length : IEquatable<Length>
    {
        public float value { get; set; }
        public LengthUnit unit { get; set; }
        public Length(float value) : this(value, LengthUnit.Pixel) { }
        public Length(float value, LengthUnit unit) { this.value = value; this.unit = unit; }
        public static Length Percent(float value) => new Length(value, LengthUnit.Percent);
        public static implicit operator Length(float value) => new Length(value);
        public bool Equals(Length other) => value.Equals(other.value) && unit == other.unit;
        public override bool Equals(object obj) => obj is Length l && Equals(l);
        public override int GetHashCode() => HashCode.Combine(value, unit);
        public override string ToString() => unit == LengthUnit.Percent ? value + "%" : value + "px";
    }

    public struct Angle
    {
        public float value { get; set; }
        public AngleUnit unit { get; set; }
        public Angle(float value, AngleUnit unit) { this.value = value; this.unit = unit; }
        public static Angle Degrees(float value) => new Angle(value, AngleUnit.Degree);
    }

    public struct Scale
    {
        public Vector3 value { get; set; }
        public Scale(Vector3 scale) { value = scale; }
    }

    public struct Translate
    {
        public Length x { get; set; }
        public Length y { get; set; }
        public float z { get; set; }
        public Translate(Length x, Length y) : this(x, y, 0f) { }
        public Translate(Length x, Length y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct BackgroundSize
    {
        public Length x { get; set; }
        public Length y { get; set; }
        public BackgroundSize(Length sizeX, Length sizeY) { x = sizeX; y = sizeY; }
    }

    public struct Background
    {
        public Texture2D texture { get; set; }
        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
    }

    public struct FontDefinition
    {
        public Font font { get; set; }
        public static FontDefinition FromFont(Font f) => new FontDefinition { font = f };
    }

    public struct StyleLength
    {
        public Length value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleLength(float v) : this(new Length(v)) { }
        public StyleLength(Length v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleLength(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
        public static implicit operator StyleLength(Length v) => new StyleLength(v);
        public static implicit operator StyleLength(StyleKeyword k) => new StyleLength(k);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleFloat
    {
        public float value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleFloat(float v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFloat(StyleKeyword k) { value = 0f; keyword = k; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
        public static implicit operator StyleFloat(StyleKeyword k) => new StyleFloat(k);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleColor
    {
        public Color value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleColor(Color v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleColor(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
        public static implicit operator StyleColor(StyleKeyword k) => new StyleColor(k);
    }

    public struct StyleEnum<T> : IEquatable<StyleEnum<T>> where T : struct, IConvertible
    {
        public T value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleEnum(T v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleEnum(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
        public static implicit operator StyleEnum<T>(StyleKeyword k) => new StyleEnum<T>(k);
        public static bool operator ==(StyleEnum<T> a, StyleEnum<T> b) => a.Equals(b);
        public static bool operator !=(StyleEnum<T> a, StyleEnum<T> b) => !a.Equals(b);
        public bool Equals(StyleEnum<T> other) =>
            keyword == other.keyword && EqualityComparer<T>.Default.Equals(value, other.value);
        public override bool Equals(object obj) => obj is StyleEnum<T> o && Equals(o);
        public override int GetHashCode() => HashCode.Combine(value, keyword);
        public override string ToString() => keyword == StyleKeyword.Undefined ? value.ToString() : keyword.ToString();
    }

    public struct StyleScale
    {
        public Scale value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleScale(Scale v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleScale(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleScale(Scale v) => new StyleScale(v);
        public static implicit operator StyleScale(StyleKeyword k) => new StyleScale(k);
    }

    public struct StyleTranslate
    {
        public Translate value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleTranslate(Translate v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleTranslate(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleTranslate(Translate v) => new StyleTranslate(v);
        public static implicit operator StyleTranslate(StyleKeyword k) => new StyleTranslate(k);
    }

    public struct StyleBackground
    {
        public Background value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleBackground(Texture2D v) { value = Background.FromTexture2D(v); keyword = v == null ? StyleKeyword.None : StyleKeyword.Undefined; }
        public StyleBackground(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackground(StyleKeyword k) => new StyleBackground(k);
    }

    public struct StyleBackgroundSize
    {
        public BackgroundSize value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleBackgroundSize(BackgroundSize v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleBackgroundSize(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleBackgroundSize(StyleKeyword k) => new StyleBackgroundSize(k);
    }

    public struct StyleFontDefinition
    {
        public FontDefinition value { get; set; }
        public StyleKeyword keyword { get; set; }
        public StyleFontDefinition(FontDefinition v) { value = v; keyword = StyleKeyword.Undefined; }
        public StyleFontDefinition(StyleKeyword k) { value = default; keyword = k; }
        public static implicit operator StyleFontDefinition(FontDefinition v) => new StyleFontDefinition(v);
        public static implicit operator StyleFontDefinition(StyleKeyword k) => new StyleFontDefinition(k);
    }

    /// <summary>The inline style of an element. Every property not set reads as keyword Null.</summary>
    public interface IStyle
    {
        StyleEnum<Align> alignItems { get; set; }
        StyleEnum<Align> alignSelf { get; set; }
        StyleColor backgroundColor { get; set; }
        StyleBackground backgroundImage { get; set; }
        StyleBackgroundSize backgroundSize { get; set; }
        StyleColor borderBottomColor { get; set; }
        StyleLength borderBottomLeftRadius { get; set; }
        StyleLength borderBottomRightRadius { get; set; }
        StyleFloat borderBottomWidth { get; set; }
        StyleColor borderLeftColor { get; set; }
        StyleFloat borderLeftWidth { get; set; }
        StyleColor borderRightColor { get; set; }
        StyleFloat borderRightWidth { get; set; }
        StyleColor borderTopColor { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleFloat borderTopWidth { get; set; }
        StyleLength bottom { get; set; }
        StyleColor color { get; set; }
        StyleEnum<DisplayStyle> display { get; set; }
        StyleLength flexBasis { get; set; }
        StyleEnum<FlexDirection> flexDirection { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleFloat flexShrink { get; set; }
        StyleEnum<Wrap> flexWrap { get; set; }
        StyleLength fontSize { get; set; }
        StyleLength height { get; set; }
        StyleEnum<Justify> justifyContent { get; set; }
        StyleLength left { get; set; }
        StyleLength letterSpacing { get; set; }
        StyleLength marginBottom { get; set; }
        StyleLength marginLeft { get; set; }
        StyleLength marginRight { get; set; }
        StyleLength marginTop { get; set; }
        StyleLength maxHeight { get; set; }
        StyleLength maxWidth { get; set; }
        StyleLength minHeight { get; set; }
        StyleLength minWidth { get; set; }
        StyleFloat opacity { get; set; }
        StyleEnum<Overflow> overflow { get; set; }
        StyleLength paddingBottom { get; set; }
        StyleLength paddingLeft { get; set; }
        StyleLength paddingRight { get; set; }
        StyleLength paddingTop { get; set; }
        StyleEnum<Position> position { get; set; }
        StyleLength right { get; set; }
        StyleScale scale { get; set; }
        StyleEnum<TextOverflow> textOverflow { get; set; }
        StyleLength top { get; set; }
        StyleTranslate translate { get; set; }
        StyleColor unityBackgroundImageTintColor { get; set; }
        StyleFontDefinition unityFontDefinition { get; set; }
        StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
        StyleEnum<TextGeneratorType> unityTextGenerator { get; set; }
        StyleEnum<WhiteSpace> whiteSpace { get; set; }
        StyleLength width { get; set; }
    }

    internal sealed class InlineStyle : IStyle
    {
        public StyleEnum<Align> alignItems { get; set; } = StyleKeyword.Null;
        public StyleEnum<Align> alignSelf { get; set; } = StyleKeyword.Null;
        public StyleColor backgroundColor { get; set; } = StyleKeyword.Null;
        public StyleBackground backgroundImage { get; set; } = StyleKeyword.Null;
        public StyleBackgroundSize backgroundSize { get; set; } = StyleKeyword.Null;
        public StyleColor borderBottomColor { get; set; } = StyleKeyword.Null;
        public StyleLength borderBottomLeftRadius { get; set; } = StyleKeyword.Null;
        public StyleLength borderBottomRightRadius { get; set; } = StyleKeyword.Null;
        public StyleFloat borderBottomWidth { get; set; } = StyleKeyword.Null;
        public StyleColor borderLeftColor { get; set; } = StyleKeyword.Null;
        public StyleFloat borderLeftWidth { get; set; } = StyleKeyword.Null;
        public StyleColor borderRightColor { get; set; } = StyleKeyword.Null;
        public StyleFloat borderRightWidth { get; set; } = StyleKeyword.Null;
        public StyleColor borderTopColor { get; set; } = StyleKeyword.Null;
        public StyleLength borderTopLeftRadius { get; set; } = StyleKeyword.Null;
        public StyleLength borderTopRightRadius { get; set; } = StyleKeyword.Null;
        public StyleFloat borderTopWidth { get; set; } = StyleKeyword.Null;
        public StyleLength bottom { get; set; } = StyleKeyword.Null;
        public StyleColor color { get; set; } = StyleKeyword.Null;
        public StyleEnum<DisplayStyle> display { get; set; } = StyleKeyword.Null;
        public StyleLength flexBasis { get; set; } = StyleKeyword.Null;
        public StyleEnum<FlexDirection> flexDirection { get; set; } = StyleKeyword.Null;
        public StyleFloat flexGrow { get; set; } = StyleKeyword.Null;
        public StyleFloat flexShrink { get; set; } = StyleKeyword.Null;
        public StyleEnum<Wrap> flexWrap { get; set; } = StyleKeyword.Null;
        public StyleLength fontSize { get; set; } = StyleKeyword.Null;
        public StyleLength height { get; set; } = StyleKeyword.Null;
        public StyleEnum<Justify> justifyContent { get; set; } = StyleKeyword.Null;
        public StyleLength left { get; set; } = StyleKeyword.Null;
        public StyleLength letterSpacing { get; set; } = StyleKeyword.Null;
        public StyleLength marginBottom { get; set; } = StyleKeyword.Null;
        public StyleLength marginLeft { get; set; } = StyleKeyword.Null;
        public StyleLength marginRight { get; set; } = StyleKeyword.Null;
        public StyleLength marginTop { get; set; } = StyleKeyword.Null;
        public StyleLength maxHeight { get; set; } = StyleKeyword.Null;
        public StyleLength maxWidth { get; set; } = StyleKeyword.Null;
        public StyleLength minHeight { get; set; } = StyleKeyword.Null;
        public StyleLength minWidth { get; set; } = StyleKeyword.Null;
        public StyleFloat opacity { get; set; } = StyleKeyword.Null;
        public StyleEnum<Overflow> overflow { get; set; } = StyleKeyword.Null;
        public StyleLength paddingBottom { get; set; } = StyleKeyword.Null;
        public StyleLength paddingLeft { get; set; } = StyleKeyword.Null;
        public StyleLength paddingRight { get; set; } = StyleKeyword.Null;
        public StyleLength paddingTop { get; set; } = StyleKeyword.Null;
        public StyleEnum<Position> position { get; set; } = StyleKeyword.Null;
        public StyleLength right { get; set; } = StyleKeyword.Null;
        public StyleScale scale { get; set; } = StyleKeyword.Null;
        public StyleEnum<TextOverflow> textOverflow { get; set; } = StyleKeyword.Null;
        public StyleLength top { get; set; } = StyleKeyword.Null;
        public StyleTranslate translate { get; set; } = StyleKeyword.Null;
        public StyleColor unityBackgroundImageTintColor { get; set; } = StyleKeyword.Null;
        public StyleFontDefinition unityFontDefinition { get; set; } = StyleKeyword.Null;
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; } = StyleKeyword.Null;
        public StyleEnum<TextAnchor> unityTextAlign { get; set; } = StyleKeyword.Null;
        public StyleEnum<TextGeneratorType> unityTextGenerator { get; set; } = StyleKeyword.Null;
        public StyleEnum<WhiteSpace> whiteSpace { get; set; } = StyleKeyword.Null;
        public StyleLength width { get; set; } = StyleKeyword.Null;
    }

    /// <summary>The style as it applies: the inline value when one is set, otherwise the value
    /// inherited from the parent (for inherited properties) or Unity's default.</summary>
    public interface IResolvedStyle
    {
        Color backgroundColor { get; }
        DisplayStyle display { get; }
        float fontSize { get; }
        float marginBottom { get; }
        float marginTop { get; }
        float opacity { get; }
        Position position { get; }
        float top { get; }
        TextAnchor unityTextAlign { get; }
        Visibility visibility { get; }
        WhiteSpace whiteSpace { get; }
    }

    internal sealed class ResolvedStyle : IResolvedStyle
    {
        internal const float DefaultFontSize = 12f;
        private readonly VisualElement _e;
        internal ResolvedStyle(VisualElement e) { _e = e; }

        private static bool Set<T>(StyleEnum<T> s) where T : struct, IConvertible => s.keyword == StyleKeyword.Undefined;
        // Pixel lengths resolve to themselves; percentages of a margin resolve against the
        // parent's width, as in Unity; anything else is 0.
        internal static float Px(StyleLength s, float percentOf)
        {
            if (s.keyword != StyleKeyword.Undefined) return 0f;
            return s.value.unit == LengthUnit.Percent ? percentOf * s.value.value / 100f : s.value.value;
        }
        private float ParentWidth => _e.hierarchy.parent != null ? _e.hierarchy.parent.layout.width : 0f;

        public Color backgroundColor => _e.style.backgroundColor.keyword == StyleKeyword.Undefined ? _e.style.backgroundColor.value : new Color(0f, 0f, 0f, 0f);
        public DisplayStyle display => Set(_e.style.display) ? _e.style.display.value : DisplayStyle.Flex;
        public float fontSize
        {
            get
            {
                for (VisualElement a = _e; a != null; a = a.hierarchy.parent)
                {
                    StyleLength f = a.style.fontSize;
                    if (f.keyword != StyleKeyword.Undefined) continue;
                    if (f.value.unit == LengthUnit.Pixel) return f.value.value;
                    float parent = a.hierarchy.parent != null ? a.hierarchy.parent.resolvedStyle.fontSize : DefaultFontSize;
                    return parent * f.value.value / 100f;
                }
                return DefaultFontSize;
            }
        }
        public float marginBottom => Px(_e.style.marginBottom, ParentWidth);
        public float marginTop => Px(_e.style.marginTop, ParentWidth);
        public float opacity => _e.style.opacity.keyword == StyleKeyword.Undefined ? _e.style.opacity.value : 1f;
        public Position position => Set(_e.style.position) ? _e.style.position.value : Position.Relative;
        public float top => _e.style.top.keyword == StyleKeyword.Undefined ? _e.layout.y : 0f;
        public TextAnchor unityTextAlign
        {
            get
            {
                for (VisualElement a = _e; a != null; a = a.hierarchy.parent)
                    if (Set(a.style.unityTextAlign)) return a.style.unityTextAlign.value;
                return TextAnchor.UpperLeft;
            }
        }
        // Visibility and white-space are inherited in USS; only inline values exist here.
        public Visibility visibility => Visibility.Visible;
        public WhiteSpace whiteSpace
        {
            get
            {
                for (VisualElement a = _e; a != null; a = a.hierarchy.parent)
                    if (Set(a.style.whiteSpace)) return a.style.whiteSpace.value;
                return WhiteSpace.Normal;
            }
        }
    }
}
