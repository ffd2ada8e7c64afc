using System;
using System.Windows;

namespace JalvabexUI.Messaging
{
    /// <summary>
    /// A request to show a message box, sent through the Messenger; the handler shows it and
    /// hands the result back with ProcessCallback.
    /// </summary>
    public class DialogMessage
    {
        private readonly Action<MessageBoxResult> _callback;

        public DialogMessage(string content, Action<MessageBoxResult> callback)
        {
            Content = content;
            _callback = callback;
            Button = MessageBoxButton.OK;
        }

        public string Content { get; private set; }

        public string Caption { get; set; }

        public MessageBoxButton Button { get; set; }

        public void ProcessCallback(MessageBoxResult result)
        {
            if (_callback != null)
            {
                _callback(result);
            }
        }
    }
}
