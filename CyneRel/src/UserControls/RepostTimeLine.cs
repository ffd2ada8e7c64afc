/*
 * Renders one repost entry as a ContentControl: screen name, verification badge and repost icon on
 * top, the wrapped status text below, then time and source, an optional load-more button and a
 * hold-to-open context menu. The visual tree is built once, the first time Data changes from null
 * to a status. Later Data changes only rebind text and handlers. Loaded and Unloaded attach and
 * detach the Data PropertyChanged handler and the context menu, so an item outside the visual tree
 * stops reacting. Taps and most menu items go to commands on the main user page view model, while
 * delete goes to the details view model of the current page.
 */
using Microsoft.Phone.Controls;
using JalvabexUI.Command;
using CyneRel.Common;
using CyneRel.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TalbeVo;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.UserControls
{
    public class RepostTimeLine : ContentControl
    {
        #region Construct
        public RepostTimeLine()
        {
            // Stretching the content lets the root grid built later take the full width the list
            // gives this item.
            HorizontalContentAlignment = HorizontalAlignment.Stretch;
            VerticalContentAlignment = VerticalAlignment.Stretch;
            Loaded += WeiboCommentItem_Loaded;
            Unloaded += WeiboCommentItem_Unloaded;
        }
        #endregion
        #region "Override"
        private void WeiboCommentItem_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The menu is closed before anything is torn down, so it is not left open once the
            // item leaves the tree.
            if (menu != null && menu.IsOpen)
            {
                menu.IsOpen = false;
            }
            if (Data != null)
            {
                // Detaching here means the status no longer drives updates into a control that is
                // off screen; Loaded subscribes again.
                Data.PropertyChanged -= newValue_PropertyChanged;
                UpdateLoadMoreButton();
                ClearMenuCommand();
            }
        }

        private void WeiboCommentItem_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Data != null)
            {
                // UpdateData may already have subscribed. Removing before adding keeps exactly one
                // subscription, however many times Loaded fires.
                Data.PropertyChanged -= newValue_PropertyChanged;
                Data.PropertyChanged += newValue_PropertyChanged;
                UpdateLoadMoreButton();
                SetupMenuCommand();
            }
        }

        #endregion
        #region Binding Properties
        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public string LoadMoreContent
        {
            get { return (string)GetValue(LoadMoreContentProperty); }
            set { SetValue(LoadMoreContentProperty, value); }
        }
        public JStatus Data
        {
            get { return (JStatus)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(JStatus), typeof(RepostTimeLine), new PropertyMetadata(null, new PropertyChangedCallback(OnDataChanged)));

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RepostTimeLine timeline = (RepostTimeLine)d;
            // There are three cases. Null to status builds the UI first. Status to status reuses
            // the existing elements. Status to null only detaches the old handler, and the last
            // shown contents stay on screen.
            if (e.NewValue != null)
            {
                if (e.OldValue != null)
                {
                    timeline.UpdateData(e.OldValue as JStatus, e.NewValue as JStatus);
                }
                else
                {
                    // BuildUI must run before UpdateData, because UpdateData writes into
                    // tbkScreenName, imgVerified and miDelete, which BuildUI and SetupMenu create.
                    timeline.Content = timeline.BuildUI();
                    timeline.UpdateData(e.OldValue as JStatus, e.NewValue as JStatus);
                }
            }
            else if (e.OldValue != null)
            {
                ((JStatus)e.OldValue).PropertyChanged -= timeline.newValue_PropertyChanged;
            }
        }
        #endregion

        #region Build UI

        private Grid root;
        private Image imgVerified;
        private StaticEmotionRichTextBox tbkWeibo;
        private TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        private Button btnLoadMore;
        private TextBlock tbkScreenName;
        /// <summary>
        /// The grid has five rows and three columns. Row 0 holds the name, badge and repost icon,
        /// row 1 the status text, row 2 the time and source, and row 3 the load-more button.
        /// BuildUI places nothing in row 4.
        /// </summary>
        private Grid BuildUI()
        {
            root = new Grid();
            // The negative top margin pulls the item up 4 pixels, and the bottom margin of 20
            // separates it from the next entry.
            root.Margin = new System.Windows.Thickness() { Top = -4, Left = 0, Right = 5, Bottom = 20 };
            root.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            root.VerticalAlignment = System.Windows.VerticalAlignment.Top; ;
            // A transparent brush, unlike a null background, makes the whole grid hit-testable, so
            // holding on empty space still opens the context menu.
            root.Background = new SolidColorBrush(Colors.Transparent);
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            // The two Auto columns shrink to the name and badge. The star column takes the
            // remaining width, so the right-aligned repost icon sits at the far edge.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            tbkScreenName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Foreground = ResourceConstants.DisplayNameForeground,
            };
            
            tbkScreenName.Tap += tbkScreenName_Tap;
            root.Children.Add(tbkScreenName);
            imgVerified = new Image()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            };
            Grid.SetColumn(imgVerified, 1);
            root.Children.Add(imgVerified);

            var imgRepost = new Image()
            {
                Stretch = System.Windows.Media.Stretch.None,
                Source = ResourceConstants.BigRepostImgPath,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Tap fires only when a touch ends without turning into a scroll.
            imgRepost.Tap += imgRepost_Tap;
            Grid.SetColumn(imgRepost, 2);
            root.Children.Add(imgRepost);

            var panel = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Margin = new Thickness() { Bottom = 7, Top = 10 }
            };
            tbkCreatedTime = new TextBlock()
            {
                FontSize = 14,
                Foreground = ResourceConstants.oldColor,
            };
            panel.Children.Add(tbkCreatedTime);
            tbkSource = new TextBlock()
            {
                Margin = new Thickness() { Left = 10 },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground,
            };
            panel.Children.Add(tbkSource);
            Grid.SetRow(panel, 2);
            Grid.SetColumnSpan(panel, 3);
            root.Children.Add(panel);
            // The rich text box takes its command from the main user page view model, which
            // handles taps on items inside the status text.
            tbkWeibo = new StaticEmotionRichTextBox()
            {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextBlockStyle = ResourceConstants.S_RichForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                FontSize = 20,
                Margin = new Thickness(0, 8, 0, 0)
            };
            tbkWeibo.TextWrapping = System.Windows.TextWrapping.Wrap;
            root.Children.Add(tbkWeibo);
            Grid.SetColumnSpan(tbkWeibo, 3);
            Grid.SetRow(tbkWeibo, 1);
            // SetupMenu must run here because UpdateData sets miDelete's visibility right after
            // BuildUI returns.
            SetupMenu();
            return root;
        }

        void tbkScreenName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The tap passes the author object, not the status, to the profile command.
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }
 
        void imgRepost_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(Data);
        }

        /// <summary>
        /// The button is created lazily by UpdateLoadMoreButton, and only once. It goes in row 3
        /// across all three columns.
        /// </summary>
        private Button CreateButtonMore()
        {
            var button = new Button
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle,
            };
            button.Tap += button_Tap;
            // Using this control as the binding source makes the button text follow
            // LoadMoreContent, including later changes.
            button.SetBinding(Button.ContentProperty, new Binding() { Path = new PropertyPath("LoadMoreContent"), Source = this });
            Grid.SetRow(button, 3);
            Grid.SetColumnSpan(button, 3);
            return button;
        }

        void button_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // The command gets a null parameter; it must already know what to load.
            LoadMoreCommand.Execute(null);
        }

        /// <summary>
        /// The body reads Data rather than newValue. The two are the same because the property
        /// callback runs after the new value is stored.
        /// </summary>
        private void UpdateData(JStatus oldValue, JStatus newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= newValue_PropertyChanged;
            }
            // Remove-then-add guarantees a single handler even if Loaded already subscribed to
            // this same status.
            newValue.PropertyChanged -= newValue_PropertyChanged;
            newValue.PropertyChanged += newValue_PropertyChanged;

            tbkScreenName.Text = Data.User.ScreenName;
            tbkWeibo.Status = Data;
            // The check is on Source but the text shown is From. When Source is null or empty,
            // tbkSource keeps whatever text it had before.
            if (!string.IsNullOrEmpty(Data.Source))
            {
                tbkSource.Text = Data.From;
            }
            // Badge choice goes by precedence: personal, then enterprise, then DaRen. A verified
            // user matching none of these keeps the previous image source.
            imgVerified.Visibility = Data.User.IsIdentityVerified ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            if (Data.User.IsIdentityVerified)
            {
                if (Data.User.IsPersonnalVerified)
                {
                    imgVerified.Source = ResourceConstants.VipImage;
                }
                else if (Data.User.IsEnterpriseVerified)
                {
                    imgVerified.Source = ResourceConstants.EnterpriseVipImage;
                }
                else if (Data.User.IsDaRen)
                {
                    imgVerified.Source = ResourceConstants.DaRenImage;
                }
            }
            tbkCreatedTime.Text = Data.DisplayCreateAt;
            UpdateLoadMoreButton();
            // Delete is offered only when the author's Id equals the Uid of the signed-in account.
            if (Data.User.Id.Equals(ViewModelLocator.Instance.MainUserPageVM.CurrentAccount.InnerUser.Uid))
            {
                miDelete.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                miDelete.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only two names are handled. "IsMore" is matched exactly, while "DisplayCreateAt" is
        /// matched ignoring case. Any other property change is ignored.
        /// </summary>
        void newValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMore")
            {
                UpdateLoadMoreButton();
                return;
            }
            if (e.PropertyName.Equals("DisplayCreateAt", StringComparison.OrdinalIgnoreCase))
            {
                tbkCreatedTime.Text = Data.DisplayCreateAt;
            }
        }

        #endregion
        #region Use For Count
        /// <summary>
        /// When IsMore is true, the button is created once, or removed and added again. Either way
        /// it ends as the last child of root, and a second Add of an element that already has a
        /// parent is avoided. When IsMore is false, the button is only removed, so it can be reused
        /// later.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = CreateButtonMore();
                }
                else if (root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
                root.Children.Add(btnLoadMore);
            }
            else if (btnLoadMore != null && root.Children.Contains(btnLoadMore))
            {
                root.Children.Remove(btnLoadMore);
            }
        }


        /// <summary>
        /// This static field is declared before LoadMoreCommandProperty, and static initializers
        /// run in textual order, so it is not null when the property is registered. It takes effect
        /// only if the button already exists: the tap handler is dropped, the command is bound
        /// directly and the text is reset to the localized More string.
        /// </summary>
        static PropertyChangedCallback OnLoadMoreCommandChanged = new PropertyChangedCallback((DependencyObject p, DependencyPropertyChangedEventArgs e) =>
            {
                var timeline = (RepostTimeLine)p;
                if (e.NewValue != null && timeline.btnLoadMore != null)
                {
                    timeline.btnLoadMore.Tap -= timeline.button_Tap;
                    timeline.btnLoadMore.SetCommand(e.NewValue as ICommand);
                    timeline.btnLoadMore.Content = Languages.TalnenexLanguages.More;
                }
            });

        /// <summary>
        /// The default text is the localized More string, which the bound button content shows
        /// until someone sets this property.
        /// </summary>
        public static readonly DependencyProperty LoadMoreContentProperty = DependencyProperty.Register("LoadMoreContent", typeof(string), typeof(RepostTimeLine), new PropertyMetadata(Languages.TalnenexLanguages.More));
        public static readonly DependencyProperty LoadMoreCommandProperty = DependencyProperty.Register("LoadMoreCommand", typeof(ICommand), typeof(RepostTimeLine), new PropertyMetadata(null, OnLoadMoreCommandChanged));

        #endregion

        #region Menu
        protected ContextMenu menu;
        private MenuItem miRepost;
        private MenuItem miDelete;
        /// <summary>
        /// Menu and item styles come from application resources, and a missing key gives a null
        /// style. The items are added in the order profile, repost, delete. Repost's click is wired
        /// in SetupMenuCommand, not here, so it follows Loaded and Unloaded.
        /// </summary>
        protected virtual void SetupMenu()
        {
            ContextMenu menu = new ContextMenu();
            menu.Style = Application.Current.Resources["S_ContextMenu"] as Style;
            Style itemStyle = Application.Current.Resources["S_ContextMenuItem"] as Style;

            miRepost = new MenuItem() { Header = Languages.TalnenexLanguages.Repost, Style = itemStyle };
            miDelete = new MenuItem() { Style = itemStyle, Header = Languages.TalnenexLanguages.Delete };
            miDelete.Click += miDelete_Click;
            var miViewProfile = new MenuItem() { Header = Languages.TalnenexLanguages.Profile, Style = itemStyle };
            miViewProfile.Click += miViewProfile_Click;

            menu.Items.Add(miViewProfile);
            menu.Items.Add(miRepost);
            menu.Items.Add(miDelete);
            // The local variable shadows the field, so the field holds the menu only from this
            // assignment on.
            this.menu = menu;

        }

        void miDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete goes to the details view model of the current page instead of the main user
            // page view model.
            vm.DeleteRepostCommand.Execute(Data);
        }
        void miRepost_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(Data);

        }
        /// <summary>
        /// This attaches the menu to root and hooks repost. ClearMenuCommand undoes exactly these
        /// two steps, so each Loaded and Unloaded pair leaves a single click handler.
        /// </summary>
        private void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, menu);
            if (miRepost != null)
            {
                miRepost.Click += miRepost_Click;
            }
        }

        void miViewProfile_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }

        private void ClearMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, null);
            if (miRepost != null)
            {
                miRepost.Click -= miRepost_Click;
            }
        }

        /// <summary>
        /// A gesture counts as a tap when both translation components are below 10. For example,
        /// (4, 6) opens the profile, while (12, 0) does not.
        /// </summary>
        private void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            var total = e.TotalManipulation.Translation;
            if (total.X < 10)
            {
                if (e.TotalManipulation.Translation.Y < 10)
                {
                    ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
                }
            }
        }

        /// <summary>
        /// The page is resolved on every call: the root Frame, then its current page, then that
        /// page's DataContext. The `as` cast yields null when the page's DataContext is not a
        /// WeiboDetailsViewModel.
        /// </summary>
        private WeiboDetailsViewModel vm
        {
            get
            {
                return ((Application.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as WeiboDetailsViewModel;
            }
        }
        #endregion
    }
}
