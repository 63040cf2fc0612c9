/*
 * Provides the shared base for the app's screens: a reusable loading dialog, toolbar wiring, alert
 * and list dialogs, input checks, runtime permission requests, device registration for push
 * messages and an image pager with dot indicators. The bottom navigation bar has three fixed tabs
 * and at most one extra tab. The extra tab is remembered in shared preferences, so later screens
 * can append it again. The field mMenuItemEnum, set by SetBottomNavigation, drives tab selection,
 * the result sent back to the caller, the request codes of launched screens and the re-selection
 * in OnActivityResult. Each permission request stores its callback in a field that
 * OnRequestPermissionsResult later invokes. OnCreate must run before any progress call, and
 * InitToolbar before the toolbar helpers.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Text;
using Android.Text.Style;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Firebase.Messaging;
using Google.Android.Material.BottomNavigation;
using Java.Lang.Reflect;
using Norritor.PPM.Mobile.Android.Adapters;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using AppSession = Norritor.PPM.Mobile.Shared.AppSession;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using Xamarin.Essentials;
using AndroidX.ViewPager.Widget;
using System.Collections.Generic;
using AndroidX.Core.Text;
using DeviceInfo = Xamarin.Essentials.DeviceInfo;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using AlertDialog = Android.App.AlertDialog;
using Firebase;
using Firebase.Iid;
using WindowsAzure.Messaging;
using Android.Content.PM;
using Firebase.Analytics;

namespace Norritor.PPM.Mobile.Android.Activities
{
    /// <summary>
    /// Base for the app's screens; subclasses inherit the dialogs, navigation and permission
    /// plumbing. It implements IClickCallback itself, so a screen can pass "this" to the alert
    /// helpers and get the go-home behaviour of OnClick. It implements the pager listener, so
    /// SetImageViewPager can register the activity to redraw the dots.
    /// </summary>
    [Activity(Label = "BaseActivity", Theme = "@style/SecondaryTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseActivity : AppCompatActivity, AndroidX.Core.App.ActivityCompat.IOnRequestPermissionsResultCallback, IClickCallback, ViewPager.IOnPageChangeListener
    {
        /// <summary>
        /// The toolbar views are filled only by InitToolbar and stay null when the layout has no
        /// toolbar; SetTitle checks for that, while ChangeLeftIconToCancel assumes the toolbar
        /// exists.
        /// </summary>
        protected Toolbar mToolbar;
        protected TextView mTitleTextView;
        protected FrameLayout mBackLayout;
        protected FrameLayout mHomeLayout;
        /// <summary>
        /// Right-hand toolbar image whose background SetRightIconEnabled replaces; it is only
        /// reachable after InitToolbar has run.
        /// </summary>
        ImageView mRightIcon;
        /// <summary>
        /// One dialog is created in OnCreate and reused by every ShowProgress call, so any progress
        /// call made before base.OnCreate would dereference null.
        /// </summary>
        private global::Android.App.ProgressDialog mProgressDialog;
        /// <summary>
        /// Target of the toolbar home tap, set through SetRightIconEnabled; the tap handler calls
        /// it without a null check, so a screen must set it before the home layout can be tapped.
        /// </summary>
        private IClickCallback clickCallback;
        private IClickCallback logoutCallback;
        /// <summary>
        /// Latch that keeps OnNoInternet to one alert at a time; it is cleared by that alert's OK
        /// button or by OnClick.
        /// </summary>
        private bool isAlertShowing = false;

        /// <summary>
        /// Tab that represents the current screen. The navigation handler compares taps against it
        /// so the current screen is not relaunched. It is also passed as the request code when
        /// starting other tab screens and stored as the extra tab preference.
        /// </summary>
        private AppConstants.MenuItemEnum mMenuItemEnum;
        /// <summary>
        /// Bottom navigation menu captured by RemoveShiftMode; it stays null until
        /// SetBottomNavigation runs, which is why OnActivityResult checks it.
        /// </summary>
        private IMenu mDynamicMenu;

        /// <summary>
        /// Starts true and is cleared only when the current screen is one of the three fixed tabs.
        /// While true, SetDynamicMenuItem saves the current tab as the remembered extra item
        /// instead of appending the saved one.
        /// </summary>
        private bool mIsDynamicItemAppend = true;
        private AppConstants.MenuItemEnum mAppendItemEnum;

        Button btn_terms, btn_policy, btn_agree, btn_disagree;
        TextView tv_AcceptTitle, tv_AcceptTerms;
        AlertDialog.Builder alertDialogBuilder;
        AlertDialog alertTerms;
        AlertDialog.Builder alertDialogBuilder2;
        AlertDialog alertDisagree;
        /// <summary>
        /// Last list dialog built by ShowDialogWithStrings; it is kept public so the item-click
        /// handler in a subclass can dismiss it.
        /// </summary>
        public Dialog dialog;

        /// <summary>
        /// Reqyest Call
        /// </summary>
        public const int REQUEST_CALL = 125;

        /// <summary>
        /// Request Read Permission
        /// </summary>
        public const int REQUEST_READ_STORAGE = 126;

        /// <summary>
        /// Phone State Permission
        /// </summary>

        public const int REQUEST_READ_PHONE_STATE = 127;

        /// <summary>
        /// Notification Permission
        /// </summary>

        public const int REQUEST_NOTIFICATION_STATE = 128;

        /// <summary>
        /// The callback.
        /// </summary>

        public Action<bool> isCallPermissionGranted;
        /// <summary>
        /// Each permission callback is replaced on every new request of its kind, so only the most
        /// recent caller is told the outcome. It runs either immediately with true, when nothing is
        /// missing, or later from OnRequestPermissionsResult.
        /// </summary>
        public Action<bool> isStoragePermissionGranted;
        public Action<bool> isPhoneStatePermissionGranted;
        public Action<bool> isNotificationPermissionGranted;
        private AppConstants.PreferenceEnum launchEnum;

        /// <summary>
        /// Permission sets are matched one-to-one with the request codes above; the arrays passed
        /// to RequestPermissions determine what the system prompts for.
        /// </summary>
        private static readonly string[] CALL_PERMISSIONS =
        {
            global::Android.Manifest.Permission.CallPhone
        };

        private static readonly string[] READ_EXTERNAL_PERMISSIONS =
        {
            global::Android.Manifest.Permission.ReadExternalStorage
        };

        /// <summary>
        /// Used only to decide whether a storage request is needed. If either the legacy storage
        /// permission or the media-images permission is not granted, a request is made.
        /// </summary>
        private static readonly string[] READ_STORAGE_PERMISSIONS =
        {
           global::Android.Manifest.Permission.ReadExternalStorage,
           global::Android.Manifest.Permission.ReadMediaImages

        };

        /// <summary>
        /// Requested instead of the legacy storage permission when the OS major version is 13 or
        /// higher, as decided in CheckStoragelPermission.
        /// </summary>
        private static readonly string[] READ_MEDIAIMAGES =
        {
           global::Android.Manifest.Permission.ReadMediaImages,
           global::Android.Manifest.Permission.ReadMediaVideo
        };

        private static readonly string[] READ_PHONE_STATE_PERMISSIONS =
        {
            global::Android.Manifest.Permission.ReadPhoneState
        };
        private static readonly string[] NOTIFICATION_PERMISSIONS =
        {
            global::Android.Manifest.Permission.PostNotifications
        };



        /// <summary>
        /// Sets up Firebase and the shared progress dialog, and for deep-link launches brings the
        /// app session up before subclass code runs.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Firebase is initialised before anything else, so analytics and messaging calls made
            // later by this screen or its subclasses find a default app.
            FirebaseApp.InitializeApp(this);

            // Spinner style with a translated loading message; touches outside the dialog do not
            // dismiss it, so only HideProgress closes it.
            mProgressDialog = new global::Android.App.ProgressDialog(this);
            mProgressDialog.SetProgressStyle(ProgressDialogStyle.Spinner);
            mProgressDialog.SetMessage(TranslationService.Instance.GetByKey("alert.loading"));
            mProgressDialog.SetCanceledOnTouchOutside(false);

            // Deep-link launches can arrive without the usual startup path, so the session is
            // initialised here when the intent carries the flag; a missing extra defaults to
            // false.
            if (this.Intent != null && this.Intent.GetBooleanExtra("is_from_deeplink", false))
            {
                // The task is started and then waited on, so this thread blocks until Initialize
                // finishes. Subclass code after base.OnCreate therefore sees an initialised
                // session; any exception from Initialize is rethrown by Wait wrapped in an
                // AggregateException.
                Task task = new Task(() =>
                {
                    AppSession.Instance.Initialize(new AndroidPlatformSpecific());
                });
                task.Start();
                task.Wait();

            }
        }

        /// <summary>
        /// Logs a custom analytics event carrying the screen name and the simple Java class name of
        /// the given context. The analytics instance itself always comes from this activity, so the
        /// context only supplies the class name.
        /// </summary>
        public void SetScreenNameAnalytics(Context context, string screenName)
        {
            FirebaseAnalytics firebaseAnalytics = FirebaseAnalytics.GetInstance(this);

            global::Android.OS.Bundle bundle = new global::Android.OS.Bundle();
            bundle.PutString(FirebaseAnalytics.Param.ScreenName, screenName);
            bundle.PutString("screen_class", context.Class.SimpleName);
            firebaseAnalytics.LogEvent("screen_view_log_event", bundle);
        }

        /// <summary>
        /// All five unanchored tests must agree: at least one digit, one lowercase and one
        /// uppercase ASCII letter, eight or more characters, and none of the characters # % / ' \
        /// ?. For example "Abcdefg1" passes, "Abcdefg1?" fails on the '?', and "Abc1" fails on
        /// length.
        /// </summary>
        protected bool ValidatePassword(string password)
        {
            var numberChars = new Regex("[0-9]+");
            var upperCaseChars = new Regex("[A-Z]+");
            var lowerCaseChars = new Regex("[a-z]+");
            var minEightChars = new Regex(@".{8,}");
            var specialChars = new Regex(@"[#%/'\\?]+");
            return numberChars.IsMatch(password) && lowerCaseChars.IsMatch(password) && upperCaseChars.IsMatch(password) && minEightChars.IsMatch(password) && !specialChars.IsMatch(password);
        }
        /// <summary>
        /// Applies only the forbidden-character test from ValidatePassword, with no length or
        /// character-class rules; "abc" passes and "a/b" fails.
        /// </summary>
        protected bool ValidateNonNAPassword(string password)
        {
            var specialChars = new Regex(@"[#%/'\\?]+");
            return !specialChars.IsMatch(password);
        }
        /// <summary>
        /// The pattern is anchored and case-sensitive: one or two capital letters, a digit or R, an
        /// optional digit or capital, exactly one space, a digit, then two capitals from a
        /// restricted set; "AB1 2DE" matches it, while "ab1 2de" and "AB12DE" do not.
        /// </summary>
        protected bool ValidateZipCode(string zipcode)
        {
            var ukPostcode = new Regex("^[A-Z]{1,2}[0-9R][0-9A-Z]? [0-9][ABD-HJLNP-UW-Z]{2}$");
            return !ukPostcode.IsMatch(zipcode);
        }

        /// <summary>
        /// A blank password returns false without touching the view. Otherwise the view is shown
        /// and the password is lowercased and searched for the first name, then the last name, then
        /// the part of the email before '@'. The first hit sets the error text and returns false;
        /// with no hit the view is hidden and true is returned. For example, password "samPass1"
        /// with first name "Sam" gives false. The incoming isValid value is always overwritten.
        /// </summary>
        protected bool CheckCommonNamePassword(TextView textView, string password, string firstName = "", string lastName = "", string emailId = "", bool isValid = false)
        {
            if (string.IsNullOrWhiteSpace(password))
                return false;
            // Split on "@" returns the whole string when there is no '@', so an email without one
            // is compared in full; the empty default gives one empty element, which the blank
            // check below skips.
            var emailIdArray = emailId.Split("@");
            textView.Visibility = ViewStates.Visible;
            if (!string.IsNullOrWhiteSpace(firstName) && password.ToLower().Contains(firstName.ToLower()))
            {
                isValid = false;
                textView.Text = TranslationService.Instance.GetByKey("account.passwordCharacterError");
            }
            else if (!string.IsNullOrWhiteSpace(lastName) && password.ToLower().Contains(lastName.ToLower()))
            {
                isValid = false;
                textView.Text = TranslationService.Instance.GetByKey("account.passwordCharacterError");
            }
            else if (!string.IsNullOrWhiteSpace(emailId) && emailIdArray.Length > 0 && password.ToLower().Contains(emailIdArray[0].ToLower()))
            {
                isValid = false;
                textView.Text = TranslationService.Instance.GetByKey("account.passwordCharacterError");
            }
            else
            {
                isValid = true;
                textView.Visibility = ViewStates.Gone;
            }
            return isValid;
        }

        /// <summary>
        /// Binds the bottom bar for a screen whose own tab is menuItemEnum. It labels every item,
        /// builds the dynamic item, restores the saved extra item, and wires taps to launch the
        /// matching screen.
        /// </summary>
        protected void SetBottomNavigation(BottomNavigationView bottomNavigation, AppConstants.MenuItemEnum menuItemEnum = AppConstants.MenuItemEnum.None)
        {

            // Screens can pass null and rely on the bottomNavigation id being present in their
            // layout.
            if (bottomNavigation == null)
            {
                bottomNavigation = FindViewById<BottomNavigationView>(Resource.Id.bottomNavigation);
            }

            // Must be assigned before RemoveShiftMode, which reads it to decide the checked tab,
            // the result extra and the saved preference.
            mMenuItemEnum = menuItemEnum;

            bottomNavigation.LabelVisibilityMode = LabelVisibilityMode.LabelVisibilityLabeled;
            RemoveShiftMode(bottomNavigation);

            // Fixed tabs are matched by resource id and the added tabs by their enum value,
            // because SetDynamicMenuItem and AppendDynamicMenuItem use that value as the item id.
            // Tapping the current screen's tab does nothing. Other tabs start their screen with
            // this screen's tab as the request code, so OnActivityResult runs when the user comes
            // back.
            bottomNavigation.NavigationItemSelected += (s, e) =>
            {
                switch (e.Item.ItemId)
                {
                    case Resource.Id.navigation_calculator:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Calculator)
                        {
                            OnMixingAndApplicationClick();
                        }
                        break;
                    case Resource.Id.navigation_product:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Products)
                        {
                            var productIntent = new Intent(this, typeof(ProductListActivity));
                            productIntent.PutExtra("is_default_menu_item", false);
                            // ClearTop finishes activities above an existing instance of the
                            // target screen in the task instead of stacking a second copy.
                            productIntent.AddFlags(ActivityFlags.ClearTop);
                            StartActivityForResult(productIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case Resource.Id.navigation_suppport:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Support)
                        {
                            var supportIntent = new Intent(this, typeof(SupportActivity));
                            supportIntent.PutExtra("is_default_menu_item", false);
                            supportIntent.AddFlags(ActivityFlags.ClearTop);
                            StartActivityForResult(supportIntent, (int)mMenuItemEnum);
                        }
                        break;
                    // The case labels below are enum values, not resource ids, and match the ids
                    // given to the items added at runtime.
                    case (int)AppConstants.MenuItemEnum.Pests:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Pests)
                        {
                            var mIntent = new Intent(this, typeof(PestsActivity));
                            // SingleTop reuses the target screen only when it is already on top of
                            // the stack.
                            mIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivityForResult(mIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case (int)AppConstants.MenuItemEnum.Labels:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Labels)
                        {
                            var labelIntent = new Intent(this, typeof(LabelActivity));
                            labelIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivityForResult(labelIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case (int)AppConstants.MenuItemEnum.Videos:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.Videos)
                        {
                            var videosIntent = new Intent(this, typeof(VideosActivity));
                            videosIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivityForResult(videosIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case (int)AppConstants.MenuItemEnum.PestPartners:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.PestPartners)
                        {
                            var ppIntent = new Intent(this, typeof(PestPartners365Activity));
                            ppIntent.AddFlags(ActivityFlags.SingleTop);
                            StartActivityForResult(ppIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case (int)AppConstants.MenuItemEnum.SecureChoice:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.SecureChoice)
                        {
                            var secureChoiceIntent = new Intent(this, typeof(SecureChoiceSolutionsActivity));
                            secureChoiceIntent.AddFlags(ActivityFlags.ClearTask);
                            StartActivityForResult(secureChoiceIntent, (int)mMenuItemEnum);
                        }
                        break;
                    case (int)AppConstants.MenuItemEnum.TreatmentReports:
                        if (mMenuItemEnum != AppConstants.MenuItemEnum.TreatmentReports)
                        {
                            var treatmentReportsIntent = new Intent(this, typeof(TreatmentReportActivity));
                            treatmentReportsIntent.AddFlags(ActivityFlags.ClearTask);
                            StartActivityForResult(treatmentReportsIntent, (int)mMenuItemEnum);
                        }
                        break;
                }
            };
        }

        /// <summary>
        /// Besides turning off label shifting, this builds the dynamic item, reports this screen's
        /// tab to the caller and applies translated titles. Everything runs inside one try block,
        /// so a failure at any step, such as the reflected field being absent, silently skips the
        /// remaining steps.
        /// </summary>
        private void RemoveShiftMode(BottomNavigationView view)
        {
            try
            {
                mDynamicMenu = view.Menu;
                // Runs before the fixed titles are set; the three fixed items have their titles
                // reassigned right after, whichever branch ran.
                SetDynamicMenuItem(mDynamicMenu, mMenuItemEnum);

                // The result is delivered to whichever screen started this one with
                // StartActivityForResult, telling it which tab is now active through the
                // MenuItemId extra.
                SetResult(Result.Ok, new Intent().PutExtra("MenuItemId", (int)mMenuItemEnum));

                // Assumes the bar's first child is its menu view; any other type throws
                // InvalidCastException, which the catch below absorbs.
                BottomNavigationMenuView menuView = (BottomNavigationMenuView)view.GetChildAt(0);
                mDynamicMenu.FindItem(Resource.Id.navigation_product).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.products"));
                mDynamicMenu.FindItem(Resource.Id.navigation_calculator).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.calculator"));
                mDynamicMenu.FindItem(Resource.Id.navigation_suppport).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.support"));
                // Java reflection on a private field of the menu view: access is opened, the flag
                // set to false, then access closed again.
                var shiftingMode = menuView.Class.GetDeclaredField("mShiftingMode");

                shiftingMode.Accessible = true;
                shiftingMode.SetBoolean(menuView, false);
                shiftingMode.Accessible = false;

                // For every item, shifting is turned off, its checked state is set again so the
                // view refreshes, and the icon padding is cleared.
                for (int i = 0; i < menuView.ChildCount; i++)
                {
                    BottomNavigationItemView item = (BottomNavigationItemView)menuView.GetChildAt(i);
                    item.SetShifting(false);
                    // set once again checked value, so view will be updated

                    item.SetChecked(item.ItemData.IsChecked);

                    View icon = item.FindViewById(Resource.Id.icon);
                    if (icon != null)
                    {
                        icon.SetPadding(0, 0, 0, 0);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The three fixed tabs are already in the menu, so they only get their selected icon and
        /// check mark, and the flag is cleared. The other tabs are added as new items with the enum
        /// value as the id and are checked. Afterwards an added tab is saved as the remembered
        /// extra item, while a fixed tab appends the previously saved one. For example, after
        /// opening Videos the preference holds Videos; a later Products screen then shows Products
        /// checked plus an unchecked Videos item.
        /// </summary>
        void SetDynamicMenuItem(IMenu dynamicMenuItem, AppConstants.MenuItemEnum menuItemEnum)
        {
            switch (menuItemEnum)
            {
                case AppConstants.MenuItemEnum.Calculator:
                    mIsDynamicItemAppend = false;
                    mAppendItemEnum = AppConstants.MenuItemEnum.None;
                    dynamicMenuItem.FindItem(Resource.Id.navigation_calculator)
                        .SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.calculator"));
                    break;
                case AppConstants.MenuItemEnum.Products:
                    mIsDynamicItemAppend = false;
                    mAppendItemEnum = AppConstants.MenuItemEnum.None;
                    dynamicMenuItem.FindItem(Resource.Id.navigation_product)
                        .SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.products"));
                    break;
                case AppConstants.MenuItemEnum.Support:
                    mIsDynamicItemAppend = false;
                    mAppendItemEnum = AppConstants.MenuItemEnum.None;
                    dynamicMenuItem.FindItem(Resource.Id.navigation_suppport)
                        .SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.support"));
                    break;

                case AppConstants.MenuItemEnum.Pests:
                    // Add takes the group, the item id, the order and the title. The title from
                    // GetMenuItemTitle is then replaced by SetTitle using the same translation
                    // key.
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 0, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.pests"));
                    break;
                case AppConstants.MenuItemEnum.Labels:
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 0, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.labels"));
                    break;
                case AppConstants.MenuItemEnum.Videos:
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 1, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.videos"));
                    break;
                case AppConstants.MenuItemEnum.PestPartners:
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 1, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.pestPartner"));
                    break;
                case AppConstants.MenuItemEnum.SecureChoice:
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 1, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.securechoice"));
                    break;
                case AppConstants.MenuItemEnum.TreatmentReports:
                    dynamicMenuItem.Add(0, (int)menuItemEnum, 1, GetMenuItemTitle(menuItemEnum)).SetIcon(GetDrawableResId(menuItemEnum)).SetChecked(true).SetTitle(TranslationService.Instance.GetByKey("bottomnavigation.treatmentreports"));
                    break;
            }

            // With MenuItemEnum.None no case matches and the flag stays true, so None itself is
            // saved; GetDynamicMenuPreference then returns None and nothing is appended later.
            if (mIsDynamicItemAppend)
            {
                SaveDynamicMenuPreference();
            }
            else
            {
                if (GetDynamicMenuPreference() != AppConstants.MenuItemEnum.None)
                {
                    AppendDynamicMenuItem(dynamicMenuItem);
                }
            }
        }

        /// <summary>
        /// Maps each tab to its "selected" icon; None or any unmatched value yields -1.
        /// </summary>
        int GetDrawableResId(AppConstants.MenuItemEnum menuItemEnum)
        {
            switch (menuItemEnum)
            {
                case AppConstants.MenuItemEnum.Calculator:
                    return Resource.Drawable.calculator_selected;
                case AppConstants.MenuItemEnum.Products:
                    return Resource.Drawable.product_selected;
                case AppConstants.MenuItemEnum.Support:
                    return Resource.Drawable.support_selected;
                case AppConstants.MenuItemEnum.Pests:
                    return Resource.Drawable.pests_selected;
                case AppConstants.MenuItemEnum.Labels:
                    return Resource.Drawable.labels_selected;
                case AppConstants.MenuItemEnum.Videos:
                    return Resource.Drawable.videos_selected;
                case AppConstants.MenuItemEnum.PestPartners:
                    return Resource.Drawable.pestpartners_selected;
                case AppConstants.MenuItemEnum.SecureChoice:
                    return Resource.Drawable.securechoice_selected;
                case AppConstants.MenuItemEnum.TreatmentReports:
                    return Resource.Drawable.treatnment_reports_selected;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Reads the saved extra tab again and adds it without a check mark, so the fixed tab
        /// checked in SetDynamicMenuItem stays selected. The item goes into mDynamicMenu, which
        /// RemoveShiftMode assigned just before the call.
        /// </summary>
        void AppendDynamicMenuItem(IMenu dynamicMenuItem)
        {
            AppConstants.MenuItemEnum item = GetDynamicMenuPreference();

            if (item != AppConstants.MenuItemEnum.None)
            {
                mDynamicMenu.Add(0, (int)item, 1, GetMenuItemTitle(item)).SetIcon(GetDrawableResId(item));
            }
        }

        /// <summary>
        /// Translated label per tab; unmatched values get an empty string.
        /// </summary>
        string GetMenuItemTitle(AppConstants.MenuItemEnum menuItemEnum)
        {
            switch (menuItemEnum)
            {
                case AppConstants.MenuItemEnum.Calculator:
                    return TranslationService.Instance.GetByKey("bottomnavigation.calculator");
                case AppConstants.MenuItemEnum.Products:
                    return TranslationService.Instance.GetByKey("bottomnavigation.products");
                case AppConstants.MenuItemEnum.Support:
                    return TranslationService.Instance.GetByKey("bottomnavigation.support");
                case AppConstants.MenuItemEnum.Pests:
                    return TranslationService.Instance.GetByKey("bottomnavigation.pests");
                case AppConstants.MenuItemEnum.Labels:
                    return TranslationService.Instance.GetByKey("bottomnavigation.labels");
                case AppConstants.MenuItemEnum.Videos:
                    return TranslationService.Instance.GetByKey("bottomnavigation.videos");
                case AppConstants.MenuItemEnum.PestPartners:
                    return TranslationService.Instance.GetByKey("bottomnavigation.pestPartner");
                case AppConstants.MenuItemEnum.SecureChoice:
                    return TranslationService.Instance.GetByKey("bottomnavigation.securechoice");
                case AppConstants.MenuItemEnum.TreatmentReports:
                    return TranslationService.Instance.GetByKey("bottomnavigation.treatmentreports");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Converts the current tab into the menu item id used for selection: resource ids for the
        /// three fixed tabs, the enum value for the added ones. MenuItemEnum.None maps to the
        /// enum's None value, which OnActivityResult treats as "nothing to select".
        /// </summary>
        int GetMenuItemId()
        {
            switch (mMenuItemEnum)
            {
                case AppConstants.MenuItemEnum.Calculator:
                    return Resource.Id.navigation_calculator;
                case AppConstants.MenuItemEnum.Products:
                    return Resource.Id.navigation_product;
                case AppConstants.MenuItemEnum.Support:
                    return Resource.Id.navigation_suppport;
                case AppConstants.MenuItemEnum.Pests:
                    return (int)AppConstants.MenuItemEnum.Pests;
                case AppConstants.MenuItemEnum.Labels:
                    return (int)AppConstants.MenuItemEnum.Labels;
                case AppConstants.MenuItemEnum.Videos:
                    return (int)AppConstants.MenuItemEnum.Videos;
                case AppConstants.MenuItemEnum.PestPartners:
                    return (int)AppConstants.MenuItemEnum.PestPartners;
                case AppConstants.MenuItemEnum.SecureChoice:
                    return (int)AppConstants.MenuItemEnum.SecureChoice;
                case AppConstants.MenuItemEnum.TreatmentReports:
                    return (int)AppConstants.MenuItemEnum.TreatmentReports;
                default:
                    return (int)AppConstants.MenuItemEnum.None;
            }
        }

        /// <summary>
        /// Both keys are written together: the flag says a preference exists and the integer holds
        /// the tab, taken from mMenuItemEnum.
        /// </summary>
        void SaveDynamicMenuPreference()
        {
            SharedPreferenceUtils.WriteBoolean(this.ApplicationContext, "isDynamicItemPreference", true);
            SharedPreferenceUtils.WriteInt(this.ApplicationContext, "dynamicItemPreference", (int)mMenuItemEnum);
        }

        /// <summary>
        /// The integer key is read only when the flag key is true; otherwise None is returned. The
        /// stored integer is cast straight back to the enum.
        /// </summary>
        AppConstants.MenuItemEnum GetDynamicMenuPreference()
        {
            bool isDynamicItemAppend = SharedPreferenceUtils.ReadBoolean(this.ApplicationContext, "isDynamicItemPreference");

            if (isDynamicItemAppend)
            {
                return (AppConstants.MenuItemEnum)SharedPreferenceUtils.ReadInt(this.ApplicationContext, "dynamicItemPreference");
            }

            return AppConstants.MenuItemEnum.None;
        }

        /// <summary>
        /// Resets both keys so no extra tab is appended afterwards; OnClick calls this before
        /// returning to the home screen.
        /// </summary>
        public void ClearDynamicMenuPreference()
        {
            SharedPreferenceUtils.WriteBoolean(this.ApplicationContext, "isDynamicItemPreference", false);
            SharedPreferenceUtils.WriteInt(this.ApplicationContext, "dynamicItemPreference", (int)AppConstants.MenuItemEnum.None);
        }

        /// <summary>
        /// Looks up the toolbar and its child views by fixed ids. If the toolbar is missing every
        /// toolbar field stays null, and the title helper quietly does nothing. The back area runs
        /// OnBackPressed, and the home area runs whatever callback SetRightIconEnabled stored.
        /// </summary>
        protected void InitToolbar()
        {
            mToolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            if (mToolbar != null)
            {
                mTitleTextView = mToolbar.FindViewById<TextView>(Resource.Id.tv_title);
                mBackLayout = mToolbar.FindViewById<FrameLayout>(Resource.Id.fl_back);
                mHomeLayout = mToolbar.FindViewById<FrameLayout>(Resource.Id.fl_home);
                mRightIcon = mToolbar.FindViewById<ImageView>(Resource.Id.iv_right);

                mBackLayout.Click += (a, c) =>
                {
                    OnBackPressed();
                };
                mHomeLayout.Click += (a, c) =>
                {
                    clickCallback.OnClick();
                };
            }
        }

        protected void SetTitle(string title)
        {
            if (mTitleTextView != null)
            {
                mTitleTextView.Text = title;
            }
        }

        /// <summary>
        /// Reads the toolbar directly, so it throws NullReferenceException when InitToolbar found
        /// no toolbar.
        /// </summary>
        protected void ChangeLeftIconToCancel()
        {
            ImageView imageView = mToolbar.FindViewById<ImageView>(Resource.Id.iv_back);
            imageView.SetImageResource(Resource.Drawable.cancel);
        }

        /// <summary>
        /// Stores the callback and shows the home area. A non-zero icon resource becomes the right
        /// icon's background; zero makes the area invisible but still laid out. Nothing happens
        /// when InitToolbar found no home layout.
        /// </summary>
        protected void SetRightIconEnabled(int icon, IClickCallback callback)
        {
            if (mHomeLayout != null)
            {
                clickCallback = callback;
                mHomeLayout.Visibility = ViewStates.Visible;
                if (icon != 0)
                {
                    mRightIcon.SetBackgroundResource(icon);
                }
                else
                {
                    mHomeLayout.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// Shows whatever message the shared dialog last had, which can be a custom text left by an
        /// earlier ShowProgress(message) call rather than the loading text from OnCreate.
        /// </summary>
        public void ShowProgress()
        {
            mProgressDialog.Show();
        }

        /// <summary>
        /// The new message stays on the shared dialog for later plain ShowProgress calls.
        /// </summary>
        public void ShowProgress(string message)
        {
            mProgressDialog.SetMessage(message);
            mProgressDialog.Show();
        }

        /// <summary>
        /// Changes the text only while the dialog is visible; calls made while it is hidden are
        /// dropped.
        /// </summary>
        public void UpdateProgressBarText(string message)
        {
            if (mProgressDialog != null && mProgressDialog.IsShowing)
            {
                mProgressDialog.SetMessage(message);
            }
        }

        /// <summary>
        /// Dismisses only a visible dialog, and any exception thrown while doing so is swallowed,
        /// so callers can call this freely.
        /// </summary>
        public void HideProgress()
        {
            try
            {
                if (mProgressDialog != null && mProgressDialog.IsShowing)
                {
                    mProgressDialog.Dismiss();
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Subscribes to the platform's no-internet event only while the screen is in the
        /// foreground, paired with the unsubscribe in OnPause so resumes do not stack handlers. The
        /// cast assumes the session platform is the Android implementation.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            ((AndroidPlatformSpecific)AppSession.Instance.Platform).NoInternetEvent += OnNoInternet;
        }

        protected override void OnPause()
        {
            base.OnPause();
            ((AndroidPlatformSpecific)AppSession.Instance.Platform).NoInternetEvent -= OnNoInternet;
        }

        /// <summary>
        /// The event may be raised off the UI thread, so the dialog work is posted with
        /// RunOnUiThread. Any running progress dialog is closed first so the alert is not hidden
        /// behind it.
        /// </summary>
        public void OnNoInternet()
        {
            RunOnUiThread(() =>
            {
                if (!isAlertShowing)
                {
                    isAlertShowing = true;
                    HideProgress();
                    // OK re-arms the latch, so the next failure shows the alert again.
                    ShowAlertDailog(TranslationService.Instance.GetByKey("alert.noInternet"), () => isAlertShowing = false);
                }
            });
        }

        /// <summary>
        /// Plain message with an OK button that only closes it. The no-title feature is requested
        /// before Show, as Android requires window features to be set before the content is added;
        /// the dialog stays cancellable by back press.
        /// </summary>
        public void ShowAlertDailog(string message)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            builder.SetPositiveButton(TranslationService.Instance.GetByKey("alert.ok"), (senderAlert, args) =>
            {
            });

            Dialog dialog1 = builder.Create();
            Window window = dialog1.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            dialog1.Show();
        }

        /// <summary>
        /// Made non-cancellable, so OK is the only way out and the listener always gets its chance
        /// to run; a null listener just closes the dialog.
        /// </summary>
        public void ShowAlertDailog(string message, OnDialogClickListener clickListener)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            builder.SetPositiveButton(TranslationService.Instance.GetByKey("alert.ok"), (senderAlert, args) =>
            {
                if (clickListener != null)
                {
                    clickListener();
                }
            });

            Dialog dialog1 = builder.Create();
            Window window = dialog1.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            dialog1.SetCancelable(false);
            dialog1.Show();
        }

        /// <summary>
        /// Passes true for cancellable; the overload it calls then makes the dialog itself
        /// non-cancellable anyway.
        /// </summary>
        public void ShowAlertDailog(string message, IClickCallback callback)
        {
            ShowAlertDailog(message, callback, true);
        }

        /// <summary>
        /// OK calls the callback only while AccountService reports a logged-in user; otherwise it
        /// only closes the dialog.
        /// </summary>
        public void ShowAlertDailog(string message, IClickCallback callback, bool cancellable)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            builder.SetPositiveButton(TranslationService.Instance.GetByKey("alert.ok"), (senderAlert, args) =>
            {
                if (AccountService.Instance.IsUserLoggedIn())
                {
                    callback.OnClick();
                }
            });
            builder.SetCancelable(cancellable);
            Dialog dialog1 = builder.Create();
            dialog1.SetCancelable(false);
            Window window = dialog1.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            dialog1.Show();
        }

        /// <summary>
        /// Yes/No confirmation: Yes runs the callback, No only closes. The dialog keeps the default
        /// cancellable behaviour.
        /// </summary>
        public void ShowLogoutAlertDailog(string message, IClickCallback callback)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetMessage(message);
            builder.SetPositiveButton(TranslationService.Instance.GetByKey("alert.yes"), (senderAlert, args) =>
            {
                callback.OnClick();
            });
            builder.SetNegativeButton(TranslationService.Instance.GetByKey("alert.no"), (senderAlert, args) =>
            {
            });
            Dialog dialog1 = builder.Create();
            Window window = dialog1.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            dialog1.Show();
        }

        /// <summary>
        /// The keyboard is hidden through the window token of the focused view, so nothing happens
        /// when no view has focus.
        /// </summary>
        public void HideKeyboard()
        {
            if (CurrentFocus != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
        }

        /// <summary>
        /// Uses Android's built-in email address pattern, which must match the whole string.
        /// </summary>
        public bool IsValidEmail(string email)
        {
            return global::Android.Util.Patterns.EmailAddress.Matcher(email).Matches();
        }

        /// <summary>
        /// Reads the pixel size of the default display through the window manager;
        /// ShowDialogWithStrings uses it to size long lists.
        /// </summary>
        public int GetDisplayHeight()
        {
            var windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            var display = windowManager.DefaultDisplay;
            var outSize = new Point();
            display.GetSize(outSize);
            return outSize.Y;
        }

        public int GetDisplayWidth()
        {
            var windowManager = GetSystemService(Context.WindowService).JavaCast<IWindowManager>();

            var display = windowManager.DefaultDisplay;
            var outSize = new Point();
            display.GetSize(outSize);
            return outSize.X;
        }

        /// <summary>
        /// Italicises every case-insensitive occurrence of each comma-separated term in text.
        /// Example: match "ab,cd" and text "Abc cd ab" give italic spans at 0–2 and 7–9 for "ab"
        /// and at 4–6 for "cd". Terms are not trimmed, so " cd" would include the space; empty
        /// terms from ",," are skipped. An empty match returns the text unstyled.
        /// </summary>
        public SpannableString GetSpannableString(string match, string text)
        {
            SpannableString testResult = new SpannableString(text);
            if (string.IsNullOrEmpty(match))
            {
                return testResult;
            }

            string[] matchList = match.Split(',');
            foreach (var matchItem in matchList)
            {
                text = text.ToLower();
                String item = matchItem.ToLower();

                // If the string is longer than 0 characters
                if (item.Length > 0)
                {
                    // Get the very first index
                    int indexFound = text.IndexOf(item);

                    // While it's found (not -1)
                    int lengthItem = item.Length;
                    while (indexFound >= 0)
                    {
                        // InclusiveInclusive makes text later inserted at either edge of a span
                        // take the italic style as well.
                        testResult.SetSpan(new StyleSpan(TypefaceStyle.Italic), indexFound, indexFound + lengthItem, SpanTypes.InclusiveInclusive);

                        // The next search starts after the end of the current hit, so overlapping
                        // occurrences are not styled; for "aa" in "aaa" only 0–2 is styled.
                        indexFound = text.IndexOf(item, indexFound + lengthItem);
                    }
                }
            }

            return testResult;
        }

        /// <summary>
        /// Shows the strings as a bottom-anchored, transparent-background list dialog, lifted 100
        /// pixels from the bottom. The keyboard is hidden first. The dialog is stored in the public
        /// field so the caller's item-click handler can dismiss it; tapping outside also closes it.
        /// </summary>
        public void ShowDialogWithStrings(List<string> stringsList, EventHandler<global::Android.Widget.AdapterView.ItemClickEventArgs> eventArgs)
        {
            HideKeyboard();

            AlertDialog.Builder dialog_builder = new AlertDialog.Builder(this);
            View view = LayoutInflater.Inflate(Resource.Layout.list_view_layout, null);
            var list = (ListView)view.FindViewById(Resource.Id.listview);
            var adapter = new ArrayAdapter<string>(this, Resource.Layout.spinner_list_item, Resource.Id.dialog_text, stringsList);
            list.Adapter = adapter;
            dialog_builder.SetView(view);
            dialog = dialog_builder.Create();
            dialog.SetCanceledOnTouchOutside(true);
            Window window = dialog.Window;
            window.RequestFeature(WindowFeatures.NoTitle);
            WindowManagerLayoutParams wlp = window.Attributes;
            wlp.Gravity = GravityFlags.Bottom;
            wlp.Y = 100;   //y position
            window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
            window.Attributes = wlp;
            dialog.Show();
            // Lists of more than seven items are resized to the display width minus 100 and height
            // minus 300 pixels, using the display helpers above.
            if (stringsList.Count > 7)
            {
                window.SetLayout(GetDisplayWidth() - 100, GetDisplayHeight() - 300);
            }

            // Every call builds a new list view, so handlers are attached to that dialog's list
            // only.
            list.ItemClick += eventArgs;
        }


        /// <summary>
        /// Stores the callback, then asks the system only when the call permission is not yet
        /// granted; otherwise it reports true at once. The same pattern is used for notifications,
        /// storage and phone state below.
        /// </summary>
        public void CheckCallPermission(Action<bool> isPermissionGranted)
        {
            isCallPermissionGranted = isPermissionGranted;
            if (CheckCallSetting())
            {
                ActivityCompat.RequestPermissions(this, CALL_PERMISSIONS, REQUEST_CALL);
            }
            else
            {
                isPermissionGranted?.Invoke(true);
            }
        }

        public void CheckNotificationStatePermission(Action<bool> isPermissionGranted)
        {
            isNotificationPermissionGranted = isPermissionGranted;
            if (CheckNotificaitonStateSetting())
            {
                ActivityCompat.RequestPermissions(this, NOTIFICATION_PERMISSIONS, REQUEST_NOTIFICATION_STATE);
            }
            else
            {
                isPermissionGranted?.Invoke(true);
            }
        }

        /// <summary>
        /// Returns true when at least one permission in the set is not granted, meaning a request
        /// is needed.
        /// </summary>
        public bool CheckCallSetting()
        {
            List<string> listPermissionsNeeded = new List<string>();
            foreach (var permission in CALL_PERMISSIONS)
            {
                Permission permissionState = ContextCompat.CheckSelfPermission(this, permission);
                if (permissionState != Permission.Granted)
                {
                    listPermissionsNeeded.Add(permission);
                }
            }
            return listPermissionsNeeded.Count > 0;
        }
        /// <summary>
        /// The OS major version from Xamarin.Essentials picks the set: 13 or higher asks for media
        /// images and video, lower versions ask for legacy external storage. The need check always
        /// uses READ_STORAGE_PERMISSIONS.
        /// </summary>
        public void CheckStoragelPermission(Action<bool> isPermissionGranted)
        {
            isStoragePermissionGranted = isPermissionGranted;
            if (CheckStorageSetting())
            {
                if (DeviceInfo.Version.Major >= 13)
                {
                    ActivityCompat.RequestPermissions(this, READ_MEDIAIMAGES, REQUEST_READ_STORAGE);

                }
                else
                {
                    ActivityCompat.RequestPermissions(this, READ_EXTERNAL_PERMISSIONS, REQUEST_READ_STORAGE);
                }
            }
            else
            {
                isPermissionGranted?.Invoke(true);
            }
        }

        public bool CheckStorageSetting()
        {
            List<string> listPermissionsNeeded = new List<string>();
            foreach (var permission in READ_STORAGE_PERMISSIONS)
            {
                Permission permissionState = ContextCompat.CheckSelfPermission(this, permission);
                if (permissionState != Permission.Granted)
                {
                    listPermissionsNeeded.Add(permission);
                }
            }
            return listPermissionsNeeded.Count > 0;
        }
        public void CheckPhoneStatePermission(Action<bool> isPermissionGranted)
        {
            isPhoneStatePermissionGranted = isPermissionGranted;
            if (CheckPhoneStateSetting())
            {
                ActivityCompat.RequestPermissions(this, READ_PHONE_STATE_PERMISSIONS, REQUEST_READ_PHONE_STATE);
            }
            else
            {
                isPermissionGranted?.Invoke(true);
            }
        }

        public bool CheckPhoneStateSetting()
        {
            List<string> listPermissionsNeeded = new List<string>();
            foreach (var permission in READ_PHONE_STATE_PERMISSIONS)
            {
                Permission permissionState = ContextCompat.CheckSelfPermission(this, permission);
                if (permissionState != Permission.Granted)
                {
                    listPermissionsNeeded.Add(permission);
                }
            }
            return listPermissionsNeeded.Count > 0;
        }

        public bool CheckNotificaitonStateSetting()
        {
            List<string> listPermissionsNeeded = new List<string>();
            foreach (var permission in NOTIFICATION_PERMISSIONS)
            {
                Permission permissionState = ContextCompat.CheckSelfPermission(this, permission);
                if (permissionState != Permission.Granted)
                {
                    listPermissionsNeeded.Add(permission);
                }
            }
            return listPermissionsNeeded.Count > 0;
        }
        /// <summary>
        /// Routes the system's answer to the callback stored for that request code. An empty grant
        /// array, such as an interrupted prompt, invokes no callback. Unknown request codes are
        /// ignored, and the base implementation is not called.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            switch (requestCode)
            {
                case REQUEST_CALL:
                    {
                        if (grantResults.Length > 0)
                        {
                            int deniedCount = 0;
                            foreach (var item in permissions)
                            {
                                if (grantResults[0] == Permission.Denied)
                                {
                                    deniedCount++;
                                }
                            }

                            // A deniedCount of zero reports true and anything else reports false;
                            // the null-conditional call tolerates a cleared callback.
                            if (deniedCount == 0)
                            {
                                isCallPermissionGranted?.Invoke(true);
                            }
                            else
                            {
                                isCallPermissionGranted?.Invoke(false);
                            }

                        }
                        break;
                    }
                case REQUEST_NOTIFICATION_STATE:
                    {
                        if (grantResults.Length > 0)
                        {
                            int deniedCount = 0;
                            foreach (var item in permissions)
                            {
                                if (grantResults[0] == Permission.Denied)
                                {
                                    deniedCount++;
                                }
                            }

                            if (deniedCount == 0)
                            {
                                isNotificationPermissionGranted?.Invoke(true);
                            }
                            else
                            {
                                isNotificationPermissionGranted?.Invoke(false);
                            }

                        }
                        break;
                    }
                case REQUEST_READ_STORAGE:
                    {
                        if (grantResults.Length > 0)
                        {
                            int deniedCount = 0;
                            foreach (var item in permissions)
                            {
                                if (grantResults[0] == Permission.Denied)
                                {
                                    deniedCount++;
                                }
                            }

                            if (deniedCount == 0)
                            {
                                isStoragePermissionGranted?.Invoke(true);
                            }
                            else
                            {
                                isStoragePermissionGranted?.Invoke(false);
                            }

                        }
                        break;
                    }
                case REQUEST_READ_PHONE_STATE:
                    {
                        if (grantResults.Length > 0)
                        {
                            int deniedCount = 0;
                            foreach (var item in permissions)
                            {
                                if (grantResults[0] == Permission.Denied)
                                {
                                    deniedCount++;
                                }
                            }

                            if (deniedCount == 0)
                            {
                                isPhoneStatePermissionGranted?.Invoke(true);
                            }
                            else
                            {
                                isPhoneStatePermissionGranted?.Invoke(false);
                            }

                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// IClickCallback handler used when this activity passes itself to an alert. It re-arms the
        /// no-internet latch, forgets the extra tab, and returns to the home screen with ClearTop
        /// so screens above home are finished.
        /// </summary>
        public void OnClick()
        {
            isAlertShowing = false;
            ClearDynamicMenuPreference();
            var intent = new Intent(this, typeof(HomeActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// When a screen launched from the bottom bar returns, this screen's own tab is checked
        /// again so the bar matches the screen back on top. A missing item, which would make
        /// FindItem return null, throws inside the try and is ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            try
            {
                if (mDynamicMenu != null && GetMenuItemId() != (int)AppConstants.MenuItemEnum.None)
                {
                    mDynamicMenu.FindItem(GetMenuItemId()).SetChecked(true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Product data is fetched first. When the feature service enables the newer calculator, it
        /// opens only if products exist and an alert is shown otherwise; in the other case the
        /// legacy calculator opens with the same extras and flags. Both use this screen's tab as
        /// the request code.
        /// </summary>
        public void OnMixingAndApplicationClick()
        {
            var mixingProducts = MixingApplicationService.Instance.GetMixingApplicationProducts();
            if (FeatureService.Instance.IsMixingCalculatorForNA())
            {
                if (mixingProducts.Count > 0)
                {
                    var mIntent = new Intent(this, typeof(ActivityMixingCalculator));
                    mIntent.PutExtra("isFromHome", true);
                    mIntent.PutExtra("is_default_menu_item", false);
                    mIntent.AddFlags(ActivityFlags.ClearTop);
                    StartActivityForResult(mIntent, (int)mMenuItemEnum);
                }
                else
                {
                    ShowAlertDailog(TranslationService.Instance.GetByKey("products.noproductsfound"));
                }
            }
            else
            {
                var legacyCalculatorIntent = new Intent(this, typeof(MixingCalculatorActivity));
                legacyCalculatorIntent.PutExtra("isFromHome", true);
                legacyCalculatorIntent.PutExtra("is_default_menu_item", false);
                legacyCalculatorIntent.AddFlags(ActivityFlags.ClearTop);
                StartActivityForResult(legacyCalculatorIntent, (int)mMenuItemEnum);
            }
        }

        /// <summary>
        /// A null or empty email skips registration. The push token is taken from shared
        /// preferences and, on first use, from Firebase and cached. The device details and the
        /// user's language are then sent through AccountService on a background task that is not
        /// awaited. The catch covers only starting the task; exceptions thrown inside it stay on
        /// the Task.
        /// </summary>
        public void RegisterDevice(string emailId)
        {
            if (string.IsNullOrEmpty(emailId))
                return;
            var fcmToken = SharedPreferenceUtils.ReadString(this, "fcm_token");
            if (string.IsNullOrEmpty(fcmToken))
            {
                FirebaseApp.InitializeApp(this);
                fcmToken = FirebaseInstanceId.Instance.Token;
                SharedPreferenceUtils.WriteString(this.ApplicationContext, "fcm_token", fcmToken);
            }
            DeviceModel deviceModel = new DeviceModel();
            deviceModel.RegistrationId = emailId;
            deviceModel.RegistrationType = "Android";
            deviceModel.Token = fcmToken;
            deviceModel.OS = Build.VERSION.Release;
            deviceModel.Version = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;
            deviceModel.Model = Build.Model;
            // The Android ID from secure settings serves as the device identifier.
            deviceModel.UUID = Settings.Secure.GetString(this.ContentResolver, Settings.Secure.AndroidId);
            // LanguageId is set only when a user preference exists; otherwise the model keeps its
            // default.
            var pref = CountryService.Instance.GetUserPreference();
            if (pref != null)
            {
                deviceModel.LanguageId = pref.LanguageId;
            }

            try
            {
                Task task = new Task(() =>
                {
                    AccountService.Instance.RegisterDevice(deviceModel);
                });
                task.Start();
            }
            catch (Exception ex)
            {
                global::Android.Util.Log.Debug("RegisterDeviceFailed", "RegisterDevice Failure: " + ex);
            }
        }


        /// <summary>
        /// Registers the token with an Azure Notification Hub under the app's subscription tags and
        /// logs the returned registration id.
        /// </summary>
        private void SendRegistrationToServer(string token)
        {
            // Register with the Notification Hub
            var hub = new NotificationHub("<notification-hub-name>",
                                              "<notification-hub-listen-connection-string>", this);

            var regID = hub.Register(token, AppConstants.Notifications.SubscriptionTags).RegistrationId;

            global::Android.Util.Log.Debug("LoginActivityNotifHub", $"Successful registration of ID {regID}");

        }

        /// <summary>
        /// Initialises the session and, when no user is logged in, opens the account MainActivity.
        /// It relies on the intent having extras, since Extras is read without a null check.
        /// </summary>
        public async void DeeplinkNavigation()
        {
            Boolean IsFromDeeplink = false;
            if (this.Intent != null)
            {
                IsFromDeeplink = this.Intent.Extras.GetBoolean("is_from_deeplink");
                IsFromDeeplink = true;
                if (IsFromDeeplink == true)
                {
                    AppSession.Instance.Initialize(new AndroidPlatformSpecific());

                    if (!AccountService.Instance.IsUserLoggedIn())
                    {
                        Intent intent = new Intent(this, typeof(Norritor.PPM.Mobile.Android.Account.MainActivity));
                        this.StartActivity(intent);
                    }
                }
            }
        }
        /// <summary>
        /// Uses the active network from ConnectivityManager; no active network or one that is not
        /// connected yields false.
        /// </summary>
        public static bool IsNetworkAvailable(Context context)
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            global::Android.Net.NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;

            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        List<string> mImageList;

        /// <summary>
        /// An empty list hides the pager. Otherwise the list is kept for AddDots and the adapter is
        /// attached. Dots and the start page are set only for two or more images, and imagePostion
        /// must then be a valid index. The activity registers itself as the page listener, so page
        /// changes redraw the dots.
        /// </summary>
        public void SetImageViewPager(List<string> imageList, ViewPager viewPager, int imagePostion = 0)
        {
            if (imageList.Count == 0)
            {
                viewPager.Visibility = ViewStates.Gone;
            }
            else
            {
                mImageList = imageList;

                ScrollViewPagerAdapter scrollPagerAdapter = new ScrollViewPagerAdapter(this, imageList);
                viewPager.Adapter = scrollPagerAdapter;
                if (mImageList.Count > 1)
                {
                    AddDots(imagePostion);
                    viewPager.CurrentItem = imagePostion;
                }

                viewPager.AddOnPageChangeListener(this);
            }
        }

        /// <summary>
        /// Rebuilds every dot on each call: one grey dot per image in the layout's dotslayout
        /// container, then the dot at dotPosition is recoloured. For example, three images and
        /// position 1 give three grey dots with the middle one in the secondary colour. A position
        /// outside the list throws IndexOutOfRangeException.
        /// </summary>
        void AddDots(int dotPosition)
        {
            TextView[] dots;
            dots = new TextView[mImageList.Count];
            LinearLayout dotsLayout = (LinearLayout)FindViewById(Resource.Id.dotslayout);
            dotsLayout.RemoveAllViews();
            for (int i = 0; i < dots.Length; i++)
            {
                dots[i] = new TextView(this);
                // Each dot's glyph comes from an HTML entity rendered by HtmlCompat.
                dots[i].TextFormatted = HtmlCompat.FromHtml("&#9673;", 0);
                dots[i].TextSize = 35;
                dots[i].SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.gray_holo_light)));
                dotsLayout.AddView(dots[i]);
            }

            dots[dotPosition].SetTextColor(new Color(ContextCompat.GetColor(this, Resource.Color.secondaryColor)));
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Only page selection matters for the indicators; the scroll callbacks above are left
        /// empty.
        /// </summary>
        public void OnPageSelected(int position)
        {
            AddDots(position);
        }

        /// <summary>
        /// The toolbar back area calls this method, so a subclass that overrides it changes both
        /// the system back action and the toolbar back button.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }
    }
}
