// Stands in for the phone runtime (XNA Framework on Windows Phone 7.1): Microsoft.Xna.Framework.Game.
// The app calls new Game().Exit() to end itself (App.Quit).
using System;

namespace Microsoft.Xna.Framework
{
    public partial class Game
    {
        /// <summary>Host hook (not phone API): a host that handles the end of the app; without one the process ends, as on the phone.</summary>
        public static event EventHandler Exiting;

        public void Exit()
        {
            var h = Exiting;
            if (h != null) h(this, EventArgs.Empty);
            else Environment.Exit(0);
        }
    }
}
