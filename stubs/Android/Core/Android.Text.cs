// Stand-in for the Android platform: Android.Text, Android.Text.Method and Android.Text.Style.
// Spanned text keeps its plain characters; spans are remembered, not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    /// <summary>
    /// Imitates Android's text types. Spanned strings keep their characters and record spans in a
    /// list without drawing them. Html.FromHtml yields only plain text. The two span styles change
    /// a TextPaint's size or typeface.
    /// </summary>
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }

    [Flags]
    public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        NumberVariationNormal = 0,
        NumberFlagSigned = 4096,
        NumberFlagDecimal = 8192,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        TextFlagCapSentences = 16384,
        TextFlagMultiLine = 131072,
    }

    public interface ISpanned : ICharSequence
    {
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public interface IEditable : ICharSequence
    {
    }

    public interface IInputFilter
    {
    }

    public interface ITextWatcher : Android.Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(ICharSequence s, int start, int count, int after);
        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    /// <summary>Characters with spans: the base of the spanned strings here.</summary>
    public class SpannedString : Java.Lang.Object, ISpannable, IEditable
    {
        readonly string text;

        public SpannedString(string text) { this.text = text ?? string.Empty; }

        public List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> Spans { get; } = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        /// <summary>
        /// Android's SpannedString is immutable and has no SetSpan. In this stub every spanned
        /// string records spans, checking only that start and end lie inside the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end) { throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length); }
            Spans.Add((what, start, end, flags));
        }

        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => text.GetEnumerator();
        public override string ToString() => text;
    }

    public class SpannableString : SpannedString
    {
        public SpannableString(string source) : base(source) { }
        public SpannableString(ICharSequence source) : base(source?.ToString()) { }
    }

    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max) { Max = max; }
        public int Max { get; }
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = afterCount;
        }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable) { Editable = editable; }
        public IEditable Editable { get; }
    }

    public class BeforeTextChangedEventArgs : EventArgs
    {
        public BeforeTextChangedEventArgs(IEnumerable<char> text, int start, int before, int afterCount) { Text = text; Start = start; BeforeCount = before; AfterCount = afterCount; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public static class Html
    {
        /// <summary>The text of the HTML: tags dropped, line breaks and paragraphs kept, entities decoded.</summary>
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// Unlike Android, the flags are ignored and no spans are made, so bold, links and other
        /// tags are simply removed. Closing p, div, h1-h6 and li become a blank line even in
        /// compact mode.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var s = source ?? string.Empty;
            s = Regex.Replace(s, @"\s+", " ");
            s = Regex.Replace(s, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"</(p|div|h[1-6]|li)>", "\n\n", RegexOptions.IgnoreCase);
            s = Regex.Replace(s, @"<[^>]*>", "");
            s = WebUtility.HtmlDecode(s);
            return new SpannedString(s.Trim(' ', '\n'));
        }
    }

    public static class TextUtils
    {
        public static bool IsEmpty(string str) => string.IsNullOrEmpty(str);
        public static bool IsEmpty(ICharSequence str) => str == null || str.Length() == 0;
        public static bool IsDigitsOnly(string str) => str != null && str.All(char.IsDigit);
        public static string Join(string delimiter, IEnumerable<object> tokens) => string.Join(delimiter, tokens);
    }

    public class TextPaint : Android.Graphics.Paint
    {
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }

}

namespace Android.Text.Style
{
    public abstract class CharacterStyle : Java.Lang.Object
    {
        public abstract void UpdateDrawState(TextPaint tp);
    }

    public abstract class MetricAffectingSpan : CharacterStyle
    {
        public abstract void UpdateMeasureState(TextPaint textPaint);
    }

    public class RelativeSizeSpan : MetricAffectingSpan
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }
        public float SizeChange { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.TextSize *= SizeChange;
        public override void UpdateMeasureState(TextPaint tp) => tp.TextSize *= SizeChange;
    }

    public class StyleSpan : MetricAffectingSpan
    {
        public StyleSpan(Android.Graphics.TypefaceStyle style) { Style = style; }
        public Android.Graphics.TypefaceStyle Style { get; }
        public override void UpdateDrawState(TextPaint tp) => tp.SetTypeface(Android.Graphics.Typeface.Create(tp.Typeface, Style));
        public override void UpdateMeasureState(TextPaint tp) => UpdateDrawState(tp);
    }

}
