/*
 * Shows one user suggestion as a tappable row with an optional avatar and the nickname. BuildBody
 * creates the button and layout once. UpdateData fills them for each bound suggestion, and
 * LoadProfileImage fetches a missing avatar through the image download pool. A click runs
 * SelectUserCommand when one is bound, otherwise the SearchFansViewModel's
 * SelectSuggestionCommand, passing the suggestion either way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using J_Suggestion = TalbeVo.Model.JObjectDefine.Suggestion;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using CyneRel.ViewModel;
using GarraRio;
using System.Windows.Media.Imaging;
using System.IO;
using JalvabexUI.Command;

namespace CyneRel.UserControls
{
    public class SuggestionUserItem : ObservableBaseControl<J_Suggestion>
    {
        /// <summary>
        /// Cache behind VM. Only a non-null lookup result gets stored.
        /// </summary>
        private SearchFansViewModel _VM;

        protected Grid root;

        private StackPanel panUserName;

        private FrameworkElement tbkUserName;

        private System.Windows.Controls.Button btnRoot;

        /// <summary>
        /// Lets a host supply its own selection command. When it is unset, clicks fall back to the
        /// page view model.
        /// </summary>
        public static readonly DependencyProperty SelectUserCommandProperty = DependencyProperty.Register("SelectUserCommand", typeof(ICommand), typeof(SuggestionUserItem), new PropertyMetadata(null));

        public ICommand SelectUserCommand
        {
            get
            {
                return (ICommand)GetValue(SuggestionUserItem.SelectUserCommandProperty);
            }
            set
            {
                base.SetValue(SuggestionUserItem.SelectUserCommandProperty, value);
            }
        }

        /// <summary>
        /// Resolved lazily from the DataContext of the page currently shown in the root frame.
        /// Because ?? stores only a non-null result, a page whose DataContext is not a
        /// SearchFansViewModel is looked up again on every access.
        /// </summary>
        public SearchFansViewModel VM
        {
            get
            {
                return this._VM ?? ((this._VM = ((System.Windows.Application.Current.RootVisual as System.Windows.Controls.Frame).Content as PhoneApplicationPage).DataContext as SearchFansViewModel));
            }
        }

        /// <summary>
        /// Detaching Click here pairs with the attach in Loaded, so an unloaded item keeps no
        /// handler on its button.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.btnRoot != null)
            {
                this.btnRoot.Click -= new RoutedEventHandler(this.btnRoot_Click);
            }
        }

        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.btnRoot != null)
            {
                this.btnRoot.Click += new RoutedEventHandler(this.btnRoot_Click);
            }
        }

        /// <summary>
        /// A bound SelectUserCommand takes precedence and ends the click. The view model command
        /// runs only when none is set.
        /// </summary>
        private void btnRoot_Click(object sender, RoutedEventArgs e)
        {
            if (SelectUserCommand != null)
            {
                SelectUserCommand.Execute(Data);
                return;
            }
            this.VM.SelectSuggestionCommand.Execute(this.Data);
        }

        protected override bool IsProfileImageDownloaded()
        {
            return base.Data.IsImageLoaded;
        }

        /// <summary>
        /// Rebinding fills the nickname and avatar. For a missing image only its URL is recorded
        /// here. An already loaded image is shown at once and ProfileImgStoryboard is started. The
        /// suggestion also becomes the button's command parameter.
        /// </summary>
        protected override void UpdateData(J_Suggestion oldValue, J_Suggestion newValue)
        {
            ((TextBlock)this.tbkUserName).Text = this.Data.nickname;
            if (!this.IsNoImage)
            {
                if (!this.Data.IsImageLoaded)
                {
                    this.ProfileImageUrl = this.Data.ProfileImage;
                }
                this.ProfileImage.Source = this.Data.ImageSource;
                if (this.Data.IsImageLoaded)
                {
                    this.ProfileImgStoryboard.Begin();
                }
            }
            btnRoot.SetCommandParameter(this.Data);
        }

        /// <summary>
        /// The suggestion is captured before queuing because the control may be rebound before the
        /// download finishes. The bitmap is always cached on that suggestion, but it is shown only
        /// if this item still displays the same object, so a recycled item does not show a previous
        /// suggestion's avatar.
        /// </summary>
        protected override void LoadProfileImage()
        {
            if (this.IsNoImage)
            {
                return;
            }
            J_Suggestion suggestion = this.Data;
            ImageDLoader.ImageTask imageTask = new ImageDLoader.ImageTask
            {
                url = this.Data.ProfileImage,
                type = ImageDefine.DImageType.smallpic,
                loadCompleted = delegate(string id, string url, object image, Stream stream)
                {
                    if (image != null)
                    {
                        BitmapImage bmpImage = image as BitmapImage;
                        suggestion.SetProfileImageSource(bmpImage);
                        if (this.Data == suggestion)
                        {
                            this.SetProfileImage(bmpImage);
                        }
                    }
                }
            };
            ImageDLoader.InserToPool(imageTask);
        }

        /// <summary>
        /// The button wraps a two-row grid. Its auto column holds the avatar header across both
        /// rows when images are enabled, and its star column holds the name panel in the first row.
        /// The bottom margin of 20 spaces out the list rows.
        /// </summary>
        protected override void BuildBody(Canvas header)
        {
            this.btnRoot = new System.Windows.Controls.Button
            {
                BorderThickness = new Thickness(0.0),
                BorderBrush = null,
                Style = (System.Windows.Application.Current.Resources["S_btnList"] as Style),
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0.0, 0.0, 0.0, 20.0)
            };
            this.root = new Grid
            {
                Margin = new Thickness(0.0)
            };
            this.btnRoot.Content = this.root;
            this.root.RowDefinitions.Add(new RowDefinition());
            this.root.RowDefinitions.Add(new RowDefinition());
            this.root.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0.0, GridUnitType.Auto)
            });
            this.root.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1.0, GridUnitType.Star)
            });
            if (!this.IsNoImage)
            {
                Canvas profileHeader = header;
                Grid.SetRowSpan(profileHeader, 2);
                this.root.Children.Add(profileHeader);
            }
            this.panUserName = new StackPanel
            {
                Margin = new Thickness
                {
                    Left = 10.0
                },
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            this.tbkUserName = new TextBlock
            {
                FontSize = 24.0,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground
            };
            this.panUserName.Children.Add(this.tbkUserName);
            Grid.SetColumn(this.panUserName, 1);
            this.root.Children.Add(this.panUserName);
            base.Content = this.btnRoot;
        }
    }
}
