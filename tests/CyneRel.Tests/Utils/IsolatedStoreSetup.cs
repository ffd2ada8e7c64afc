using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace CyneRel.Tests
{
    /// <summary>
    /// Gives each test run its own isolated storage. The test host is strong-named, so without this
    /// every run on the machine (other worktrees, earlier runs) shares one store and its settings
    /// file. On Linux the store lives under XDG_DATA_HOME, read when it is first opened.
    /// </summary>
    internal static class IsolatedStoreSetup
    {
        [ModuleInitializer]
        internal static void UseFreshStore()
        {
            string root = Path.Combine(Path.GetTempPath(), "cynerel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch (IOException) { } };
        }
    }
}
