/*
 * Renders one comment in a comment list as a control built entirely in code: a Grid holding the
 * author's name, a verification badge, a reply icon, the rich comment body, the time and source,
 * and an optional load-more button. The first non-null Data builds the Grid through BuildUI and
 * then fills it through updateData; later values only refill the same controls. The control
 * listens to the comment's PropertyChanged so that IsMore shows or hides the load-more button and
 * DisplayCreatedAt refreshes the time. Loaded and Unloaded pair up to attach and detach that
 * listener and the context menu's Click handlers, so a recycled item stops reacting to a comment
 * it no longer shows.
 */
using System;
using System.Windows.Controls;
using TalbeVo.Model.JObjectDefine;
using CyneRel.ViewModel;
using System.Windows;
using CyneRel.Common;
using System.Windows.Media;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CyneRel.Model;
using ImageTools.IO.Bmp;
using ImageTools.IO.Png;
using System.Collections.Generic;
using Utils;
using JalvabexUI.Command;
using System.Windows.Media.Effects;
using Microsoft.Phone.Controls;
using CyneRel.UserControls;
using Languages;

namespace CyneRel.UserControls
{
    /// <summary>
    /// 微博评论列表中的单项
    /// </summary>
    public class WeiboCommentItem : ContentControl
    {
        /// <summary>
        /// Every change of Data goes to OnDataChanged, which builds or refills the visual tree.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(TalbeVo.Model.JObjectDefine.JComment), typeof(WeiboCommentItem),
                                                                                     new PropertyMetadata(null, OnDataChanged));

        /// <summary>
        /// When a command is given and the load-more button already exists, button_Tap is detached,
        /// the command is attached with SetCommand and the label is reset to the More text. If the
        /// button is created later, createButtonMore wires button_Tap instead, which runs
        /// LoadMoreCommand itself.
        /// </summary>
        public static readonly DependencyProperty LoadMoreCommandProperty = DependencyProperty.Register("LoadMoreCommand", typeof(ICommand), typeof(WeiboCommentItem),
                                                                          new PropertyMetadata(null, (p, e) =>
                                                                                                    {
                                                                                                        WeiboCommentItem uc = (WeiboCommentItem)p;
                                                                                                        if (e.NewValue != null && uc.btnLoadMore != null)
                                                                                                        {
                                                                                                            uc.btnLoadMore.Tap -= uc.button_Tap;
                                                                                                            uc.btnLoadMore.SetCommand(e.NewValue as ICommand);
                                                                                                            uc.btnLoadMore.Content = Languages.TalnenexLanguages.More;
                                                                                                        }
                                                                                                    }));

        /// <summary>
        /// Label of the load-more button, bound from createButtonMore with this control as source;
        /// it defaults to the localized More text.
        /// </summary>
        public static readonly DependencyProperty LoadMoreContentProperty = DependencyProperty.Register("LoadMoreContent", typeof(string), typeof(WeiboCommentItem),
                                                                                                new PropertyMetadata(Languages.TalnenexLanguages.More));

        #region Fields
        /// <summary>
        /// The name, badge, body, time and source fields are created together with root in BuildUI;
        /// btnLoadMore is created only when a comment first has IsMore set.
        /// </summary>
        private Grid root;
        private Image imgVerified;
        private StaticEmotionRichTextBox tbkWeibo;
        private TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        private Button btnLoadMore;

        private TextBlock tbkScreenName;

        /// <summary>
        /// Looked up afresh on each access from the page currently shown in the root Frame, so
        /// delete goes to that page's WeiboDetailsViewModel; the as-cast yields null when the
        /// page's DataContext is another type.
        /// </summary>
        private WeiboDetailsViewModel vm
        {
            get
            {
                PhoneApplicationPage page = (((Application.Current.RootVisual as Frame).Content) as PhoneApplicationPage);
                return page.DataContext as WeiboDetailsViewModel;
            }
        }

        /// <summary>
        /// Built by SetupMenu but attached to root only on Loaded and taken off again on Unloaded.
        /// </summary>
        protected ContextMenu menu;
        private MenuItem miRepost;
        private MenuItem miDelete;
        private MenuItem miViewProfile;
        #endregion
        #region Constructor

        /// <summary>
        /// Stretching the content lets the Grid from BuildUI fill the width of the list row.
        /// </summary>
        public WeiboCommentItem()
        {
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Stretch;
            this.Loaded += new RoutedEventHandler(WeiboCommentItem_Loaded);
            this.Unloaded += new RoutedEventHandler(WeiboCommentItem_Unloaded);
        }

        void WeiboCommentItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // An open menu is closed before the item leaves the visual tree.
            if (menu != null && menu.IsOpen)
            {
                menu.IsOpen = false;
            }
            if (Data != null)
            {
                // Removing the handler drops the comment's delegate reference to this control;
                // Loaded adds it back.
                Data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);
                UpdateLoadMoreButton();
                ClearMenuCommand();
            }
        }

        void WeiboCommentItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                // Removing before adding keeps exactly one subscription even when updateData
                // already subscribed this comment before the item was loaded.
                Data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);
                Data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);
                SetupMenuCommand();
            }
        }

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
        #endregion

        /// <summary>
        /// Comment object 
        /// </summary>
        public JComment Data
        {
            get { return (JComment)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// A null new value leaves the shown content and its subscription as they were. The first
        /// non-null value builds the tree before filling it, because updateData writes into
        /// controls that BuildUI creates; after that each new comment reuses the same controls.
        /// </summary>
        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WeiboCommentItem ucommentItem = (WeiboCommentItem)d;
            if (e.NewValue != null)
            {
                if (e.OldValue != null)
                {
                    ucommentItem.updateData(e.OldValue as JComment, e.NewValue as JComment);
                }
                else
                {
                    ucommentItem.Content = ucommentItem.BuildUI();
                    ucommentItem.updateData(e.OldValue as JComment, e.NewValue as JComment);
                }
            }
        }

        /// <summary>
        /// Five rows and three columns: row 0 holds the name, badge and reply icon in columns 0, 1
        /// and 2, row 1 the body, row 2 time and source, row 3 the load-more button. The two Auto
        /// columns size to the name and badge, and the Star column takes the rest, with the reply
        /// icon at its right edge.
        /// </summary>
        private Grid BuildUI()
        {
            root = new Grid()
            {
                Margin = new Thickness() { Top = -4, Left = 0, Right = 5, Bottom = 20 },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
            };

            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            #region 用户昵称
            tbkScreenName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = ResourceConstants.DisplayNameForeground,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            // A tap on the name opens the author's profile through the main user page's view
            // model.
            tbkScreenName.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(tbkScreenName_Tap);
            root.Children.Add(tbkScreenName);
            #endregion
            #region 微博认证图标
            imgVerified = new Image();
            imgVerified.HorizontalAlignment = HorizontalAlignment.Left;

            Grid.SetColumn(imgVerified, 1);
            root.Children.Add(imgVerified);
            #endregion

            #region 图片
            Image imgComment = new Image()
            {
                Stretch = Stretch.None,
                Source = ResourceConstants.ReplyCommentPath,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Reply fires on a tap, which a touch that turns into a scroll does not give. Marking it
            // handled keeps the same tap from also reaching the row or the list behind it.
            imgComment.Tap += imgComment_Tap;
            Grid.SetColumn(imgComment, 2);
            root.Children.Add(imgComment);

            // Tilt gives press feedback on the reply icon.
            TiltEffect.SetIsTiltEnabled(imgComment, true);

            #endregion

            #region 微博信息
            StackPanel spWeiboInfo = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness() { Bottom = 7, Top = 10 },
            };
            // Spanning all three columns keeps the time and source from being squeezed into the
            // Auto width of column 0.
            Grid.SetColumnSpan(spWeiboInfo, 3);
            tbkCreatedTime = new TextBlock() { FontSize = 14, Foreground = ResourceConstants.oldColor };
            spWeiboInfo.Children.Add(tbkCreatedTime);
            tbkSource = new TextBlock() { Margin = new Thickness() { Left = 10 }, FontSize = 14, Foreground = ResourceConstants.FromForeground };
            spWeiboInfo.Children.Add(tbkSource);
            Grid.SetRow(spWeiboInfo, 2);
            root.Children.Add(spWeiboInfo);
            #endregion

            #region 微博正文
            tbkWeibo = new StaticEmotionRichTextBox
            {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextBlockStyle = ResourceConstants.S_RichForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                FontSize = 20,
                TextWrapping = TextWrapping.Wrap,

            };
            root.Children.Add(tbkWeibo);
            Grid.SetColumnSpan(tbkWeibo, 3);
            Grid.SetRow(tbkWeibo, 1);
            #endregion
            // SetupMenu is virtual; an override that creates no menu items leaves miRepost and
            // miDelete null, which SetupMenuCommand and updateData check before use.
            SetupMenu();
            return root;
        }

        void tbkScreenName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }

        void imgComment_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ReplyCommentCommand.Execute(Data);
            e.Handled = true;
        }

        /// <summary>
        /// The button goes in row 3 across all columns but is not added to root here;
        /// UpdateLoadMoreButton adds and removes it. Its label follows LoadMoreContent, and its tap
        /// runs button_Tap until a LoadMoreCommand change replaces that with SetCommand.
        /// </summary>
        private Button createButtonMore()
        {
            Button btnressMore = new Button()
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle,
            };
            btnressMore.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(button_Tap);
            Binding binding = new Binding("LoadMoreContent");
            binding.Source = this;
            btnressMore.SetBinding(Button.ContentProperty, binding);

            Grid.SetRow(btnressMore, 3);
            Grid.SetColumnSpan(btnressMore, 3);

            return btnressMore;
        }
        void button_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Executes with a null parameter, so LoadMoreCommand must be set by the time the
            // button is tapped.
            LoadMoreCommand.Execute(null);
        }
        /// <summary>
        /// Moves the PropertyChanged subscription from the old comment to the new one, then copies
        /// the new comment's fields into the controls. When called from OnDataChanged, Data already
        /// holds newValue, so Data and newValue refer to the same comment here.
        /// </summary>
        private void updateData(JComment oldValue, JComment newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);
            }

            // Removing before adding keeps a single subscription when Loaded has already
            // subscribed this comment.
            newValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);
            newValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(newValue_PropertyChanged);

            // Delete visibility is only touched when it can change: on the first comment, or when
            // CanDelete differs from the previous comment's value.
            if (oldValue == null || oldValue.CanDelete != newValue.CanDelete)
            {
                if (miDelete != null)
                {
                    miDelete.Visibility = newValue.CanDelete ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            // The badge image is chosen in the order personal, enterprise, then DaRen; a verified
            // user matching none of them keeps the image that the previous comment set.
            imgVerified.Visibility = Data.User.IsIdentityVerified ? Visibility.Visible : Visibility.Collapsed;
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
            tbkScreenName.Text = Data.User.ScreenName;

            tbkWeibo.Comment = Data;

            // The check reads Source but the text shown is From; when Source is null or empty,
            // tbkSource is not written.
            if (!string.IsNullOrEmpty(Data.Source))
            {
                tbkSource.Text = Data.From;
            }

            tbkCreatedTime.Text = Data.DisplayCreatedAt;

            // Runs last so the load-more button matches the new comment's IsMore.
            UpdateLoadMoreButton();
        }

        /// <summary>
        /// IsMore is matched exactly and DisplayCreatedAt ignoring case; changes to other
        /// properties show only when Data changes again.
        /// </summary>
        void newValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMore")
            {
                UpdateLoadMoreButton();
            }
            else if (e.PropertyName.Equals("DisplayCreatedAt", StringComparison.InvariantCultureIgnoreCase))
            {
                tbkCreatedTime.Text = Data.DisplayCreatedAt;
            }
        }

        /// <summary>
        /// Needs Data and root to be set. When IsMore is true, the button is created on first need
        /// or removed if already present, then added, so it ends as the last child and is never in
        /// Children twice; when false it is only removed. Example: IsMore going true, false, true
        /// creates the button once and adds, removes and re-adds that same instance.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = createButtonMore();
                }
                else if (root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
                root.Children.Add(btnLoadMore);
            }
            else
            {
                if (btnLoadMore != null)
                {
                    if (root.Children.Contains(btnLoadMore))
                    {
                        root.Children.Remove(btnLoadMore);
                    }
                }
            }
        }

        /// <summary>
        /// The local menu is filled first and only then stored in the field. Items appear as view
        /// profile, reply, delete, styled from application resources; their Click handlers are
        /// attached separately in SetupMenuCommand.
        /// </summary>
        protected virtual void SetupMenu()
        {
            ContextMenu menu = new ContextMenu();
            menu.Style = Application.Current.Resources["S_ContextMenu"] as Style;
            Style styMenuItem = Application.Current.Resources["S_ContextMenuItem"] as Style;
            this.miRepost = new MenuItem() { Header = TalnenexLanguages.ReplyCommentSmall, Style = styMenuItem };
            this.miDelete = new MenuItem() { Header = TalnenexLanguages.Delete, Style = styMenuItem };
            this.miViewProfile = new MenuItem() { Header = TalnenexLanguages.Profile, Style = styMenuItem };
            menu.Items.Add(miViewProfile);
            menu.Items.Add(miRepost);
            menu.Items.Add(miDelete);
            this.menu = menu;
        }
        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            // Delete goes through the details page's view model from vm, while reply and profile
            // go through the main user page's view model.
            vm.DeleteCommentCommand.Execute(Data);
        }
        private void miRepost_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ReplyCommentCommand.Execute(Data);
        }
        /// <summary>
        /// Runs on Loaded and is undone by ClearMenuCommand on Unloaded, so the Click handlers are
        /// added once per load. Only miRepost is checked because SetupMenu creates the three items
        /// together.
        /// </summary>
        private void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(this.root, this.menu);
            if (this.miRepost != null)
            {
                this.miRepost.Click += new RoutedEventHandler(miRepost_Click);
                this.miDelete.Click += new RoutedEventHandler(miDelete_Click);
                this.miViewProfile.Click += new RoutedEventHandler(miViewProfile_Click);
            }
        }
        private void miViewProfile_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }

        private void ClearMenuCommand()
        {
            // Setting null takes the menu off root while the item is out of the tree.
            ContextMenuService.SetContextMenu(this.root, null);
            if (this.miRepost != null)
            {
                this.miRepost.Click -= new RoutedEventHandler(miRepost_Click);
                this.miDelete.Click -= new RoutedEventHandler(miDelete_Click);
                this.miViewProfile.Click -= new RoutedEventHandler(miViewProfile_Click);
            }
        }

        /// <summary>
        /// Treats the gesture as a tap when the total translation is below 10 in both X and Y,
        /// using the signed values: (4, 6) opens the profile, (12, 0) does not.
        /// </summary>
        void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Point pt = e.TotalManipulation.Translation;
            if (pt.X < 10)
            {
                if (e.TotalManipulation.Translation.Y < 10)
                {
                    ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
                }
            }
        }
    }
}
