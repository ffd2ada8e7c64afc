/*
 * Renders one notification entry: the sender's avatar, name and badge, the notice text in a rich
 * text box with emoticons and links, the display time, and an optional load-more button below.
 * BuildBody lays out a seven-row grid once, and UpdateData fills it from an AppNotice and its
 * User. A PropertyChanged subscription, moved by Loaded, Unloaded and UpdateData, refreshes the
 * time on "DisplayCreateAt" and the button on "IsMore". Tapping the name, or a nearly still touch
 * on the avatar, opens the sender's profile through the main user page view model; this is ignored
 * while the list scrolls.
 */
using GarraRio;
using CyneRel.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalbeVo.Model.JObjectDefine;
using System.Windows.Media.Animation;
using System.Windows.Data;
namespace CyneRel.UserControls
{
    public class NotificationItem : ObservableBaseControl<AppNotice>
    {
        private StackPanel panUserName;

        private TextBlock tbkUserName;
        private Image imgVerified;
        private StaticEmotionRichTextBox tbkWeibo;
        protected TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        /// <summary>
        /// Created on first need by CreateButtonMore and reused; it sits in row 5 of root when
        /// shown.
        /// </summary>
        protected Button btnLoadMore;
        protected Grid root;
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // There is nothing to detach when no data is bound.
            if (Data == null) 
            {
                return;
            }
            Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
        }
        /// <summary>
        /// 加载事件，添加了数据刷新绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null) 
            {
                // Removing before adding keeps exactly one subscription however often Loaded
                // fires; this subscription is made even when the notice has no User.
                Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
                Data.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged);
                // This runs only with data bound, since UpdateLoadMoreButton reads Data.IsMore
                // without a null check.
                UpdateLoadMoreButton();
            }
        }
        protected override void BuildBody(Canvas header)
        {

            #region 

            // Column 1 gets no element in rows 0, 3 and 6. The transparent background makes empty
            // areas of the grid hit-testable, which a null background would not be.
            root = new Grid() {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness()
                {
                    Bottom = 10, Top = 5, Left = -12, Right = 8
                },
                Background = new SolidColorBrush(Colors.Transparent)
            };
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            Canvas cav;
            // With an avatar, the canvas spans rows 1 to 4 of column 0 and gets its own
            // manipulation handler; without one, the grid's left margin moves from -12 to 0.
            if (!IsNoImage)
            {
                cav = header;
                cav.Margin = new Thickness(24, 12, 10, 0);
                cav.ManipulationCompleted += gdProfile_ManipulationCompleted;
                Grid.SetRowSpan(cav, 4);
                Grid.SetRow(cav, 1);
                root.Children.Add(cav);
            }
            else
            {
                root.Margin = new Thickness ()
                {
                    Bottom = 10, Top = 5, Left = 0, Right = 5
                };
            }
            // Row 1, column 1 holds the name, capped at 180 pixels inside a 200-pixel panel,
            // followed by the badge.
            panUserName = new StackPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                Width = 200,
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0)
            };
            tbkUserName = new TextBlock
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis,
                Foreground = ResourceConstants.DisplayNameForeground
            };
            tbkUserName.Tap += tbkUserName_Tap;
            panUserName.Children.Add(tbkUserName);
            imgVerified = new Image();
            
            panUserName.Children.Add(imgVerified);
            Grid.SetColumn(panUserName, 1);
            Grid.SetRow(panUserName, 1);
            root.Children.Add(panUserName);
            #endregion

            // Row 2 holds the notice text, and links inside it run the main user page view model's
            // WeiboEntityCommand.
            tbkWeibo = new StaticEmotionRichTextBox
            {
                
                Foreground = ResourceConstants.DisplayNameForeground,
                TextBlockStyle = ResourceConstants.S_RichForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityCommand,
                FontSize = 20,
                HyperLinkForeground = (SolidColorBrush)Application.Current.Resources["S_HyperLinkForeground"]
            };
            Grid.SetRow(tbkWeibo, 2);
            Grid.SetColumn(tbkWeibo, 1);
            root.Children.Add(tbkWeibo);

            // Row 4 holds the created time and the source, aligned to the bottom of the row.
            StackPanel pan = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness() { Top = 5, Bottom = 7 }
            };
            Grid.SetRow(pan, 4);
            Grid.SetColumn(pan, 1);
            root.Children.Add(pan);
            tbkCreatedTime = new TextBlock
            {
                FontSize = 14,
                Foreground = ResourceConstants.oldColor
            };
            pan.Children.Add(tbkCreatedTime);
            tbkSource = new TextBlock
            {
                Margin = new Thickness() { Left = 10 },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground
            };
            pan.Children.Add(tbkSource);
            this.Content = root;
        }
        /// <summary>
        /// The tap is always marked handled so it goes no further up the tree; during scrolling it
        /// is swallowed without opening the profile.
        /// </summary>
        void tbkUserName_Tap(object sender, GestureEventArgs e) 
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }
            e.Handled = true;
        }

        void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (IsScrolling)
            {
                return;
            }
            // Only a nearly still touch counts as a tap: a horizontal move of 3.2 pixels opens the
            // profile, while -7 is treated as a swipe and left unhandled.
            if (Math.Abs(e.TotalManipulation.Translation.X) < 5.0)
            {
                ViewProfile();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The content is bound to LoadMoreContent on this control itself and no command is
        /// attached; the press is handled in button_ManipulationCompleted. The button sits in row 5
        /// across both columns.
        /// </summary>
        private Button CreateButtonMore()
        {
            Button btn = new Button()
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };
            btn.ManipulationCompleted += button_ManipulationCompleted;
            Binding bindingFillModeByColumnType = new Binding("LoadMoreContent");
            bindingFillModeByColumnType.Source = this;
            btn.SetBinding(ContentControl.ContentProperty, bindingFillModeByColumnType);
            Grid.SetRow(btn, 5);
            Grid.SetColumnSpan(btn, 2);
            return btn;
        }

        private void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // Runs the inherited LoadMoreCommand with no parameter.
            this.LoadMoreCommand.Execute((null));
        }

        protected override void UpdateData(AppNotice oldValue, AppNotice newValue)
        {
            if (oldValue != null) 
            {
                oldValue.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged); 
            }
            // A notice without a User only drops the old subscription: the control keeps showing
            // the previous values and gets no change notifications.
            if (newValue.User == null) 
            {
                return;
            }
            
            newValue.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged); 

            // WeiboImage is reset to the default picture before the new data is shown.
            if ( WeiboImage != null)
            {
                WeiboImage.Source = ResourceConstants.DefaultProfile;
            }
            // The button is added only if it is not already a child, so its place among the
            // children is kept.
            this.UpdateLoadMoreButton();
            tbkUserName.Text = Data.User.ShowName;
            tbkWeibo.Notice = Data.Notice;
            // The badge is chosen in the order personal, enterprise, then DaRen; a verified sender
            // with none of these flags keeps the previous Source.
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
            // NewValue_PropertyChanged also refreshes this text when "DisplayCreateAt" changes.
            tbkCreatedTime.Text = Data.Notice.DisplayTime;

            // 在最后根据是否下载作处理
            if (!IsNoImage)
            {
                // A missing image has its URL handed to the base control; the current ImageSource
                // is assigned either way, and the fade-in plays only for a cached image.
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

        private void NewValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayCreateAt":
                    this.tbkCreatedTime.Text = Data.Notice.DisplayTime;
                    break;
                case "IsMore":
                    UpdateLoadMoreButton();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps the button in the grid only while IsMore is true, adding it when absent and
        /// removing it when present; Data must be non-null here.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data.IsMore)
            {
                if (this.btnLoadMore == null)
                {
                    this.btnLoadMore = CreateButtonMore();
                }
                if (!root.Children.Contains(btnLoadMore))
                {
                    root.Children.Add(btnLoadMore);
                }
            }
            else if (btnLoadMore != null && root.Children.Contains(btnLoadMore))
            {
                root.Children.Remove(btnLoadMore);
            }
        }

        protected override bool IsProfileImageDownloaded()
        {
            // Reports the cache state held on the sender's user object.
            return Data.User.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage || Data.User.IsImageLoaded)
            {
                return;
            }
            // The download is queued under the sender's Id.
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask
            {
                id = Data.User.Id,
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.head,
                loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                {
                    // The callback checks again that Data and its User still exist and that the id
                    // matches, since the row may have been cleared or rebound during the download;
                    // other results are dropped.
                    if (!IsScrolling && image != null && !string.IsNullOrEmpty(id) && Data != null && Data.User != null && id.Equals(Data.User.Id))
                    {
                        var img = image as BitmapImage;
                        // Caches the image on the user object, then shows it through the base
                        // control's SetProfileImage.
                        Data.User.SetProfileImageSource(img);
                        SetProfileImage(img);
                    }
                })
            });
        }

        protected virtual void ViewProfile()
        {
            // Opens the sender's profile through MainUserPageVM's ViewProfileCommand; subclasses
            // can override this.
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }
    }
}
