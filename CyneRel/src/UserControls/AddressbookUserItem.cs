/*
 * Shows one phone contact as a list row with a name line, an optional bracketed contact name, an
 * optional profile image and an action button, and opens the linked profile when the row is
 * tapped. BuildBody creates the controls once, UpdateData refills them whenever the bound
 * PhoneUser changes, and LoadProfileImage queues a download through ImageDLoader. Whether
 * Data.User is set decides every branch: with a linked account the row shows the account name,
 * follow text and that account's image, and without one it shows only the contact name, invite
 * text and the default small image.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GarraRio;
using TalbeVo;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Common;
using Microsoft.Phone.Controls;
using CyneRel.Filter;
using Languages;
using System.Windows.Media.Imaging;

using CyneRel;
using CyneRel.ViewModel;

using JalvabexUI.Command;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace CyneRel.UserControls
{
    public class AddressbookUserItem : ObservableBaseControl<PhoneUser>
    {
        private Grid root;
        TextBlock tbkUserName, tbkPhoneUsername;
        Button btnBuildRelation;

        /// <summary>
        /// Looks up the view model on every read by walking from the root frame to the current
        /// page's DataContext, so it belongs to whichever page is shown at that moment; a different
        /// page type yields null.
        /// </summary>
        public AddressbookViewModel Vm
        {
            get
            {
                return ((Application.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as AddressbookViewModel;
            }
        }

        protected override void BuildBody(Canvas header)
        {
            // The transparent brush, unlike a null background, makes empty parts of the grid
            // hit-testable, so a tap anywhere in the row reaches root_Tap.
            root = new Grid()
            {
                Margin = new Thickness(5, 0, 0, 30),
                Background = new SolidColorBrush(Colors.Transparent),
                VerticalAlignment = VerticalAlignment.Top
            };
            root.Tap += root_Tap;

            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            // Columns are image (sized to content), text (takes the remaining width) and button
            // (sized to content).
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });

            if (!IsNoImage)
            {
                var pro = header;
                pro.Margin = new Thickness(0, 5, 10, 0);
                // The header canvas from the base class spans the two text rows so the image sits
                // beside both names.
                Grid.SetRowSpan(pro, 2);
                root.Children.Add(pro);
            }

            // MaxWidth together with WordEllipsis cuts long names at a word boundary and adds an
            // ellipsis instead of pushing into the button column.
            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 280,
                TextTrimming = TextTrimming.WordEllipsis,
                Foreground = Application.Current.Resources["S_AddressBook_Name_fg"] as SolidColorBrush,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            Grid.SetColumn(tbkUserName, 1);
            root.Children.Add(tbkUserName);

            tbkPhoneUsername = new TextBlock()
            {
                FontSize = 18,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 280,
                TextTrimming = TextTrimming.WordEllipsis,
                Margin = new Thickness(0, 5, 0, 0),
                Foreground = Application.Current.Resources["S_AddressBook_SubName_fg"] as SolidColorBrush,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Grid.SetColumn(tbkPhoneUsername, 1);
            Grid.SetRow(tbkPhoneUsername, 1);
            root.Children.Add(tbkPhoneUsername);

            btnBuildRelation = new Button()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Style = (Style)Application.Current.Resources["S_Btn_AddressFollow"],
                Content = TalnenexLanguages.UnlockBlackList
            };
            btnBuildRelation.Tap += btnBuildRelation_Tap;
            Grid.SetRowSpan(btnBuildRelation, 2);
            Grid.SetColumn(btnBuildRelation, 2);
            root.Children.Add(btnBuildRelation);

            TiltEffect.SetIsTiltEnabled(root, true);
            this.Content = root;
        }

        /// <summary>
        /// Contacts with a linked account are followed through FollowCommand; contacts without one
        /// get an SMS invite with the whole PhoneUser.
        /// </summary>
        void btnBuildRelation_Tap(object sender, GestureEventArgs e)
        {
            if (this.Data.User != null)
            {
                Vm.FollowCommand.Excute<PhoneUser>(this.Data);
            }
            else
            {
                Vm.SMSInviteCommand.Execute(this.Data);
            }
            // Marking the tap handled keeps it from bubbling to root_Tap, so pressing the button
            // does not also open the profile.
            e.Handled = true;
        }

        void root_Tap(object sender, GestureEventArgs e)
        {
            ViewProfile();
        }

        /// <summary>
        /// oldValue is not used; all text comes from Data. Example: a contact named Ann linked to
        /// account ann_x shows "ann_x" on the first line and "(Ann)" below it.
        /// </summary>
        protected override void UpdateData(PhoneUser oldValue, PhoneUser newValue)
        {
            if (this.Data.User != null)
            {
                tbkPhoneUsername.Visibility = Visibility.Visible;
                tbkUserName.Text = Data.User.Name;
                tbkPhoneUsername.Text = string.Format("({0})", Data.Name);
            }
            else
            {
                tbkUserName.Text = Data.Name;
                tbkPhoneUsername.Visibility = Visibility.Collapsed;
            }
            if (this.Data.User != null)
            {
                btnBuildRelation.Content = TalnenexLanguages.AddFollow;
            }
            else
            {
                btnBuildRelation.Content = TalnenexLanguages.Invite;
            }
            if (!IsNoImage)
            {
                if (this.Data.User != null)
                {
                    // ProfileImageUrl is only assigned while the account's image is still pending;
                    // the image source is then applied either way, and the fade-in storyboard runs
                    // only once the image is loaded.
                    if (!this.Data.User.IsImageLoaded)
                    {
                        ProfileImageUrl = this.Data.User.ProfileImageUrl;
                    }
                    ProfileImage.Source = this.Data.User.ImageSource;
                    if (this.Data.User.IsImageLoaded)
                    {
                        ProfileImgStoryboard.Begin();
                    }
                }
                else
                {
                    // Contacts without an account never download an image and always get the
                    // bundled default.
                    ProfileImage.Source = CyneRel.Common.ResourceConstants.SmallDefaultProfileImage;
                }
            }
        }

        protected override bool IsProfileImageDownloaded()
        {
            // Reports true for contacts without an account, so they never count as waiting for a
            // download.
            return this.Data.User == null || this.Data.User.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage)
                return;
            if (this.Data.User == null || this.Data.User.IsImageLoaded)
                return;
            // The task carries the account id so the callback can tell which user the image
            // belongs to.
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask()
            {
                id = Data.User.Id,
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.Profile,
                loadCompleted = (string id, string url, object image, Stream stream) =>
                {
                    // Results that arrive while the list is scrolling are dropped, neither stored
                    // on the user nor shown.
                    if (!IsScrolling)
                    {
                        // Comparing the returned id with the current Data.User.Id keeps an image
                        // from landing on a control that has since been rebound to another
                        // contact.
                        if (image != null && !string.IsNullOrEmpty(id) && Data.User != null && id.Equals(Data.User.Id))
                        {
                            var bImg = image as BitmapImage;
                            this.Data.User.SetProfileImageSource(bImg);
                            SetProfileImage(bImg);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Overridable; rows without a linked account do nothing when tapped.
        /// </summary>
        protected virtual void ViewProfile()
        {
            if (Data.User != null)
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Excute<JUser>(this.Data.User);
            }
        }
    }
}
