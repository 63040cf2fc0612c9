using Android.Graphics;
using Android.Text;
using Android.Text.Style;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    /// <summary>
    /// Span that draws and measures its text with the given typeface, e.g. a Nunito Sans font
    /// loaded from the assets.
    /// </summary>
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private readonly Typeface newType;

        public CustomTypefaceSpan(Typeface type)
        {
            newType = type;
        }

        public override void UpdateDrawState(TextPaint ds)
        {
            ds.SetTypeface(newType);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            paint.SetTypeface(newType);
        }
    }
}
