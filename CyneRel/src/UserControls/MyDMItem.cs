/*
 * Direct-message item for messages the signed-in user sent: the profile column and bubble sit on
 * the right, and the avatar comes from the current user object shared across items.
 * BindingProfileImage shows any cached image. When that image is missing and images are enabled,
 * it calls LoadProfileImage, whose download stores the bitmap on the user before showing it.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using CyneRel.Model;
using CyneRel.Common;
using MetroInMotionUtils;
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
    public class MyDMItem : DirectMessageBase
    {
        protected override void BuildLayoutStyle()
        {
            // Column 2 and right alignment mirror OtherDMItem, which uses column 0 and left
            // alignment.
            Grid.SetColumn(gdProfile, 2);
            btnContent.HorizontalAlignment = HorizontalAlignment.Right;
            btnContent.Margin = new Thickness { Right = 10 };
            border.Margin = new Thickness { Right = 6 };
            border.BorderBrush = Application.Current.Resources["S_DmBorderFore"] as SolidColorBrush;
            border.Background = Application.Current.Resources["S_DmBorderBg"] as SolidColorBrush;
            tbkWeibo.HorizontalAlignment = HorizontalAlignment.Left;
            tbkWeibo.Margin = new Thickness { Top = 10, Left = 5, Right = 5, Bottom = 12 };
            rightArrow.Source = Application.Current.Resources["S_DMRightArrow"] as System.Windows.Media.Imaging.BitmapImage;
            rightArrow.HorizontalAlignment = HorizontalAlignment.Right;
        }

        protected override void BindingProfileImage()
        {
            // Assigned before any download, so an image already cached on the user shows at once.
            ProfileImage.Source = UserAccount.CurrentUser.User.ImageSource;

            if (!IsNoImage && !UserAccount.CurrentUser.User.IsImageLoaded)
            {
                ProfileImageUrl = UserAccount.CurrentUser.User.ProfileImageUrl;
                LoadProfileImage();
            }
        }

        protected override void LoadProfileImage()
        {
            // Nothing loads when IsNoImage is set, and a cached image is reused instead of being
            // downloaded again.
            if (!IsNoImage && UserAccount.CurrentUser.User.IsImageLoaded)
            {
                ProfileImage.Source = UserAccount.CurrentUser.User.ImageSource;
            }
            else if (!IsNoImage && !UserAccount.CurrentUser.User.IsImageLoaded)
            {
                ImageDLoader.ImageTask task;
                ImageDLoader.InserToPool(task = new ImageDLoader.ImageTask
                {
                    url = UserAccount.CurrentUser.User.ProfileImageUrl,
                    type = ImageDefine.DImageType.Profile,
                    loadCompleted = (id, url, image, stream) =>
                    {
                        // A null image leaves the current source as it is; otherwise the bitmap is
                        // kept on the user, so later items see IsImageLoaded true and skip the
                        // download.
                        if (image != null)
                        {
                            UserAccount.CurrentUser.User.SetProfileImageSource(image as BitmapImage);
                            ProfileImage.Source = UserAccount.CurrentUser.User.ImageSource;
                        }
                    }
                });
            }
        }

        protected override void ViewProfile()
        {
            // Opens the signed-in user's own profile.
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(UserAccount.CurrentUser.User);
        }

    }
}
