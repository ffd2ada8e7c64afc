// Stands in for the phone's start of the app (not phone API): the PhoneHost program.
//   dotnet PhoneHost.dll [--server http://127.0.0.1:PORT/2/] [--contact NAME:NUMBER ...]
// (--contact puts a contact in the phone's address book; repeatable)
// starts CyneRel and reads commands on standard input, one a line:
//   tap NAME | tap NAME[i] [WORD | #k] | hold NAME | hold NAME[i] [WORD] | press NAME | release NAME
//   | type NAME TEXT | appbar N | menu N | back | show | show NAME[i] | quit
// (tap: a touch, ManipulationStarted/Completed then Tap, on the innermost element showing WORD; hold: a long
// press, with WORD then a tap on that item of the context menu that opened; press/release: a finger down and
// up; show NAME[i]: the item's parts numbered for #k) and prints "> " whenever it waits for the next one.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) server = args[++i];
                else if (args[i] == "--contact" && i + 1 < args.Length) Host.UseContact(args[++i]);
                else
                {
                    Console.Error.WriteLine("usage: PhoneHost [--server URL]");
                    return 2;
                }
            }
            var host = Host.Start(server);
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
