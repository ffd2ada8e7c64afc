/*
 * Chooses one of three data templates for a chat message. Items with MsgToSend set are pending
 * uploads and get MyUploadDataTemplate. Messages whose sender is the current user get
 * MyDMDataTemplate, and all others get OtherDMDataTemplate.
 */
using System.Windows;
using JalvabexUI.Helpers;
using CyneRel.DataBase;
using CyneRel.Model;

namespace CyneRel
{
    public class DMUserSelector : DataTemplateSelector
    {
        public DataTemplate MyDMDataTemplate { get; set; }

        public DataTemplate OtherDMDataTemplate { get; set; }

        public DataTemplate MyUploadDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var message = item as MessageItem;
            if (message.MsgToSend != null || message.SenderUid.Equals(UserAccount.CurrentUser.Uid))
            {
                // MsgToSend is checked first, so a pending upload takes the upload template even
                // when the current user sent it.
                if (message.MsgToSend != null)
                {
                    return MyUploadDataTemplate;
                }
                return MyDMDataTemplate;
            }
            else
            {
                return OtherDMDataTemplate;
            }
        }
    }
}
