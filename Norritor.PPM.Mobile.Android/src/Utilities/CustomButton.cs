/*
 * A Button whose font is chosen in layout XML through the font attribute of NorritorPPMCustomFont.
 * Only the two constructors that receive attributes call init. init compares the attribute value
 * with string resources and loads the matching Nunito Sans file from the app's assets. The
 * context-only constructor skips init, so the button keeps the platform font.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace Norritor.PPM.Mobile.Android.Utilities
{

    public class CustomButton : Button
    {
        public CustomButton(Context context) : base(context)
        { }

        public CustomButton(Context context, IAttributeSet attrs)
                : base(context, attrs)
        {
            init(context, attrs);
        }

        public CustomButton(Context context, IAttributeSet attrs,
            int defStyle) : base(context, attrs, defStyle)
        {
            init(context, attrs);
        }

        public void init(Context context, IAttributeSet attrs)
        {
            var res = context.Resources;
            TypedArray styledAttrs = null;
            string customFont = string.Empty;
            try
            {
                styledAttrs = this.Context.ObtainStyledAttributes(attrs, Resource.Styleable.NorritorPPMCustomFont);
                // GetString returns null when the layout does not set the attribute, and then
                // SetTypeface is not called at all.
                customFont = styledAttrs.GetString(Resource.Styleable.NorritorPPMCustomFont_font);

                Typeface typeface = null;
                if (customFont != null)
                {
                    if (customFont.Equals(res.GetString(Resource.String.nunito_sans_bold)))
                    {
                        typeface = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/NunitoSansBold.ttf");
                    }
                    else if (customFont.Equals(res.GetString(Resource.String.nunito_sans_regular)))
                    {
                        typeface = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/NunitoSansRegular.ttf");
                    }
                    else if (customFont.Equals(res.GetString(Resource.String.nunito_sans_light)))
                    {
                        typeface = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/NunitoSansLight.ttf");
                    }
                    else if (customFont.Equals(res.GetString(Resource.String.nunito_sans_bolditalic)))
                    {
                        // The bold-italic name loads the plain bold file. Because SetTypeface
                        // below uses Normal style, the text renders upright bold.
                        typeface = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/NunitoSansBold.ttf");
                    }
                    else if (customFont.Equals(res.GetString(Resource.String.nunito_sans_semibold)))
                    {
                        typeface = Typeface.CreateFromAsset(this.Context.Assets, "Fonts/NunitoSansSemiBold.ttf");
                    }
                    // A value matching none of the names leaves typeface null, and the button
                    // falls back to the default typeface.
                    SetTypeface(typeface, TypefaceStyle.Normal);
                }
            }
            finally
            {
                if (styledAttrs != null)
                {
                    // Recycling in finally releases the TypedArray even when loading an asset
                    // throws.
                    styledAttrs.Recycle();
                }
            }
        }
    }
}
