using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using TalbeVo.Model.JObjectDefine;
using Languages;
using GarraRio;

using CyneRel.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using System.Windows.Data;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;


namespace CyneRel.UserControls
{
    public class TimeLineItem : ObservableBaseControl<JStatus>
    {
        #region variables
        private Panel rumourPanel;
        private Panel repostRumourPanel;
        protected Grid root;
        protected Button btnLoadMore;
        private StackPanel panUserName;
        private TextBlock tbkUserName;
        private Image imgVerified;
        private Image pic;
        private StackPanel panStatus;
        private Image imgForward;
        private TextBlock tbkForward;
        private Image imgComment;
        private TextBlock tbkComment;
        private StackPanel panRetweet;
        private Border bdRepost;
        private StackPanel panRepost;
        private FrameworkElement tbkWeibo;
        private TextBlock tbkReteet;
        protected TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        private Grid panRefreshTime;
        private TextBlock txtRefreshTime;
        private TextBlock txtCurrentTime;

        private bool isLoadMoreButtonClicked = false;

        private Border imageContainer;
        private Image imgWeibo;

        private Border repostImageContainer;
        private Image repostImgWeibo;

        private Image imgLocation;
         private Storyboard weiboImgStoryboard;

        protected ContextMenu menu;
        private MenuItem miRepost;
        private MenuItem miComment;
        private MenuItem miFavorite;
        private MenuItem miCopyStatus;
        private MenuItem miCommentOrigin;
        #endregion

        #region properties

        #region PreRefreshTime
        /// <summary>
        /// The callbacks skip updates while panRefreshTime is null, because the text blocks do not
        /// exist until the panel is built. BuildRefreshTimePanel copies the current values into the
        /// text blocks when it creates them.
        /// </summary>
        public static readonly DependencyProperty PreRefreshTimeProperty = DependencyProperty.Register(
    "PreRefreshTime", typeof(string), typeof(TimeLineItem), new PropertyMetadata(null, (p, e) =>
    {
        var t = p as TimeLineItem;
        if (e.NewValue != null && t.panRefreshTime != null)
        {
            t.txtRefreshTime.Text = e.NewValue.ToString();
        }
    }));

        public string PreRefreshTime
        {
            get { return (string)GetValue(PreRefreshTimeProperty); }
            set { SetValue(PreRefreshTimeProperty, value); }
        }
        #endregion

        #region CurrentTime

        public static readonly DependencyProperty CurrentTimeProperty = DependencyProperty.Register(
    "CurrentTime", typeof(string), typeof(TimeLineItem), new PropertyMetadata(null, (p, e) =>
    {
        var t = p as TimeLineItem;
        if (e.NewValue != null && t.panRefreshTime != null)
        {
            t.txtCurrentTime.Text = e.NewValue.ToString();
        }
    }));

        public string CurrentTime
        {
            get { return (string)GetValue(CurrentTimeProperty); }
            set { SetValue(CurrentTimeProperty, value); }
        }
        #endregion

        #region IsSearch
        /// <summary>
        /// search page or home page
        /// </summary>
        public bool IsSearch { get; set; }
        #endregion

        /// <summary>
        /// is user profile page
        /// </summary>
        public bool IsUserProfile { get; set; }

        #region searchVM
        /// <summary>
        /// Resolves through the current page's DataContext, so it is null on any page whose view
        /// model is of another type.
        /// </summary>
        private SearchViewModel searchVM
        {
            get
            {
                var page = App.Current.RootVisual as Frame;
                var v = page.Content as PhoneApplicationPage;
                return v.DataContext as SearchViewModel;
            }
        }
        #endregion


        private TopicResultViewModel TopicResultVM
        {
            get
            {
                var page = App.Current.RootVisual as Frame;
                var v = page.Content as PhoneApplicationPage;
                return v.DataContext as TopicResultViewModel;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Detaching here stops the status from holding this control through its PropertyChanged
        /// event once the card leaves the tree.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (null != Data)
            {
                Data.PropertyChanged -= NewValue_PropertyChanged;
            }
            ClearMenuCommand();
        }

        /// <summary>
        /// The handler is detached before it is attached so repeated Loaded events leave exactly
        /// one subscription. The counts are redrawn because they may have changed while the card
        /// was unloaded.
        /// </summary>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (null != Data)
            {
                Data.PropertyChanged -= NewValue_PropertyChanged;
                Data.PropertyChanged += NewValue_PropertyChanged;
                ShowCommentCountAndPic(Data);
                ShowForwardCountAndPic(Data);
                SetupMenuCommand();
                UpdateLoadMoreButton();
                UpdateRefreshTimePanel();
            }
            UpdateFontSize();
        }

        /// <summary>
        /// tbkWeibo is a TextBlock only outside search mode; in search mode it is a SearchTextblock
        /// and keeps its own size.
        /// </summary>
        private void UpdateFontSize()
        {
            if (null != tbkWeibo && !IsSearch)
            {
                ((TextBlock)tbkWeibo).FontSize = ViewModelLocator.Instance.SettingVM.FontSize;
            }
            if (null != tbkReteet)
            {
                tbkReteet.FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize;
            }
        }

        /// <summary>
        /// Builds the card once; later statuses only update these elements. Rows: 0 refresh panel,
        /// 1 name and counts, 2 rumour warning, 3 text, 4 quoted post and thumbnail, 5 time and
        /// source, 8 load-more button. Column 0 has zero width and the content goes in column 1.
        /// </summary>
        protected override void BuildBody(Canvas header)
        {
            root = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness { Bottom = 10, Top = 5, Left = -12, Right = 8 },
                Background = new SolidColorBrush(Colors.Transparent),

            };
            root.Tap += root_Tap;

            //for header
            for (int i = 0; i < 9; i++)
            {
                var rd = new RowDefinition();
                root.RowDefinitions.Add(rd);
            }

            // The rumour row starts at zero height.
            root.RowDefinitions[2].Height = new GridLength(0);

            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // Without the avatar header the root margin is reset, and the text elements are
            // indented further down instead.
            if (!IsNoImage)
            {
                header.Margin = new Thickness(24, 12, 10, 0);
                header.Tap += gdProfile_Tap;
                Grid.SetRowSpan(header, 4);
                Grid.SetRow(header, 1);
                root.Children.Add(header);
            }
            else
            {
                root.Margin = new Thickness { Bottom = 10, Top = 5, Left = 0, Right = 5 };
            }


            //user name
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
            tbkUserName.Tap += tbkUserName_Tap;
            panUserName.Children.Add(tbkUserName);
            imgVerified = new Image { };
            //add verified image first for animation
            panUserName.Children.Add(imgVerified);

            //status info panel
            panStatus = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0),
            };
            var imgLocationSource = ResourceConstants.S_SmallLocation;
            imgLocation = new Image
            {
                Source = imgLocationSource,
                Margin = new Thickness { Right = 5 }
            };
            panStatus.Children.Add(imgLocation);
            // The picture indicator exists only outside preview-image mode. UpdateData touches pic
            // only under the same mode check.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                var imgIndicatorImageSoruce = ResourceConstants.ImgIndicator;
                pic = new Image { Source = imgIndicatorImageSoruce, Margin = new Thickness { Right = 5 } };
                panStatus.Children.Add(pic);
            }

            imgForward = new Image { Source = ResourceConstants.RepostIndicatorImg };
            panStatus.Children.Add(imgForward);
            tbkForward = new TextBlock
            {
                FontSize = 14,
                Margin = new Thickness { Right = 5, Top = 3 },
                Foreground = ResourceConstants.S_ForwordColor,
            };

            panStatus.Children.Add(tbkForward);
            imgComment = imgComment = new Image { Source = ResourceConstants.CommentIndicatorImage };
            panStatus.Children.Add(imgComment);
            tbkComment = new TextBlock
            {
                Margin = new Thickness { Top = 3 },
                FontSize = 14,
                Foreground = ResourceConstants.S_ForwordColor,
            };
            panStatus.Children.Add(tbkComment);

            Grid.SetColumn(panUserName, 1);
            Grid.SetRow(panUserName, 1);
            root.Children.Add(panUserName);
            Grid.SetColumn(panStatus, 1);
            Grid.SetRow(panStatus, 1);
            root.Children.Add(panStatus);

            //weibo content
            if (!IsSearch)
            {
                tbkWeibo = new TextBlock
                {
                    Foreground = ResourceConstants.DisplayNameForeground,
                    TextWrapping = TextWrapping.Wrap,
                    FontSize = ViewModelLocator.Instance.SettingVM.FontSize,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness { Top = 8 },
                    LineHeight = 30,
                };
            }
            else
            {
                // In search mode with neither a search nor a topic view model, the body is left
                // empty and tbkWeibo stays null. UpdateData returns under the same condition, so
                // the two checks must change together.
                if (null == searchVM && null == TopicResultVM)
                {
                    return;
                }
                tbkWeibo = new SearchTextblock
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                TextBlockStyle = ResourceConstants.S_tbkRichText,
                SearchText = null == searchVM ? TopicResultVM.Key : searchVM.Keyword,
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground,
                Margin = new Thickness { Top = 8 },
            };
            }


            Grid.SetRow(tbkWeibo, 3);
            Grid.SetColumn(tbkWeibo, 1);
            root.Children.Add(tbkWeibo);

            BuildRetweetPanel();

            var spRepostCreatedTimeAndSource = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness { Bottom = 7, Top = 5 }
            };

            Grid.SetRow(spRepostCreatedTimeAndSource, 5);
            Grid.SetColumn(spRepostCreatedTimeAndSource, 1);
            root.Children.Add(spRepostCreatedTimeAndSource);

            tbkCreatedTime = new TextBlock
            {
                FontSize = 14,
            };
            spRepostCreatedTimeAndSource.Children.Add(tbkCreatedTime);
            tbkSource = new TextBlock
            {
                Margin = new Thickness { Left = 10 },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground,
            };
            spRepostCreatedTimeAndSource.Children.Add(tbkSource);
            // The thumbnail containers exist only in preview-image mode, and UpdateData guards
            // them with the same check. The quoted thumbnail goes inside panRepost so it sits
            // within the quoted border.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage)
            {
                //image
                imageContainer = CreateImage(ref imgWeibo);
                imageContainer.Margin = new Thickness { Top = 6, Bottom = 5 };

                Grid.SetColumn(imageContainer, 1);
                Grid.SetRow(imageContainer, 4);
                root.Children.Add(imageContainer);

                //repost image
                repostImageContainer = CreateImage(ref repostImgWeibo);
                if (ViewModelLocator.Instance.SettingVM.IsAdvancedTheme)
                {
                    repostImageContainer.Margin = new Thickness { Left = 10, Top = -9, Bottom = 15 };
                }
                else
                {
                    repostImageContainer.Margin = new Thickness { Left = 10, Top = 0, Bottom = 10 };
                }

                panRepost.Children.Add(repostImageContainer);

            }

            //create menu to design 
            SetupMenu();

            // This has to run after BuildRetweetPanel because bdRepost is created there.
            if (IsNoImage)
            {
                panUserName.Margin = new Thickness(12, 0, 0, 0);
                tbkWeibo.Margin = new Thickness(12, 0, 0, 0);
                tbkCreatedTime.Margin = new Thickness(12, 0, 0, 0);
                bdRepost.Margin = new Thickness(12, 0, 0, 0);
            }

            this.Content = root;
        }

        private void gdProfile_Tap(object sender, GestureEventArgs e)
        {
            ViewProfile();
            e.Handled = true;
        }

        /// <summary>
        /// The load-more button sets isLoadMoreButtonClicked when its manipulation completes, and
        /// the Tap that then reaches root is dropped once here so the same touch does not also open
        /// the post. Taps in the left 80 pixels of root never open the details; that strip holds
        /// the avatar header, which handles its own tap.
        /// </summary>
        private void root_Tap(object sender, GestureEventArgs e)
        {
            if (isLoadMoreButtonClicked)
            {
                isLoadMoreButtonClicked = false;
                return;
            }
            if (!IsScrolling)
            {
                if (e.GetPosition(root).X > 80)
                {
                    ViewDetailWeibo();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The tap is always handled, even while scrolling, so it never reaches root_Tap and opens
        /// the details.
        /// </summary>
        private void tbkUserName_Tap(object sender, GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }
            e.Handled = true;
        }

        /// <summary>
        /// 构建转发微博部分
        /// </summary>
        private void BuildRetweetPanel()
        {
            tbkReteet = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize,
                Style = ResourceConstants.S_tbkForRepost,
                TextWrapping = TextWrapping.Wrap
            };
            bdRepost = new Border
            {
                VerticalAlignment = VerticalAlignment.Top,
                BorderBrush = ResourceConstants.S_Retweet_Border,
            };
            panRepost = new StackPanel();

            switch (ThemeHelper.GetCurrentTheme())
            {
                case ThemeType.AdvancedDark:
                case ThemeType.SkyBlue:
                case ThemeType.Coffee:
                case ThemeType.GrassGreen:
                case ThemeType.Pink:
                    {
                        bdRepost.BorderThickness = new Thickness(1);
                        bdRepost.Background = ResourceConstants.S_retweetBG;
                        //for high advanced theme
                        tbkReteet.Margin = new Thickness { Left = 15, Top = 15, Right = 8, Bottom = 15 };
                        panRepost.Children.Add(tbkReteet);
                        bdRepost.Child = panRepost;
                        var img = new Image
                        {
                            Height = 8,
                            Margin = new Thickness(18, 0, 0, -1),
                            Stretch = System.Windows.Media.Stretch.None,
                            VerticalAlignment = System.Windows.VerticalAlignment.Top,
                            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                            CacheMode = new BitmapCache(),
                            Source = new BitmapImage(new Uri(@"\Skins\Image\AdvancedDark\QuoteArrow.png", UriKind.Relative)),
                        };


                        panRetweet = new StackPanel { Margin = new Thickness { Top = 8, Right = 8, Bottom = 8 } };
                        panRetweet.Children.Add(img);
                        panRetweet.Children.Add(bdRepost);
                        // The arrow is drawn above the border, and its bottom margin of -1 makes
                        // it overlap the border line by one pixel.
                        Canvas.SetZIndex(img, 1);

                        Grid.SetRow(panRetweet, 4);
                        Grid.SetColumn(panRetweet, 1);
                        root.Children.Add(panRetweet);
                        return;
                    }
            }
            bdRepost.Margin = new Thickness { Top = 8, Bottom = 7 };
            bdRepost.BorderThickness = new Thickness { Left = 4 };
            tbkReteet.Margin = new Thickness { Left = 10 };
            panRepost.Children.Add(tbkReteet);
            bdRepost.Child = panRepost;
            Grid.SetRow(bdRepost, 4);
            Grid.SetColumn(bdRepost, 1);
            root.Children.Add(bdRepost);
        }

        /// <summary>
        /// 构建刷新时间部分
        /// </summary>
        private Grid BuildRefreshTimePanel()
        {
            var panRefreshTime = new Grid { HorizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment = VerticalAlignment.Top };

            for (int i = 0; i < 3; i++)
            {
                var rd = new RowDefinition();
                panRefreshTime.RowDefinitions.Add(rd);
            }

            panRefreshTime.RowDefinitions[0].Height = new GridLength(0);
            panRefreshTime.RowDefinitions[1].Height = new GridLength(0);

            panRefreshTime.ColumnDefinitions.Add(new ColumnDefinition());
            panRefreshTime.ColumnDefinitions.Add(new ColumnDefinition());
            panRefreshTime.ColumnDefinitions.Add(new ColumnDefinition());
            panRefreshTime.Margin = new Thickness { Top = -75, Bottom = 10 };

            var progBarTip = new PerformanceProgressBar
            {
                Width = 200,
                Height = 4,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = (System.Windows.Media.SolidColorBrush)Application.Current.Resources["S_AppTitleTextBoxColor"],
                Margin = new Thickness(0, -30, 0, 0)
        
            };
            progBarTip.SetBinding(PerformanceProgressBar.IsIndeterminateProperty, new Binding("IsBusy") { Source = ViewModelLocator.Instance.MainUserPageVM });
            Grid.SetRow(progBarTip, 0);
            Grid.SetColumnSpan(progBarTip, 3);
            panRefreshTime.Children.Add(progBarTip);
            var img = new Image
            {
                Source = new BitmapImage(new Uri(@"/Skins/Image/Common/RfreshArrow.png", UriKind.Relative)) { CreateOptions = BitmapCreateOptions.BackgroundCreation | BitmapCreateOptions.DelayCreation, },
                Stretch = Stretch.None,
                HorizontalAlignment=System.Windows.HorizontalAlignment.Right,
                Margin=new Thickness(0,0,0,0),
                RenderTransform=new RotateTransform{},
                RenderTransformOrigin = new System.Windows.Point(0.5, 0.5),
            };
            panRefreshTime.Children.Add(img);
            Grid.SetRow(img, 1);
            Grid.SetColumn(img, 0);

            var sp = new StackPanel();

            var activeColorForList = (SolidColorBrush)Application.Current.Resources["S_RefreshTime"];

            txtCurrentTime = new TextBlock
            {
                FontSize = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = activeColorForList,
            };
            txtCurrentTime.Text = CurrentTime;
            sp.Children.Add(txtCurrentTime);


            txtRefreshTime = new TextBlock
            {
                FontSize = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                Foreground = activeColorForList,
            };
            txtRefreshTime.Text = PreRefreshTime;
            sp.Children.Add(txtRefreshTime);

            Grid.SetRow(sp, 1);
            Grid.SetColumn(sp, 1);
            panRefreshTime.Children.Add(sp);

            var line = new Rectangle
            {
                Margin = new Thickness(0, 15, 0, 0),
                Height = 1,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Fill = (System.Windows.Media.SolidColorBrush)Application.Current.Resources["S_RefreshLine"],
            };

            Grid.SetRow(line, 3);
            Grid.SetColumnSpan(line, 3);
            panRefreshTime.Children.Add(line);
            // Spans both root columns so the panel is not confined to column 1.
            Grid.SetColumnSpan(panRefreshTime, 2);

            return panRefreshTime;
        }
         

        /// <summary>
        /// The border is the tap target, and the inner image is returned through img. 110 x 110
        /// with UniformToFill crops the picture to a square, and the centred transform origin makes
        /// transforms act about the middle.
        /// </summary>
        private Border CreateImage(ref Image img)
        {
            var bd = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(1),
            };

            img = new Image
            {
                Margin = new Thickness(4),
                Width = 110,
                Height = 110,
                Stretch = System.Windows.Media.Stretch.UniformToFill,
                CacheMode = new BitmapCache(),
            };
            img.RenderTransform = new CompositeTransform();
            img.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

            bd.Tap += bd_Tap;

            bd.Child = img;
            bd.BorderBrush = (SolidColorBrush)Application.Current.Resources["S_ImageBorder"];
            bd.Background = (SolidColorBrush)Application.Current.Resources["S_ImageBG"];

            return bd;
        }

        /// <summary>
        /// posSrc is the top-left corner of WeiboImage in root visual coordinates: the tap position
        /// minus the tap's offset inside the image. For example, a tap at (300, 500) that lands at
        /// (40, 30) inside the image gives (260, 470). The post's own picture takes precedence over
        /// the quoted post's.
        /// </summary>
        void bd_Tap(object sender, GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                var pos = e.GetPosition(null);
                var src_bd = e.GetPosition(WeiboImage);
                var posSrc = new System.Windows.Point(pos.X - src_bd.X, pos.Y - src_bd.Y);

                if (Data != null && !string.IsNullOrEmpty(Data.BmiddlePic))
                {
                    ViewBigImage(Data, posSrc);
                    e.Handled = true;
                }
                else if (Data.RetweetedStatus != null && !string.IsNullOrEmpty(Data.RetweetedStatus.BmiddlePic))
                {
                    ViewBigImage(Data.RetweetedStatus, posSrc);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// The centre is the image's top-left corner plus half its size. For a 110 x 110 thumbnail
        /// at (260, 470) that is (315, 525). The size is passed first so the viewer can start from
        /// the thumbnail's bounds.
        /// </summary>
        protected virtual void ViewBigImage(JStatus status, System.Windows.Point mousePoint)
        {
            var absoluteInternalSrcCenter = new System.Windows.Point(mousePoint.X + WeiboImage.ActualWidth / 2, mousePoint.Y + WeiboImage.ActualHeight / 2);

            ViewModelLocator.Instance.MiddleImageVM.SetOriginSize(WeiboImage.ActualWidth, WeiboImage.ActualHeight);
            ViewModelLocator.Instance.MiddleImageVM.Open(status, absoluteInternalSrcCenter);
        }

        /// <summary>
        /// 创建MORE按钮，以便加载更多内容
        /// </summary>
        private Button CreateButtonMore()
        {
            var btn = new Button
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle,
            };
            btn.ManipulationCompleted += button_ManipulationCompleted;
            btn.SetBinding(ContentProperty, new Binding("LoadMoreContent") { Source = this });

            Grid.SetRow(btn, 8);
            Grid.SetColumnSpan(btn, 2);

            return btn;
        }

        void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            LoadMoreCommand.Execute(null);
            isLoadMoreButtonClicked = true;

        }

        private bool IsStatusStructChanged(JStatus oldValue, JStatus NewValue)
        {
            if (null == oldValue)
                return true;
            if ((string.IsNullOrEmpty(oldValue.OriginalPic) == string.IsNullOrEmpty(NewValue.OriginalPic) && oldValue.RetweetedStatus == null && NewValue.RetweetedStatus == null) || (oldValue.RetweetedStatus != null && NewValue.RetweetedStatus != null && (string.IsNullOrEmpty(oldValue.RetweetedStatus.OriginalPic) == string.IsNullOrEmpty(NewValue.RetweetedStatus.OriginalPic))))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The handler is detached from the old status before it is attached to the new one, so
        /// only the bound status drives updates. If the new status has no user, the method returns
        /// after detaching, and the card keeps its previous content.
        /// </summary>
        protected override void UpdateData(JStatus oldValue, JStatus newValue)
        {
            if (IsSearch && null == searchVM && null == TopicResultVM)
            {
                return;
            }

            if (null != oldValue)
            {
                oldValue.PropertyChanged -= NewValue_PropertyChanged;
            }

            if (newValue.User == null)
                return;

            newValue.PropertyChanged += NewValue_PropertyChanged;

            UpdateLoadMoreButton();
            UpdateRefreshTimePanel();


            UpdateRumourPanel(newValue, oldValue);

            //图片
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage)
            {

                if (newValue.IsHavePic)
                {
                    // With a quoted post the thumbnail goes in the quoted border, otherwise under
                    // the text. WeiboImage is repointed to the visible image so that bd_Tap,
                    // ViewBigImage and LoadWeiboImage act on it.
                    if (Data.RetweetedStatus != null)
                    {
                        repostImageContainer.Visibility = System.Windows.Visibility.Visible;
                        imageContainer.Visibility = System.Windows.Visibility.Collapsed;
                        WeiboImage = repostImgWeibo;
                    }
                    else
                    {
                        WeiboImage = imgWeibo;
                        imageContainer.Visibility = System.Windows.Visibility.Visible;
                        repostImageContainer.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (Data.IsImageLoaded)
                    {
                        WeiboImage.Source = Data.ImageSource;
                    }
                    else if (Data.RetweetedStatus != null && Data.RetweetedStatus.IsImageLoaded)
                    {
                        WeiboImage.Source = Data.RetweetedStatus.ImageSource;
                    }
                    else
                    {
                        //use default image if not loaded.changing image to default image can avoid the previous image shows before changing into default image.
                        WeiboImage.Source = ResourceConstants.DefaultProfile;
                    }

                }
                else
                {
                    imageContainer.Visibility = repostImageContainer.Visibility = System.Windows.Visibility.Collapsed;
                }
            }

            //用户部
            tbkUserName.Text = Data.User.ShowName;
            //正文
            if (!IsSearch)
            {
                var o = (TextBlock)tbkWeibo;
                o.Text = Data.Text;
            }
            else
            {
                var o = (SearchTextblock)tbkWeibo;
                o.Status = Data.Text;
            }
            //是否VIP
            if (Data.User.IsIdentityVerified)
            {
                imgVerified.Visibility = System.Windows.Visibility.Visible;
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
                imgVerified.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Location visibility is only rewritten on the first binding or when it changes.
            if (null == oldValue || oldValue.IsHasLocation != newValue.IsHasLocation)
            {
                imgLocation.Visibility = Data.IsHasLocation ? Visibility.Visible : Visibility.Collapsed;
            }

            //状态信息部
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                pic.Visibility = Data.IsHavePic ? Visibility.Visible : Visibility.Collapsed;
            }

            ShowForwardCountAndPic(Data);
            ShowCommentCountAndPic(Data);


            //如果不一致，改变了数据结构，则需要重建ＵＩ
            if (!IsSameStruct(newValue, oldValue))
            {
                if (null != panRetweet)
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
                else
                {
                    if (Data.RetweetedStatus != null)
                    {

                        bdRepost.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        //有原创微博变成没有原创微博
                        bdRepost.Visibility = Visibility.Collapsed;
                    }
                }

            }

            //原创微博
            if (null != Data.RetweetedStatus)
            {
                tbkReteet.Text = Data.RetweetedStatusDisplay;
            }

            tbkSource.Text = Data.From;
            UpdateNewflag();
            tbkCreatedTime.Text = Data.DisplayCreateAt;


            // The avatar source is replaced even when the image is not loaded, so the previous
            // author's picture is not left on the card. The fade runs only when a picture is
            // available.
            if (!IsNoImage)
            {
                //图像部
                if (!Data.User.IsImageLoaded)
                {
                    ProfileImageUrl = Data.User.ProfileImageUrl;
                }
                ProfileImage.Source = Data.User.ImageSource;
                if (Data.User.IsImageLoaded)
                {
                    ProfileImgStoryboard.Begin();
                }
            }

        }


        /// <summary>
        /// Keeps the rule that a warning panel is in the tree exactly when the shown status (or its
        /// quoted status) is a rumour. Removal checks whether each panel is still a child, since
        /// oldValue may not be the status that was last rendered, and adding a panel that is still
        /// a child throws. The quoted warning is inserted at index 0 so it sits above the quoted
        /// text.
        /// </summary>
        private void UpdateRumourPanel(JStatus newValue, JStatus oldValue)
        {

            if (null != rumourPanel && root.Children.Contains(rumourPanel))
            {
                root.Children.Remove(rumourPanel);
            }
            if (newValue.IsRumour)
            {
                if (null == rumourPanel)
                {
                    rumourPanel = CommonListItemHelper.CreateRumourPanel();
                    rumourPanel.Margin = new Thickness(0, 15, 0, 0);
                    Grid.SetColumn(rumourPanel, 1);
                    Grid.SetRow(rumourPanel, 2);
                }
                root.Children.Add(rumourPanel);
            }


            if (null != repostRumourPanel && panRepost.Children.Contains(repostRumourPanel))
            {
                panRepost.Children.Remove(repostRumourPanel);
            }

            if (null != newValue.RetweetedStatus && newValue.RetweetedStatus.IsRumour)
            {
                if (null == repostRumourPanel)
                {
                    repostRumourPanel = CommonListItemHelper.CreateRumourPanel();
                    repostRumourPanel.Margin = new Thickness(15, 15, 8, 0);
                }
                panRepost.Children.Insert(0, repostRumourPanel);
            }
        }

        /// <summary>
        /// Only whether a quoted post is present is compared. A null on either side counts as a
        /// different structure.
        /// </summary>
        private bool IsSameStruct(JStatus newValue, JStatus oldValue)
        {
            if (null == oldValue || null == newValue)
                return false;

            return (oldValue.RetweetedStatus == null && newValue.RetweetedStatus == null) || (oldValue.RetweetedStatus != null && newValue.RetweetedStatus != null);
        }
        /// <summary>
        /// The new-post colour is never used on a user's profile page.
        /// </summary>
        protected virtual void UpdateNewflag()
        {
            if (Data.IsNewFlag && !IsUserProfile)
            {
                tbkCreatedTime.Foreground = ResourceConstants.newColor;
            }
            else
            {
                tbkCreatedTime.Foreground = ResourceConstants.oldColor;
            }
        }


        /// <summary>
        /// The case strings must match the property names JStatus raises, including the spelling
        /// "FowardCount". A name that does not match falls to default and the card is not updated.
        /// </summary>
        void NewValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                default:
                    break;
                case "IsMore":
                    //加载更多按钮
                    UpdateLoadMoreButton();
                    break;
                case "IsFirst":
                    //刷新时间
                    UpdateRefreshTimePanel();
                    break;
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
            }
        }

        /// <summary>
        /// A count of zero hides both the icon and the number.
        /// </summary>
        private void ShowCommentCountAndPic(JStatus data)
        {
            if (data.CommentCount > 0)
            {
                tbkComment.Text = data.CommentCount.ToString();
                tbkComment.Visibility = imgComment.Visibility = Visibility.Visible;
            }
            else
            {
                tbkComment.Visibility = imgComment.Visibility = Visibility.Collapsed;
            }
        }

        private void ShowForwardCountAndPic(JStatus data)
        {
            //转发数
            if (data.FowardCount > 0)
            {
                tbkForward.Text = data.FowardCount.ToString();
                tbkForward.Visibility = imgForward.Visibility = Visibility.Visible;
            }
            else
            {
                tbkForward.Visibility = imgForward.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The panel is removed before it is inserted because adding an element that already has a
        /// parent throws. Index 0 puts it first among root's children. It has no row set, so it
        /// lands in row 0, the top row of the card.
        /// </summary>
        private void UpdateRefreshTimePanel()
        {
            if (Data.IsFirst)
            {
                if (null == panRefreshTime)
                {
                    panRefreshTime = BuildRefreshTimePanel();
                }
                else if (root.Children.Contains(panRefreshTime))
                {
                    root.Children.Remove(panRefreshTime);
                }

                root.Children.Insert(0, panRefreshTime);
            }
            else
            {
                if (null != panRefreshTime)
                {
                    root.Children.Remove(panRefreshTime);
                }
            }
        }


        /// <summary>
        /// The Contains check keeps the button from being added twice when IsMore is raised again.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data.IsMore)
            {
                if (null == btnLoadMore)
                {
                    btnLoadMore = CreateButtonMore();
                }
                if (!root.Children.Contains(btnLoadMore))
                {
                    root.Children.Add(btnLoadMore);
                }
            }
            else
            {
                if (null != btnLoadMore && root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
            }
        }

        protected override bool IsWeiboImageDownloaded()
        {
            if (IsNoImage)
            {
                return true;
            }

            if (Data.IsImageLoaded)
            {
                return true;
            }
            else if (Data.RetweetedStatus != null && Data.RetweetedStatus.IsImageLoaded)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        public Storyboard WeiboImgStoryboard
        {
            get
            {
                if (null == weiboImgStoryboard)
                {
                    weiboImgStoryboard = CommonListItemHelper.CreateImageFadeStoryboard(WeiboImage);
                }
                return weiboImgStoryboard;
            }
        }

        private void SetWeiboImageSource(System.Windows.Media.ImageSource source)
        {
            WeiboImage.Source = source;
            WeiboImgStoryboard.Begin();
        }


        protected override void LoadWeiboImage()
        {
            // Nothing is downloaded when images are off or a picture is already cached on the
            // status or on its quoted status.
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
                var task = new ImageDLoader.ImageTask
                {
                    id = Data.Id,
                    url = Data.ThumbnailPic,
                    type = ImageDefine.DImageType.HeaderImage,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, loadedImage, stream) =>
                {
                    // The id check drops a result that arrives after the card has been rebound to
                    // another status. A result that arrives while scrolling is not shown or
                    // cached, so the image counts as not loaded and can be requested again.
                    if (!IsScrolling && !string.IsNullOrEmpty(id) && id.Equals(Data.Id) && loadedImage != null)
                    {
                        var image = loadedImage as BitmapImage;
                        SetWeiboImageSource(image);
                        Data.SetImageSource(image);
                    }
                })
                };
                ImageDLoader.InserToPool(task);
            }
            else if (Data.RetweetedStatus != null && !string.IsNullOrEmpty(Data.RetweetedStatus.ThumbnailPic))
            {
                var task = new ImageDLoader.ImageTask
                {
                    id = Data.RetweetedStatus.Id,
                    url = Data.RetweetedStatus.ThumbnailPic,
                    type = ImageDefine.DImageType.HeaderImage,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, loadedImage, stream) =>
                {
                    // Checks the quoted status's id so a late download is not shown on a card
                    // rebound to a different post.
                    if (loadedImage != null && null != Data.RetweetedStatus && !string.IsNullOrEmpty(id) && id.Equals(Data.RetweetedStatus.Id))
                    {
                        var image = loadedImage as BitmapImage;
                        SetWeiboImageSource(image);
                        Data.RetweetedStatus.SetImageSource(image);
                    }
                })
                };
                ImageDLoader.InserToPool(task);
            }
        }

        
        /// <summary>
        /// The favourite item is looked up by position. SetupMenu adds repost, comment, favourite
        /// in that order, so any override must keep favourite at index 2. Its header starts empty
        /// and is set here each time the menu loads or Favorited changes.
        /// </summary>
        protected virtual void UpdateMenuData()
        {
            if (null != menu && menu.Items.Count > 2)
            {
                var favoriteItem = menu.Items[2] as MenuItem;
                if (Data.Favorited)
                {
                    favoriteItem.Header = TalnenexLanguages.CancelFavorite;
                }
                else
                {
                    favoriteItem.Header = TalnenexLanguages.Favorite;
                }
            }
        }
        #region Menu

        /// <summary>
        /// Click handlers are attached in SetupMenuCommand, not here.
        /// </summary>
        protected virtual void SetupMenu()
        {
            menu = new ContextMenu();
            
            menu.IsFadeEnabled = false;
            menu.IsZoomEnabled = false;
            menu.Style = (Style)App.Current.Resources["S_ContextMenu"];

            var menuItemStyle = (Style)App.Current.Resources["S_ContextMenuItem"];

                    miRepost = new MenuItem
                    {
                        Style = menuItemStyle,
                        Header = TalnenexLanguages.Repost,
                    };

                    miComment = new MenuItem
                    {
                        Style = menuItemStyle,
                        Header = TalnenexLanguages.Comment,
                    };

                    miFavorite = new MenuItem
                    {
                        Style = menuItemStyle,
                    };

            miCopyStatus = new MenuItem
                    {
                        Style = menuItemStyle,
                        Header = TalnenexLanguages.Copy,
                    };

            miCommentOrigin = new MenuItem
                    {
                        Style = menuItemStyle,
                        Header = TalnenexLanguages.CommentOriginTalnenex,
                    };

            menu.Items.Add(miRepost);
            menu.Items.Add(miComment);
            menu.Items.Add(miFavorite);
            menu.Items.Add(miCopyStatus);
            menu.Items.Add(miCommentOrigin);
        }

        void miFavorite_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.FavoriteCommand.Execute(Data);
        }
        void miCommentOrigin_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CommentOriginStatusCommand.Execute(Data);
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
            ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
        }

        /// <summary>
        /// The comment-on-original item is shown only when the quoted post has a user. The open
        /// flag on MainUserPageVM is cleared again when the menu unloads.
        /// </summary>
        protected void contextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            
            UpdateMenuData();
            if (null != miCommentOrigin)
            {
                if (null != Data.RetweetedStatus && null!=Data.RetweetedStatus.User)
                {
                    miCommentOrigin.Visibility = Visibility.Visible;
                }
                else
                {
                    miCommentOrigin.Visibility = Visibility.Collapsed;
                }
            }

            ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = true;
        }

        protected virtual void ClearMenuCommand()
        {
            ContextMenuService.SetContextMenu(this.root, null);
            if (null != miRepost)
            {
                miRepost.Click -= miRepost_Click;
                miComment.Click -= miComment_Click;
                miFavorite.Click -= miFavorite_Click;
                miCopyStatus.Click -= miCopyStatus_Click;
                miCommentOrigin.Click -= miCommentOrigin_Click;
            }
            if (null != menu)
            {
                menu.Loaded -= contextMenu_Loaded;
                menu.Unloaded -= contextMenu_Unloaded;
            }
        }

        /// <summary>
        /// Every handler attached here has a matching detach in ClearMenuCommand. Loaded can fire
        /// again after Unloaded, so the two methods must stay symmetric or clicks would run their
        /// command more than once.
        /// </summary>
        protected virtual void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(this.root, this.menu);
            if (null != miRepost)
            {
                miRepost.Click += miRepost_Click;
                miComment.Click += miComment_Click;
                miFavorite.Click += miFavorite_Click;
                miCopyStatus.Click += miCopyStatus_Click;
                miCommentOrigin.Click += miCommentOrigin_Click;
            }
            if (null != menu)
            {
                menu.Loaded += contextMenu_Loaded;
                menu.Unloaded += contextMenu_Unloaded;
            }
        }
        #endregion
        /// <summary>
        /// Resyncs the avatar from the cached image as a side effect. A status without a user
        /// reports done, so no download is requested for it.
        /// </summary>
        protected override bool IsProfileImageDownloaded()
        {
            if (Data.User == null)
            {
                return true;
            }
            if (Data.User.IsImageLoaded && ProfileImage.Source != Data.User.ImageSource)
            {
                ProfileImage.Source = Data.User.ImageSource;
            }
            return Data.User.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage)
                return;

            if (Data.User == null || Data.User.IsImageLoaded)
                return;
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask
            {
                id = Data.User.Id,
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.ProfileImage,
                loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                {
                    // Caches the bitmap on the user before showing it. The id check keeps a late
                    // download from painting another author's avatar on a rebound card.
                    if (!IsScrolling && image != null && !string.IsNullOrEmpty(id) && Data.User != null && id.Equals(Data.User.Id))
                    {
                        Data.User.SetProfileImageSource(image as BitmapImage);
                        SetProfileImage(Data.User.ImageSource);
                    }
                }),
            });

        }
        #region command
  
        /// <summary>
        /// Passes the user, not the status.
        /// </summary>
        protected virtual void ViewProfile()
        {

            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);

        }

        protected virtual void ViewDetailWeibo()
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewDetailWeiboCommand.Execute(Data);
        }
        #endregion
        #endregion
    }
}
