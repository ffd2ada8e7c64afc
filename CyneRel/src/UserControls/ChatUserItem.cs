/*
 * Shows one user as a single full-width button holding an optional avatar and the screen name, and
 * hands the tapped user to a command. BuildBody creates the button and grid once, and UpdateData
 * then fills in the name, avatar and command parameter for whichever user is bound, so one entry
 * can show different users over time. Loaded and Unloaded attach and detach the click handler.
 * That handler runs either the assigned SelectUserCommand or the current page's view model
 * command. Images not yet loaded are queued with ImageDLoader, and each result is stored on its
 * user.
 */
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

namespace CyneRel.UserControls
{
    /// <summary>
    /// List entry for picking a chat partner. The whole entry is one button.
    /// </summary>
    public class ChatUserItem : ObservableBaseControl<JUser>
    {
        /// <summary>
        /// Optional command run with the tapped user. When it is null, the SelectUserCommand of the
        /// page's SelectChatUserViewModel is used instead.
        /// </summary>
        public static readonly DependencyProperty SelectUserCommandProperty = DependencyProperty.Register("SelectUserCommand", typeof(ICommand), typeof(ChatUserItem), new PropertyMetadata(null));

        public ICommand SelectUserCommand
        {
            get { return (ICommand)GetValue(SelectUserCommandProperty); }
            set { SetValue(SelectUserCommandProperty, value); }
        }

        protected Grid root;
        StackPanel panUserName;
        FrameworkElement tbkUserName;
        Button btnRoot;
        /// <summary>
        /// Detaching here and re-attaching in Loaded keeps one Click handler per load. btnRoot is
        /// null until BuildBody has run.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (btnRoot != null)
            {
                btnRoot.Click -= btnRoot_Click;
            }
        }

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (btnRoot != null)
            {
                btnRoot.Click += btnRoot_Click;
            }
        }

        void btnRoot_Click(object sender, RoutedEventArgs e)
        {
            if (SelectUserCommand != null)
            {
                // Data is read at click time, so the command receives the user currently bound to
                // this entry.
                SelectUserCommand.Execute(this.Data);
            }
            else
            {
                // The fallback looks up the view model of the page shown in the root frame when
                // the click happens, not when the entry was built.
                var p = ((Application.Current.RootVisual as Frame).Content as PhoneApplicationPage).DataContext as SelectChatUserViewModel;
                p.SelectUserCommand.Execute(this.Data);
            }
        }

        /// <summary>
        /// tbkUserName is declared as FrameworkElement, but BuildBody always creates a TextBlock,
        /// so the cast holds.
        /// </summary>
        protected override void UpdateData(JUser oldValue, JUser newValue)
        {
            ((TextBlock)tbkUserName).Text = Data.ScreenName;

            if (!IsNoImage)
            {
                if (!this.Data.IsImageLoaded)
                {
                    // The URL is handed to the base class only while the user's image is still
                    // missing.
                    ProfileImageUrl = this.Data.ProfileImageUrl;
                }
                ProfileImage.Source = this.Data.ImageSource;
                // With a cached image the fade-in starts at once; otherwise it starts in
                // LoadProfileImage's completion callback.
                if (this.Data.IsImageLoaded)
                {
                    ProfileImgStoryboard.Begin();
                }
            }

            // Set on every rebind so the button's command parameter refers to the current user and
            // not a user the entry showed earlier.
            btnRoot.SetCommandParameter(Data);
        }

        protected override bool IsProfileImageDownloaded()
        {
            // Reads the same flag LoadProfileImage checks, so the base class sees no pending work
            // for a user whose image is already cached.
            return Data.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage)
                return;
            if (Data.IsImageLoaded)
                return;
            // The user is captured now because Data may point to another user by the time the
            // download finishes.
            var user = Data;
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask() 
            {
                url = Data.ProfileImageUrl,
                type = ImageDefine.DImageType.Profile,
                loadCompleted = (string id, string url, object image, Stream stream) => 
                {
                    // A null image stores nothing, so the entry keeps whatever source it already
                    // had.
                    if (image != null)
                    {
                        // Stored on the user object, so later entries bound to the same user can
                        // take ImageSource from it.
                        user.SetProfileImageSource(image as BitmapImage);
                        // This compares references. If scrolling has rebound the entry to another
                        // user, the image is still cached on the original user but is not shown
                        // here.
                        if (Data == user)
                        {
                            ProfileImage.Source = user.ImageSource;
                            ProfileImgStoryboard.Begin();
                        }
                    }
                }
            });
        }

        protected override void BuildBody(Canvas header)
        {
            // Stretching the content makes the grid fill the button, so the whole row width is
            // tappable.
            btnRoot = new Button()
            {
                BorderThickness = new Thickness(0),
                BorderBrush = null,
                Style = (Style)Application.Current.Resources["S_btnList"],
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 20),
            };
            root = new Grid()
            {
                Margin = new Thickness(0)
            };
            btnRoot.Content = root;
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });


            // With IsNoImage set, the header is not added and the Auto-sized first column takes no
            // width.
            if (!IsNoImage)
            {
                var pro = header;
                Grid.SetRowSpan(pro, 2);
                root.Children.Add(pro);
            }

            // The panel sits in the star column, which fills the remaining width; the left margin
            // of 10 separates it from the avatar.
            panUserName = new StackPanel()
            {
                Margin = new Thickness() { Left = 10 },
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Vertical,
            };

            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground
            };
            panUserName.Children.Add(tbkUserName);
            Grid.SetColumn(panUserName, 1);
            root.Children.Add(panUserName);
            // The button, not the grid, becomes the control's content, so a tap anywhere on the
            // entry reaches btnRoot.
            this.Content = btnRoot;
        }
    }
}
