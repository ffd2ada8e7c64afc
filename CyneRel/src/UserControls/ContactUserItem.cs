/*
 * Displays one contact entry as a four-row grid: an optional profile canvas spanning rows 0–1 of
 * column 0, the name in row 0, the last-message snippet in row 1, the time in row 2, and a
 * load-more button in row 3 across all three columns. BuildBody creates these elements and the
 * context menu. UpdateData fills them from the current ContactUser, so it needs BuildBody to have
 * run first. Tapping the row selects the contact, except right after a load-more click. A pooled
 * download supplies the profile image, which is shown only if the control still holds the same
 * user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;
using CyneRel.ViewModel;
using Languages;
using JalvabexUI.Converter;

namespace CyneRel.UserControls {
    public class ContactUserItem : ObservableBaseControl<ContactUser> {
        private Canvas gdProfile;

        protected Grid root;
        private StackPanel panUserName;
        private TextBlock tbkUserName;

        protected Button btnLoadMore;
        private TextBlock tbkCreatedAt;
        private TextBlock tbkLastMessage;

        /// <summary>
        /// Set by the load-more click and cleared by the next OnTap, so that one tap is ignored
        /// instead of also selecting the contact.
        /// </summary>
        private bool isButtonMoreClicked = false;

        private ContextMenu menu;

        private MenuItem miDelete;

        /// <summary>
        /// Resolved from the current page's DataContext on every access. If the root visual is not
        /// a Frame or its content is not a page, the next dereference throws
        /// NullReferenceException. If the DataContext is not a ContactViewModel, this returns null.
        /// </summary>
        public ContactViewModel Vm {
            get {
                Frame frame = Application.Current.RootVisual as Frame;
                PhoneApplicationPage page = frame.Content as PhoneApplicationPage;
                return page.DataContext as ContactViewModel;
            }
        }
        protected override void BuildBody(Canvas header) {
            root = new Grid {
                Margin = new Thickness {
                    Bottom = 20,
                    Right=12
                },
                Background=Constants.TransparentBG
            };

            // Rows hold, in order, the name, the last message, the time and the load-more button.
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());


            // Columns are auto width for the profile canvas, star width for the text, and auto
            // width for the right edge that the message and time rows span into.
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            // The header canvas is placed and wired only when images are shown, so gdProfile stays
            // null otherwise.
            if (!IsNoImage) {
                gdProfile = header;
                gdProfile.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(gdProfile_ManipulationCompleted);

                Grid.SetRowSpan(gdProfile, 2);
                Grid.SetColumn(gdProfile, 0);

                root.Children.Add(gdProfile);
            }

            // The panel is fixed at 300 wide and the name is capped at 260, so a long name is
            // word-trimmed with an ellipsis.
            panUserName = new StackPanel {
                Width = 300,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(12, -5, 0, 0)
            };

            tbkUserName = new TextBlock {
                FontSize = 24,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                MaxWidth = 260,
                TextTrimming = TextTrimming.WordEllipsis,
                Foreground=ResourceConstants.DisplayNameForeground,
                HorizontalAlignment=HorizontalAlignment.Left,
            };


            panUserName.Children.Add(tbkUserName);

            Grid.SetRow(panUserName, 0);
            Grid.SetColumn(panUserName, 1);

            root.Children.Add(panUserName);

            tbkCreatedAt = new TextBlock {
                FontSize = 16,
                Foreground = ResourceConstants.oldColor,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin=new Thickness(12,6,10,0)
            };

            Grid.SetRow(tbkCreatedAt, 2);
            Grid.SetColumn(tbkCreatedAt, 1);
            Grid.SetColumnSpan(tbkCreatedAt, 2);

            root.Children.Add(tbkCreatedAt);

            tbkLastMessage = new TextBlock {
                FontSize = 16,
                Margin = new Thickness(12, 6, 10, 0),
                Foreground = (SolidColorBrush)Application.Current.Resources["S_ForwordColor"],
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left
            };

            Grid.SetRow(tbkLastMessage, 1);
            Grid.SetColumn(tbkLastMessage, 1);
            Grid.SetColumnSpan(tbkLastMessage,2);


            root.Children.Add(tbkLastMessage);

            btnLoadMore = new Button
            {
                Height = 80,              
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };

            btnLoadMore.Click += btnLoadMore_Click;

            Grid.SetColumnSpan(btnLoadMore, 3);
            root.Children.Add(btnLoadMore);

            // The button's content is bound to this control's own LoadMoreContent property, not to
            // the data item.
            var binding = new Binding("LoadMoreContent");
            binding.Source = this;
            btnLoadMore.SetBinding(ContentControl.ContentProperty, binding);

            Grid.SetRow(btnLoadMore, 3);

            // Must run after root exists, because the context menu is attached to root.
            SetupMenu();
            
            Content = root;
        }

        /// <summary>
        /// The flag is set before the command runs, so the tap that OnTap receives for this touch
        /// is skipped.
        /// </summary>
        private void btnLoadMore_Click(object sender, RoutedEventArgs e) {
            isButtonMoreClicked = true;
            LoadMoreCommand.Execute(null);
        }
        /// <summary>
        /// Runs on each data change. SetBinding replaces any earlier binding, so the previous
        /// Message stops feeding these text blocks. The name is assigned once rather than bound, so
        /// a later ShowName change is not shown.
        /// </summary>
        protected override void UpdateData(ContactUser oldValue, ContactUser newValue) {
            tbkUserName.Text = Data.User.ShowName;

            var binding = new Binding("DisplayTime") { Mode = BindingMode.OneWay };
            binding.Source = Data.Message;
            tbkCreatedAt.SetBinding(TextBlock.TextProperty, binding);

            var bindingContent = new Binding("DisplayContentShort") { Mode = BindingMode.OneWay };            
            bindingContent.Source = Data.Message;
            tbkLastMessage.SetBinding(TextBlock.TextProperty, bindingContent);

            var isMoreBinding = new Binding("IsMore") { Mode = BindingMode.OneWay };
            isMoreBinding.Source = Data;
            isMoreBinding.Converter = new BoolToVisibilityConverter();
            btnLoadMore.SetBinding(Button.VisibilityProperty, isMoreBinding);

            // If the image is not loaded yet, the URL is handed to ProfileImageUrl. The stored
            // ImageSource is assigned either way, and the storyboard runs only for an already
            // loaded image.
            if (!IsNoImage)
            {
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
        /// Opening and closing the menu toggles Vm.IsContextMenuOpen through its Loaded and
        /// Unloaded handlers.
        /// </summary>
        protected virtual void SetupMenu() {
            ContextMenu cMenu = new ContextMenu();           
            cMenu.Loaded += contextMenu_Loaded;
            cMenu.Unloaded += contextMenu_Unloaded;
            cMenu.Style = (Style)Application.Current.Resources["S_ContextMenu"];

            Style menuStyel = (Style)Application.Current.Resources["S_ContextMenuItem"];

            miDelete = new MenuItem {
                Style = menuStyel,
                Header = TalnenexLanguages.Delete
            };

            miDelete.Click += miDelete_Click;
            cMenu.Items.Add(miDelete);


            ContextMenuService.SetContextMenu(root, cMenu);
            menu = cMenu;
        }

        /// <summary>
        /// Passes the whole ContactUser, not only its User.
        /// </summary>
        void miDelete_Click(object sender, RoutedEventArgs e) {
            Vm.DeleteContactCommand.Execute(Data);
        }
        void contextMenu_Unloaded(object sender, RoutedEventArgs e) {
            Vm.IsContextMenuOpen = false;
        }

        void contextMenu_Loaded(object sender, RoutedEventArgs e) {
            Vm.IsContextMenuOpen = true;
        }

        protected override bool IsProfileImageDownloaded() {
            return Data.User.IsImageLoaded;
        }

        /// <summary>
        /// The user is captured in a local variable, so the callback stores the bitmap on the user
        /// that asked for it even if this control has since been given other data. The visible
        /// image changes only when Data.User is still that same reference. A null or
        /// non-BitmapImage result is not stored as an image.
        /// </summary>
        protected override void LoadProfileImage() {
            if (IsNoImage || Data.User.IsImageLoaded)
                return;

            var user = Data.User;
            GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask {
                url = Data.User.ProfileImageUrl,
                type = ImageDefine.DImageType.HighTimeLine,
                loadCompleted = (id, url, img, stream) => {
                    if (img != null) {
                        var bmp = img as BitmapImage;
                        user.SetProfileImageSource(bmp);
                        if (Data.User == user) SetProfileImage(bmp);
                    }
                }
            });
        }

        /// <summary>
        /// A drag of, for example, X = 12 and Y = 3 fails the X check and is ignored as a scroll.
        /// </summary>
        private void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            // Opens the profile only when the gesture's translation is below 10 in size on both axes.
            if (Math.Abs(e.TotalManipulation.Translation.X) < 10 &&
                Math.Abs(e.TotalManipulation.Translation.Y) < 10)
                ViewProfile();
        }
        /// <summary>
        /// Passes Data.User to the main user page's profile command; subclasses may override.
        /// </summary>
        protected virtual void ViewProfile() {
            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.User);
        }
        /// <summary>
        /// When the load-more flag is set, the tap is consumed once: the flag is cleared and
        /// neither selection nor base.OnTap runs.
        /// </summary>
        protected override void OnTap(System.Windows.Input.GestureEventArgs e) {
            if (isButtonMoreClicked) {
                isButtonMoreClicked = false;
                return;
            }
            SelectContactUser();
            base.OnTap(e);
        }
        protected virtual void SelectContactUser() {
            ViewModelLocator.Instance.MainUserPageVM.SelectContactUserCommand.Execute(Data);
        }
    }
}
