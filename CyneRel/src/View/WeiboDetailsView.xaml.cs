/*
 * Code-behind for a phone page that shows one status, with its comments and reposts in a pivot.
 * The view model is created lazily from the root frame's current URI, and every binding reads from
 * it. Arriving by navigation sets a flag. The next layout pass then rebuilds the application bar,
 * registers messenger handlers for the favorite state, shows or hides the retweet pivot items and
 * the delete menu, and marks the page loaded. The Loaded event fills the header fields and builds
 * the retweet panel. A "PlayMusic" message runs storyboards that slide the title and count panels,
 * and the back key unregisters the three message handlers before going back through the view
 * model's navigation service.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using ImageTools.Controls;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.ViewModel;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using Languages;

namespace CyneRel.View
{
    public partial class WeiboDetailsView
    {

        #region fields
        /// <summary>
        /// Set by OnNavigatedTo and cleared by the layout handler once a status is available; while
        /// it is true, every layout pass runs the app bar setup again.
        /// </summary>
        private bool isNavigated = false;
        /// <summary>
        /// Destination URI recorded when leaving this page; OnNavigatedTo checks it on return to
        /// decide whether to reload the counts.
        /// </summary>
        private string _lastNavigatedToUri;
        /// <summary>
        /// Application bar controls; InitAppBar replaces all of them with new instances each time
        /// it runs, so later handlers such as UpdateFavoriteAppbar act on the latest bar.
        /// </summary>
        private Microsoft.Phone.Shell.ApplicationBarIconButton _refreshButton;
        private Microsoft.Phone.Shell.ApplicationBarIconButton _replyButton;
        private Microsoft.Phone.Shell.ApplicationBarIconButton _repostButton;
        private Microsoft.Phone.Shell.ApplicationBarIconButton _favoriteButton;
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _SMSShareMenu;
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _EmailShareMenu;
        /// <summary>
        /// InitAppBar creates this item but does not add it; the layout handler adds it only when
        /// the status author matches the current user.
        /// </summary>
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _deleteStatusMenu;
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _copyStatusMenu;
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _repostToDirectMessage;
        private Microsoft.Phone.Shell.ApplicationBarMenuItem _reportSpamMenu;
        #endregion

        #region constructor
        /// <summary>
        /// Only wires events here; no status data is read until Loaded and the first layout pass
        /// after navigation.
        /// </summary>
        public WeiboDetailsView()
        {
            Utils.Logger.Info("WeiboDetailsView Construct start");
            InitializeComponent();
            Utils.Logger.Info("WeiboDetailsView Construct end");
            this.pivotParent.LoadedPivotItem += pivotParent_LoadedPivotItem;
            this.Loaded += WeiboDetailsView_Loaded;
            this.OrientationChanged += WeiboDetailsView_OrientationChanged;
            // LayoutUpdated fires often; the handler does nothing until isNavigated is set, and it
            // detaches itself once it has handled a selected status.
            this.LayoutUpdated += WeiboDetailsView_LayoutUpdated;
        }
        #endregion

        #region properties
        /// <summary>
        /// Lazily builds the view model the first time it is read, wrapping the app's root frame in
        /// a navigation service and passing the frame's current source URI as a string, so the view
        /// model starts from the URI the page was opened with. Later reads return the same
        /// DataContext.
        /// </summary>
        public WeiboDetailsViewModel VM
        {
            get
            {
                if (this.DataContext == null)
                {
                    var app = Application.Current as App;
                    var rootFrame = app.RootFrame;
                    this.DataContext = new WeiboDetailsViewModel(new ApplicationFrameNavigationService(rootFrame), rootFrame.CurrentSource.ToString());
                }
                return this.DataContext as WeiboDetailsViewModel;
            }
        }

        #endregion

        #region methods
        #region UI相关
        /// <summary>
        /// 生成转发框
        /// </summary>
        private void BuildRetweetPanel()
        {
            // Builds the retweeted status block: a Border around a vertical panel holding an
            // optional rumour banner, the retweet text, an optional picture with a loading
            // overlay, an optional map and a row of forward and comment counts. It reads
            // RetweetedStatus from VM.SelectStatus, so it must only run when that is non-null, as
            // SetPageValue checks.
            var retweetItem = VM.SelectStatus.RetweetedStatus;
            // Rich text block for the retweet; setting Status hands it the whole retweeted status,
            // and its taps go to the main user page's entity command.
            var username = new WeiboTextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize,
                TextWrapping = TextWrapping.Wrap,
                ScreenNameStyle = Application.Current.Resources["S_ScreenNameForeground"] as SolidColorBrush,
                IsRetweet = true,
                TextBlockStyle = Application.Current.Resources["S_RichRepostForeground"] as SolidColorBrush,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                Status = retweetItem
            };
            // The border's thickness, background and margin are left unset here and are filled in
            // by the theme switch at the end.
            Border bd = new Border();
            bd.VerticalAlignment = VerticalAlignment.Top;
            bd.BorderBrush = ResourceConstants.S_Retweet_Border;
            bd.MaxHeight = 2048; // 限制容器高度
            StackPanel namepanel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(14, 10, 10, 10)
            };
            bd.Child = namepanel;
            // The retweet's rumour banner goes first in the panel, above its text, with its own
            // margin.
            if (retweetItem.IsRumour)
            {
                StackPanel rumourSp = CommonListItemHelper.CreateRumourPanel();
                rumourSp.Margin = new Thickness(0, 15, 8, 10);
                namepanel.Children.Add(rumourSp);
            }
            // The order of Children.Add sets the vertical order: rumour banner, text, picture,
            // map, then counts.
            namepanel.Children.Add(username);
            if(retweetItem.IsHavePic)
            {
                // The Grid stacks the picture, the progress bar and the percentage text in one
                // cell, so the loading indicators sit over the image area.
                Grid imgContent = new Grid();
                // VM.IsRetweetGifImgVisible chooses between a plain Image bound to ImageSource and
                // an AnimatedImage bound to GifImageSource through ImageConverter. Either way, a
                // tap opens the large retweet image view. The flag is read once, so the choice is
                // fixed when the panel is built.
                if (!VM.IsRetweetGifImgVisible)
                {
                    Image imgRe = new Image
                    {
                        CacheMode = new BitmapCache(),
                        Margin = new Thickness(0, 6, 0, 0),
                        MaxHeight = 1800
                    };
                    imgRe.Tap += (obj, arg) =>
                    {
                        VM.ViewBigImageRetweetedCommand.Execute(null);
                    };
                    imgContent.Children.Add(imgRe);
                    // The binding's Source is VM rather than the DataContext, so the image follows
                    // the view model's change notifications for ImageSource.
                    imgRe.SetBinding(Image.SourceProperty, new Binding("ImageSource") { Source = VM });
                }
                else
                {
                    AnimatedImage gifRe = new AnimatedImage
                    {
                        CacheMode = new BitmapCache(),
                        Margin = new Thickness(0, 6, 0, 0),
                        MaxHeight = 1800
                    };
                    gifRe.Tap += (obj, arg) =>
                    {
                        VM.ViewBigImageRetweetedCommand.Execute(null);
                    };
                    imgContent.Children.Add(gifRe);
                    gifRe.SetBinding(AnimatedImage.SourceProperty, new Binding("GifImageSource") { Source = VM, Converter = new ImageConverter() });
                }
                // Loading bar styled from application resources; it only shows activity while its
                // IsIndeterminate binding is true.
                var retweetImgLoadingBar = new Microsoft.Phone.Controls.PerformanceProgressBar
                {
                    Height = 20,
                    Style = Application.Current.Resources["S_ImageProgress"] as Style,
                    Foreground = (Application.Current.Resources["S_AppTitleTextBoxColor"] as SolidColorBrush)
                };
                // The bar runs while VM.IsDownLoadingImage is true, and the text added next shows
                // VM.DownloadedImageRate.
                retweetImgLoadingBar.SetBinding(PerformanceProgressBar.IsIndeterminateProperty, new Binding("IsDownLoadingImage") { Source = VM });
                imgContent.Children.Add(retweetImgLoadingBar);
                TextBlock retweetImgLoadingRate = new TextBlock
                {
                    Style = Application.Current.Resources["S_tbkRichText"] as Style,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontSize = 20
                };
                retweetImgLoadingRate.SetBinding(TextBlock.TextProperty, new Binding("DownloadedImageRate") { Source = VM });
                imgContent.Children.Add(retweetImgLoadingRate);
                namepanel.Children.Add(imgContent);
            }
            {
                {
                    // The map image is only added for a retweet that has a location; its source
                    // comes from VM.ImgMapSource, and a tap runs ViewMapCommand.
                    if (retweetItem.IsHasLocation)
                    {
                        Image retweetMap = new Image();
                        retweetMap.Tap += (obj, arg) =>
                        {
                            VM.ViewMapCommand.Execute(null);
                        };
                        retweetMap.SetBinding(Image.SourceProperty, new Binding("ImgMapSource") { Source = VM });
                        namepanel.Children.Add(retweetMap);
                    }
                    {
                        // Counts row: an icon and number for forwards, then for comments, each
                        // shown or hidden by CountToVisibleConverter from the retweet's own
                        // counts, not the main status's.
                        StackPanel spTransNum = new StackPanel
                        {
                            Orientation = System.Windows.Controls.Orientation.Horizontal,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Margin = new Thickness(0, 6, 10, 0)
                        };

                        Image imgre = new Image
                        {
                            VerticalAlignment = VerticalAlignment.Center,
                            Stretch = Stretch.None,
                            Source = Application.Current.Resources["S_StatusRepost"] as ImageSource
                        };
                        // The same FowardCount converter binding drives the visibility of both the
                        // icon and the number, so they appear or disappear together.
                        imgre.SetBinding(Image.VisibilityProperty, new Binding("FowardCount") { Source = retweetItem, Converter = new CyneRel.Converter.CountToVisibleConverter() });

                        // One resource brush colours both count numbers.
                        var textForegroundColor = Application.Current.Resources["S_WeiboDetailsNumberColor"] as SolidColorBrush;
                        {
                            var tbkre = new TextBlock
                            {
                                VerticalAlignment = VerticalAlignment.Center,
                                FontSize = 14,
                                Foreground = textForegroundColor
                            };
                            tbkre.SetBinding(TextBlock.VisibilityProperty, new Binding("FowardCount") { Source = retweetItem, Converter = new CyneRel.Converter.CountToVisibleConverter() });
                            tbkre.SetBinding(TextBlock.TextProperty, new Binding("FowardCount") { Source = retweetItem });
                            Image imgcm = new Image
                            {
                                VerticalAlignment = VerticalAlignment.Center,
                                Stretch = Stretch.None,
                                Source = Application.Current.Resources["S_StatusComment"] as ImageSource
                            };
                            imgcm.SetBinding(Image.VisibilityProperty, new Binding("CommentCount") { Source = retweetItem, Converter = new CyneRel.Converter.CountToVisibleConverter() });
                            TextBlock tbkcm = new TextBlock
                            {
                                VerticalAlignment = VerticalAlignment.Center,
                                FontSize = 14,
                                Foreground = textForegroundColor
                            };
                            tbkcm.SetBinding(TextBlock.VisibilityProperty, new Binding("CommentCount") { Source = retweetItem, Converter = new CyneRel.Converter.CountToVisibleConverter() });
                            tbkcm.SetBinding(TextBlock.TextProperty, new Binding("CommentCount") { Source = retweetItem });
                            spTransNum.Children.Add(imgre);
                            spTransNum.Children.Add(tbkre);
                            spTransNum.Children.Add(imgcm);
                            spTransNum.Children.Add(tbkcm);
                            namepanel.Children.Add(spTransNum);
                            // Small quote-arrow image anchored at the top left; it is only placed
                            // on the page in the themed branch below.
                            Image img = new Image()
                            {
                                Height = 8,
                                Margin = new Thickness() { Left = 18, Bottom = -1 },
                                Stretch = Stretch.None,
                                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                                CacheMode = new BitmapCache(),
                                Source = new BitmapImage() { UriSource = new Uri("\\Skins\\Image\\AdvancedDark\\QuoteArrow.png", UriKind.Relative) }
                            };
                            // The theme picks the layout. The five listed themes get a 1-pixel
                            // bordered box with a background, wrapped in a Grid that overlays the
                            // arrow on it. Any other theme gets a 4-pixel left bar and no arrow.
                            // Either element goes into weiboPanel at row 8, spanning three
                            // columns.
                            var theme = ThemeHelper.GetCurrentTheme();
                            switch (theme)
                            {
                                case ThemeType.AdvancedDark:
                                case ThemeType.SkyBlue:
                                case ThemeType.Coffee:
                                case ThemeType.GrassGreen:
                                case ThemeType.Pink:
                                    {
                                        var g = new Grid
                                        {
                                            Margin = new Thickness(0, 0, 8, 8)
                                        };
                                        bd.BorderThickness = new Thickness(1);
                                        bd.Background= ResourceConstants.S_retweetBG;
                                        bd.Margin = new Thickness(0, 7, 0, 0);
                                        g.Children.Add(bd);
                                        g.Children.Add(img);
                                        Grid.SetColumnSpan(g, 3);
                                        Grid.SetRow(g, 8);
                                        weiboPanel.Children.Add(g);
                                    }
                                    break;
                                default:
                                    // The Thickness initializer leaves Left and Right at 0, giving
                                    // 8 above and 7 below.
                                    bd.Margin = new Thickness { Top = 8, Bottom = 7 };
                                    bd.BorderThickness = new Thickness(4, 0, 0, 0);
                                    Grid.SetColumnSpan(bd, 3);
                                    Grid.SetRow(bd, 8);
                                    weiboPanel.Children.Add(bd);
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 更新收藏按钮
        /// </summary>
        /// <param name="isFavorite"></param>

        private void UpdateFavoriteAppbar(bool isFavorite)
        {
            // The null check covers the time before InitAppBar has created the button; a Favorite
            // message arriving then is ignored.
            if (this._favoriteButton != null)
            {
                // false shows the add icon and the Favorite text; true shows the cancel icon and
                // the CancelFavorite text.
                if (!isFavorite)
                {
                    this._favoriteButton.IconUri = new Uri("/Skins/Image/Common/appbar_AddFavorite.png", UriKind.Relative);
                    this._favoriteButton.Text = TalnenexLanguages.Favorite;
                }
                else
                {
                    this._favoriteButton.IconUri = new Uri("/Skins/Image/Common/appbar_CancelFavorite.png", UriKind.Relative);
                    this._favoriteButton.Text = TalnenexLanguages.CancelFavorite;
                }
            }
        }
        /// <summary>
        /// 设置页的值
        /// </summary>
        private void SetPageValue()
        {
            // Fills the header of the details pivot from VM.SelectStatus and binds its counts;
            // returns with nothing changed when no status is selected.
            var status = VM.SelectStatus;
            if (status == null)
            {
                return;
            }
            tbk_username.Text = status.User.ScreenName;
            wtb_detail.Status = status;
            // The VIP badge is only switched on here; nothing in this method collapses it.
            if (status.User.IsIdentityVerified)
            {
                img_vip.Visibility = Visibility.Visible;
            }
            // One Binding describes visibility for both the icon and the text, so both follow the
            // forward count together. TextBlock.VisibilityProperty is the inherited UIElement
            // property, so it also applies to the image.
            Binding foward = new Binding("FowardCount") { Source = status, Converter = new CyneRel.Converter.CountToVisibleConverter() };
            img_foward.SetBinding(TextBlock.VisibilityProperty, foward);
            tbk_forward.SetBinding(TextBlock.VisibilityProperty, foward);
            Binding fowardValue = new Binding("FowardCount") { Source = status };
            tbk_forward.SetBinding(TextBlock.TextProperty, fowardValue);
            Binding Comment = new Binding("CommentCount") { Source = status, Converter = new CyneRel.Converter.CountToVisibleConverter() };
            img_comments.SetBinding(TextBlock.VisibilityProperty, Comment);
            tbk_comments.SetBinding(TextBlock.VisibilityProperty, Comment);
            Binding commentValue = new Binding("CommentCount") { Source = status };
            tbk_comments.SetBinding(TextBlock.TextProperty, commentValue);
            tbk_create_at.Text = status.DisplayCreateAt;
            tbk_from.Text = status.From;
            {
                // The retweet panel is built only when there is a retweet, which BuildRetweetPanel
                // relies on.
                if (status.RetweetedStatus != null)
                {
                    //retweeted_status转发内容
                    BuildRetweetPanel();
                }
            }
            // The main status's rumour banner goes at row 2 of weiboPanel, spanning three columns.
            if (status.IsRumour)
            {
                var rumourSp = CommonListItemHelper.CreateRumourPanel();
                Grid.SetColumnSpan(rumourSp, 3);
                Grid.SetRow(rumourSp, 2);
                rumourSp.Margin = new Thickness(0, 20, 0, 0);
                weiboPanel.Children.Add(rumourSp);
            }
        }
        #endregion
        #region Event
        /// <summary>
        /// Runs on every layout pass but acts only after navigation. It rebuilds the app bar, then
        /// registers the Favorite and WeiboDetail_IsFavoriteEnabled message handlers. If no status
        /// is selected yet, it returns with the handler still attached and isNavigated still true,
        /// so the next pass repeats these steps. Once a status exists, it detaches itself, clears
        /// the flag, adjusts the pivot items and the delete menu, and sets VM.IsPageLoaded.
        /// </summary>
        private void WeiboDetailsView_LayoutUpdated(object sender, EventArgs e)
        {
            if (isNavigated)
            {
                InitAppBar();//会产生pivot layoutupdate
                // Favorite messages carry the new state and switch the button's icon and text to
                // match.
                Messenger.Default.Register<bool>(this, "Favorite", (p) =>
                {
                    UpdateFavoriteAppbar(p);
                });   //注册收藏的消息
                // Turns the favorite button back on after _favoriteButton_Click disabled it, or
                // keeps it off, as the message value says.
                Messenger.Default.Register<bool>(this, "WeiboDetail_IsFavoriteEnabled", (p) =>
                {
                    if (this._favoriteButton != null)
                    {
                        this._favoriteButton.IsEnabled = p;
                    }

                });
                if (VM.SelectStatus == null)
                {
                    return;
                }
                this.LayoutUpdated -= WeiboDetailsView_LayoutUpdated;
                isNavigated = false;
                // The retweet and original-repost pivot items exist only for a status with a
                // retweet. The Contains checks keep the add and remove from duplicating an item or
                // removing an absent one.
                if (VM.SelectStatus.RetweetedStatus != null)
                {
                    if (!pivotParent.Items.Contains(pivotRetweetItem))
                    {
                        pivotParent.Items.Add(pivotRetweetItem);
                    }
                    if (!pivotParent.Items.Contains(pivotOriginRepostItem))
                    {
                        pivotParent.Items.Add(pivotOriginRepostItem);
                    }
                }
                else
                {
                    if(pivotParent.Items.Contains(pivotRetweetItem))
                    {
                        pivotParent.Items.Remove(pivotRetweetItem);
                    }
                    if (pivotParent.Items.Contains(pivotOriginRepostItem))
                    {
                        pivotParent.Items.Remove(pivotOriginRepostItem);
                    }
                }
                // The delete menu is offered only when the status author's id equals the signed-in
                // user's id. The Contains checks guard against adding it twice or removing one
                // that is not there.
                if (VM.SelectStatus.User.Id ==UserAccount.CurrentUser.User.Id)
                {
                    if (!this.ApplicationBar.MenuItems.Contains(this._deleteStatusMenu))
                    {
                        this.ApplicationBar.MenuItems.Add(this._deleteStatusMenu);
                    }
                }
                else
                {
                    if (this.ApplicationBar.MenuItems.Contains(this._deleteStatusMenu))
                    {
                        this.ApplicationBar.MenuItems.Remove(this._deleteStatusMenu);
                    }
                }
                // IsPageLoaded is set only on the pass that finds a status, after the pivot items
                // and menu are settled.
                VM.IsPageLoaded = true;
            }
        }

        /// <summary>
        /// Keeps VM.SelectIndex in step with the visible pivot item; the refresh button and the
        /// Loaded handler read it.
        /// </summary>
        private void pivotParent_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            VM.SelectIndex = this.pivotParent.SelectedIndex;
        }

        /// <summary>
        /// Landscape variants share one background and portrait variants another; any other
        /// orientation value leaves the background unchanged.
        /// </summary>
        private void WeiboDetailsView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeRight:
                case PageOrientation.LandscapeLeft:
                    this.LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    break;
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                case PageOrientation.Portrait:
                    this.LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
            }
        }

        /// <summary>
        /// Runs once because it detaches itself first. With a selected status, it fills the page,
        /// sets the favorite button from the status and restores the pivot to VM.SelectIndex. If
        /// the app bar does not exist yet, UpdateFavoriteAppbar does nothing.
        /// </summary>
        private void WeiboDetailsView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= WeiboDetailsView_Loaded;
            if (VM.SelectStatus == null)
            {
                return;
            }
            SetPageValue();
            UpdateFavoriteAppbar(VM.SelectStatus.Favorited);
            this.pivotParent.SelectedIndex = VM.SelectIndex;
        }

        /// <summary>
        /// Replaces the page's application bar with a new one holding four buttons (refresh,
        /// comment, repost, favorite) and menu items for email share, SMS share, copy and repost to
        /// direct message. Report spam is added only when a status is selected and its author is
        /// not the current user.
        /// </summary>
        private void InitAppBar()
        {
            this.ApplicationBar = new Microsoft.Phone.Shell.ApplicationBar();
            this._refreshButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_refresh.png", UriKind.Relative));
            this._refreshButton.Text = TalnenexLanguages.Refresh;
            this._refreshButton.Click += new System.EventHandler(this.appbar_btnRefresh_Click);
            this._replyButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_comment.png", UriKind.Relative));
            this._replyButton.Text = TalnenexLanguages.Comment;
            this._replyButton.Click += new System.EventHandler(this.appbar_btnCommentWeibo_Click);
            this._repostButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_repost.png", UriKind.Relative));
            this._repostButton.Text = TalnenexLanguages.Repost;
            this._repostButton.Click += new System.EventHandler(this._repostButton_Click);
            this._favoriteButton = new Microsoft.Phone.Shell.ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_AddFavorite.png", UriKind.Relative));
            this._favoriteButton.Text = TalnenexLanguages.Favorite;
            this._favoriteButton.Click += new System.EventHandler(this._favoriteButton_Click);
            this._EmailShareMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.EmailShare);
            this._EmailShareMenu.Click += new System.EventHandler(this._EmailShareMenu_Click);
            this._deleteStatusMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.DelTalnenex);
            this._deleteStatusMenu.Click += new System.EventHandler(this._deleteStatusMenu_Click);
            this._SMSShareMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.SMSShare);
            this._SMSShareMenu.Click += new System.EventHandler(this._SMSShareMenu_Click);
            this._copyStatusMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.Copy);
            this._copyStatusMenu.Click += new System.EventHandler(this._copyStatusMenu_Click);
            this._repostToDirectMessage = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.RepostToMessage);
            // The direct-message and spam items call the view model from lambdas rather than named
            // handlers.
            this._repostToDirectMessage.Click += (obj, arg) =>
            {
                VM.RepostToDirectMessageCommand.Execute(null);
            };
            this._reportSpamMenu = new Microsoft.Phone.Shell.ApplicationBarMenuItem(TalnenexLanguages.ReportSpam);
            this._reportSpamMenu.Click += (e1, e2) => {
                VM.ReportSpam();
            };
            this.ApplicationBar.Buttons.Add(this._refreshButton);
            this.ApplicationBar.Buttons.Add(this._replyButton);
            this.ApplicationBar.Buttons.Add(this._repostButton);
            this.ApplicationBar.Buttons.Add(this._favoriteButton);

            this.ApplicationBar.MenuItems.Add(this._EmailShareMenu);
            this.ApplicationBar.MenuItems.Add(this._SMSShareMenu);
            this.ApplicationBar.MenuItems.Add(this._copyStatusMenu);
            this.ApplicationBar.MenuItems.Add(this._repostToDirectMessage);
            if (VM.SelectStatus != null && VM.SelectStatus.User.Id != UserAccount.CurrentUser.Uid)
            {
                this.ApplicationBar.MenuItems.Add(this._reportSpamMenu);
            }
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        private void _copyStatusMenu_Click(object sender, EventArgs e)
        {
            VM.CopyStatusCommnad.Execute(null);
        }

        private void _SMSShareMenu_Click(object sender, EventArgs e)
        {
            VM.SMSShareCommand.Execute(null);
        }

        private void _EmailShareMenu_Click(object sender, EventArgs e)
        {
            VM.ShareEmailCommand.Execute(null);
        }

        /// <summary>
        /// The button stays disabled until a WeiboDetail_IsFavoriteEnabled message turns it back
        /// on, which blocks repeated taps while the request is pending.
        /// </summary>
        private void _favoriteButton_Click(object sender, EventArgs e)
        {
            this._favoriteButton.IsEnabled = false;
            VM.FavoriteCommand.Execute(null);
        }

        private void _deleteStatusMenu_Click(object sender, EventArgs e)
        {
            VM.DeleteCommand.Execute(null);
        }

        /// <summary>
        /// Repost and comment go through the main user page view model's commands, with the
        /// selected status as the parameter, not through this page's VM.
        /// </summary>
        private void _repostButton_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(this.VM.SelectStatus);
        }

        /// <summary>
        /// Before refreshing, the list on the current pivot is scrolled to the top: index 1 is
        /// lbxComment, 2 lbxRepost, 3 lbxOriginComment, 4 lbxOriginRepost, and index 0 or any other
        /// value scrolls nothing. For example, on pivot item 2 the repost list's ScrollViewer jumps
        /// to offset 0, then RefreshCommand runs.
        /// </summary>
        private void appbar_btnRefresh_Click(object sender, EventArgs e)
        {
            this._deleteStatusMenu.IsEnabled = true;//删除的时候会禁用，防止超时点击，但刷新的时候要取消禁用
            // Reads DataContext directly rather than through VM, so it relies on the view model
            // already having been created.
            WeiboDetailsViewModel vm = this.DataContext as WeiboDetailsViewModel;
            switch (vm.SelectIndex)
            {
                case 1:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(this.lbxComment).ScrollToVerticalOffset(0);
                    break;
                case 2:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(this.lbxRepost).ScrollToVerticalOffset(0);
                    break;
                case 3:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(this.lbxOriginComment).ScrollToVerticalOffset(0);
                    break;
                case 4:
                    FindVisualTreeHelper.FindChildOfType<ScrollViewer>(this.lbxOriginRepost).ScrollToVerticalOffset(0);
                    break;
            }
            vm.RefreshCommand.Execute(null);
        }

        private void appbar_btnCommentWeibo_Click(object sender, EventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CommentStatusCommand.Execute(this.VM.SelectStatus);
        }

        /// <summary>
        /// Each arrival registers the PlayMusic handler, refreshes the audio state and playback
        /// callback on the VM, and sets isNavigated so the next layout pass rebuilds the app bar.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Messenger.Default.Register<bool>(this, "PlayMusic", p =>
            { PlayMusic(p); });
            VM.SetAudioState();
            VM.SetPlayStateChangedDelegate();
            // When the last destination URI contains SendWeiboView, the forward and comment counts
            // for the selected status are reloaded on return.
            if (_lastNavigatedToUri != null && _lastNavigatedToUri.Contains("SendWeiboView"))
            {
                VM.LoadRepostAndCommentCount(VM.SelectStatus);
            }
            isNavigated = true;
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Records the destination URI; OnNavigatedTo compares against it on the next return.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            Utils.Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            _lastNavigatedToUri = e.Uri.ToString();
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// The default back action is always cancelled. When the frame can go back, the three
        /// message registrations are removed and navigation goes through the VM's navigation
        /// service; otherwise the key press does nothing further.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            e.Cancel = true;
            if (base.NavigationService.CanGoBack)
            {
                Messenger.Default.Unregister<bool>(this, "PlayMusic");
                Messenger.Default.Unregister<bool>(this, "Favorite");
                Messenger.Default.Unregister<bool>(this, "WeiboDetail_IsFavoriteEnabled");
                VM.NavigationService.GoBack();
            }
            Utils.Logger.Info("end");
        }

        /// <summary>
        /// Tapping the header opens the author's profile through the main user page command.
        /// </summary>
        private void Head_Tapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(VM.SelectStatus.User);
        }

        #region canvas动画
        /// <summary>
        /// Guard flags: isPlayBegin blocks a second play animation until Stop_Completed clears it,
        /// and isStopBegin blocks a second stop animation until Play_Completed clears it.
        /// </summary>
        private bool isPlayBegin = false;
        private bool isStopBegin = false;
        /// <summary>
        /// Play (true) runs only if no play animation has started and ContentSP is narrower than
        /// 200; CountSP slides 50 left in 500 ms, then Play_Completed expands the title. Stop
        /// (false) runs only if ContentSP is wider than 200 and no stop has started. A width of
        /// exactly 200, or a NaN width, matches neither branch.
        /// </summary>
        private void PlayMusic(bool play)
        {
            // Any exception from building or starting the storyboards is swallowed, leaving the
            // page as it is.
            try
            {
                if (play && !isPlayBegin && ContentSP.Width < 200)
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da = new DoubleAnimation();
                    da.Duration = TimeSpan.FromMilliseconds(500);
                    da.From = 0;
                    da.To = -50;
                    Storyboard.SetTarget(da, this.CountSP);
                    Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));
                    sb.Children.Add(da);
                    sb.Completed += Play_Completed;
                    sb.Begin();
                    this.isPlayBegin = true;
                }
                else if (play == false && ContentSP.Width > 200 && !isStopBegin)
                {
                    Storyboard sb = new Storyboard();
                    DoubleAnimation da = new DoubleAnimation();
                    da.Duration = TimeSpan.FromMilliseconds(1000);
                    da.From = 0;
                    // Animating from 0 to the negative of the title's rendered width moves it
                    // fully off to the left over one second.
                    da.To = -this.TitleSP.ActualWidth;
                    Storyboard.SetTarget(da, this.TitleSP);
                    Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));
                    sb.Children.Add(da);
                    DoubleAnimation box = new DoubleAnimation();
                    box.Duration = TimeSpan.FromMilliseconds(1000);
                    // By animates relative to the current Width: with TitleSP 240 wide, the box
                    // shrinks by 200, for example from 320 to 120, back under the 200 threshold.
                    box.By = -(TitleSP.ActualWidth -40);
                    Storyboard.SetTarget(box, this.ContentSP);
                    Storyboard.SetTargetProperty(box, new PropertyPath("Width"));
                    sb.Children.Add(box);
                    sb.Completed += Stop_Completed;
                    sb.Begin();
                    this.isStopBegin = true;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// After the stop animation, the title grid's margin returns to 0 and CountSP slides from
        /// -50 back to 0 over 500 ms; clearing isPlayBegin lets the next play message run.
        /// </summary>
        void Stop_Completed(object sender, EventArgs e)
        {
            try
            {
                this.TitleGrid.Margin = new Thickness(0,0,0,0);
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = TimeSpan.FromMilliseconds(500);
                da.From = -50;
                da.To = 0;
                Storyboard.SetTarget(da, this.CountSP);
                Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));
                sb.Children.Add(da);
                sb.Begin();
                this.isPlayBegin = false;
            }
            catch
            {
            }
        }


        /// <summary>
        /// After the play animation, the title grid shifts 40 left and TitleSP slides in from minus
        /// its width to 0 over one second. Meanwhile ContentSP widens by that width minus 40; with
        /// TitleSP 240 wide it gains 200, for example from 120 to 320, above the 200 threshold.
        /// Clearing isStopBegin lets the next stop message run.
        /// </summary>
        void Play_Completed(object sender, EventArgs e)
        {
            try
            {
                this.TitleGrid.Margin = new Thickness(-40, 0, 0, 0);
                Storyboard sb = new Storyboard();
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = TimeSpan.FromMilliseconds(1000);
                da.From = -this.TitleSP.ActualWidth;
                da.To = 0;
                Storyboard.SetTarget(da, this.TitleSP);
                Storyboard.SetTargetProperty(da, new PropertyPath("(UIElement.RenderTransform).(CompositeTransform.TranslateX)"));
                sb.Children.Add(da);
                DoubleAnimation box = new DoubleAnimation();
                box.Duration = TimeSpan.FromMilliseconds(1000);
                box.By = TitleSP.ActualWidth - 40;
                Storyboard.SetTarget(box, this.ContentSP);
                Storyboard.SetTargetProperty(box, new PropertyPath("Width"));
                sb.Children.Add(box);
                sb.Begin();
                this.isStopBegin = false;
            }
            catch
            {
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
