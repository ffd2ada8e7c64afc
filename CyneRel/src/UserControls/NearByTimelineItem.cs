/*
 * Shows one status (a JStatus) as an item in a nearby timeline list. BuildBody builds the whole
 * visual tree once: an avatar header, a name row with badge and counters, the text, a
 * quoted-repost box, a time and distance line, and a context menu. UpdateData fills those elements
 * each time a new status is bound, moving the preview image between the main grid and the repost
 * box when the status's shape changes. Loaded and Unloaded attach and detach the status's
 * PropertyChanged listener and the menu's handlers, so they are live only while the item is in the
 * tree. Image downloads go through ImageDLoader, and each callback compares the returned id with
 * the current Data so that late results for another status are dropped. Taps go to the page's
 * NearByWeiboViewModel and menu clicks go to MainUserPageVM commands.
 */
using Microsoft.Phone.Controls;
using Newtonsoft.Json;
using GarraRio;
using JalvabexUI.Command;
using CyneRel.Common;

using CyneRel.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using ImageDefine;
using Microsoft.Phone.Info;
using System.Net.NetworkInformation;
using TalbeVo;
using CyneRel.Model;
using CyneRel.Helper;

using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace CyneRel.UserControls
{
    public class NearByTimelineItem : ObservableBaseControl<JStatus>
    {
        /// <summary>
        /// Resolved again on every access from the root Frame's current page: its DataContext cast
        /// to NearByWeiboViewModel. Nothing is cached, and the result is null when that page's
        /// DataContext is of another type.
        /// </summary>
        private static NearByWeiboViewModel vm { get { return ((Application.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as NearByWeiboViewModel; } }

        StackPanel panUserName;

        TextBlock tbkUserName;

        Image imgVerified;

        Image pic;

        StackPanel panStatus;

        Image imgForward;

        TextBlock tbkForward;

        Image imgComment;

        TextBlock tbkComment;

        Grid panRetweet;

        TextBlock tbkWeibo;

        TextBlock tbkReteet;

        protected TextBlock tbkCreatedTime;

        TextBlock tbkDistance;

        Border imageContainer;

        Image imgLocation;

        protected Grid root;

        /// <summary>
        /// Set by the load-more button's ManipulationCompleted and cleared by the next root_Tap. A
        /// press on the button therefore does not also open the status detail.
        /// </summary>
        bool isLoadMoreButtonClicked;

        Border bdRepost;

        Grid panRepost;

        Button btnLoadMore;

        Storyboard weiboImgStoryboard;

        protected ContextMenu menu;

        MenuItem miRepost;
        MenuItem miComment;
        MenuItem miFavorite;
        MenuItem miCopyStatus;
        /// <summary>
        /// True between the context menu's Loaded and Unloaded events; while it is set,
        /// gdProfile_ManipulationCompleted does not open the profile.
        /// </summary>
        bool isMenuDisplayed;

        /// <summary>
        /// Mirror of Loaded. Removing the PropertyChanged handler stops the status object from
        /// holding this control through its event. ClearMenuCommand also detaches the menu from
        /// root.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
            }
            ClearMenuCommand();
        }

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription when UpdateData has
        /// already attached one or Loaded fires again. Counters, menu label and load-more button
        /// are then re-applied from Data. The font size is read on every load, so a changed setting
        /// shows once the item reloads.
        /// </summary>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
                Data.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged);
                ShowCommentCountAndPic(Data);
                ShowForwardCountAndPic(Data);
                SetupMenuCommand();
                UpdateMenuData();
                UpdateLoadMoreButton();
            }
            UpdateFontSize();
        }

        /// <summary>
        /// The miRepost null test stands for all four items, because SetupMenu creates them
        /// together; an overriding SetupMenu may leave them null.
        /// </summary>
        protected virtual void ClearMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, null);
            if (miRepost != null)
            {
                miRepost.Click -= new RoutedEventHandler(miRepost_Click);
                miComment.Click -= new RoutedEventHandler(miComment_Click);
                miFavorite.Click -= new RoutedEventHandler(miFavorite_Click);
                miCopyStatus.Click -= new RoutedEventHandler(miCopyStatus_Click);
            }

            if (menu != null)
            {
                menu.Loaded -= new RoutedEventHandler(contextMenu_Loaded);
                menu.Unloaded -= new RoutedEventHandler(contextMenu_Unloaded);
            }
        }

        /// <summary>
        /// Calls must alternate with ClearMenuCommand. Two calls in a row would add each Click
        /// handler twice, and one click would then run its command twice.
        /// </summary>
        protected virtual void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, menu);
            if (miRepost != null)
            {
                miRepost.Click += new RoutedEventHandler(miRepost_Click);
                miComment.Click += new RoutedEventHandler(miComment_Click);
                miFavorite.Click += new RoutedEventHandler(miFavorite_Click);
                miCopyStatus.Click += new RoutedEventHandler(miCopyStatus_Click);
            }

            if (menu != null)
            {
                menu.Loaded += new RoutedEventHandler(contextMenu_Loaded);
                menu.Unloaded += new RoutedEventHandler(contextMenu_Unloaded);
            }
        }

        /// <summary>
        /// Only the main text follows the setting here; the repost text's RetweetFontSize is read
        /// once in BuildRetweetPanel.
        /// </summary>
        void UpdateFontSize()
        {
            tbkWeibo.FontSize = ViewModelLocator.Instance.SettingVM.FontSize;
        }

        protected override void BuildBody(Canvas header)
        {
            // Layout: column 0 is auto-width and holds the avatar header (rows 1–4); column 1
            // takes the rest. Row 1 holds the name and the counters (left and right aligned in the
            // same cell), row 2 the text, row 3 the repost box or single image, row 4 time and
            // distance, and row 5 the load-more button. The transparent background lets empty
            // areas of the item receive taps.
            root = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness { Bottom = 10, Top =5,Left=-12,Right=8 },

                Background = new SolidColorBrush(Colors.Transparent),
            };
            root.Tap += new EventHandler<GestureEventArgs>(root_Tap);
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });//cotnent

            var AvatarPanel = header;
            // With images on, the header canvas from the base class becomes the avatar column. In
            // no-image mode it is never added, so column 0 collapses to zero width and the root
            // margin changes instead of using the -12 left offset.
            if (!IsNoImage)
            {
                AvatarPanel.Margin = new Thickness(24, 12, 10, 0);
                // Uses ManipulationCompleted instead of Tap; the handler counts a small horizontal
                // movement as a tap.
                AvatarPanel.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(gdProfile_ManipulationCompleted);
                Grid.SetRowSpan(AvatarPanel, 4);
                Grid.SetRow(AvatarPanel, 1);
                root.Children.Add(AvatarPanel);
            }
            else//without image mode
            {
                root.Margin = new Thickness { Bottom = 10, Left = 0, Right = 5,Top=5};
            }

            panUserName = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                Width = 200,
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0),
            };
            tbkUserName = new TextBlock
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis,

                Foreground = ResourceConstants.DisplayNameForeground,
            };
            tbkUserName.Tap += new EventHandler<GestureEventArgs>(tbkUserName_Tap);
            panUserName.Children.Add(tbkUserName);
            imgVerified = new Image();
            panUserName.Children.Add(imgVerified);

            panStatus = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0),
            };

            imgLocation = new Image
            {
                Source = ResourceConstants.S_SmallLocation,
                Margin = new Thickness(0, 0,
               5,
               0),
            };
            panStatus.Children.Add(imgLocation);
            // The picture indicator exists only outside PreviewImage mode. UpdateData tests the
            // same condition before touching pic, so the two checks must stay in step.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                //picture indicator
                pic = new Image { Source = ResourceConstants.ImgIndicator };
                pic.Margin = new Thickness(0, 0, 5, 0);
                panStatus.Children.Add(pic);
            }
            //forward indicator
            imgForward = new Image { Source = ResourceConstants.RepostIndicatorImg };
            panStatus.Children.Add(imgForward);

            tbkForward = new TextBlock
            {
                FontSize = 14,

                Margin = new Thickness(0, 3, 5, 0),
                Foreground = ResourceConstants.S_ForwordColor,
            };
            panStatus.Children.Add(tbkForward);

            imgComment = new Image { Source = ResourceConstants.CommentIndicatorImage };
            panStatus.Children.Add(imgComment);

            tbkComment = new TextBlock
            {
                FontSize = 14,
                Margin = new Thickness(0, 3, 0, 0),
                Foreground = ResourceConstants.S_ForwordColor,
            };
            panStatus.Children.Add(tbkComment);

            Grid.SetColumn(panUserName, 1);
            Grid.SetRow(panUserName, 1);
            root.Children.Add(panUserName);

            Grid.SetColumn(panStatus, 1);
            Grid.SetRow(panStatus, 1);
            root.Children.Add(panStatus);

            tbkWeibo = new TextBlock
            {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextWrapping = TextWrapping.Wrap,
                FontSize = ViewModelLocator.Instance.SettingVM.FontSize,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness { Top = 8 },
                LineHeight = 30,
            };
            Grid.SetRow(tbkWeibo, 2);
            Grid.SetColumn(tbkWeibo, 1);
            root.Children.Add(tbkWeibo);

            // Must run after root exists, since it adds the repost box into root's row 3.
            BuildRetweetPanel();

            StackPanel panCreatedtime = new StackPanel 
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment=VerticalAlignment.Bottom,
                Margin = new Thickness(0, 5, 0, 7) ,
            };
            Grid.SetRow(panCreatedtime, 4);
            Grid.SetColumn(panCreatedtime, 1);
            root.Children.Add(panCreatedtime);

            tbkCreatedTime = new TextBlock { FontSize = 14 };
            panCreatedtime.Children.Add(tbkCreatedTime);

            tbkDistance = new TextBlock
            {
                Margin = new Thickness { Left = 10 },

                FontSize = 14,
                Foreground = ResourceConstants.FromForeground,
            };
            panCreatedtime.Children.Add(tbkDistance);
            
            // The preview image container is built only in PreviewImage mode. It is not placed
            // yet; UpdateData puts it into root's row 3 or into the repost grid, depending on the
            // status.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage)
            {
                imageContainer = CreateImage();
            }

            // Only creates the menu and its items; SetupMenuCommand attaches it to root on Loaded.
            SetupMenu();

            // Runs after BuildRetweetPanel because it overwrites the repost margin set there,
            // giving the text a 12 px gap from the edge now that there is no avatar column.
            if (IsNoImage)
            {
                panUserName.Margin = new Thickness(12, 0, 0, 0);
                tbkWeibo.Margin = new Thickness(12, 0, 0, 0);
                tbkCreatedTime.Margin = new Thickness(12, 0, 0, 0);
                bdRepost.Margin = new Thickness(12, 0, 0, 0);
            }

            Content = root;
        }

        /// <summary>
        /// The load-more flag is checked first, so the tap that pressed the button is used up here
        /// and goes no further.
        /// </summary>
        void root_Tap(object sender, GestureEventArgs e)
        {
            if (isLoadMoreButtonClicked)
            {
                isLoadMoreButtonClicked = false;
                return;
            }
            if (!IsScrolling)
            {
                // Taps in the leftmost 80 px (the avatar area) are left to the avatar's own
                // handler. For example, a tap at X=50 does nothing here, while one at X=120 opens
                // the detail view.
                if (e.GetPosition(root).X > 80)
                {
                    ViewDetailWeibo();

                    //# due to "root_Tap" will add one item to backstack only;we must calcel the other one!
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Handled is set even while scrolling, so the tap never bubbles up to root_Tap and opens
        /// the detail view as well.
        /// </summary>
        void tbkUserName_Tap(object sender, GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }
            e.Handled = true;
        }
        /// <summary>
        /// A horizontal translation under 5 px counts as a tap: a drift of 3 px opens the profile,
        /// while a 12 px swipe does not. The event is marked handled only when the profile is
        /// opened.
        /// </summary>
        void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!IsScrolling && !isMenuDisplayed)
            {
                if (Math.Abs(e.TotalManipulation.Translation.X) < 5)
                {
                    ViewProfile();
                    e.Handled = true;
                }
            }


        }
        /// <summary>
        /// Mouse-button form of the avatar action; it opens the profile unless scrolling and always
        /// marks the event handled.
        /// </summary>
        void gdProfile_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Builds one of two repost layouts, chosen by theme. For the five listed themes, a boxed
        /// panel with a background is wrapped in panRetweet together with a quote-arrow image in
        /// the same cell; the box's 7 px top margin leaves room for the 8 px arrow above it. For
        /// any other theme, bdRepost goes straight into row 3 with only a 4 px left border bar.
        /// UpdateData tells the layouts apart by whether panRetweet is null. panRepost row 0 holds
        /// the repost text and row 1 the preview image when one is shown.
        /// </summary>
        private void BuildRetweetPanel()
        {
            tbkReteet = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize,
                Style = ResourceConstants.S_tbkForRepost,
                TextWrapping = TextWrapping.Wrap,
            };

            bdRepost = new Border
            {
                VerticalAlignment = VerticalAlignment.Top,
                BorderBrush = ResourceConstants.S_Retweet_Border,
            };

            panRepost = new Grid();
            panRepost.RowDefinitions.Add(new RowDefinition());
            panRepost.RowDefinitions.Add(new RowDefinition());
            switch (ThemeHelper.GetCurrentTheme())
            {
                case ThemeType.AdvancedDark:
                case ThemeType.SkyBlue:
                case ThemeType.Coffee:
                case ThemeType.GrassGreen:
                case ThemeType.Pink:
                    {
                        panRetweet = new Grid { Margin = new Thickness { Left = 0, Right=8,Bottom=8,Top=8 } };
                        Grid.SetRow(panRetweet, 3);
                        bdRepost.BorderThickness = new Thickness(1);
                        bdRepost.Margin = new Thickness() { Top = 7, };
                        //repost_bg
                        bdRepost.Background = ResourceConstants.S_retweetBG;
                        tbkReteet.Margin = new Thickness(15, 15, 8, 15);
                        panRepost.Children.Add(tbkReteet);
                        bdRepost.Child = panRepost;
                        var line = new Image
                        {
                            Height = 8,
                            Margin = new Thickness { Left = 18 },

                            Stretch = Stretch.None,
                            VerticalAlignment = VerticalAlignment.Top,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            CacheMode = new BitmapCache(),
                            Source = new BitmapImage(new Uri("\\Skins\\Image\\AdvancedDark\\QuoteArrow.png", UriKind.Relative))
                        };
                        panRetweet.Children.Add(bdRepost);
                        panRetweet.Children.Add(line);
                        Grid.SetColumn(panRetweet, 1);
                        root.Children.Add(panRetweet);

                        break;
                    }
                default:
                    {
                        bdRepost.Margin = new Thickness { Top = 8, Bottom = 7 }; //really useful for layout
                        bdRepost.BorderThickness = new Thickness(4, 0, 0, 0);
                        tbkReteet.Margin = new Thickness(10, 0, 0, 0);
                        panRepost.Children.Add(tbkReteet);
                        bdRepost.Child = panRepost;
                        Grid.SetRow(bdRepost, 3);
                        Grid.SetColumn(bdRepost, 1);
                        root.Children.Add(bdRepost);
                        break;
                    }
            }

        }

        /// <summary>
        /// Builds a pull-to-refresh style header: a progress bar, an arrow image with a centred
        /// RotateTransform, and a one-pixel line. The -75 top margin places it above its own slot,
        /// and it spans both of root's columns.
        /// </summary>
        private Grid BuildRefreshTimePanel()
        {
            Grid panel = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
            };
            panel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }); ;//indictor
            panel.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });//space
            panel.RowDefinitions.Add(new RowDefinition());

            panel.ColumnDefinitions.Add(new ColumnDefinition());//avatar
            panel.ColumnDefinitions.Add(new ColumnDefinition());//username+datetime
            panel.ColumnDefinitions.Add(new ColumnDefinition());


            panel.Margin = new Thickness(0, -75, 0, 10);

            var pro = new PerformanceProgressBar
            {
                Width = 200,
                Height = 4,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Foreground = Application.Current.Resources["S_AppTitleTextBoxColor"] as SolidColorBrush,
                Margin = new Thickness(0, -30, 0, 0),
            };
            // The busy state comes from MainUserPageVM, not from the nearby page's vm.
            pro.SetBinding(PerformanceProgressBar.IsIndeterminateProperty, new Binding("IsBusy") { Source = ViewModelLocator.Instance.MainUserPageVM});
            Grid.SetRow(pro, 0);
            Grid.SetColumnSpan(pro, 3);
            panel.Children.Add(pro);

            var ind = new Image
            {
                Source = new BitmapImage(new Uri("/Skins/Image/Common/RfreshArrow.png", UriKind.Relative)),
                Stretch = System.Windows.Media.Stretch.None,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                Margin = new Thickness(0, 0, 0, 0),
                RenderTransform = new RotateTransform(),
                RenderTransformOrigin = new Point(0.5, 0.5),
            };
            panel.Children.Add(ind);
            Grid.SetRow(ind, 1);
            Grid.SetColumn(ind, 0);

            var rec = new System.Windows.Shapes.Rectangle
            {
                Margin = new Thickness(0, 15, 0, 0),
                Height = 1,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
            };
            rec.Fill = Application.Current.Resources["S_RefreshLine"] as SolidColorBrush;
            Grid.SetRow(rec, 3);
            Grid.SetColumnSpan(rec, 3);
            panel.Children.Add(rec);

            Grid.SetColumnSpan(panel, 2);
            return panel;
        }

        /// <summary>
        /// Creates the 110×110 uniform-stretch preview image inside a bordered container and stores
        /// it in WeiboImage. A tap on the container opens the large image. The caller keeps the
        /// container in imageContainer.
        /// </summary>
        private Border CreateImage()
        {
            Border resImageContainer = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(1),
            };

            WeiboImage = new Image
            {
                Margin = new Thickness(4),
                Width = 110,
                Height = 110,
                Stretch = System.Windows.Media.Stretch.Uniform,
                CacheMode = new BitmapCache(),
            };

            resImageContainer.Tap += new EventHandler<GestureEventArgs>(bd_Tap);
            resImageContainer.Child = WeiboImage;

            resImageContainer.BorderBrush = Application.Current.Resources["S_ImageBorder"] as SolidColorBrush;
            resImageContainer.Background = Application.Current.Resources["S_ImageBG"] as SolidColorBrush;

            return resImageContainer;
        }

        void bd_Tap(object sender, GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                // Subtracting the tap's position inside the image from its global position gives
                // the image's top-left corner in root-visual coordinates. For example, a global
                // tap at (300, 500) that is (40, 30) inside the image yields (260, 470).
                var globalPosition = e.GetPosition(null);
                var touchPosition = e.GetPosition(WeiboImage);
                var mousePoint = new Point(globalPosition.X - touchPosition.X, globalPosition.Y - touchPosition.Y);
                // The status's own picture is preferred; the retweeted status's picture is used
                // only when the status has no middle-size picture.
                if (Data != null && !string.IsNullOrEmpty(Data.BmiddlePic))
                {
                    ViewBigImage(Data, mousePoint);
                    e.Handled = true;
                }
                else if (Data.RetweetedStatus != null && !string.IsNullOrEmpty(Data.RetweetedStatus.BmiddlePic))
                {
                    ViewBigImage(Data.RetweetedStatus, mousePoint);
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Moves the point from the image's top-left corner to its centre: with a 110×110 image,
        /// (260, 470) becomes (315, 525). The thumbnail's size is passed to MiddleImageVM before
        /// Open is called with the status.
        /// </summary>
        protected virtual void ViewBigImage(JStatus status,Point mousePoint)
        {
            var adjustPoint = new Point(mousePoint.X + WeiboImage.ActualWidth / 2,
                            mousePoint.Y + WeiboImage.ActualHeight / 2);


            ViewModelLocator.Instance.MiddleImageVM.SetOriginSize(WeiboImage.ActualWidth, WeiboImage.ActualHeight);

            ViewModelLocator.Instance.MiddleImageVM.Open(status, adjustPoint);
 
        }

        /// <summary>
        /// Placed in row 5 across both columns. Its content is bound to LoadMoreContent on the vm
        /// found at creation time, so the binding keeps pointing at that page's view model. It also
        /// receives LoadMoreCommand through ButtonBaseExtensions.
        /// </summary>
        private Button createButtonMore()
        {
            var btn = new Button
            {
                Height = 80,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle,
            };
            btn.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(button_ManipulationCompleted);
            btn.SetBinding(Button.ContentProperty, new Binding("LoadMoreContent") { Source = vm});

            Grid.SetRow(btn, 5);
            Grid.SetColumnSpan(btn, 2);
            ButtonBaseExtensions.SetCommand(btn, LoadMoreCommand);
            return btn;
        }

        /// <summary>
        /// Sets the flag first so the tap that bubbles to root_Tap is ignored once, then asks the
        /// page's view model for more items.
        /// </summary>
        void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            isLoadMoreButtonClicked = true;
            vm.GetMoreCommand.Execute(null);
        }

        /// <summary>
        /// Returns false only when an old status exists and both old and new are plain statuses
        /// with original pictures, or both are reposts whose retweets have original pictures; the
        /// image container can then stay where it is. With no old status the result is always true.
        /// For example, old plain-with-picture and new repost-with-picture gives true, and the
        /// container moves into the repost box.
        /// </summary>
        private bool IsStatusStructChanged(JStatus oldValue, JStatus NewValue)
        {
            if (oldValue != null)
            {
                if ((
                    !string.IsNullOrEmpty(oldValue.OriginalPic)
                    && !string.IsNullOrEmpty(NewValue.OriginalPic)
                    && oldValue.RetweetedStatus == null
                    && NewValue.RetweetedStatus == null)

                    || (oldValue.RetweetedStatus != null && NewValue.RetweetedStatus != null && !string.IsNullOrEmpty(oldValue.RetweetedStatus.OriginalPic) && !string.IsNullOrEmpty(NewValue.RetweetedStatus.OriginalPic)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unhooks the old status before anything else, so it stops driving this control. A new
        /// status without a User returns early: it gets no subscription and the visible fields keep
        /// the previous status's content.
        /// </summary>
        protected override void UpdateData(JStatus oldValue, JStatus newValue)
        {
            if (oldValue != null)
                oldValue.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);

            if (newValue.User == null)
                return; // occur in searching topic timeline item

            newValue.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged);

            // Shows the placeholder at once so the previous status's picture is not visible while
            // the new one loads.
            if (WeiboImage != null)
            {
                WeiboImage.Source = ResourceConstants.DefaultProfile;
            }

            UpdateMenuData();

            // The menu is hidden when no user is signed in; it is never null here, because
            // BuildBody calls SetupMenu.
            menu.Visibility = UserAccount.CurrentUser == null ? Visibility.Collapsed : Visibility.Visible;

            // The container is moved only when the layout shape differs. Otherwise it stays where
            // it is with the placeholder set above, and LoadWeiboImage fills it later.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage && IsStatusStructChanged(oldValue,newValue))
            {
                if (oldValue != null && oldValue.IsHavePic)
                {
                    // The container is in the tree only when the old status had a picture.
                    // GetParent returns whichever panel holds it, root or panRepost.
                    var pa = VisualTreeHelper.GetParent(imageContainer) as Panel;
                    if (pa != null && imageContainer != null)
                    {
                        pa.Children.Remove(imageContainer);
                    }
                }
                if (Data.IsHavePic)
                {
                    //normal status : single picture entry
                    //image align with main status frame
                    if (Data.RetweetedStatus == null)
                    {
                        imageContainer.Margin = new Thickness { Top = 6,Bottom=5 };
                        Grid.SetColumn(imageContainer, 1);
                        Grid.SetRow(imageContainer, 3);
                        root.Children.Add(imageContainer);
                        WeiboImagePath = Data.ThumbnailPic;
                    }
                    else
                    {
                        //image align with repost frame
                        if (ViewModelLocator.Instance.SettingVM.IsAdvancedTheme)
                        {
                            imageContainer.Margin = new Thickness { Left = 10, Top = -9,Bottom=15 };
                        }
                        else
                        {
                            imageContainer.Margin = new Thickness { Left = 10, Top = 0, Bottom = 10 };
                        }
                        // Row 1 of panRepost, below the repost text in row 0.
                        Grid.SetRow(imageContainer, 1);
                        panRepost.Children.Add(imageContainer);
                        WeiboImagePath = Data.RetweetedStatus.ThumbnailPic;
                    }
                    if (Data.IsImageLoaded)
                    {
                        WeiboImage.Source = Data.ImageSource;
                    }
                    else
                    {
                        WeiboImage.Source = ResourceConstants.DefaultProfile;
                    }
                }
                else
                {
                    WeiboImagePath = null;
                }

            }

            // A non-empty Remark takes the place of the screen name.
            if (string.IsNullOrEmpty(Data.User.Remark))
            {
                tbkUserName.Text = Data.User.ScreenName;
            }
            else
            {
                tbkUserName.Text = Data.User.Remark;
            }

            tbkWeibo.Text = Data.Text;

            // Badge priority: personal verification first, then enterprise, then DaRen.
            if (Data.User.IsIdentityVerified)
            {
                imgVerified.Visibility = Visibility.Visible;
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
            else
            {
                imgVerified.Visibility = Visibility.Collapsed;
            }

            if (Data.IsHasLocation)
            {
                imgLocation.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                imgLocation.Visibility = Visibility.Collapsed;
            }

            // pic exists only outside PreviewImage mode, so it is touched only under that
            // condition.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                pic.Visibility = Data.IsHavePic ? Visibility.Visible : Visibility.Collapsed;
            }

            ShowForwardCountAndPic(Data);

            ShowCommentCountAndPic(Data);

            // A non-null panRetweet means the boxed layout was built; its visibility covers both
            // the box and the quote arrow. Otherwise the border alone is shown or hidden.
            if (panRetweet != null)
            {
                if (Data.RetweetedStatus != null)
                {
                    panRetweet.Visibility = Visibility.Visible;
                }
                else
                {
                    panRetweet.Visibility = Visibility.Collapsed;
                }
            }
            else if (Data.RetweetedStatus != null)
            {
                bdRepost.Visibility = Visibility.Visible;
            }
            else
            {
                bdRepost.Visibility = Visibility.Collapsed;
            }

            tbkReteet.Text = Data.RetweetedStatusDisplay;

            // Appends the localized meters unit to the raw distance, for example 350 followed by
            // that unit.
            tbkDistance.Text = Data.Distance + Languages.TalnenexLanguages.Meters;

            UpdateNewflag();
            tbkCreatedTime.Text = Data.DisplayCreateAt;

            UpdateLoadMoreButton();

            // The download URL is assigned only when the user's image is not loaded yet; the
            // current ImageSource is shown either way.
            if (!IsNoImage)
            {
                if (!Data.User.IsImageLoaded)
                {
                    ProfileImageUrl = Data.User.ProfileImageUrl;
                }
                ProfileImage.Source = Data.User.ImageSource;
            }
        }

        protected virtual void UpdateNewflag()
        {
            if (Data.IsNewFlag)
            {
                tbkCreatedTime.Foreground = ResourceConstants.newColor;
            }
            else
            {
                tbkCreatedTime.Foreground = ResourceConstants.oldColor;
            }
        }

        /// <summary>
        /// Handles only six property names; any other change is ignored. The strings must match the
        /// names the status raises exactly, including the spelling "FowardCount".
        /// </summary>
        void NewValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsNewFlag":
                    UpdateNewflag();
                    break;
                case "DisplayCreateAt":
                    tbkCreatedTime.Text = Data.DisplayCreateAt;
                    break;
                case "Favorited":
                    UpdateMenuData();
                    break;
                case "FowardCount":
                    ShowForwardCountAndPic(Data);
                    break;
                case "CommentCount":
                    ShowCommentCountAndPic(Data);
                    break;
                case "IsMore":
                    UpdateLoadMoreButton();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The button is created once and reused. Removing it before adding it again prevents a
        /// duplicate add, which would throw because an element can have only one parent. It also
        /// moves the button to the end of root's children.
        /// </summary>
        void UpdateLoadMoreButton()
        {

            if (Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = createButtonMore();
                }
                else
                {
                    if (root.Children.Contains(btnLoadMore))
                        root.Children.Remove(btnLoadMore);
                }
                root.Children.Add(btnLoadMore);
            }
            else
            {
                if (btnLoadMore != null && root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
            }
        }

        /// <summary>
        /// A count of zero or less hides both the icon and the number; the old text stays but is
        /// not visible.
        /// </summary>
        private void ShowCommentCountAndPic(JStatus data)
        {
            if (data.CommentCount > 0)
            {
                tbkComment.Text = data.CommentCount.ToString();

                tbkComment.Visibility = imgComment.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbkComment.Visibility = imgComment.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        private void ShowForwardCountAndPic(JStatus data)
        {
            if (data.FowardCount > 0)
            {
                tbkForward.Text = data.FowardCount.ToString();
                tbkForward.Visibility = imgForward.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                tbkForward.Visibility = imgForward.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Created on first access and bound to whatever WeiboImage is at that moment.
        /// </summary>
        public Storyboard WeiboImgStoryboard
        {
            get
            {
                if (weiboImgStoryboard == null)
                {
                    weiboImgStoryboard = CommonListItemHelper.CreateImageFadeStoryboard(WeiboImage);
                }
                return weiboImgStoryboard;
            }
        }

        /// <summary>
        /// Sets the new source first and then plays the fade animation on it.
        /// </summary>
        private void SetWeiboImageSource(System.Windows.Media.ImageSource source)
        {
            WeiboImage.Source = source;
            WeiboImgStoryboard.Begin();
        }

        /// <summary>
        /// True in no-image mode or when the status's own or its retweet's image is already cached.
        /// These conditions are the same as the early-return test in LoadWeiboImage.
        /// </summary>
        protected override bool IsWeiboImageDownloaded()
        {
            if (IsNoImage || Data.IsImageLoaded || (Data.RetweetedStatus != null && Data.RetweetedStatus.IsImageLoaded))
                return true;
            return false;
        }
        /// <summary>
        /// When an image is cached, it is shown directly, the status's own image first; in no-image
        /// mode with nothing cached, nothing happens. Otherwise a download is queued: the status's
        /// thumbnail when it has an original picture, or else the retweet's thumbnail.
        /// </summary>
        protected override void LoadWeiboImage()
        {
            if (IsNoImage || Data.IsImageLoaded || (Data.RetweetedStatus != null && Data.RetweetedStatus.IsImageLoaded))
            {
                if (Data.IsImageLoaded)
                {
                    SetWeiboImageSource(Data.ImageSource);
                }
                else if (Data.RetweetedStatus != null)
                {
                    SetWeiboImageSource(Data.RetweetedStatus.ImageSource);
                }
                return;
            }

            if (!string.IsNullOrEmpty(Data.OriginalPic))
            {
                var bdImage = new ImageDLoader.ImageTask { 
                    id = Data.Id,
                    url = Data.ThumbnailPic, 
                    type = DImageType.ORIGINAL,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                    {
                        // The result is applied only if the item is not scrolling and the id still
                        // matches the bound status. A result dropped here is not stored, so a
                        // later call queues the download again.
                        if (!this.IsScrolling && !string.IsNullOrEmpty(id) && id.Equals(Data.Id))
                        {
                            if (image != null)
                            {
                                var bimg = image as BitmapImage;
                                SetWeiboImageSource(bimg);
                                Data.SetImageSource(bimg); // save the source in image status object
                            }
                        }
                    })
                };
                ImageDLoader.InserToPool(bdImage);
            }
            else if (Data.RetweetedStatus != null && !string.IsNullOrEmpty(Data.RetweetedStatus.ThumbnailPic))
            {
                var bdImage = new ImageDLoader.ImageTask 
                { 
                    id = Data.RetweetedStatus.Id, 
                    url = Data.RetweetedStatus.ThumbnailPic, 
                    type = DImageType.ORIGINAL,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                    {
                        // The retweet callback checks the id against the current retweet but
                        // applies the image even while scrolling.
                        if (image != null && Data.RetweetedStatus != null && !string.IsNullOrEmpty(id) && id.Equals(Data.RetweetedStatus.Id))
                        {
                            var bimg = image as BitmapImage;
                            SetWeiboImageSource(bimg);
                            Data.RetweetedStatus.SetImageSource(bimg); // save the source in image status object
                        }
                    })
                };
                ImageDLoader.InserToPool(bdImage);
            }
        }

        /// <summary>
        /// The favorite item is found by position 2, matching the order in which SetupMenu adds the
        /// items; reordering them there would relabel the wrong item. The label toggles between
        /// favorite and cancel-favorite according to Data.Favorited.
        /// </summary>
        protected virtual void UpdateMenuData()
        {
            if (menu != null && menu.Items.Count > 2)
            {
                MenuItem favoriteItem = menu.Items[2] as MenuItem;
                if (Data.Favorited)
                {
                    favoriteItem.Header = Languages.TalnenexLanguages.CancelFavorite;
                }
                else
                {
                    favoriteItem.Header = Languages.TalnenexLanguages.Favorite;
                }
            }
        }

        /// <summary>
        /// Fade and zoom are turned off, and both styles come from application resources. The
        /// favorite item gets no header here; UpdateMenuData supplies it.
        /// </summary>
        protected virtual void SetupMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.IsFadeEnabled = false;
            contextMenu.IsZoomEnabled = false;
            contextMenu.Style = Application.Current.Resources["S_ContextMenu"] as Style;

            Style menuItemStyle = Application.Current.Resources["S_ContextMenuItem"] as Style;

            miRepost = new MenuItem
            {
                Style = menuItemStyle,
                Header = Languages.TalnenexLanguages.Repost
            };
            miComment = new MenuItem
            {
                Style = menuItemStyle,
                Header = Languages.TalnenexLanguages.Comment
            };

            miFavorite = new MenuItem { Style = menuItemStyle, };
            miCopyStatus = new MenuItem
            {
                Style = menuItemStyle,
                Header = Languages.TalnenexLanguages.Copy
            };

            contextMenu.Items.Add(miRepost);
            contextMenu.Items.Add(miComment);
            contextMenu.Items.Add(miFavorite);
            contextMenu.Items.Add(miCopyStatus);

            menu = contextMenu;
        }

        /// <summary>
        /// Each menu action passes the whole status to a MainUserPageVM command, not to the page's
        /// vm.
        /// </summary>
        void miFavorite_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.FavoriteCommand.Execute(Data);
        }

        void miComment_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CommentStatusCommand.Execute(Data);
        }

        void miRepost_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(Data);
        }

        void miCopyStatus_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CopyCommand.Execute(Data);
        }

        protected void contextMenu_Unloaded(object sender, RoutedEventArgs e)
        {
            isMenuDisplayed = false;
        }

        protected void contextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            isMenuDisplayed = true;
        }

        /// <summary>
        /// Reads Data.User directly, unlike LoadProfileImage, which first checks it for null.
        /// </summary>
        protected override bool IsProfileImageDownloaded()
        {
            return Data.User.IsImageLoaded;
        }

        /// <summary>
        /// Nothing is queued in no-image mode, for a missing user, or when the avatar is already
        /// cached. In the callback the image is stored on the user before being shown, and only if
        /// the item is not scrolling and the id still matches the current user.
        /// </summary>
        protected override void LoadProfileImage()
        {
            if (IsNoImage || Data.User == null || Data.User.IsImageLoaded)
            {
                return;
            }
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask
                         {
                             id = Data.User.Id,
                             url = Data.User.ProfileImageUrl,
                             type = DImageType.HEAD,
                             loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                        {
                            if (!this.IsScrolling)
                            {
                                if (image != null && !string.IsNullOrEmpty(id) && Data.User != null && id.Equals(Data.User.Id))
                                {
                                    var bimg = image as BitmapImage;
                                    Data.User.SetProfileImageSource(bimg);
                                    SetProfileImage(bimg);
                                }
                            }
                        })

                         });
        }

        /// <summary>
        /// Virtual, so subclasses can send the user elsewhere; this version runs the page's
        /// ViewProfileCommand.
        /// </summary>
        protected virtual void ViewProfile()
        {
            vm.ViewProfileCommand.Execute(Data.User);
        }

        /// <summary>
        /// Runs the page's LookDetailCommand with the whole status; called from root_Tap for taps
        /// right of the avatar area.
        /// </summary>
        protected virtual void ViewDetailWeibo()
        {
            vm.LookDetailCommand.Execute(Data);
        }
    }
}
