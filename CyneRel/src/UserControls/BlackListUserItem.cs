/*
 * Shows one blacklisted user as a list row with screen name, optional profile image and an unblock
 * button, plus a full-width load-more button below it while the item's IsMore flag is true. The
 * control listens to the item's PropertyChanged, subscribing in Loaded and UpdateData and
 * unsubscribing in Unloaded and when the item is replaced, so IsMore changes add or remove the
 * load-more button live. Unblocking goes through the view model's UnBlockCommand with the item as
 * parameter, tapping the name area opens the profile, and LoadProfileImage fetches the image
 * through ImageDLoader and stores it on the user.
 */
using System;
using System.ComponentModel;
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
using System.Windows.Data;
using System.Windows.Media.Imaging;

using CyneRel;
using CyneRel.ViewModel;

using JalvabexUI.Command;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace CyneRel.UserControls
{
    public class BlackListUserItem : ObservableBaseControl<JBlacklistUser>
    {
        private Grid root;
        private Button btnLoadMore;
        TextBlock tbkUserName;
        Button btnUnBlock;

        /// <summary>
        /// Read from the current page's DataContext each time; null if that page's view model is of
        /// another type.
        /// </summary>
        public BlackListViewModel Vm
        {
            get
            {
                return ((Application.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as BlackListViewModel;
            }
        }

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                // Removing before adding keeps exactly one subscription even when Loaded fires
                // again or UpdateData has already subscribed.
                Data.PropertyChanged -= newValue_PropertyChanged;
                Data.PropertyChanged += newValue_PropertyChanged;

                UpdateLoadMoreButton();
            }
        }

        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                // Unsubscribing on unload stops a control that has left the visual tree from
                // reacting to the item.
                Data.PropertyChanged -= newValue_PropertyChanged;
            }
        }

        protected override void BuildBody(Canvas header)
        {
            root = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 20),
            };
            // Row 0 holds the user line; row 1 is reserved for the load-more button.
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });

            var grdLeft = new Grid()
            {
                Background = new SolidColorBrush(Colors.Transparent),
            };
            grdLeft.RowDefinitions.Add(new RowDefinition());
            grdLeft.RowDefinitions.Add(new RowDefinition());
            grdLeft.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            grdLeft.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            grdLeft.Tap += grdLeft_Tap;

            if (!IsNoImage)
            {
                var pro = header;
                Grid.SetRowSpan(pro, 2);
                grdLeft.Children.Add(pro);
            }

            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                TextTrimming = TextTrimming.WordEllipsis,
                MaxWidth = 180,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            Grid.SetColumn(tbkUserName, 1);
            grdLeft.Children.Add(tbkUserName);
            root.Children.Add(grdLeft);


            btnUnBlock = new Button()
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = IsNoImage ? new Thickness(0, -12, 0, 0) : new Thickness(10, -12, 0, 0),
                Style = (Style)Application.Current.Resources["S_Btn_Follow"],
                Content = TalnenexLanguages.UnlockBlackList
            };
            Grid.SetColumn(btnUnBlock, 1);
            root.Children.Add(btnUnBlock);

            // The command is attached once at build time; the per-item parameter is set in
            // UpdateData.
            btnUnBlock.SetCommand(Vm.UnBlockCommand);

            this.Content = root;
        }

        void grdLeft_Tap(object sender, GestureEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(this.Data.User);
        }

        /// <summary>
        /// Built lazily on the first IsMore item; its label is bound to the view model's
        /// LoadMoreContent, so the text follows the view model rather than the item.
        /// </summary>
        private Button CreateButtonMore()
        {
            Button btnLoadMore = new Button()
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Margin = new Thickness(0, 10, 0, 0)
            };
            btnLoadMore.Click += new RoutedEventHandler(button_Click);
            btnLoadMore.SetBinding(Button.ContentProperty, new Binding("LoadMoreContent") { Source = Vm });
            Grid.SetRow(btnLoadMore, 1);
            Grid.SetColumnSpan(btnLoadMore, 3);
            return btnLoadMore;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Asks the view model for the next page of blacklisted users.
            Vm.GetMoreCommand.Execute(null);
        }

        protected override void UpdateData(JBlacklistUser oldValue, JBlacklistUser newValue)
        {
            // Moves the subscription from the old item to the new one so only the currently shown
            // item's IsMore changes affect this control; newValue is dereferenced and must not be
            // null.
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= newValue_PropertyChanged;
            }

            newValue.PropertyChanged += newValue_PropertyChanged;

            tbkUserName.Text = Data.User.ScreenName;

            UpdateLoadMoreButton();

            ProfileImageUrl = Data.User.ProfileImageUrl;

            if (!IsNoImage)
            {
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

            // Every rebinding points the shared unblock command at this row's item.
            btnUnBlock.SetCommandParameter(Data);
        }

        void newValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsMore")
            {
                UpdateLoadMoreButton();
            }
        }

        private void UpdateLoadMoreButton()
        {
            // While IsMore is true the button is created once and re-added at the end of the
            // children, removing it first so it is never added twice; when false it is removed if
            // present.
            if (this.Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = CreateButtonMore();
                }
                else if (root.Children.Contains(btnLoadMore))
                {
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

        protected override bool IsProfileImageDownloaded()
        {
            // Only the user's flag counts here; the unblock entry itself never needs a download.
            return Data.User.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage)
                return;
            if (Data.User.IsImageLoaded)
                return;
            // The user is captured so the downloaded image is stored on the user it was requested
            // for, even if the control is rebound before the callback runs.
            var user = Data.User;
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask() 
            {
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.Profile,
                loadCompleted = (string id, string url, object image, Stream stream) => 
                {
                    if (image != null)
                    {
                        var bImg = image as BitmapImage;
                        user.SetProfileImageSource(bImg);
                        // The image is shown only if the control still displays that same user
                        // object, compared by reference.
                        if (this.Data != null && this.Data.User == user)
                            SetProfileImage(bImg);
                    }
                }
            });
        }
    }
}
