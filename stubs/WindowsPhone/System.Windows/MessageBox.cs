// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.MessageBox.
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>Writes caption and text to the output and to Shown; answers from Answers (default OK).</summary>
    public static partial class MessageBox
    {
        /// <summary>Host hook (not phone API): the answers the next boxes give, in order.</summary>
        public static readonly Queue<MessageBoxResult> Answers = new Queue<MessageBoxResult>();

        /// <summary>Host hook (not phone API): "caption: text" of each box shown; a host reads and clears it.</summary>
        public static readonly List<string> Shown = new List<string>();

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            var line = string.IsNullOrEmpty(caption) ? messageBoxText : caption + ": " + messageBoxText;
            Console.WriteLine("[MessageBox] " + line);
            lock (Shown) Shown.Add(line);
            MessageBoxResult result = MessageBoxResult.OK;
            lock (Answers)
            {
                if (Answers.Count > 0) result = Answers.Dequeue();
            }
            if (button == MessageBoxButton.OK && result == MessageBoxResult.Cancel) result = MessageBoxResult.OK;
            return result;
        }
    }
}
