/*
 * Static helpers for Android views and intents: text sizing, font selection from bundled assets,
 * soft keyboard control, placing a phone call after a permission check, and composing an email
 * through the send intent.
 */
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Norritor.PPM.Mobile.Android.Activities;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using AndroidX.Core.Content;
using Java.IO;
using Android.OS;

namespace Norritor.PPM.Mobile.Android.Utilities
{
    internal class AppUtils
    {
        public const int NunitoMedium = 0;

        public const int NunitoBook = 1;

        /// <summary>
        /// Shrinks everything after the first colon to 80% size. For example, for "Rate: 5 oz",
        /// parts[0] is "Rate" (length 4), so the span runs from index 5 to 10 and covers " 5 oz".
        /// The text must contain a colon; otherwise the start is length+1, past the end, and
        /// SetSpan throws.
        /// </summary>
        public static void SetTextSpan(TextView txt)
        {
            var parts = txt.Text.Split(":".ToCharArray());
            var boldStart = parts[0].Length + 1;
            var boldEnd = txt.Text.Length;
            var startSpan = new SpannableString(txt.Text);
            startSpan.SetSpan(new RelativeSizeSpan(0.8f), boldStart, boldEnd, SpanTypes.ExclusiveExclusive);
            txt.TextFormatted = startSpan;
        }

        /// <summary>
        /// NunitoBook loads the regular font file, while NunitoMedium and any unknown value fall
        /// through to the bold file. A new Typeface is read from the assets on every call.
        /// </summary>
        public static void SetTypeface(TextView text, int type)
        {
            Typeface typeface;
            switch (type)
            {
                case NunitoBook:
					typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/NunitoSansRegular.TTF");
					break;
                case NunitoMedium:
                default:
					typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "Fonts/NunitoSansBold.TTF");
					break;
            }

            text.Typeface = typeface;

        }

        public static void ShowKeyBoard(View view)
        {
            // ToggleSoftInput flips the keyboard state, so if the keyboard is already showing,
            // this call can hide it.
            InputMethodManager inputMethodManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.ToggleSoftInput(ShowFlags.Implicit, 0);
        }

        public static void HideKeyboard(View view)
        {
            // The view's window token must be valid, so the view has to be attached to a window.
            InputMethodManager inputMethodManager = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
        }

        /// <summary>
        /// When CheckCallSetting returns false, the call is placed at once with ActionCall.
        /// Otherwise permission is requested, and if it is granted the method runs again from the
        /// top; a denial ends silently.
        /// </summary>
        public static void MakePhoneCall(BaseActivity context, string phoneNumber)
        {
            if (!context.CheckCallSetting())
            {
                var intent = new Intent(Intent.ActionCall, global::Android.Net.Uri.Parse($"tel:{phoneNumber}"));
                context.StartActivity(intent);
            }
            else
            {
                context.CheckCallPermission((isGranted) =>
                {
                    if (isGranted)
                    {
                        MakePhoneCall(context, phoneNumber);
                    }
                });
            }
        }

        private static void Context_OnPermissionEvent(int requestType, bool isPermissionGranted)
        {
            if (isPermissionGranted)
            {
            }
        }

        public static void SendMail(BaseActivity context, File downloadableFile, string emailSubject, string message, string emailAddress)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.PutExtra(Intent.ExtraEmail, new string[] { emailAddress });
            intent.PutExtra(Intent.ExtraSubject ,emailSubject);

            if (downloadableFile != null)
            {
                // The authority is the package name plus ".provider" and must match a FileProvider
                // declared by the app, or GetUriForFile throws.
                var uri = FileProvider.GetUriForFile(context, context.ApplicationInfo.PackageName + ".provider", downloadableFile);
                intent.PutExtra(Intent.ExtraStream ,uri);
            }
            intent.PutExtra(Intent.ExtraText, message);
            // Limits the handlers to apps that accept the message/rfc822 type.
            intent.SetType("message/rfc822");
            context.StartActivity(intent);
        }

        /// <summary>
        /// These overloads fill omitted fields with empty strings; an empty recipient still goes in
        /// as a one-element array.
        /// </summary>
        public static void SendMail(BaseActivity context, File downloadableFile, string emailSubject, string message)
        {
            SendMail(context, downloadableFile, emailSubject, message, string.Empty);
        }

        public static void SendMail(BaseActivity context, File downloadableFile, string emailSubject)
        {
            SendMail(context, downloadableFile, emailSubject, string.Empty);
        }

        /// <summary>
        /// Opens a blank email addressed to emailAddress, with no attachment.
        /// </summary>
        public static void SendMail(BaseActivity context, string emailAddress)
        {
            SendMail(context, null, string.Empty, string.Empty, emailAddress);
        }
    }
}
