// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.PhoneApplicationService. A host raises the lifetime events through the public Raise... hooks.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Phone.Shell
{
    public partial class PhoneApplicationService : IApplicationService
    {
        private static PhoneApplicationService current;
        private readonly Dictionary<string, object> state = new Dictionary<string, object>();

        public PhoneApplicationService()
        {
            current = this;
        }

        public static PhoneApplicationService Current
        {
            get { return current ?? (current = new PhoneApplicationService()); }
        }

        public IDictionary<string, object> State { get { return state; } }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }
        public StartupMode StartupMode { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        void IApplicationService.StartService(ApplicationServiceContext context) { }

        void IApplicationService.StopService() { }

        /// <summary>Host hook (not phone API): a fresh start.</summary>
        public void RaiseLaunching()
        {
            StartupMode = StartupMode.Launch;
            var h = Launching;
            if (h != null) h(this, new LaunchingEventArgs());
        }

        /// <summary>Host hook (not phone API): the app comes back from the background.</summary>
        public void RaiseActivated(bool isApplicationInstancePreserved)
        {
            StartupMode = StartupMode.Activate;
            var h = Activated;
            if (h != null) h(this, new ActivatedEventArgs(isApplicationInstancePreserved));
        }

        /// <summary>Host hook (not phone API): the app goes to the background.</summary>
        public void RaiseDeactivated(DeactivationReason reason = DeactivationReason.ApplicationAction)
        {
            var h = Deactivated;
            if (h != null) h(this, new DeactivatedEventArgs(reason));
        }

        /// <summary>Host hook (not phone API): the app is closed.</summary>
        public void RaiseClosing()
        {
            var h = Closing;
            if (h != null) h(this, new ClosingEventArgs());
        }
    }
}
