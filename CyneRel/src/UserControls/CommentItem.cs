/*
 * Renders one JComment as a list row on a Windows Phone page. BuildBody builds the grid in code,
 * and UpdateData fills it from the bound comment. The row stays current through two
 * PropertyChanged subscriptions: one on the settings view model for font sizes and one on the
 * comment itself. Both subscriptions are attached on Loaded, or in the constructor and UpdateData,
 * and detached on Unloaded. A tap on the row opens the comment. Taps on the name and on the
 * load-more button set isButtonClicked, so the next row tap is skipped once. A context menu offers
 * delete, copy and report, and which of these show depends on the current page's view model and
 * its selected tab.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GarraRio;
using JalvabexUI.Command;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.ViewModel;
using TalbeVo.Model.JObjectDefine;
using Microsoft.Phone.Controls;
using Utils;
using System.Windows.Controls.Primitives;

namespace CyneRel.UserControls {
    /// <summary>
    /// 评论控件
    /// </summary>
    public class CommentItem : ObservableBaseControl<JComment> {

        /// <summary>
        /// Holds every visual of the row. It is created in BuildBody, and UpdateLoadMoreButton
        /// later adds or removes the load-more button from its Children.
        /// </summary>
        protected Grid root;

        private StackPanel panUserName;
        private TextBlock tbkUserName;
        private Image imgVerified;
        private StaticEmotionRichTextBox tbkWeibo;
        private TextBlock tbkReteet;
        private TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        private Image imgWeibo;
        private Button btnLoadMore;
        private StaticEmotionRichTextBox tbkReplyComment;
        /// <summary>
        /// One-shot flag set by the name tap and the load-more gesture. root_Tap clears it and
        /// returns without opening the comment.
        /// </summary>
        private bool isButtonClicked = false;
        private Border bdRetweet;
        private ContextMenu menu;
        private MenuItem miDelete;
        private MenuItem miReport;
        /// <summary>
        /// True between the context menu's Loaded and Unloaded events, so an avatar gesture that
        /// ends while the menu is showing does not open the profile.
        /// </summary>
        private bool isMenuDisplayed = false;

        /// <summary>
        /// Re-read on every access from the current page's DataContext. The "as" cast gives null
        /// when that page's view model is not a CommentsViewModel, and the direct casts throw if
        /// the root visual is not a Frame hosting a PhoneApplicationPage.
        /// </summary>
        public CommentsViewModel Vm {
            get {                
                return ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as CommentsViewModel;
            }
        }

        public MentionViewModel MentionVm {
            get {
                return ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as MentionViewModel;
            }
        }

        /// <summary>
        /// Chooses which view model the load-more button binds to and commands. The binding source
        /// is fixed when the button is first created.
        /// </summary>
        public bool IsMentionComment { get; set; }

        /// <summary>
        /// This subscription is removed again on Unloaded and re-added on Loaded.
        /// </summary>
        public CommentItem() {
            ViewModelLocator.Instance.SettingVM.PropertyChanged += SettingVM_PropertyChanged;
        }

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e) {
            // Removing before adding keeps the handler attached once, even after the constructor
            // or an earlier Loaded has already added it. Removing an unattached handler does
            // nothing.
            ViewModelLocator.Instance.SettingVM.PropertyChanged -= SettingVM_PropertyChanged;
            ViewModelLocator.Instance.SettingVM.PropertyChanged += SettingVM_PropertyChanged;
            // Sizes may have changed while the item was unloaded and unsubscribed.
            SettingVM_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("FontSize"));
            SettingVM_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("RetweetFontSize"));
            // Unloaded detached the comment listener, so it is re-attached here. The button is
            // then resynced in case IsMore changed while the row was off the tree.
            if (Data != null) {
                Data.PropertyChanged -= newValue_PropertyChanged;
                Data.PropertyChanged += newValue_PropertyChanged;
                UpdateLoadMoreButton();
            }
        }

        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e) {
            // Closes an open menu so it does not stay on screen for a row that has left the visual
            // tree.
            if (menu != null && menu.IsOpen) {
                menu.IsOpen = false;
            }
            ViewModelLocator.Instance.SettingVM.PropertyChanged -= SettingVM_PropertyChanged;
            if (Data != null) {
                Data.PropertyChanged -= newValue_PropertyChanged;
            }
        }

        /// <summary>
        /// Only the two font-size properties are handled. The null checks cover events that arrive
        /// before BuildBody has created the text blocks.
        /// </summary>
        void SettingVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == "FontSize") {
                if (tbkWeibo != null) {
                    tbkWeibo.FontSize = ViewModelLocator.Instance.SettingVM.FontSize;
                }
            }else if (e.PropertyName == "RetweetFontSize") {
                if (tbkReteet != null) {
                    tbkReteet.FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize;
                }
            }
        }

        /// <summary>
        /// Row layout: 0 holds the name and reply icon, 1 the comment text, 2 the quoted reply or
        /// original status, 3 an image, 4 the time and source, and 5 the load-more button. Column 1
        /// takes all remaining width.
        /// </summary>
        protected override void BuildBody(Canvas header) {
            root = new Grid {
                Margin = new Thickness { Top = 10, Right = 5 },
                Background = Constants.TransparentBG,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top
            };

            // add six rows
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            // add two columns
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            #region 添加响应命令
            root.Tap += root_Tap;
            #endregion

            // When avatars are off, the header canvas is never added and the row shifts its
            // margins instead.
            if (!IsNoImage) {
                //添加头像
                Canvas gdProfile = header;
                gdProfile.Margin = new Thickness(12, 12, 10, 0);
                // The avatar reacts to ManipulationCompleted rather than Tap;
                // gdProfile_ManipulationCompleted filters out drags.
                gdProfile.ManipulationCompleted += gdProfile_ManipulationCompleted;
                // Spans rows 0 to 4, leaving row 5 to the load-more button.
                Grid.SetRowSpan(gdProfile, 5);
                root.Children.Add(gdProfile);
            }
            else {
                root.Margin=new Thickness(0, 10, 5, 0);
            }
            

            // 昵称
            panUserName = new StackPanel {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 7, 0, 0)
            };
            // MaxWidth 180 with WordEllipsis cuts long names short so they leave room for the
            // verified badge beside them.
            tbkUserName = new TextBlock {
                FontSize = 24,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground
            };
            tbkUserName.Tap += tbkUserName_Tap;
            panUserName.Children.Add(tbkUserName);
            // 会员标识
            imgVerified = new Image();
            panUserName.Children.Add(imgVerified);

            // 回复按钮
            var imgComment = new Image {
                Stretch = Stretch.None,
                Source = ResourceConstants.ReplyCommentPath,
                Margin = new Thickness(0, 0, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Right,
                CacheMode = new BitmapCache()
            };
            // Marks the tap handled so the row does not also open the comment.
            imgComment.Tap += imgComment_Tap;
            Grid.SetColumn(imgComment, 1);
            Grid.SetColumn(panUserName, 1);

            // The reply icon shares row 0, column 1 with the name panel and sits at its right edge
            // because of its alignment.
            root.Children.Add(imgComment);
            root.Children.Add(panUserName);

            // Must run after root exists and before the IsNoImage block below, which sets a margin
            // on bdRetweet.
            BuildReplyPanel();

            StackPanel panSourceTime = new StackPanel {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness { Bottom = 7, Top = 5 }
            };
            Grid.SetRow(panSourceTime, 4);
            Grid.SetColumn(panSourceTime, 1);
            root.Children.Add(panSourceTime);
            tbkCreatedTime = new TextBlock {
                FontSize = 14
            };
            panSourceTime.Children.Add(tbkCreatedTime);

            tbkSource = new TextBlock {
                Margin = new Thickness { Left = 10 },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground
            };
            panSourceTime.Children.Add(tbkSource);

            tbkWeibo = new StaticEmotionRichTextBox {
                Foreground = Common.ResourceConstants.DisplayNameForeground,
                TextBlockStyle = CyneRel.Common.ResourceConstants.S_RichForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                FontSize = 20,
                HyperLinkForeground = (SolidColorBrush)Application.Current.Resources["S_HyperLinkForeground"]
            };
            // 自动换行
            tbkWeibo.TextWrapping = TextWrapping.Wrap;
            Grid.SetColumn(tbkWeibo, 1);
            root.Children.Add(tbkWeibo);
            // 设置字体大小.
            tbkWeibo.FontSize = CyneRel.ViewModelLocator.Instance.SettingVM.FontSize;
            
            Grid.SetRow(tbkWeibo, 1);

            imgWeibo = new Image {
                MaxHeight = 200
            };
            Grid.SetRow(imgWeibo, 3);
            Grid.SetColumn(imgWeibo, 1);
            root.Children.Add(imgWeibo);

            // Attaches the menu to root and creates miDelete and miReport, which UpdateData then
            // reads. It therefore has to run after root is built.
            this.SetupMenu();

            // With no avatar column, a 12-pixel left margin keeps the text away from the screen
            // edge.
            if (IsNoImage) {
                Thickness margin = new Thickness(12, 0, 0, 0);
                panUserName.Margin = new Thickness(12, 7, 0, 0);
                bdRetweet.Margin = margin;
                tbkCreatedTime.Margin = margin;
                tbkWeibo.Margin = margin;
            }
            this.Content = root;
        }

       
        /// <summary>
        /// If a name tap or load-more gesture just set the flag, this tap is consumed once and the
        /// flag is cleared. Otherwise the comment is opened.
        /// </summary>
        void root_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            if (isButtonClicked) {
                isButtonClicked = false;
                return;
            }
            ViewModelLocator.Instance.MainUserPageVM.ViewCommentCommand.Execute(Data);
            e.Handled = true;
        }

        /// <summary>
        /// Opens the author's profile and sets the one-shot flag that the next root_Tap consumes.
        /// </summary>
        void tbkUserName_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
            e.Handled = true;
            isButtonClicked = true;
        }

        void imgComment_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            // Tap fires only when a touch ends without turning into a scroll; handled, it does not reach root_Tap.
            ViewModelLocator.Instance.MainUserPageVM.ReplyCommentCommand.Execute(Data);
            e.Handled = true;
        }

        /// <summary>
        /// Builds an 80-pixel-high button in row 5 that spans both columns. Its label is bound to
        /// CommentLoadMoreTitle on whichever view model IsMentionComment selects.
        /// </summary>
        Button createButtonMore() {
            Button btnMore = new Button {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };
            btnMore.ManipulationCompleted += button_ManipulationCompleted;
            Binding bindingLoadMoreTitle = new Binding("CommentLoadMoreTitle");
            if (IsMentionComment) {
                bindingLoadMoreTitle.Source = MentionVm;
            }
            else {
                bindingLoadMoreTitle.Source = Vm;
            }
            btnMore.SetBinding(Button.ContentProperty, bindingLoadMoreTitle);
            Grid.SetRow(btnMore, 5);
            Grid.SetColumnSpan(btnMore, 2);
            btnMore.SetCommand(LoadMoreCommand);
            return btnMore;
        }

        /// <summary>
        /// Sets the one-shot flag so the row tap after this gesture does not open the comment. It
        /// then asks the matching view model for more items.
        /// </summary>
        void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            isButtonClicked = true;
            if (IsMentionComment) {
                MentionVm.GetMoreCommand.Execute(null);
            }else {
                Vm.GetMoreCommand.Execute(null);
            }
        }

        /// <summary>
        /// Creates both text boxes but initially puts only tbkReteet into the border. UpdateData
        /// later swaps the border's child between tbkReplyComment and tbkReteet.
        /// </summary>
        void BuildReplyPanel() {
            tbkReteet = new TextBlock {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness(5, 0, 0, 10)
            };
            tbkReplyComment = new StaticEmotionRichTextBox {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextBlockStyle = (SolidColorBrush)Application.Current.Resources["S_RichRepostForeground"],
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                FontSize = 20,
                IsRetweet = true,
                Margin = new Thickness(5, 0, 0, 10),
                HyperLinkForeground = (SolidColorBrush)Application.Current.Resources["S_HyperLinkForeground"]
            };

            bdRetweet = new Border {
                VerticalAlignment = VerticalAlignment.Top,
                BorderBrush = ResourceConstants.S_Retweet_Border,
            };

            // The listed themes get a boxed quote with a small arrow image stacked above it,
            // inside a StackPanel in row 2. Every other theme gets a 4-pixel left bar on the
            // border placed directly in row 2.
            switch (ThemeHelper.GetCurrentTheme()) {
                case ThemeType.AdvancedDark:
                case ThemeType.SkyBlue:
                case ThemeType.Coffee:
                case ThemeType.GrassGreen:
                case ThemeType.Pink:
                    var panel = new StackPanel {
                        Margin = new Thickness(0, 8, 8, 8)
                    };
                    Grid.SetRow(panel, 2);
                    bdRetweet.BorderThickness = new Thickness(1);
                    bdRetweet.Background = ResourceConstants.S_retweetBG;
                    tbkReteet.Margin = new Thickness(15, 15, 8, 8);
                    bdRetweet.Child = tbkReteet;
                    var arrow = new Image {
                        Height = 8,
                        Margin = new Thickness { Left = 18, Bottom = -1 },
                        Stretch = Stretch.None,
                        VerticalAlignment = VerticalAlignment.Top,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Source = new BitmapImage(new Uri("\\Skins\\Image\\AdvancedDark\\QuoteArrow.png",UriKind.Relative))
                    };
                    // Z-index 1 draws the arrow over the border. Its -1 bottom margin overlaps the
                    // border by one pixel so the two look joined.
                    Canvas.SetZIndex(arrow, 1);
                    panel.Children.Add(arrow);
                    panel.Children.Add(bdRetweet);
                    Grid.SetColumn(panel, 1);
                    root.Children.Add(panel);
                    break;
                default:
                    bdRetweet.BorderThickness = new Thickness(4, 0, 0, 0);
                    bdRetweet.Margin = new Thickness { Top = 5, Bottom = 0, Left = 5 };
                    Grid.SetRow(bdRetweet, 2);
                    bdRetweet.Child = tbkReteet;
                    Grid.SetColumn(bdRetweet, 1);
                    root.Children.Add(bdRetweet);
                    break;
            }
        }

        /// <summary>
        /// newValue is dereferenced without a check, so it must be non-null. The listener moves
        /// from the old comment to the new one so an earlier item's changes no longer reach this
        /// row.
        /// </summary>
        protected override void UpdateData(JComment oldValue, JComment newValue) {
            if (oldValue != null) {
                oldValue.PropertyChanged -= newValue_PropertyChanged;
            }
            newValue.PropertyChanged += newValue_PropertyChanged;

            miDelete.Visibility = Visibility.Visible;
            miReport.Visibility = Visibility.Collapsed;
            if (Data.User == null) {
                Logger.Fatal("the data user is null");
            }
            // Because && binds tighter than ||, this reads as: Vm is null, or tab 0 holds a status
            // whose author id is set and differs from the current user. For example, on tab 0 with
            // status author "A" and current user "B", Delete is hidden.
            if (Vm == null || Vm.SelectIndex == 0 && ! string.IsNullOrEmpty(Data.Status.User.Id) && ! Data.Status.User.Id.Equals(UserAccount.CurrentUser.User.Id)) {
                miDelete.Visibility = Visibility.Collapsed;
            }
            if (Vm != null && Vm.SelectIndex == 0) {
                miReport.Visibility = Visibility.Visible;
            }
            // Report is shown on tab 0 of the comments page and on tab 1 of the mentions page.
            if (MentionVm != null && MentionVm.SelectIndex == 1) {
                miReport.Visibility = Visibility.Visible;
            }
            tbkUserName.Text = Data.User.ShowName;
            tbkWeibo.Comment = Data;
            // A reply shows the quoted comment in the border. Otherwise the original status is
            // rendered as repost text and capped at 60 pixels high.
            if (Data.RelyComment != null) {
                tbkReplyComment.Comment = Data.RelyComment;
                bdRetweet.Child = tbkReplyComment;
            }else {
                Style tbkReplyStyle = ResourceConstants.S_tbkForRepost;
                SolidColorBrush brush = ResourceConstants.S_ScreenNameForeground;
                RepostTextblock.ConvertToRepost(tbkReteet, Data.Status, brush, tbkReplyStyle);
                tbkReteet.MaxHeight = 60;
                bdRetweet.Child = tbkReteet;
            }
            // The source line is written only when Source is non-empty, and it shows the From
            // value, not Source itself.
            if (!string.IsNullOrEmpty(Data.Source)) {
                tbkSource.Text = Data.From;
            }
            #region display verified avatars
            // Badge precedence is personal, then enterprise, then DaRen. Unverified users get no
            // badge.
            if (Data.User.IsIdentityVerified) {
                imgVerified.Visibility = Visibility.Visible;
                if (Data.User.IsPersonnalVerified) {
                    imgVerified.Source = ResourceConstants.VipImage;
                }
                else if (Data.User.IsEnterpriseVerified){
                    imgVerified.Source = ResourceConstants.EnterpriseVipImage;
                }else if (Data.User.IsDaRen) {
                    imgVerified.Source = ResourceConstants.DaRenImage;
                }
            }else {
                imgVerified.Visibility = Visibility.Collapsed;
            }
            #endregion
            UpdateNewFlag();
            tbkCreatedTime.Text = Data.DisplayCreatedAt;

            UpdateLoadMoreButton();
            #region update profile image
            // An image that is not yet loaded only has its URL handed to the base class. The
            // fade-in storyboard runs only when the image is already available.
            if (!IsNoImage) {
                if (!Data.User.IsImageLoaded) {
                    ProfileImageUrl = Data.User.ProfileImageUrl;
                }
                ProfileImage.Source = Data.User.ImageSource;
                if (Data.User.IsImageLoaded) {
                    ProfileImgStoryboard.Begin();
                }
            }
            #endregion
        }

        /// <summary>
        /// Colours the timestamp to mark whether the comment is new or old.
        /// </summary>
        private void UpdateNewFlag() {

            if (Data.IsNewFlag) {
                this.tbkCreatedTime.Foreground = ResourceConstants.newColor;
            } else {
                tbkCreatedTime.Foreground = ResourceConstants.oldColor;
            }
        }

        /// <summary>
        /// Only IsMore, IsNewFlag and DisplayCreatedAt are handled; other property changes are
        /// ignored.
        /// </summary>
        void newValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {

            if(e.PropertyName == "IsMore") {
                UpdateLoadMoreButton();
            } else if (e.PropertyName.Equals("IsNewFlag")) {
                UpdateNewFlag();
            }else if (e.PropertyName.Equals("DisplayCreatedAt")) {
                tbkCreatedTime.Text = Data.DisplayCreatedAt;
            }
        }

        /// <summary>
        /// The button is created lazily once. If it is already in root it is removed and re-added,
        /// so Children never holds it twice and it ends up last. When IsMore is false it is removed
        /// if present.
        /// </summary>
        private void UpdateLoadMoreButton() {
            if (Data.IsMore) {
                if (btnLoadMore == null) {
                    btnLoadMore = createButtonMore();
                }else if(root.Children.Contains(btnLoadMore)) {
                    root.Children.Remove(btnLoadMore);
                }
                root.Children.Add(btnLoadMore);
            } else {
               if ( (btnLoadMore != null) && root.Children.Contains(btnLoadMore)) {
                   root.Children.Remove(btnLoadMore);
               }
            }
        }

        /// <summary>
        /// Menu order is Delete, Copy, Report. The menu is stored in the menu field so Unloaded can
        /// close it.
        /// </summary>
        protected virtual void SetupMenu() {
            var cm = new ContextMenu();
            cm.Loaded += contextMenu_Loaded;
            cm.Unloaded += contextMenu_Unloaded;
            cm.Style = (Style)Application.Current.Resources["S_ContextMenu"];
            Style menuItemStyle = (Style)Application.Current.Resources["S_ContextMenuItem"];
            this.miDelete = new MenuItem { Style = menuItemStyle, Header = Languages.TalnenexLanguages.Delete };
            miDelete.Click += miDelete_Click;
            var miCopy = new MenuItem { Style = menuItemStyle, Header = Languages.TalnenexLanguages.Copy };
            miCopy.Click += miCopy_Click;
            this.miReport = new MenuItem { Style = menuItemStyle, Header = Languages.TalnenexLanguages.ReportSpam };
            miReport.Click += miReport_Click;

            cm.Items.Add(miDelete);
            cm.Items.Add(miCopy);
            cm.Items.Add(miReport);
            ContextMenuService.SetContextMenu(root, cm);

            this.menu = cm;
        }

        void miReport_Click(object sender, RoutedEventArgs e) {
            // Reports the bound comment through the main page view model's command.
            ViewModelLocator.Instance.MainUserPageVM.ReportSpamCommand.Excute(Data);
        }

        void miCopy_Click(object sender, RoutedEventArgs e) {
            ViewModelLocator.Instance.MainUserPageVM.CopyCommentCommand.Execute(Data);
        }

        void miDelete_Click(object sender, RoutedEventArgs e) {
            // Uses the page's CommentsViewModel, which Vm reads at click time.
            Vm.DeleteCommentCommand.Execute(Data);
        }

        void contextMenu_Unloaded(object sender, RoutedEventArgs e) {
            isMenuDisplayed = false;
        }

        void contextMenu_Loaded(object sender, RoutedEventArgs e) {
            isMenuDisplayed = true;
        }
        
        #region 重载父类方法
        /// <summary>
        /// 是否下载完成
        /// </summary>
        protected override bool IsProfileImageDownloaded() {
            // Reports whether the author's avatar is already cached on the user object.
            return Data.User.IsImageLoaded;
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        protected override void LoadProfileImage() {
            // Nothing is queued without avatars or when the image is already loaded. The download
            // task is keyed by the user id.
            if (IsNoImage || Data.User.IsImageLoaded) return;
            // add to queue and download
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask {
                id = Data.User.Id,
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.BMIDDLE,
                loadCompleted = (id, url, image, stream) => { 
                    // The result is dropped while the list scrolls, or when the image is null or
                    // not a BitmapImage. It is also dropped when the id no longer matches
                    // Data.User.Id because the row now shows another user.
                    if (!IsScrolling) {
                        if (image != null && !string.IsNullOrEmpty(id) && id.Equals(Data.User.Id)) {
                            Data.User.SetProfileImageSource(image as BitmapImage);
                            ProfileImage.Source = Data.User.ImageSource;//设置图片.
                            ProfileImgStoryboard.Begin();
                        }
                    }
                }
            });
        }
        #endregion
        
        /// <summary>
        /// Opens the profile only when no menu is showing and the gesture moved less than 10 pixels
        /// on both axes. For example, a translation of X=4, Y=12 is treated as a drag and ignored.
        /// </summary>
        void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            if (!isMenuDisplayed) {
                Point op = e.TotalManipulation.Translation;
                if (Math.Abs(op.X) < 10) {
                    if (Math.Abs(e.TotalManipulation.Translation.Y) < 10) {
                        ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
                    }
                }
            }
        }
    }
}
