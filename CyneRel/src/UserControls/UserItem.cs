/*
 * Builds one list row for a JUser in code: the avatar header, the screen name (with search matches
 * coloured when IsSearch is set), a verification badge, a gender icon, the location and the
 * follower count, plus a load-more button while the user's IsMore is true. BuildBody creates the
 * controls once, and UpdateData fills them from a new JUser and moves the PropertyChanged
 * subscription from the old user to the new one. Loaded and Unloaded attach and detach that
 * subscription, so an IsMore change adds or removes the button. Tapping the row opens the profile
 * unless the tap came from the load-more button. Avatars download through a shared pool and are
 * applied only if the row still shows the same user and is not scrolling.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;
using Languages;

namespace CyneRel.UserControls
{
    public class UserItem : ObservableBaseControl<JUser>
    {
        public static readonly DependencyProperty ViewUserCommandProperty = DependencyProperty.Register("ViewUserCommand", typeof(ICommand), typeof(UserItem), new PropertyMetadata(null));

        /// <summary>
        /// IsSearch and SearchTxt are read only in BuildBody, which picks the name control.
        /// UpdateData casts that control according to the current IsSearch, so these values must
        /// not change after the body is built.
        /// </summary>
        public static readonly DependencyProperty IsSearchProperty = DependencyProperty.Register("IsSearch", typeof(bool), typeof(UserItem), new PropertyMetadata(false));
        public static readonly DependencyProperty SearchTxtProperty = DependencyProperty.Register("SearchTxt", typeof(string), typeof(UserItem), new PropertyMetadata(""));

        protected Grid root;
        protected Button btnLoadMore;
        /// <summary>
        /// Typed as FrameworkElement because it holds either a SearchTextblock or a plain
        /// TextBlock, depending on IsSearch.
        /// </summary>
        private FrameworkElement tbkUserName;
        private Image imgVerified;
        private Image imgWoman, imgMan;
        private TextBlock tbkFollowerCount, tbkLocation;

        /// <summary>
        /// Set by the load-more click so that the row Tap caused by the same touch is skipped once
        /// instead of opening the profile.
        /// </summary>
        private bool isButtonClicked = false;

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.Data != null)
            {
                // The handler is removed before it is added, so repeated Loaded events never
                // subscribe twice; removing a handler that is not attached does nothing.
                this.Data.PropertyChanged -= new PropertyChangedEventHandler(newValue_PropertyChanged);
                this.Data.PropertyChanged += new PropertyChangedEventHandler(newValue_PropertyChanged);
                // Refreshes the button in case IsMore changed while the row was unloaded and not
                // listening.
                UpdateLoadMoreButton();
            }
        }

        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.Data != null)
            {
                // Detaches from the user so its IsMore changes no longer reach this row while it
                // is off screen.
                this.Data.PropertyChanged -= new PropertyChangedEventHandler(newValue_PropertyChanged);
            }
        }

        public ICommand ViewUserCommand
        {
            get
            {
                return (ICommand)GetValue(ViewUserCommandProperty);
            }
            set
            {
                SetValue(ViewUserCommandProperty, value);
            }
        }

        public string SearchTxt
        {
            get { return (string)GetValue(SearchTxtProperty); }
            set { SetValue(SearchTxtProperty, value); }
        }

        public bool IsSearch
        {
            get { return (bool)GetValue(IsSearchProperty); }
            set { SetValue(IsSearchProperty, value); }
        }

        protected override void BuildBody(Canvas header)
        {
            root = new Grid
            {
                Margin = new Thickness(5, 0, 0, 20),
                Background = new SolidColorBrush(Colors.Transparent)
            };
            root.Tap += new EventHandler<GestureEventArgs>(root_Tap);
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            // Column 0 sizes to the avatar and column 1 takes the rest; the three rows hold the
            // name, the details and the load-more button.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            if (!IsNoImage)
            {
                Canvas headerTemp = header;
                // The avatar stays in column 0 and spans the name and details rows, leaving row 2
                // to the load-more button.
                Grid.SetRowSpan(headerTemp, 2);
                root.Children.Add(headerTemp);
            }
            var panelDisplayName = new StackPanel
            {
                Margin = new Thickness() { Top = -6, Left = 10 },
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal
            };

            if (IsSearch)
            {
                // SearchText is set here, before UpdateData sets Status, so the first rendering
                // already colours the matches.
                tbkUserName = new SearchTextblock
                {
                    FontSize = 24,
                    VerticalAlignment = VerticalAlignment.Top,
                    Foreground = ResourceConstants.DisplayNameForeground,
                    MaxWidth = 280,
                    SearchText = SearchTxt
                };
            }
            else
            {
                tbkUserName = new TextBlock
                {
                    FontSize = 24,
                    VerticalAlignment = VerticalAlignment.Top,
                    MaxWidth = 280,
                    TextTrimming = TextTrimming.WordEllipsis,
                    Foreground = ResourceConstants.DisplayNameForeground
                };
            }

            panelDisplayName.Children.Add(tbkUserName);

            imgVerified = new Image
            {
                Margin = new Thickness(3, 0, 0, 0)
            };
            panelDisplayName.Children.Add(imgVerified);
            Grid.SetColumn(panelDisplayName, 1);
            root.Children.Add(panelDisplayName);

            var genderAndLocation = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness() { Bottom = 7, Top = 10, Left = 10 }
            };

            imgWoman = new Image
            {
                Source = (BitmapImage)Application.Current.Resources["S_Gender_Woman"]
            };
            imgMan = new Image
            {
                Source = (BitmapImage)Application.Current.Resources["S_Gender_Man"]
            };
            // Both gender images are always added; UpdateData collapses one of them for each user.
            genderAndLocation.Children.Add(imgWoman);
            genderAndLocation.Children.Add(imgMan);
            tbkLocation = new TextBlock
            {
                FontSize = 16,
                Margin = new Thickness(10, 0, 10, 0),
                Foreground = ResourceConstants.FromForeground
            };
            TextBlock tbkFollower = new TextBlock
            {
                FontSize = 16,
                Margin = new Thickness(10, 0, 10, 0),
                Foreground = ResourceConstants.FromForeground,
                Text = TalnenexLanguages.Followers
            };

            tbkFollowerCount = new TextBlock
            {
                FontSize = 16,
                Margin = new Thickness(10, 0, 10, 0),
                Foreground = ResourceConstants.FromForeground
            };

            genderAndLocation.Children.Add(tbkLocation);
            genderAndLocation.Children.Add(tbkFollower);
            genderAndLocation.Children.Add(tbkFollowerCount);
            Grid.SetRow(genderAndLocation, 1);
            Grid.SetColumn(genderAndLocation, 1);
            root.Children.Add(genderAndLocation);

            // Gives the whole row the tilt feedback when it is pressed.
            Microsoft.Phone.Controls.TiltEffect.SetIsTiltEnabled(root, true);
            Content = root;
        }

        private void root_Tap(object sender, GestureEventArgs e)
        {
            // A tap that follows a load-more click only clears the flag, so the next real tap on
            // the row opens the profile again.
            if (isButtonClicked)
            {
                isButtonClicked = false;
            }
            else
            {
                ViewProfile();
            }

        }
        private Button CreateButtonMore()
        {
            var button = new Button
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };
            button.Click += new RoutedEventHandler(button_Click);
            // The button text comes from this control's LoadMoreContent through a binding, so
            // later changes to it show without rebuilding the button.
            button.SetBinding(Button.ContentProperty, new Binding("LoadMoreContent") { Source = this });
            // Row 2 spans both columns, so the button runs under the avatar and the text.
            Grid.SetRow(button, 2);
            Grid.SetColumnSpan(button, 2);
            return button;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the command runs, so the row's Tap handler that follows for
            // the same touch sees it.
            isButtonClicked = true;
            LoadMoreCommand.Execute(null);
        }

        protected override void UpdateData(JUser oldValue, JUser newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= new PropertyChangedEventHandler(newValue_PropertyChanged);
            }

            // The new user is subscribed after the old one is released, so only the shown user's
            // IsMore changes update this row.
            newValue.PropertyChanged += new PropertyChangedEventHandler(newValue_PropertyChanged);
            if (IsSearch)
            {
                ((SearchTextblock)tbkUserName).Status = this.Data.ScreenName;
            }
            else
            {
                ((TextBlock)tbkUserName).Text = this.Data.ScreenName;
            }

            // Only the two strings in Constants.MaleString count as male; any other value,
            // including null, shows the woman icon.
            if (this.Data.Gender == Constants.MaleString[0] || this.Data.Gender == Constants.MaleString[1])
            {
                imgMan.Visibility = Visibility.Visible;
                imgWoman.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgMan.Visibility = Visibility.Collapsed;
                imgWoman.Visibility = Visibility.Visible;
            }

            tbkFollowerCount.Text = this.Data.FollowersCount.ToString();
            tbkLocation.Text = this.Data.Location;
            // If the user is identity-verified but none of the three kinds is set, the badge is
            // shown with whatever Source it already had.
            if (this.Data.IsIdentityVerified)
            {
                imgVerified.Visibility = Visibility.Visible;
                if (this.Data.IsPersonnalVerified)
                {
                    imgVerified.Source = ResourceConstants.VipImage;
                }
                else if (this.Data.IsEnterpriseVerified)
                {
                    imgVerified.Source = ResourceConstants.EnterpriseVipImage;
                }
                else if (this.Data.IsDaRen)
                {
                    imgVerified.Source = ResourceConstants.DaRenImage;
                }
            }
            else
            {
                imgVerified.Visibility = Visibility.Collapsed;
            }
            // Adds or removes the load-more button for the new user's IsMore, since the row may be
            // reused for a user whose IsMore differs.
            UpdateLoadMoreButton();
            if (!IsNoImage)
            {
                // The URL is assigned only while the user's image is not yet cached; the fade-in
                // storyboard runs only when the cached image is already available.
                if (!this.Data.IsImageLoaded)
                {
                    this.ProfileImageUrl = this.Data.ProfileImageUrl;
                }
                this.ProfileImage.Source = this.Data.ImageSource;
                if (this.Data.IsImageLoaded)
                {
                    this.ProfileImgStoryboard.Begin();
                }
            }
        }

        void newValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsMore changes matter here; every other data change is applied through
            // UpdateData.
            if (e.PropertyName == "IsMore")
            {
                UpdateLoadMoreButton();
            }
        }

        private void UpdateLoadMoreButton()
        {
            if (this.Data.IsMore)
            {
                // The button is created once and reused after that. It is removed before being
                // added again because adding an element that is already a child of the grid
                // throws.
                if (btnLoadMore == null)
                {
                    btnLoadMore = CreateButtonMore();
                }
                else
                {
                    if (root.Children.Contains(btnLoadMore))
                    {
                        root.Children.Remove(btnLoadMore);
                    }
                }
                root.Children.Add(btnLoadMore);
            }
            else
            {
                // While IsMore is false the button is kept but left out of the grid, ready to be
                // added again if IsMore turns true.
                if ((btnLoadMore != null) && root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
            }
        }

        protected override bool IsProfileImageDownloaded()
        {
            return this.Data.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            // Nothing is queued when the row shows no avatar or the JUser already holds its image.
            if (IsNoImage || Data.IsImageLoaded)
            {
                return;
            }
            GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask
            {
                id = this.Data.Id,
                url = this.Data.ProfileImageUrl,
                type = ImageDefine.DImageType.profileimg,
                loadCompleted = (id, url, image, stream) =>
                {
                    // The callback can arrive after the row has been rebound to another user, so
                    // the id must still match the current data, and nothing is applied while the
                    // list is scrolling.
                    if (!this.IsScrolling && image != null && !string.IsNullOrEmpty(id) && id.Equals(this.Data.Id))
                    {
                        var bitmap = image as BitmapImage;
                        // Storing the bitmap on the JUser lets later rebinds use ImageSource
                        // without downloading again.
                        this.Data.SetProfileImageSource(bitmap);
                        this.SetProfileImage(bitmap);
                    }
                }
            });

        }

        protected virtual void ViewProfile()
        {
            // A ViewUserCommand set on the row takes precedence; otherwise the profile opens
            // through the shared main user page view model.
            if (ViewUserCommand != null)
            {
                ViewUserCommand.Execute(Data);
            }
            else
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data);
            }
        }
    }
}
