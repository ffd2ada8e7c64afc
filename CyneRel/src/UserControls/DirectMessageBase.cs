/*
 * Builds a chat-style direct message row in code and keeps it in step with the MessageItem it
 * shows. The base control calls BuildBody with a header canvas to create the visual tree and
 * context menu, then UpdateData whenever the shown message changes. UpdateData moves the
 * PropertyChanged subscription to the new message and shows or hides the picture panel and voice
 * indicator for it. Loaded and Unloaded attach and detach the context menu and that subscription,
 * and Msg_PropertyChanged drives the voice animation from the message's playing and downloading
 * flags. Menu clicks and taps are passed as commands to the page's DirectMessageViewModel, with
 * the message as parameter.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.ViewModel;
using CyneRel.DataBase;
using Languages;
using System.Windows.Media;
using System.IO;
using System.Windows.Resources;
using System.Windows.Media.Imaging;

namespace CyneRel.UserControls
{
    public class DirectMessageBase : ObservableBaseControl<MessageItem>
    {
        private DirectMessageViewModel _Vm;
        /// <summary>
        /// Lazily takes the view model from the DataContext of the page hosted in the application's
        /// root Frame. The cast fails if RootVisual is not a Frame or its Content is not a
        /// PhoneApplicationPage. A null result is not cached, so the lookup repeats on each access
        /// until the page's DataContext is a DirectMessageViewModel.
        /// </summary>
        public DirectMessageViewModel Vm
        {
            get
            {
                if (_Vm == null)
                {
                    _Vm = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as DirectMessageViewModel;
                }
                return _Vm;
            }
        }
        public DirectMessageBase()
        {
            this.Loaded += DirectMessageBase_Loaded;
            this.Unloaded += DirectMessageBase_Unloaded;
        }

        /// <summary>
        /// Closes an open menu, stops listening to the message and detaches the menu from root.
        /// Loaded attaches them again, so a control that is unloaded and reloaded ends up in the
        /// same state.
        /// </summary>
        protected virtual void DirectMessageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (menu != null && menu.IsOpen)
            {
                menu.IsOpen = false;
            }
            if (Data != null)
            {
                Data.PropertyChanged -= Msg_PropertyChanged;
            }
            ClearMenu();
        }

        /// <summary>
        /// The menu is attached here as well as in BuildMenu, because Unloaded clears it and a
        /// reloaded control would otherwise have no context menu.
        /// </summary>
        protected virtual void DirectMessageBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (menu != null)
            {
                ContextMenuService.SetContextMenu(root, menu);
                menu.Loaded += menu_Loaded;
                menu.Unloaded += menu_Unloaded;
            }
            if (Data != null)
            {
                // Removing the handler before adding it keeps exactly one subscription when Loaded
                // fires more than once or UpdateData has already subscribed to the same message.
                Data.PropertyChanged -= Msg_PropertyChanged;
                Data.PropertyChanged += Msg_PropertyChanged;
            }
        }

        /// <summary>
        /// Set while the context menu is showing; WeiboImage_Tap reads and clears it to ignore the
        /// first image tap that follows.
        /// </summary>
        private bool isMenuOpened = false;
        void menu_Unloaded(object sender, RoutedEventArgs e)
        {
            isMenuOpened = false;
        }

        private void ClearMenu()
        {
            ContextMenuService.SetContextMenu(root, null);
        }
        private ContextMenu menu;
        private MenuItem miDelete;
        private MenuItem miCopy;
        private MenuItem miResend;
        /// <summary>
        /// Creates the context menu from the application styles "S_ContextMenu" and
        /// "S_ContextMenuItem", wires the click handlers and attaches the menu to root. It reads
        /// root, so it must run after BuildBody has created the grid.
        /// </summary>
        protected void BuildMenu()
        {
            menu = new ContextMenu { Style = Application.Current.Resources["S_ContextMenu"] as Style};
            var MenuItemStyle = Application.Current.Resources["S_ContextMenuItem"] as Style;
            miDelete = new MenuItem { Style = MenuItemStyle, Header = TalnenexLanguages.Delete };
            miCopy = new MenuItem { Style = MenuItemStyle, Header = TalnenexLanguages.Copy };
            miResend = new MenuItem { Style = MenuItemStyle, Header = TalnenexLanguages.Copy };
            
            miDelete.Click += miDelete_Click;
            miCopy.Click += miCopy_Click;
            miResend.Click += miResend_Click;
            menu.Items.Add(miDelete);
            menu.Items.Add(miCopy);
            ContextMenuService.SetContextMenu(root, menu);
        }
        /// <summary>
        /// Runs each time the menu is shown, so the item states follow the message's current upload
        /// state. Example: with UpState Error, resend is visible and delete stays visible; with
        /// UpState Uploading, resend is collapsed and delete is hidden.
        /// </summary>
        void menu_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null && Data.MsgToSend != null && Data.MsgToSend.UpState == NetDefine.UploadState.Error)
            {
                miResend.Visibility = Visibility.Visible;
            }
            else
            {
                miResend.Visibility = Visibility.Collapsed;
            }
            if (Data != null && Data.MsgToSend != null && Data.MsgToSend.UpState == NetDefine.UploadState.Uploading)
            {
                miDelete.Visibility = Visibility.Collapsed;
            }
            else
            {
                miDelete.Visibility = Visibility.Visible;
            }
            isMenuOpened = true;
        }
        /// <summary>
        /// Inner grid of the bubble: column 0 sizes to its content, column 1 takes the rest and
        /// holds the text and picture panel.
        /// </summary>
        public Grid panContent;
        protected Grid root;
        protected Canvas gdProfile;
        protected Grid rightPanel;
        protected Button btnContent;
        protected Border border;
        protected StaticEmotionRichTextBox tbkWeibo;
        protected TextBlock tbkCreatedTime;
        /// <summary>
        /// Picture panel from CreateImagePanel; UpdateData creates it again if it is null and the
        /// message has a picture.
        /// </summary>
        protected Canvas picPanel;
        protected Image rightArrow;
        protected Button btnVoiceIndicator;
        protected Button btnLoadMore;
        protected ProgressBar sendingProgress;
        protected System.Windows.Shapes.Rectangle alphaRec;
        protected Canvas grdSoundIndicator;
        /// <summary>
        /// Voice animation built by InitAnimation; null until BuildVoiceIndicator runs, which is
        /// why the property handler checks it before Begin or Stop.
        /// </summary>
        protected System.Windows.Media.Animation.Storyboard sbAnimation;
        protected Image img1;
        protected Image img2;
        protected Image img3;
        /// <summary>
        /// Cycles the three stacked voice images by toggling the visibility of the upper two. With
        /// img3 on top: from 0 to 0.3 s all are visible so img3 shows; from 0.3 to 0.6 s img3 is
        /// collapsed so img2 shows; from 0.6 to 0.9 s both are collapsed so img1 shows; at 0.9 s
        /// both become visible and the storyboard repeats forever. img2 and img3 must exist, so
        /// BuildPlaySoundImage has to run first.
        /// </summary>
        protected void InitAnimation()
        {
            this.sbAnimation = new System.Windows.Media.Animation.Storyboard();
            this.sbAnimation.FillBehavior = System.Windows.Media.Animation.FillBehavior.HoldEnd;
            this.sbAnimation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;
            System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames img2Visibility = new System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames();

            System.Windows.Media.Animation.Storyboard.SetTargetProperty(img2Visibility, new PropertyPath("(UIElement.Visibility)"));
            img2Visibility.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteObjectKeyFrame
            {
                KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.6)),
                Value = Visibility.Collapsed
            });
            img2Visibility.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteObjectKeyFrame
            {
                KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.9)),
                Value = Visibility.Visible
            });
            System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames img3Visibility = new System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames();
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(img3Visibility, new PropertyPath("(UIElement.Visibility)"));
            img3Visibility.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteObjectKeyFrame
            {
                KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3)),
                Value = Visibility.Collapsed
            });
            img3Visibility.KeyFrames.Add(new System.Windows.Media.Animation.DiscreteObjectKeyFrame
            {
                KeyTime = System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.9)),
                Value = Visibility.Visible
            });
            this.sbAnimation.Children.Add(img2Visibility);
            this.sbAnimation.Children.Add(img3Visibility);
            System.Windows.Media.Animation.Storyboard.SetTarget(img2Visibility, this.img2);
            System.Windows.Media.Animation.Storyboard.SetTarget(img3Visibility, this.img3);
        }
        /// <summary>
        /// Each image set below assigns its resource keys to img1, img2 and img3; the download and
        /// uploading sets use reverse numbering to the sound set, so the cycle runs through them in
        /// the opposite order.
        /// </summary>
        protected void SetSoundAnimationImage()
        {
            img1.Source = Application.Current.Resources["S_DMVoice1"] as BitmapImage;
            img2.Source = Application.Current.Resources["S_DMVoice2"] as BitmapImage;
            img3.Source = Application.Current.Resources["S_DMVoice3"] as BitmapImage;
        }
        protected void SetDownloadAnimationImage()
        {
            img1.Source = Application.Current.Resources["S_DMVoiceDownloading3"] as BitmapImage;
            img2.Source = Application.Current.Resources["S_DMVoiceDownloading2"] as BitmapImage;
            img3.Source = Application.Current.Resources["S_DMVoiceDownloading1"] as BitmapImage;
        }
        protected void SetUploadingAnimationImage()
        {
            img1.Source = Application.Current.Resources["S_DMSendVoice3"] as BitmapImage;
            img2.Source = Application.Current.Resources["S_DMSendVoice2"] as BitmapImage;
            img3.Source = Application.Current.Resources["S_DMSendVoice1"] as BitmapImage;
        }
        /// <summary>
        /// Stacks three 48x48 images in one canvas in the order img1, img2, img3, so img3 is drawn
        /// on top and hides the others while visible; InitAnimation relies on this order.
        /// </summary>
        protected Canvas BuildPlaySoundImage()
        {
            var panSnd = new Canvas
            {
                Height = 48,
                Width = 48,
            };
            img1 = new Image { Height = 48, Width = 48, Source = Application.Current.Resources["S_DMVoice1"] as BitmapImage };
            img2 = new Image { Height = 48, Width = 48, Source = Application.Current.Resources["S_DMVoice2"] as BitmapImage };
            img3 = new Image { Height = 48, Width = 48, Source = Application.Current.Resources["S_DMVoice3"] as BitmapImage };
            panSnd.Children.Add(img1);

            panSnd.Children.Add(img2);
            panSnd.Children.Add(img3);
  
            return panSnd;
        }
        /// <summary>
        /// Treats a manipulation as a tap only when the total movement is under 10 on both axes.
        /// Example: a translation of (4, -7) opens the profile, while (12, 0) is taken as a scroll
        /// and does nothing.
        /// </summary>
        protected void gdProfile_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            Point totalTranslation = e.TotalManipulation.Translation;
            if (Math.Abs(totalTranslation.X) < 10)
            {
                if (Math.Abs(e.TotalManipulation.Translation.Y) < 10)
                {
                    ViewProfile();
                }
            }
        }
        /// <summary>
        /// Hook for subclasses to open the sender's profile; the base does nothing.
        /// </summary>
        protected virtual void ViewProfile() { }
        /// <summary>
        /// Builds the 121x121 picture frame: a stretched background image, the 110x110 message
        /// image cropped to fill, a white 60% opacity overlay and a progress bar, the last two
        /// collapsed. It assigns WeiboImage and alphaRec, sets sendingProgress and places the panel
        /// in column 1, row 1 of the grid it is added to.
        /// </summary>
        protected Canvas CreateImagePanel()
        {
            Canvas panel = new Canvas
            {
                Width = 121,
                Height = 121,
                Margin = new Thickness(12, 0, 12, 10),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            panel.Background = new ImageBrush
            {
                Stretch = Stretch.Fill,
                ImageSource = Application.Current.Resources["S_DMPicBG"] as BitmapImage
            };
            WeiboImage = new Image
            {
                Width = 110,
                Height = 110,
                Stretch = Stretch.UniformToFill,
                Margin = new Thickness(4, 4, 7, 7)
            };
            panel.Children.Add(WeiboImage);
            alphaRec = new System.Windows.Shapes.Rectangle
            {
                Width = 118,
                Height = 118,
                Margin = new Thickness(0, 0, 3, 3),
                Fill = new SolidColorBrush(Colors.White),
                Opacity = 0.6,
                Visibility = Visibility.Collapsed,
            };
            sendingProgress = new ProgressBar
            {
                Width = 100,
                Height = 16,
                Margin = new Thickness(7, 10, 0, 0),
                Style = Application.Current.Resources["S_ProgressBarDM"] as Style,
                Visibility = Visibility.Collapsed
            };
            panel.Children.Add(alphaRec);
            panel.Children.Add(sendingProgress);
            Grid.SetColumn(panel, 1);
            Grid.SetRow(panel, 1);
            WeiboImage.Tap += WeiboImage_Tap;
            return panel;
        }
        protected override Canvas BuildHeader()
        {
            return CreateHeaderPanel();
        }
        /// <summary>
        /// Plays the recording through the view model only when the message has one; taps on
        /// messages without a record are ignored.
        /// </summary>
        private void rightPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (Data != null && Data.IsHasRecord)
            {
                Vm.PlayRecordCommand.Execute(Data);
            }
        }
        protected virtual void BuildBody() { }
        /// <summary>
        /// Builds the row: a grid with 53-pixel side columns and a flexible middle column, the
        /// created time above in row 0, and the content button in the middle column of row 1. The
        /// button hosts rightPanel, which holds the bordered panContent and a small arrow image.
        /// </summary>
        protected override void BuildBody(Canvas header)
        {
            root = new Grid
            {
                Margin = new Thickness
                {
                    Top = 20
                },
                Background = CyneRel.Common.Constants.TransparentBG
            };
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
   
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(53, GridUnitType.Pixel) });
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(53, GridUnitType.Pixel) });

            // The header supplied by the base class is used as the profile area, and its
            // manipulation handler opens the profile on a tap.
            gdProfile = header;
            gdProfile.ManipulationCompleted += gdProfile_ManipulationCompleted;
            Grid.SetRow(gdProfile, 2);
            root.Children.Add(gdProfile);

            btnContent = new Button { BorderThickness = new Thickness(0), BorderBrush = null, Style = Application.Current.Resources["S_btnList"] as Style, FontFamily = Application.Current.Resources["PhoneFontFamilyNormal"] as FontFamily, VerticalAlignment = System.Windows.VerticalAlignment.Top ,
            HorizontalContentAlignment=HorizontalAlignment.Stretch};
            rightPanel = new Grid { VerticalAlignment = System.Windows.VerticalAlignment.Top };
            rightPanel.Tap += rightPanel_Tap;
            rightPanel.RowDefinitions.Add(new RowDefinition());
            rightPanel.RowDefinitions.Add(new RowDefinition());
            Grid.SetColumn(btnContent, 1);
            Grid.SetRow(btnContent, 1);
            // Only the content button gets the tilt effect.
            TiltEffect.SetIsTiltEnabled(btnContent, true);
            border = new Border { BorderThickness = new System.Windows.Thickness(3) };
            
            tbkCreatedTime = new TextBlock { Foreground = Application.Current.Resources["S_DmCreatedAt"] as SolidColorBrush, HorizontalAlignment = HorizontalAlignment.Center, Margin = new System.Windows.Thickness { Top = 10, Bottom = 10 } };
            Grid.SetColumn(tbkCreatedTime, 1);
            root.Children.Add(tbkCreatedTime);

            panContent = new Grid();
            panContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            panContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            panContent.RowDefinitions.Add(new RowDefinition());
            panContent.RowDefinitions.Add(new RowDefinition());
            // The text box gets its link command from the main user page view model, not from Vm.
            tbkWeibo = new StaticEmotionRichTextBox
            {
                Margin = new Thickness(10),
                FontSize = 20,
                Foreground = CyneRel.Common.ResourceConstants.DisplayNameForeground,
                TextBlockStyle = CyneRel.Common.ResourceConstants.S_DMForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityForDMCommand,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                HyperLinkForeground = CyneRel.Common.ResourceConstants.S_DMForeground
            };
            Grid.SetColumn(tbkWeibo, 1);
            panContent.Children.Add(tbkWeibo);

            picPanel = CreateImagePanel();
            panContent.Children.Add(picPanel);
            border.Child = panContent;

            rightPanel.Children.Add(border);
            rightArrow = new Image
            {
                VerticalAlignment=VerticalAlignment.Top,
                Width=6,
                Height=6,
                Stretch= Stretch.None,
                Margin=new Thickness {Top=4 }
            };
            rightPanel.Children.Add(rightArrow);
            btnContent.Content = rightPanel;
            root.Children.Add(btnContent);
            // BuildMenu is called after root exists because it attaches the menu to root.
            BuildMenu();
            this.Content = root;
            // BuildLayoutStyle runs last, so a subclass override sees every element created above.
            BuildLayoutStyle();
        }

        private void miResend_Click(object sender, RoutedEventArgs e)
        {
            Vm.ResendCommand.Execute(Data);
        }

        private void miCopy_Click(object sender, RoutedEventArgs e)
        {
            Vm.CopyDMCommand.Execute(Data);
        }

        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            Vm.DeleteDMCommand.Execute(Data);
        }

        /// <summary>
        /// Builds the voice image canvas and the animation over it, then wraps them in a square
        /// button. The button is returned without grid cell settings, and UpdateData adds it to
        /// panContent.
        /// </summary>
        protected Button BuildVoiceIndicator()
        {

            var soundindicator = BuildPlaySoundImage();
            this.grdSoundIndicator = soundindicator;
            InitAnimation();
            var btn = new Button { Content = soundindicator, Style = Application.Current.Resources["S_btn_weiboSquare"] as Style };
            return btn;
        }
        protected virtual void BuildLayoutStyle() { }
        /// <summary>
        /// Loads the attached picture only when there is a URL and it is not downloaded yet. The
        /// message is copied to a local so each callback writes into the message that asked for it,
        /// even if Data is replaced before the image arrives. Messages being sent read the image
        /// from local storage; received ones queue a small-size download, and a null image from the
        /// download is ignored.
        /// </summary>
        protected override void LoadWeiboImage()
        {
            var url = Data.AttachPicUrl;
            if (!string.IsNullOrEmpty(url) && !Data.IsImageDownloaded)
            {
                var msg = Data;
                if (Data.MsgToSend != null)
                {
                    GarraRio.ImageDLoader.ReadLocalImage(url,
                        (BitmapImage img) =>
                        {
                            msg.SetImageSource(img);
                        });
                }
                else
                {
                    GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask 
                    { 
                        url = Data.AttachPicUrl,
                        type = ImageDefine.DImageType.SMALL,
                        loadCompleted = (string id, string taskUrl, object image, Stream stream) =>
                        {
                            if (image != null)
                            {
                                msg.SetImageSource(image as BitmapImage);
                            }
                        }
                    });
                }
                // The base implementation runs only when a load was started in this method.
                base.LoadWeiboImage();
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old message to the new one, so property
        /// events of a message no longer shown reach this control only if Loaded subscribes it
        /// again. Removing before adding keeps a single subscription if the same message is set
        /// again.
        /// </summary>
        protected override void UpdateData(MessageItem oldValue, MessageItem newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= Msg_PropertyChanged;
            }
            if (newValue != null)
            {
                newValue.PropertyChanged -= Msg_PropertyChanged;
                newValue.PropertyChanged += Msg_PropertyChanged;
            }
            // The picture panel and the voice button are created on first need and later only
            // shown or collapsed, so one control can serve messages with and without attachments.
            if (Data.IsHasPic)
            {
                if (picPanel == null)
                {
                    picPanel = CreateImagePanel();
                    panContent.Children.Add(picPanel);
                }
                picPanel.Visibility = Visibility.Visible;
            }
            else
            {
                if (picPanel != null)
                {
                    picPanel.Visibility = Visibility.Collapsed;      
                }
            }
            tbkWeibo.Message = Data;
            // One-way bindings keep the time text and its visibility following DisplayTime and
            // IsTimeVisible on the message.
            tbkCreatedTime.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("DisplayTime") { Mode = System.Windows.Data.BindingMode.OneWay, Source = Data });
             
            tbkCreatedTime.SetBinding(UIElement.VisibilityProperty,new System.Windows.Data.Binding("IsTimeVisible") { Mode =System.Windows.Data.BindingMode.OneWay,Source=Data });
            if (newValue.IsHasPic)
            {
                WeiboImage.Visibility = Visibility.Visible;
                // A downloaded image is set directly; otherwise Source is bound to ImageSource so
                // the picture appears once the loader sets it on the message.
                if (Data.IsImageDownloaded)
                {
                    WeiboImage.Source = Data.ImageSource;
                }
                else
                {        
                    WeiboImage.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("ImageSource") { Mode = System.Windows.Data.BindingMode.OneWay, Source = Data });
                }
            }
            else if (WeiboImage != null)
            {
                WeiboImage.Visibility = Visibility.Collapsed;
            }
            if (newValue.IsHasRecord)
            {
                if (btnVoiceIndicator == null)
                {
                    btnVoiceIndicator = BuildVoiceIndicator();
                    panContent.Children.Add(btnVoiceIndicator);
                }
                btnVoiceIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                if (btnVoiceIndicator != null)
                {
                    btnVoiceIndicator.Visibility = Visibility.Collapsed;
                }
            }
            // Hook for subclasses to bind the sender's profile image, called after every data
            // change.
            BindingProfileImage();
        }
        /// <summary>
        /// Keeps the voice animation in step with the message. A change of IsPlaying restores the
        /// sound images and starts or stops the cycle. When IsDownloading becomes true the download
        /// images cycle. When it becomes false the sound images return and the cycle continues only
        /// if the message is still playing. Other property names are ignored.
        /// </summary>
        void Msg_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                SetSoundAnimationImage();
                if (Data.IsPlaying)
                {
                    if (sbAnimation != null)
                    {
                        sbAnimation.Begin();
                    }
                }
                else
                {
                    if (sbAnimation != null)
                    {
                        sbAnimation.Stop();
                    }
                }
            }
            else if (e.PropertyName == "IsDownloading")
            {
                if (Data.IsDownloading)
                {
                    SetDownloadAnimationImage();
                    if (sbAnimation != null)
                    {
                        sbAnimation.Begin();
                    }
                }
                else
                {
                    SetSoundAnimationImage();
                    if (sbAnimation != null && Data.IsPlaying)
                    {
                        sbAnimation.Begin();
                    }
                    else if (sbAnimation != null)
                    {
                        sbAnimation.Stop();
                    }
                }
            }
        }
        protected virtual void BindingProfileImage() { }

        /// <summary>
        /// The first tap after the context menu was shown only clears isMenuOpened and does nothing
        /// else. Other taps open the large image through the view model and mark the event handled,
        /// so it does not also reach the handlers above the image.
        /// </summary>
        private void WeiboImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {

            if (isMenuOpened)
            {
                isMenuOpened = false;
                return;
            }
            Vm.ViewBigImgCommand.Execute(Data);

            e.Handled = true;

        }
    }
}
