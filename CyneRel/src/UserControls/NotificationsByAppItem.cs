/*
 * Shows one AppNotice as a list item: the user's name with a verification badge, the notice text,
 * its display time, an optional header canvas for the profile image, and a "load more" button.
 * BuildBody builds the grid and wires the tap handlers. UpdateData fills the grid from a new
 * notice and moves the PropertyChanged subscription from the old notice to the new one.
 * NewValue_PropertyChanged then keeps the button and the time current. Loaded re-attaches that
 * handler and Unloaded detaches it. A load-more press sets a flag that the item's own Tap handler
 * reads once, so the same gesture doesn't also select the notice.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TalbeVo.Model.JObjectDefine;
using TalbeVo.Model;
using ImageDefine;
using CyneRel.Common;
using System.Windows.Media.Imaging;

namespace CyneRel.UserControls
{
    public class NotificationsByAppItem : ObservableBaseControl<AppNotice>
    {
        /// <summary>
        /// Holds the name text and the verification icon side by side, in row 1 of the text column.
        /// </summary>
        StackPanel panUserName;
        TextBlock tbkUserName;
        Image imgVerified;

        TextBlock tbkWeibo;

        protected TextBlock tbkCreatedTime;
        TextBlock tbkSource;

        protected Button btnLoadMore;

        protected Grid root;

        /// <summary>
        /// Set by the load-more button and cleared by every item Tap, so it suppresses selection
        /// for only one Tap.
        /// </summary>
        bool isLoadMoreClicked;

        /// <summary>
        /// Detaching here means an item that has left the visual tree no longer rewrites its texts
        /// when the notice changes.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                Data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(NewValue_PropertyChanged);
            }
        }

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                // Removing before adding keeps Loaded from stacking a second handler when it fires
                // again or when UpdateData has already subscribed.
                Data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(NewValue_PropertyChanged);
                Data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NewValue_PropertyChanged);
            }

            if (Data != null)
            {
                // IsMore may have changed while the control was unloaded and not listening, so the
                // button is brought back in line here.
                UpdateLoadMoreButton();
            }
        }

        protected override void BuildBody(Canvas header)
        {
            //构建整体布局，定义行和列。
            root = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness
                {
                    Bottom = 10,
                    Top = 5,
                    Left = -12,
                    Right = 8,
                },
                Background = new SolidColorBrush(Colors.Transparent),
            };
            // Seven rows. The header canvas covers rows 1 to 4, the name sits in row 1, the
            // content in row 2, time and source in row 4, and the load-more button in row 5. Rows
            // 0, 3 and 6 hold nothing.
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            // The Auto column sizes to the header canvas, and the Star column gives all remaining
            // width to the text.
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) }); ////列1：截图
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });           

            // Without an image the canvas is not added and column 0 stays empty. The -12 left
            // margin is then replaced by 0 so the text isn't pulled past the left edge.
            if (!IsNoImage)
            {
                //构建截图所在的Canvas
                Canvas screenshotCanvas = header;
                screenshotCanvas.Margin = new Thickness(24, 12, 10, 0);
                // The canvas opens the profile through ManipulationCompleted, which lets
                // gdProfile_ManipulationCompleted ignore drags by their distance.
                screenshotCanvas.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(gdProfile_ManipulationCompleted);

                //设置Cavas的属性
                Grid.SetRowSpan(screenshotCanvas, 4);//行1至5，即4=5-1行
                // Starts at row 1 and covers rows 1 through 4, ending on the time and source row.
                Grid.SetRow(screenshotCanvas, 1);

                //绑定
                root.Children.Add(screenshotCanvas);             
               
            }
            else
            {
                root.Margin = new Thickness
                {
                    Bottom = 10,
                    Top = 5,
                    Left = 00,
                    Right = 5,
                };
            }

          
                                                            
            //绑定显示用户名的StackPanel
            panUserName = new StackPanel()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 200,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0)
            };

            //定义比较常规的用户名
            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis, //保证文字一定会在控制范围内输出
                Foreground = ResourceConstants.DisplayNameForeground
            };

            //绑定事件
            tbkUserName.Tap += new EventHandler<GestureEventArgs>(tbkUserName_Tap);
            // Its Tap handler marks the event handled, so tapping the name opens the profile
            // instead of selecting the notice.
            panUserName.Children.Add(tbkUserName);


            //用户认证类型的图标
            imgVerified = new Image();
            panUserName.Children.Add(imgVerified);

            

            //绑定到这行这列
            Grid.SetColumn(panUserName, 1);
            Grid.SetRow(panUserName, 1);
            root.Children.Add(panUserName);

            //绑定微博正文
            tbkWeibo = new TextBlock()
            {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextTrimming = TextTrimming.WordEllipsis,
                FontSize=20
            };

            //绑定到这行这列
            Grid.SetRow(tbkWeibo, 2);
            Grid.SetColumn(tbkWeibo, 1);



            //绑定
            root.Children.Add(tbkWeibo);



            // Time and source share row 4. The source is added second and offset 10 to the right
            // of the time.
            StackPanel stackPanelTimeSource = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness() { Bottom = 7, Top = 5 }
            };

            //绑定到行和列
            Grid.SetRow(stackPanelTimeSource, 4);
            Grid.SetColumn(stackPanelTimeSource, 1);

            //绑定
            root.Children.Add(stackPanelTimeSource);

            //绑定微博时间
            tbkCreatedTime = new TextBlock()
            {
                FontSize = 14,
                Foreground = ResourceConstants.oldColor
            };

            stackPanelTimeSource.Children.Add(tbkCreatedTime);


            tbkSource = new TextBlock()
            {
                Margin = new Thickness()
                {
                    Left = 10
                },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground
            };

            stackPanelTimeSource.Children.Add(tbkSource);
            //绑定           
            this.Content = root;
            // Item-level tap; the name and button handlers above decide whether this one should
            // act.
            this.Tap += new EventHandler<GestureEventArgs>(NotificationsByAppItem_Tap);


        }

        /// <summary>
        /// Read anew on every access from the page the root frame currently shows. Each 'as' cast
        /// yields null if the frame, page or DataContext is of another type.
        /// </summary>
        private CyneRel.ViewModel.GenericViewModel<AppNotice,AppNoticeList> Vm
        {
            get { return ((App.Current.RootVisual as System.Windows.Controls.Frame).Content as Microsoft.Phone.Controls.PhoneApplicationPage).DataContext as CyneRel.ViewModel.GenericViewModel<AppNotice, AppNoticeList>; }
        }
       
       
        private void NotificationsByAppItem_Tap(object sender, GestureEventArgs e)
        {
            // Skips selection right after a load-more press. The reset below runs either way, so
            // only this one Tap is skipped.
            if (!isLoadMoreClicked)
            {
                Vm.SelectCommand.Excute(Data);
            }

            isLoadMoreClicked = false;

        }

        private void tbkUserName_Tap(object sender, GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }
            // Marked handled even while scrolling, so a tap on the name never reaches the item's
            // select handler.
            e.Handled = true;
        }

        private void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!IsScrolling)
            {
                // Under 5 pixels of horizontal travel counts as a tap. For example, a
                // Translation.X of 3 or -4 opens the profile, while 12 is treated as a swipe and
                // left unhandled.
                if (Math.Abs(e.TotalManipulation.Translation.X) < 5)
                {
                    ViewProfile();
                    e.Handled = true;
                }
            }
        }

        //构造“下载更多”按钮的方法
        private Button CreateButtonMore()
        {
            //毫无疑问，马上构建设计的控件：下载更多的按钮
            Button btnMore = new Button()
            {
                Height = 80,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };

            // Sets isLoadMoreClicked so NotificationsByAppItem_Tap knows not to select the notice
            // for this gesture.
            btnMore.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(button_ManipulationCompleted);


            //绑定
            var b = new System.Windows.Data.Binding("LoadMoreContent");
            // Bound to this control's LoadMoreContent, so changing that text relabels an existing
            // button.
            b.Source = this;
            btnMore.SetBinding(ContentControl.ContentProperty, b);

            //绑定到行和列
            Grid.SetRow(btnMore, 5);
            // Row 5, spanning both columns, so the Stretch alignment fills the full item width.
            Grid.SetColumnSpan(btnMore, 2);

            return btnMore;
        }

        void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            isLoadMoreClicked = true;
            // The flag is raised before the command runs, so it is already set whatever the
            // command does.
            LoadMoreCommand.Execute(null);
        }

        protected override void UpdateData(AppNotice oldValue, AppNotice newValue)
        {
           

            if (oldValue != null)
            {
                // Detaching from the previous notice stops a reused control from reacting to a
                // notice it no longer shows.
                oldValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(NewValue_PropertyChanged);
            }

            if (newValue.User == null)
            {
                // A notice without a User gets no handler and no refresh. The control keeps
                // showing whatever it showed before.
                return;
            }

            newValue.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(NewValue_PropertyChanged);

            if (WeiboImage != null)
            {
                // Resets to the default picture first so a reused item doesn't briefly show the
                // previous user's image.
                this.WeiboImage.Source = ResourceConstants.DefaultProfile;
            }

            UpdateLoadMoreButton();

            //用户名
            tbkUserName.Text = Data.User.ShowName;

            //微博内容
            tbkWeibo.Text = Data.Notice.Content;

            //根据认证类型显示小图标
            if (Data.User.IsIdentityVerified)
            {
                imgVerified.Visibility = System.Windows.Visibility.Visible;
                // Personal takes precedence over enterprise, then DaRen. If a user is verified but
                // has none of the three flags, the icon stays visible with its previous source.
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

            //绑定时间       
            tbkCreatedTime.Text = Data.Notice.DisplayTime;
           

            if (!IsNoImage)
            {
                //加载头像
                if (!Data.User.IsImageLoaded)
                {
                    // Only an unloaded image gets its URL assigned. ImageSource is shown in both
                    // cases, and the storyboard plays only for an image already loaded.
                    this.ProfileImageUrl = Data.User.ProfileImageUrl;
                }
                this.ProfileImage.Source = Data.User.ImageSource;

                if (Data.User.IsImageLoaded)
                {
                    ProfileImgStoryboard.Begin();
                }
            }

        }

        void NewValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these two property names matter; every other change on the notice is ignored.
            switch (e.PropertyName)
            {

                case "IsMore":
                    UpdateLoadMoreButton();
                    break;
                case "DisplayCreateAt":
                    tbkCreatedTime.Text = Data.Notice.DisplayTime;
                    break;
            }
        }

        void UpdateLoadMoreButton()
        {
            //下载更多的控件
            if (Data.IsMore)
            {
                //如果尚未构建这个_button_more
                if (btnLoadMore == null)
                {
                    // Built lazily on the first notice with IsMore and reused after that. The
                    // Contains checks keep it in root at most once.
                    btnLoadMore = CreateButtonMore();
                }

                if (!root.Children.Contains(btnLoadMore))
                {
                    root.Children.Add(btnLoadMore);
                } 
            }
            else
            {
                if (btnLoadMore != null && root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }

            }        
        }

        protected override bool IsProfileImageDownloaded()
        {
            return Data.User.IsImageLoaded;
        }
        protected override void LoadProfileImage()
        {
            if (IsNoImage)
            {
                return;
            }

            if (Data.User.IsImageLoaded)
            {
                return;
            }

            // Queues a download for the current user's profile image. The callback checks the
            // returned id against Data.User.Id, because the item may show another user by the time
            // the download finishes.
            GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask()
            {
                id = Data.User.Id,
                url = Data.User.ProfileImageUrl,
                type = DImageType.Profile,
                loadCompleted = new GarraRio.ImageDLoader.Imageloaded((id, url, image, stream) =>
                {
                    // A result arriving while scrolling is dropped entirely: it is neither cached
                    // on the user nor shown. IsImageLoaded then stays false, so a later
                    // LoadProfileImage queues it again.
                    if (!IsScrolling&&image != null && !string.IsNullOrEmpty(id) && Data.User != null && id.Equals(Data.User.Id))
                    {
                        BitmapImage img = image as BitmapImage;
                        Data.User.SetProfileImageSource(img);
                        SetProfileImage(img);
                    }
                })
            });


        }

        protected virtual void ViewProfile()
        {
            // Virtual, so a derived item can send the profile tap elsewhere. Here it passes the
            // notice's User to the main user page's view command.
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }
    }
}
