/*
 * Handles a refreshed Firebase instance-ID token. OnTokenRefresh stores the token in shared
 * preferences under "fcm_token". When a signed-in user with an email address exists, it also
 * passes the token to RegisterDevice. RegisterDevice builds a DeviceModel from the token, the
 * email, the OS release, the device model, the Android ID and the app's version name. It adds the
 * user's language when a preference exists, then hands the model to AccountService on a background
 * task.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Iid;
using Norritor.PPM.Mobile.Android.Utilities;
using Norritor.PPM.Mobile.Shared;
using Norritor.PPM.Mobile.Shared.Models;
using Norritor.PPM.Mobile.Shared.Service;
using System;
using System.Threading.Tasks;

namespace Norritor.PPM.Mobile.Android.Services
{
    [Service(Exported = true), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class MyFirebaseIIDService : FirebaseInstanceIdService
    {
        const string TAG = "MyFirebaseIIDService";
        public override void OnTokenRefresh()
        {
            var refreshedToken = FirebaseInstanceId.Instance.Token;
            // The token is saved before the user lookup, so it stays stored even when no user is
            // signed in or the lookup throws.
            SharedPreferenceUtils.WriteString(ApplicationContext, "fcm_token", refreshedToken);
            Log.Error(TAG, "Refreshed token: " + refreshedToken);
            try
            {
                AppUser userData = AccountService.Instance.GetCurrentUser();

                if (userData != null && !string.IsNullOrEmpty(userData.EmailAddress))
                {
                    RegisterDevice(userData.EmailAddress, refreshedToken);
                }

            }
            catch (Exception ex)
            {
                Log.Debug("SendRegistrationToServer", "NotificationHub: exception:" + ex);
            }
        }

        public void RegisterDevice(string emailId, string token)
        {
            DeviceModel deviceModel;
            // A null or empty token skips registration entirely and leaves deviceModel unassigned.
            if (string.IsNullOrEmpty(token))
            {
            }
            else
            {
                deviceModel = new DeviceModel
                {
                    RegistrationId = emailId,
                    RegistrationType = "Android",
                    Token = token,
                    OS = Build.VERSION.Release,
                    Version = $"{PackageManager.GetPackageInfo(PackageName, 0).VersionName}",
                    Model = Build.Model,
                    UUID = Settings.Secure.GetString(ContentResolver, Settings.Secure.AndroidId)
                };
                var userPreference = CountryService.Instance.GetUserPreference();

                if (userPreference != null)
                {
                    // LanguageId keeps its default when there is no user preference.
                    deviceModel.LanguageId = userPreference.LanguageId;
                }

                try
                {
                    // The catch below covers only creating and starting the task. An exception
                    // thrown by AccountService.RegisterDevice inside the task stays on the task,
                    // which nothing here awaits.
                    Task task = new Task(() =>
                    {
                        AccountService.Instance.RegisterDevice(deviceModel);
                    });
                    task.Start();
                }
                catch (Exception ex)
                {
                    Log.Debug("RegisterDeviceFailed", "RegisterDevice Failure: " + ex);
                }
            }
        }
    }
}
