/*
 * Loads notifications from App.DalmedorProxy into a bindable collection each time the page is
 * shown, and opens NotificationDetailsPage with the tapped item. When navigation comes back with a
 * "viewednotification" id, the list is reloaded only if that notification was still unviewed, so
 * its new state appears. IsLoading covers every load attempt, so the view can show progress.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Plugin.Connectivity;
using Dalmedor.Data;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;

namespace Dalmedor.ViewModels
{
    public class NotificationsPageViewModel : ViewModelBase
    {
        private readonly INavigationService navigationService;
        private ObservableCollection<NotificationDto> notifications;
        /// <summary>
        /// Starts true, so the view shows loading before the first fetch finishes.
        /// </summary>
        private bool isLoading = true;

        public NotificationsPageViewModel(INavigationService navigationService)
        {
            this.navigationService = navigationService;

            NotificationSelectedCommand = new DelegateCommand<NotificationDto>(NotificationSelected);
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { SetProperty(ref isLoading, value); }
        }

        public ObservableCollection<NotificationDto> Notifications
        {
            get { return notifications; }
            set { SetProperty(ref notifications, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The id must match at most one item, because SingleOrDefault throws on duplicates. An
            // unknown id or an already viewed notification skips the reload.
            if (parameters.ContainsKey("viewednotification"))
            {
                var notificationId = (int)parameters["viewednotification"];
                var viewedNotification = Notifications.SingleOrDefault(n => n.Id == notificationId);

                if (viewedNotification != null && viewedNotification.HasBeenViewed == false)
                {
                    UpdateNotifications();
                }
            }
            else
            {
                UpdateNotifications();
            }
        }

        public DelegateCommand<NotificationDto> NotificationSelectedCommand { get; private set; }

        /// <summary>
        /// The tapped DTO itself is passed under the "Notification" key, using relative navigation
        /// from this page.
        /// </summary>
        private async void NotificationSelected(NotificationDto notification)
        {
            var navParam = new NavigationParameters
            {
                { "Notification", notification },
            };

            await navigationService.NavigateAsync("NotificationDetailsPage", navParam);
        }

        /// <summary>
        /// Callers don't await this method. The finally block clears IsLoading on every exit,
        /// including the offline early return and after a reported exception.
        /// </summary>
        private async void UpdateNotifications()
        {
            try
            {
                IsLoading = true;

                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                {
                    Debug.WriteLine("not connected to network");
                    return;
                }

                var notifications = await App.DalmedorProxy.GetNotificationsAsync(25, 0);
                // A null result keeps the previous list. A new collection replaces the old one, so
                // bindings get one property change rather than per-item events.
                if (notifications != null)
                {
                    Notifications = new ObservableCollection<NotificationDto>(notifications);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
