/*
 * Renders an outgoing direct message whose attachment, an image or a voice recording, is being
 * uploaded, and keeps its visuals in step with the upload. BuildBody builds the bubble once.
 * Loaded and UpdateData subscribe to PropertyChanged on the message's MsgToSend, and Unloaded and
 * UpdateData detach that handler. UpState changes go to UpdateUploadState, which lazily adds the
 * image panel or voice indicator and switches the status icon, the progress overlay and the
 * animations. SendedSize changes move the progress bar. Taps resend a failed message or play a
 * sent recording, and the avatar comes from UserAccount.CurrentUser rather than from the message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using CyneRel.Utility;
using TalbeVo.Model;
using Microsoft.Phone.Controls;
using CyneRel.DataBase;
using CyneRel.Common;
using Languages;
using GarraRio;
using System.Windows.Media.Imaging;
using CyneRel.ViewModel;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.Audio;
using Image = System.Windows.Controls.Image;
using System.Windows.Media.Animation;
using System.IO;
using NetDefine;
namespace CyneRel.UserControls
{
    public class MyUploadingDMItem : DirectMessageBase
    {
        /// <summary>
        /// Bordered bubble around panContent, placed in the middle column of rightPanel.
        /// </summary>
        private Border bd;

        /// <summary>
        /// Status icon in rightPanel's first column. It is shown, with the error image, only while
        /// the upload is Failed, and it is collapsed in the other handled states.
        /// </summary>
        private Image imgState;

        /// <summary>
        /// Removing the handler before adding it keeps a single subscription even if Loaded fires
        /// again without an Unloaded in between. A new delegate for the same method and target
        /// compares equal, so the removal matches. Progress and state are then refreshed, so a
        /// reattached item shows the current upload.
        /// </summary>
        protected override void DirectMessageBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Data != null && this.Data.MsgToSend != null)
            {
                this.Data.MsgToSend.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
                this.Data.MsgToSend.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
                this.SetUploadImageAnimate();
                this.UpdateUploadState();
            }
            base.DirectMessageBase_Loaded(sender, e);
        }

        /// <summary>
        /// Detaching stops upload updates from reaching an unloaded control, and it drops the
        /// reference the message holds to this control through the handler.
        /// </summary>
        protected override void DirectMessageBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Data != null && this.Data.MsgToSend != null)
            {
                this.Data.MsgToSend.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
            }
            base.DirectMessageBase_Unloaded(sender, e);
        }

        /// <summary>
        /// Builds the visual tree once. Root is a 53px | star | 53px grid with two rows: row 0
        /// holds the creation time in the middle, and row 1 holds the bubble button in the middle
        /// and the avatar header on the right. Inside the button, rightPanel arranges the status
        /// icon, the bordered content and the arrow as auto | star | auto columns.
        /// </summary>
        protected override void BuildBody(System.Windows.Controls.Canvas header)
        {
            this.root = new Grid
            {
                Margin = new Thickness
                {
                    Top = 20.0
                },
                Background = Constants.TransparentBG,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            this.root.RowDefinitions.Add(new RowDefinition());
            this.root.RowDefinitions.Add(new RowDefinition());
            this.root.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(53.0, GridUnitType.Pixel)
            });
            this.root.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            this.root.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(53.0, GridUnitType.Pixel)
            });
            // The header goes in the right 53px column of the second row, so the avatar sits
            // beside the bubble.
            this.gdProfile = header;
            this.gdProfile.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(this.gdProfile_ManipulationCompleted);
            Grid.SetColumn(this.gdProfile, 2);
            Grid.SetRow(this.gdProfile, 1);
            this.root.Children.Add(this.gdProfile);
            this.btnContent = new System.Windows.Controls.Button
            {
                BorderThickness = new Thickness(0.0),
                BorderBrush = null,
                Style = (System.Windows.Application.Current.Resources["S_btnList"] as Style),
                FontFamily = (System.Windows.Application.Current.Resources["PhoneFontFamilyNormal"] as FontFamily),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalContentAlignment = HorizontalAlignment.Right
            };
            this.rightPanel = new Grid
            {
                Margin = new Thickness
                {
                    Right = 10.0
                },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top
            };
            // Resend and playback are driven by taps on this panel (see rightPanel_Tap), not by
            // the button's Click.
            this.rightPanel.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(this.rightPanel_Tap);
            this.rightPanel.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.0, GridUnitType.Auto)
            });
            this.rightPanel.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            this.rightPanel.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.0, GridUnitType.Auto)
            });
            this.rightPanel.RowDefinitions.Add(new RowDefinition());
            this.rightPanel.RowDefinitions.Add(new RowDefinition());
            // These two calls place the button, not the panel: middle column of root's second row,
            // under the timestamp.
            Grid.SetColumn(this.btnContent, 1);
            Grid.SetRow(this.btnContent, 1);
            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(this.btnContent, true);
            // Starts with no source. UpdateUploadState sets the error image and toggles
            // visibility.
            this.imgState = new Image
            {
                Stretch = System.Windows.Media.Stretch.None,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            Grid.SetColumn(this.imgState, 0);
            this.rightPanel.Children.Add(this.imgState);
            this.btnContent.Content = this.rightPanel;
            this.bd = new Border
            {
                Margin = new Thickness
                {
                    Right = 0.0
                },
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(3.0),
                BorderBrush = (System.Windows.Application.Current.Resources["S_DmBorderFore"] as SolidColorBrush),
                Background = (System.Windows.Application.Current.Resources["S_DmBorderBg"] as SolidColorBrush)
            };
            this.tbkCreatedTime = new TextBlock
            {
                Margin = new Thickness
                {
                    Top = 10.0,
                    Bottom = 10.0,
                    Right = 10.0
                },
                Foreground = (System.Windows.Application.Current.Resources["S_DmCreatedAt"] as SolidColorBrush),
                HorizontalAlignment = HorizontalAlignment.Center
            };
            // No row is set, so the timestamp takes the default row 0, above the bubble.
            Grid.SetColumn(this.tbkCreatedTime, 1);
            this.root.Children.Add(this.tbkCreatedTime);
            // panContent is auto | star. The lazily created image panel or voice indicator is
            // added later with no column set, so it lands in column 0, left of the text.
            this.panContent = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            this.panContent.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.0, GridUnitType.Auto)
            });
            this.panContent.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            this.panContent.RowDefinitions.Add(new RowDefinition());
            this.panContent.RowDefinitions.Add(new RowDefinition());
            // Text area for the message body. Its command is read from the main user page view
            // model once, at build time.
            this.tbkWeibo = new StaticEmotionRichTextBox
            {
                Margin = new Thickness
                {
                    Left = 5.0,
                    Right = 5.0,
                    Top = 10.0,
                    Bottom = 12.0
                },
                FontSize = 20.0,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Foreground = ResourceConstants.DisplayNameForeground,
                TextBlockStyle = ResourceConstants.S_DMForeground,
                Command = ViewModelLocator.Instance.MainUserPageVM.WeiboEntityForDMCommand,
                HyperLinkForeground = ResourceConstants.S_DMForeground
            };
            Grid.SetColumn(this.tbkWeibo, 1);
            this.panContent.Children.Add(this.tbkWeibo);
            this.bd.Child = this.panContent;
            Grid.SetColumn(this.bd, 1);
            this.rightPanel.Children.Add(this.bd);
            // Small arrow image in rightPanel's last column, pinned to the top.
            this.rightArrow = new Image
            {
                Source = (BitmapImage)System.Windows.Application.Current.Resources["S_DMRightArrow"],
                VerticalAlignment = VerticalAlignment.Top,
                Width = 6.0,
                Height = 6.0,
                HorizontalAlignment = HorizontalAlignment.Right,
                Stretch = Stretch.None,
                Margin = new Thickness
                {
                    Top = 4.0
                }
            };
            Grid.SetColumn(this.rightArrow, 2);
            this.rightPanel.Children.Add(this.rightArrow);
            this.root.Children.Add(this.btnContent);
            this.BuildMenu();
            base.Content = this.root;
        }

        /// <summary>
        /// Only two states react. A Failed message is handed to ResendCommand, and a Successful
        /// voice message goes to PlayRecordCommand. Taps on a sent image, or during Waiting or
        /// UpLoading, do nothing here.
        /// </summary>
        private void rightPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (this.Data != null
                && this.Data.MsgToSend != null)
            {
                if (this.Data.MsgToSend.UpState == UploadState.Failed)
                {
                    this.Vm.ResendCommand.Execute(this.Data);
                    return;
                }
                if (this.Data.MsgToSend.UpState == UploadState.Successful && !this.Data.MsgToSend.IsAttachmentIsImage)
                {
                    this.Vm.PlayRecordCommand.Execute(this.Data);
                }
            }
        }

        /// <summary>
        /// When the item is rebound, the subscription moves from the old message to the new one,
        /// and state is refreshed before the base class applies the rest of the data. Without the
        /// removal from oldValue, a recycled item would keep reacting to a message it no longer
        /// shows.
        /// </summary>
        protected override void UpdateData(MessageItem oldValue, MessageItem newValue)
        {
            if (oldValue != null && oldValue.MsgToSend != null)
            {
                oldValue.MsgToSend.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
            }
            if (newValue.MsgToSend != null)
            {
                newValue.MsgToSend.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
                newValue.MsgToSend.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.upAttachment_PropertyChanged);
                this.UpdateUploadState();
            }
            base.UpdateData(oldValue, newValue);
        }

        /// <summary>
        /// An UpState change refreshes the whole state display, while a SendedSize change only
        /// moves the progress bar. Other property names are ignored.
        /// </summary>
        private void upAttachment_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("UpState"))
            {
                this.UpdateUploadState();
                return;
            }
            if (e.PropertyName.Equals("SendedSize"))
            {
                this.SetUploadImageAnimate();
            }
        }

        /// <summary>
        /// Progress is shown only for image attachments with a nonzero TotalSize, which also keeps
        /// zero out of the divisor. Any percent whose integer part is not 100 makes the overlay and
        /// the bar visible. Small values are raised to 10 so the bar stays noticeable: a computed 4
        /// shows 10, and 55 shows 55. At 100 nothing changes here; the bar is cleared by
        /// HideSendingState once UpState becomes Successful.
        /// </summary>
        private void SetUploadImageAnimate()
        {
            if (Data.MsgToSend.TotalSize != 0 && Data.MsgToSend.IsAttachmentIsImage)
            {
                double percent = Data.MsgToSend.SendedSize / Data.MsgToSend.TotalSize * 100.0;
                if ((int)percent != 100)
                {
                    this.alphaRec.Visibility = Visibility.Visible;
                    this.sendingProgress.Visibility = Visibility.Visible;
                    this.sendingProgress.Opacity = 1.0;
                    this.sendingProgress.Value = (percent < 10.0) ? 10.0 : percent;
                }
            }
        }

        private void UpdateUploadState()
        {
            // Each content widget is created at most once per control, on first need: the image
            // panel for image attachments, the voice indicator otherwise.
            if (Data.MsgToSend.IsAttachmentIsImage && this.picPanel == null)
            {
                this.picPanel = this.CreateImagePanel();
                this.panContent.Children.Add(this.picPanel);
            }

            if (!Data.MsgToSend.IsAttachmentIsImage && this.btnVoiceIndicator == null)
            {
                this.btnVoiceIndicator = this.BuildVoiceIndicator();
                this.panContent.Children.Add(this.btnVoiceIndicator);
            }

            // Maps the upload state to visuals. States not listed below leave everything
            // unchanged.
            switch (Data.MsgToSend.UpState)
            {
                // UpLoading and Waiting both hide the status icon and, for voice, show the
                // uploading animation image. Only Waiting starts sbAnimation, and only if it
                // exists.
                case UploadState.UpLoading:
                    if (!Data.MsgToSend.IsAttachmentIsImage)
                    {
                        this.SetUploadingAnimationImage();
                    }
                    imgState.Visibility = Visibility.Collapsed;
                    break;
                case UploadState.Waiting:
                    if (!Data.MsgToSend.IsAttachmentIsImage)
                    {
                        this.SetUploadingAnimationImage();
                        if (this.sbAnimation!=null)
                        {
                            this.sbAnimation.Begin();
                        }
                    }
                    imgState.Visibility = Visibility.Collapsed;
                    break;
                // Failed shows the error icon, and Successful below hides it. Both then clear the
                // image progress overlay, or restore the voice image, and stop sbAnimation.
                case UploadState.Failed:
                    imgState.Source = new BitmapImage
                    {
                        UriSource = new Uri("/Skins/Image/Common/queue_Error.png",UriKind.Relative)
                    };
                    imgState.Visibility = System.Windows.Visibility.Visible;
                    if (Data.MsgToSend.IsAttachmentIsImage)
                    {
                        this.HideSendingState();
                    }
                    else
                    {
                        this.SetSoundAnimationImage();
                    }
                    if (this.sbAnimation != null)
                    {
                        this.sbAnimation.Stop();
                    }
                    break;
                case UploadState.Successful:
                    imgState.Visibility = Visibility.Collapsed;
                    if (Data.MsgToSend.IsAttachmentIsImage)
                    {
                        this.HideSendingState();
                    }
                    else
                    {
                        this.SetSoundAnimationImage();
                    }
                    if (this.sbAnimation != null)
                    {
                        this.sbAnimation.Stop();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Resets the image upload overlay. Zero opacity plus Collapsed hides it, and setting Value
        /// to 0 makes a later upload start from an empty bar.
        /// </summary>
        private void HideSendingState()
        {
            this.alphaRec.Opacity = 0.0;
            this.alphaRec.Visibility = Visibility.Collapsed;
            this.sendingProgress.Value = 0.0;
            this.sendingProgress.Opacity = 0.0;
            this.sendingProgress.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Outgoing messages show the current user's avatar. The cached source is applied first,
        /// and a download is queued only when images are enabled and the user's image is not yet
        /// loaded.
        /// </summary>
        protected override void BindingProfileImage()
        {
            base.ProfileImage.Source = UserAccount.CurrentUser.User.ImageSource;
            if (!this.IsNoImage && !UserAccount.CurrentUser.User.IsImageLoaded)
            {
                base.ProfileImageUrl = UserAccount.CurrentUser.User.ProfileImageUrl;
                this.LoadProfileImage();
            }
        }

        protected override void LoadProfileImage()
        {
            if (!this.IsNoImage && !UserAccount.CurrentUser.User.IsImageLoaded)
            {
                // The callback caches the downloaded bitmap on the current user, so later items
                // use it directly, and it updates this item's avatar. A null image leaves both
                // unchanged.
                ImageDLoader.ImageTask imageTask = new ImageDLoader.ImageTask
                {
                    url = UserAccount.CurrentUser.User.ProfileImageUrl,
                    type = ImageDefine.DImageType.smallpic,
                    loadCompleted = delegate(string id, string url, object image, System.IO.Stream stream)
                    {
                        if (image != null)
                        {
                            UserAccount.CurrentUser.User.SetProfileImageSource(image as BitmapImage);
                            base.ProfileImage.Source = (image as BitmapSource);
                        }
                    }
                };
                ImageDLoader.InserToPool(imageTask);
            }
        }

        /// <summary>
        /// Opens the profile of UserAccount.CurrentUser, whatever message this item shows.
        /// </summary>
        protected override void ViewProfile()
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Excute<TalbeVo.Model.JObjectDefine.JUser>(UserAccount.CurrentUser.User);
        }
    }
}
