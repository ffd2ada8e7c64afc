// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Application.
// Resources are embedded with LogicalName = their path under the part's src/ folder.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Resources;

namespace System.Windows
{
    public partial class Application
    {
        static Application current;

        public Application()
        {
            current = this;
            ApplicationLifetimeObjects = new List<object>();
        }

        public static Application Current { get { return current; } }

        ResourceDictionary resources;
        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public IList ApplicationLifetimeObjects { get; private set; }

        UIElement rootVisual;

        /// <summary>The shown tree's root; setting it makes the tree live (Loaded fires).</summary>
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set
            {
                if (rootVisual == value) return;
                var old = rootVisual;
                rootVisual = value;
                if (old != null) old.SetLive(false);
                if (value != null) value.SetLive(true);
            }
        }

        public event StartupEventHandler Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>Host hook (not phone API): starts the lifetime objects and raises Startup.</summary>
        public void RaiseStartup()
        {
            foreach (var o in ApplicationLifetimeObjects.OfType<IApplicationService>())
                o.StartService(new ApplicationServiceContext());
            var h = Startup;
            if (h != null) h(this, new StartupEventArgs());
        }

        /// <summary>Host hook (not phone API): raises Exit and stops the lifetime objects.</summary>
        public void RaiseExit()
        {
            var h = Exit;
            if (h != null) h(this, EventArgs.Empty);
            foreach (var o in ApplicationLifetimeObjects.OfType<IApplicationService>())
                o.StopService();
        }

        /// <summary>Raises UnhandledException; true when a handler marked it handled.</summary>
        internal static bool ReportUnhandled(Exception ex)
        {
            var app = current;
            if (app == null) return false;
            var h = app.UnhandledException;
            if (h == null) return false;
            var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
            h(app, e);
            return e.Handled;
        }

        /// <summary>Host hook (not phone API): reports an exception as the phone would for an unhandled one.</summary>
        public bool RaiseUnhandledException(Exception ex) { return ReportUnhandled(ex); }

        /// <summary>"/Asm;component/path" opens resource "path" of assembly Asm; any other relative
        /// URI opens the resource of that path in the application's assembly. Missing: null.</summary>
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            if (uriResource == null) throw new ArgumentNullException("uriResource");
            var s = uriResource.OriginalString;
            var q = s.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) s = s.Substring(0, q);
            Assembly asm;
            string path;
            if (!ResolveResource(s, out asm, out path)) return null;
            var name = asm.GetManifestResourceNames().FirstOrDefault(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            if (name == null) return null;
            var stream = asm.GetManifestResourceStream(name);
            return stream == null ? null : new StreamResourceInfo(stream, ContentTypeOf(path));
        }

        internal static bool ResolveResource(string uri, out Assembly asm, out string path)
        {
            asm = null;
            path = null;
            var s = uri.Replace('\\', '/');
            var marker = s.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (marker >= 0)
            {
                var asmName = s.Substring(0, marker).TrimStart('/');
                path = s.Substring(marker + ";component/".Length);
                asm = FindAssembly(asmName);
            }
            else
            {
                path = s.TrimStart('/');
                asm = ApplicationAssembly;
            }
            return asm != null && path.Length > 0;
        }

        /// <summary>The assembly of Application.Current's type.</summary>
        internal static Assembly ApplicationAssembly { get { return current != null ? current.GetType().Assembly : null; } }

        internal static Assembly FindAssembly(string name)
        {
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (asm != null) return asm;
            try { return Assembly.Load(new AssemblyName(name)); }
            catch (Exception) { return null; }
        }

        static string ContentTypeOf(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".xaml": return "application/xaml+xml";
                case ".xml": return "text/xml";
                default: return "application/octet-stream";
            }
        }
    }
}
