// Stand-in for Plugin.FirebasePushNotification's shared part. Firebase is a push service and is
// not rebuilt: the token and the events come from the Android manager and the phone stand-in.
using System;
using System.Collections.Generic;
using Plugin.FirebasePushNotification.Abstractions;

namespace Plugin.FirebasePushNotification.Abstractions
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }
}

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationImplementation
    {
        private readonly List<string> topics = new List<string>();

        public string Token { get; private set; }

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        /// <summary>
        /// No method in this stub raises this event, while the plugin raises it when the user
        /// dismisses a notification.
        /// </summary>
        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationDeleted;

        public void Subscribe(string topic)
        {
            // Topics are only kept in this list and nothing is sent, whereas the plugin subscribes
            // the device to the topic with Firebase Cloud Messaging; calling it twice with one
            // topic still stores it once.
            if (!topics.Contains(topic))
            {
                topics.Add(topic);
            }
        }

        public void RefreshToken(string token)
        {
            Token = token;
            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
        }

        public void ReceiveNotification(IDictionary<string, object> data)
            => OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(data));

        public void OpenNotification(IDictionary<string, object> data)
            => OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));

        /// <summary>
        /// A new device has no token and no listeners yet.
        /// </summary>
        public void Reset()
        {
            Token = null;
            OnTokenRefresh = null;
            OnNotificationReceived = null;
            OnNotificationOpened = null;
            OnNotificationDeleted = null;
        }
    }

    public static class CrossFirebasePushNotification
    {
        public static FirebasePushNotificationImplementation Current { get; } = new FirebasePushNotificationImplementation();
    }
}
