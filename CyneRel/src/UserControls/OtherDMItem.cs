/*
 * Direct-message item for messages from the other participant: the profile sits in column 0 with a
 * left-aligned bubble, and the avatar is taken from Vm.SelectUser. BindingProfileImage binds the
 * image to that user's ImageSource, so LoadProfileImage's download callback only updates the user
 * and the binding carries the new bitmap to the control.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.Model;
using CyneRel.Common;
using MetroInMotionUtils;
using System.Windows.Data;
using Languages;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Shell;
using ImageTools.Utils;
using System.Windows.Resources;
using System.Windows.Media;
using ImageTools;
using GarraRio;

namespace CyneRel.UserControls
{
    public class OtherDMItem : DirectMessageBase
    {
        protected override void BuildLayoutStyle()
        {
            Grid.SetColumn(gdProfile, 0);
            btnContent.HorizontalAlignment = HorizontalAlignment.Left;
            btnContent.Margin = new Thickness { Left = 10 };
            border.Margin = new Thickness { Left = 6 };
            border.BorderBrush = Application.Current.Resources["S_OtherDmBorder"] as SolidColorBrush;
            border.Background = Application.Current.Resources["S_OtherDmBorderBg"] as SolidColorBrush;
            tbkWeibo.HorizontalAlignment = HorizontalAlignment.Left;
            tbkWeibo.Margin = new Thickness { Top = 10, Left = 5, Right = 5, Bottom = 12 };
            rightArrow.Source = Application.Current.Resources["S_DMLeftArrow"] as System.Windows.Media.Imaging.BitmapImage;
            rightArrow.HorizontalAlignment = HorizontalAlignment.Left;
        }

        protected override void BindingProfileImage()
        {
            // With no selected user there is nothing to show, and the base binding step is skipped
            // as well.
            if (Vm.SelectUser == null) return;

            base.BindingProfileImage();
            if (Vm.SelectUser.IsImageLoaded)
            {
                ProfileImage.Source = Vm.SelectUser.ImageSource;
            }
            else
            {
                // Only the URL is recorded here; unlike the MyDMItem version, this method starts
                // no download.
                ProfileImageUrl = Vm.SelectUser.ProfileImageUrl;
            }

            // A one-way binding takes over from the direct assignment above, so a later
            // SetProfileImageSource on the user can reach this image.
            BindingOperations.SetBinding(ProfileImage, System.Windows.Controls.Image.SourceProperty, new System.Windows.Data.Binding("ImageSource") { Source = Vm.SelectUser, Mode = BindingMode.OneWay });
        }

        protected override void LoadProfileImage()
        {
            // Downloads only when images are enabled, a user is selected and that user has no
            // cached image.
            if (!IsNoImage && Vm.SelectUser != null && !Vm.SelectUser.IsImageLoaded)
            {
                ImageDLoader.ImageTask task;
                ImageDLoader.InserToPool(task = new ImageDLoader.ImageTask
                {
                    url = Vm.SelectUser.ProfileImageUrl,
                    type = ImageDefine.DImageType.Profile,
                    loadCompleted = (id, url, image, stream) =>
                    {
                        // SelectUser is checked again because it can become null between queuing
                        // the download and its completion.
                        if (image != null && Vm.SelectUser != null)
                        {
                            Vm.SelectUser.SetProfileImageSource(image as BitmapImage);
                        }
                    }
                });
            }
        }

        protected override void ViewProfile()
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Vm.SelectUser);
        }

    }
}
