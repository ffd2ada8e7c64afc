// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.HttpNotificationChannel. Channels are kept in memory by name; Open hands out a channel URI under the reserved .invalid domain (nothing is ever sent to it).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Phone.Notification
{
    public partial class HttpNotificationChannel : IDisposable
    {
        private static readonly Dictionary<string, HttpNotificationChannel> channels = new Dictionary<string, HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName) : this(channelName, null) { }

        public HttpNotificationChannel(string channelName, string serviceName)
        {
            if (string.IsNullOrEmpty(channelName)) throw new ArgumentNullException("channelName");
            ChannelName = channelName;
            ServiceName = serviceName;
        }

        public string ChannelName { get; private set; }
        public string ServiceName { get; private set; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellToastBound { get; private set; }
        public bool IsShellTileBound { get; private set; }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        /// <summary>
        /// Neither this nor ShellToastNotificationReceived is ever raised here; a phone raises them
        /// when a push arrives.
        /// </summary>
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;

        public static HttpNotificationChannel Find(string channelName)
        {
            lock (channels)
            {
                HttpNotificationChannel c;
                return channels.TryGetValue(channelName, out c) ? c : null;
            }
        }

        public void Open()
        {
            lock (channels)
            {
                if (channels.ContainsKey(ChannelName))
                    throw new InvalidOperationException("A channel named " + ChannelName + " is already open.");
                channels[ChannelName] = this;
            }
            ChannelUri = new Uri("http://pushchannel.invalid/" + Uri.EscapeDataString(ChannelName) + "/" + Guid.NewGuid().ToString("N"));
            // the push service answers later, off the caller's thread
            ThreadPool.QueueUserWorkItem(_ =>
            {
                var h = ChannelUriUpdated;
                if (h != null) h(this, new NotificationChannelUriEventArgs(ChannelUri));
            });
        }

        public void BindToShellToast() { IsShellToastBound = true; }
        public void UnbindToShellToast() { IsShellToastBound = false; }
        public void BindToShellTile() { IsShellTileBound = true; }
        public void UnbindToShellTile() { IsShellTileBound = false; }

        public void Close()
        {
            lock (channels)
            {
                HttpNotificationChannel c;
                if (channels.TryGetValue(ChannelName, out c) && c == this) channels.Remove(ChannelName);
            }
            ChannelUri = null;
        }

        public void Dispose() { }
    }
}
