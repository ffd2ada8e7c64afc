/*
 * Timeline item for the user's own posts, with a context menu offering repost, comment, favorite
 * and delete. SetupMenu builds the menu and stores it in the inherited menu field.
 * SetupMenuCommand attaches that menu to root and subscribes the click and load handlers, and
 * ClearMenuCommand undoes each of those steps. Delete goes to MyProfileVM and the other actions go
 * to MainUserPageVM, each passing the item's Data.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.Model;
using CyneRel.Common;
using MetroInMotionUtils;
using Microsoft.Phone.Shell;
using ImageTools.Utils;
using System.Windows.Resources;
using Languages;
using ImageTools;

namespace CyneRel.UserControls
{
    public class MyProfileTimeLineItem : TimeLineItem
    {
        MenuItem miRepost;
        MenuItem miComment;
        MenuItem miFavorite;

        MenuItem deleteMenu;

        protected override void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, menu);

            // The four items are created together in SetupMenu, so checking miRepost covers all of
            // them; if SetupMenu has not run, no click handlers are attached.
            if (miRepost != null)
            {
                miRepost.Click += new RoutedEventHandler(miMyRepost_Click);
                miComment.Click += new RoutedEventHandler(miMyComment_Click);
                miFavorite.Click += new RoutedEventHandler(miMyFavorite_Click);

                deleteMenu.Click += new RoutedEventHandler(deleteMenu_Click);
            }

            // Load and unload handlers are wired whenever a menu exists, apart from the item
            // fields.
            if (menu != null)
            {
                menu.Loaded += new RoutedEventHandler(contextMenu_Loaded);
                menu.Unloaded += new RoutedEventHandler(contextMenu_Unloaded);
            }
           
        }

        protected override void ClearMenuCommand()
        {
            ContextMenuService.SetContextMenu(root,null);

            if (miRepost != null)
            {
                // Removing with new delegate instances still works, since delegates to the same
                // method on the same instance compare equal.
                miRepost.Click -= new RoutedEventHandler(miMyRepost_Click);
                miComment.Click -= new RoutedEventHandler(miMyComment_Click);
                miFavorite.Click -= new RoutedEventHandler(miMyFavorite_Click);

                deleteMenu.Click -= new RoutedEventHandler(deleteMenu_Click);
            }

            if (menu != null)
            {
                menu.Loaded -= new RoutedEventHandler(contextMenu_Loaded);
                menu.Unloaded -= new RoutedEventHandler(contextMenu_Unloaded);
            }
        }

        protected override void SetupMenu()
        {
            // Each call builds a new ContextMenu and new items, replacing the references held in
            // the fields.
            ContextMenu cm = new ContextMenu();
            cm.Style = Application.Current.Resources["S_ContextMenu"] as Style;
            var menuStyle = Application.Current.Resources["S_ContextMenuItem"] as Style;


            miRepost = new MenuItem() { Header = TalnenexLanguages.Repost,Style = menuStyle};
            miComment = new MenuItem() { Header = TalnenexLanguages.Comment, Style = menuStyle };
            miFavorite = new MenuItem() { Style = menuStyle };
            deleteMenu = new MenuItem { Header = TalnenexLanguages.Delete, Style = menuStyle };
           

            cm.Items.Add(miRepost);
            cm.Items.Add(miComment);
            cm.Items.Add(miFavorite);
            cm.Items.Add(deleteMenu);

            // Stored in the base menu field, which SetupMenuCommand and ClearMenuCommand read.
            menu = cm;

        }

        protected override void UpdateNewflag()
        {
            // Always paints the created time in ResourceConstants.oldColor, whatever state the
            // item is in.
            tbkCreatedTime.Foreground = ResourceConstants.oldColor;
        }

        void miMyFavorite_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.FavoriteCommand.Execute(Data);
        }

        void deleteMenu_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MyProfileVM.DeleteCommand.Execute(Data);
        }

        void miMyComment_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CommentStatusCommand.Execute(Data);
        }

        void miMyRepost_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(Data);
        }
    }
}
