// Stands in for the phone's start of the app (not phone API): the PhoneHost program.
//   dotnet PhoneHost.dll [--server http://127.0.0.1:PORT/2/]
// starts CyneRel and reads commands on standard input, one a line:
//   tap NAME | tap NAME[i] [WORD | #k] | hold NAME | hold NAME[i] [WORD] | press NAME | release NAME
//   | type NAME TEXT | appbar N | menu N | browse URL | back | show | show NAME[i] | quit
// (tap: a touch, ManipulationStarted/Completed then Tap unless handled, on the innermost element showing WORD; hold: a long
// press, with WORD then a tap on that item of the context menu that opened; press/release: a finger down and
// up; browse: the page's web browser goes to URL, as when the user submits a web form in it; show NAME[i]: the
// item's parts numbered for #k) and prints "> " whenever it waits for the next one.
// The phone's own acts:
//   photo FILE | cancel (the waiting photo chooser or camera: that JPEG, or the back key)
//   position LAT,LON (where the phone's location service finds the phone)
// Options: --position LAT,LON (the same before the start); --picture FILE (a JPEG among the phone's pictures,
// its FileId "Saved Pictures/NAME", for a share from the Photos hub); --start URI (the app starts at URI as from
// a pinned tile, a tapped toast or the Photos hub's share, e.g. /View/MainUserView.xaml?FileId=ID);
// --contact NAME:NUMBER (a contact in the phone's address book; repeatable).
// show also prints each Start tile created, updated or deleted since the last show.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            string start = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--contact" && i + 1 < args.Length) Host.UseContact(args[++i]);
                else if (args[i] == "--position" && i + 1 < args.Length) Host.Position(args[++i]);
                else if (args[i] == "--picture" && i + 1 < args.Length) Host.AddPicture(args[++i]);
                else if (args[i] == "--start" && i + 1 < args.Length) start = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: PhoneHost [--server URL] [--position LAT,LON] [--picture FILE] [--contact NAME:NUMBER] [--start URI]");
                    return 2;
                }
            }
            var host = Host.Start(server, start);
            // the app closing itself (Game.Exit): the host has closed it (its handler comes first); the process ends
            Microsoft.Xna.Framework.Game.Exiting += (s, e) => { Console.Write("(the app closed)\n"); Environment.Exit(0); };
            string line;
            Console.Write("> ");
            while (!host.Closed && (line = Console.ReadLine()) != null)
            {
                Console.Write(host.Execute(line));
                if (!host.Closed) Console.Write("> ");
            }
            host.Quit();
            return 0;
        }
    }
}
