/*
 * Shows one notification, marks it read through the proxy on arrival if it has not been viewed,
 * and on leaving passes its id back under "viewednotification". The read confirmation is not
 * awaited by the caller: it is skipped when offline, and errors are only tracked in App Center.
 */
using Dalmedor.Data;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Prism.Navigation;
using System;

namespace Dalmedor.ViewModels
{
    public class NotificationDetailsPageViewModel : ViewModelBase
    {
        private NotificationDto notification;
        public NotificationDto Notification
        {
            get { return this.notification; }
            set { SetProperty(ref this.notification, value); }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Notification must be assigned before arrival for the read call to happen; an
            // already-viewed item sends nothing.
            if (this.Notification != null && !this.Notification.HasBeenViewed)
            {
                this.ConfirmReadNotification(this.Notification.Id);
            }
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (!parameters.ContainsKey("viewednotification"))
            {
                // Notification must be non-null here; the id goes to the page navigated back to.
                parameters.Add("viewednotification", this.Notification.Id);
            }
        }

        private async void ConfirmReadNotification(int id)
        {
            try
            {
                // When offline the confirmation is skipped, and nothing here retries it later.
                if (CrossConnectivity.IsSupported && !CrossConnectivity.Current.IsConnected)
                    return;

                await App.DalmedorProxy.ConfirmReadNotificationAsync(id);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
    }
}
