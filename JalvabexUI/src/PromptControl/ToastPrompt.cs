using System;
using System.Collections.Generic;

namespace JalvabexUI.PromptControl
{
    /// <summary>
    /// A short message that shows over the page and hides itself after MillisecondsUntilHidden.
    /// Nothing is drawn here: Show writes the message to the console and adds it to Shown, which
    /// a host reads and clears (lock Shown while doing so).
    /// </summary>
    public class ToastPrompt
    {
        /// <summary>Host hook: messages shown since a host last cleared the list.</summary>
        public static readonly List<string> Shown = new List<string>();

        public ToastPrompt()
        {
            MillisecondsUntilHidden = 2000;
        }

        public string Message { get; set; }

        public int MillisecondsUntilHidden { get; set; }

        public static void Show(string message)
        {
            new ToastPrompt { Message = message }.Show();
        }

        public void Show()
        {
            lock (Shown)
            {
                Shown.Add(Message);
            }
            Console.WriteLine("[Toast] " + Message);
        }
    }
}
