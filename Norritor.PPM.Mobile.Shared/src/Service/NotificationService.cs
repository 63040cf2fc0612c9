/*
 * Fetches the active user's notifications and unread count from the server and posts read status
 * back, through one shared instance. GetNotifications marks each product notification with whether
 * that product is already stored locally, found through ProductService. The two fetch methods
 * swallow exceptions and fall back to a default; the two status methods let them reach the caller.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using System.Net.Http;

using Norritor.PPM.Mobile.Shared.Models;

namespace Norritor.PPM.Mobile.Shared.Service
{
    public class NotificationService : BaseService
    {
        /// <summary>
        /// Created once when the class is first used; the private constructor prevents other
        /// instances.
        /// </summary>
        private static NotificationService instance = new NotificationService();

        public static NotificationService Instance
        {
            get
            {
                return instance;
            }
        }

        private NotificationService() { }

        public NotificationGroup GetNotifications()
        {
            var user = GetActiveUser();
            // With no active user, appUserId 0 is sent to the server.
            var appUserId = user != null ? user.Id : 0;
            NotificationGroup notificationGroup = new NotificationGroup();
            try
            {
                // GetUserPreference is called twice here, and language 1 is used when it returns
                // null.
                int selectedLanguageId = CountryService.Instance.GetUserPreference() == null ? 1 : CountryService.Instance.GetUserPreference().LanguageId;
                notificationGroup = HttpClient.GetJson<NotificationGroup>("/Notifications/Notifications?appUserId=" + appUserId.ToString() + "&languageId=" + selectedLanguageId);
                if (notificationGroup != null)
                {
                    foreach (var todayNotification in notificationGroup.TodayNotifications)
                    {
                        if (todayNotification.NotificationTypeId == (int)Constants.NotificationType.Product)
                        {
                            // The flag starts false and becomes true only when a local product
                            // with a non-empty name is found, so a stored product whose Name is ""
                            // still counts as unsynced. A product notification with no ProductId
                            // makes .Value throw, which the catch below handles.
                            todayNotification.IsProductSynced = false;
                            var product = ProductService.Instance.GetProductById(todayNotification.ProductId.Value);
                            if (product != null && !string.IsNullOrEmpty(product.Name))
                            {
                                todayNotification.IsProductSynced = true;
                            }
                        }
                    }
                    foreach (var previousNotification in notificationGroup.PreviousNotifications)
                    {
                        if (previousNotification.NotificationTypeId == (int)Constants.NotificationType.Product)
                        {
                            previousNotification.IsProductSynced = false;
                            var product = ProductService.Instance.GetProductById(previousNotification.ProductId.Value);
                            if (product != null && !string.IsNullOrEmpty(product.Name))
                            {
                                previousNotification.IsProductSynced = true;
                            }
                        }
                    }
                    return notificationGroup;
                }
                else
                {
                    return notificationGroup;
                }
            }
            catch (Exception)
            {

                // Returns the new empty group if the request failed, or the fetched group with
                // only the marks set before a later step threw.
                return notificationGroup;
            }

        }

        public int UserNotificationCount(int appUserId)
        {
            try
            {
                int selectedLanguageId = CountryService.Instance.GetUserPreference() == null ? 1 : CountryService.Instance.GetUserPreference().LanguageId;
                return HttpClient.GetJson<int>("/Notifications/UserNotificationCount?appUserId=" + appUserId.ToString() + "&languageId=" + selectedLanguageId);
            }
            catch (Exception)
            {
                // Any failure gives a count of 0, which callers cannot tell apart from having no
                // notifications.
                return 0;
            }

        }

        public string UserNotificationReadStatus(NotificationReadStatus notificationReadStatus)
        {
            // There is no try here, so a failed post, or a null result read on the next line,
            // throws to the caller.
            var result = HttpClient.PostJson<NotificationReadStatus, APIResponse>("/Notifications/UserNotificationReadStatus", notificationReadStatus);
            if (result.IsSuccess)
            {
                return result.Status;
            }
            return result.Status;
        }

        public string ReadAllNotifications()
        {
            var user = GetActiveUser();
            var appUserId = user != null ? user.Id : 0;
            // The language is fixed at 1, regardless of the user's preference.
            int selectedLanguageId = 1;
            var result = HttpClient.GetJson<APIResponse>("/Notifications/ReadAllNotifications?appUserId=" + appUserId.ToString() + "&languageId=" + selectedLanguageId);
            if (result.IsSuccess)
            {
                return result.Status;
            }
            return result.Status;
        }
    }
}
