/*
 * Displays one user as a row: an optional profile canvas spanning both rows of column 0, the
 * screen name and a parenthesized remark side by side in column 1, and, when IsShowRelation is
 * true, a 50×50 indicator image in column 2. Tapping the row runs ViewUserCommand if it is set,
 * and otherwise the main page's view-profile command. Manipulating the indicator selects the user
 * for a group chat. The profile image comes from a pooled download and is applied only when the
 * list is not scrolling and the returned id still matches the current user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;
using CyneRel.ViewModel;
using System.Windows.Data;
using CyneRel.Converter;

namespace CyneRel.UserControls {
    public class GroupUserItem : ObservableBaseControl<JUser> {
        protected Grid root;
        private TextBlock tbkUserName;
        private TextBlock tbkRemark;
        private Image imgIndicator;

        private bool _isShowRelation = true;

        /// <summary>
        /// Read both in BuildBody and in UpdateData. Switching it from false to true after
        /// BuildBody leaves imgIndicator null, and UpdateData then throws.
        /// </summary>
        public bool IsShowRelation {
            get {
                return _isShowRelation;
            }
            set {
                _isShowRelation = value;
            }
        }

        /// <summary>
        /// A dependency property so it can be bound. Its default of null makes row taps fall back
        /// to the main page's profile command.
        /// </summary>
        public static readonly DependencyProperty ViewUserCommandProperty =
            DependencyProperty.Register("ViewUserCommand", typeof(ICommand), typeof(GroupUserItem), new PropertyMetadata(null));

        public ICommand ViewUserCommand {
            get { return (ICommand)GetValue(ViewUserCommandProperty); }
            set { SetValue(ViewUserCommandProperty, value); }
        }
        /// <summary>
        /// The name and remark are bound one-way to Data. A remark such as "work" displays as
        /// "(work)", and the remark's visibility comes from the same property through
        /// NullToVisibilityConverter.
        /// </summary>
        protected override void UpdateData(JUser oldValue, JUser newValue) {
            tbkUserName.SetBinding(TextBlock.TextProperty, new Binding("ScreenName") { Mode = BindingMode.OneWay, Source = Data });

            var remarkBinding = new Binding("Remark") { Mode = BindingMode.OneWay, StringFormat = "({0})" };
            remarkBinding.Source = Data;
            tbkRemark.SetBinding(TextBlock.TextProperty, remarkBinding);

            var visibleBinding = new Binding("Remark") {
                Mode = BindingMode.OneWay,
                Converter = new NullToVisibilityConverter(),
                Source = Data
            };
            tbkRemark.SetBinding(Grid.VisibilityProperty, visibleBinding);

            if (!IsNoImage) {
                if (!Data.IsImageLoaded) {
                    ProfileImageUrl = Data.ProfileImageUrl;
                }
                ProfileImage.Source = Data.ImageSource;
            }

            // The indicator's visibility is copied once here, not bound, so later MsgIcoVisibility
            // changes are not reflected.
            if (IsShowRelation) 
                imgIndicator.Visibility = Data.MsgIcoVisibility;

        }

        protected override bool IsProfileImageDownloaded() {
            return Data.IsImageLoaded;
        }

        /// <summary>
        /// The callback ignores results that arrive while scrolling, that have an empty id, or
        /// whose id no longer equals Data.Id because the row now shows another user. In those cases
        /// the image is not stored on the user either.
        /// </summary>
        protected override void LoadProfileImage() {
            if (IsNoImage || Data.IsImageLoaded)
                return;

            GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask {
                id = Data.Id,
                url = Data.ProfileImageUrl,
                type = ImageDefine.DImageType.HighTimeLine,
                loadCompleted = (id, url, img, stream) => {
                    if (!IsScrolling && img != null && !string.IsNullOrEmpty(id) && id.Equals(Data.Id)) {
                        Data.SetProfileImageSource(img as BitmapImage);
                        ProfileImage.Source = Data.ImageSource;
                    }
                }
            });
        }


        protected override void BuildBody(Canvas header) {
            // A transparent background, rather than none, lets the empty areas of the row receive
            // taps.
            root = new Grid {
                Margin = new Thickness(0, 0, 0, 20),
                Background = new SolidColorBrush(Colors.Transparent)
            };
            root.Tap += root_Tap;
            TiltEffect.SetIsTiltEnabled(root, true);

            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

          

            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });

            // Only the row span is set; the canvas stays in the default column 0.
            if (!IsNoImage) {
                Canvas gdProfile=header;
                Grid.SetRowSpan(gdProfile, 2);               
                root.Children.Add(gdProfile);
            }

            var sp = new StackPanel {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };

            // The name is capped at 180 and the remark at 120, so together they fit within 300
            // before word-trimming.
            tbkUserName = new TextBlock {
                FontSize = 24,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground,
                Margin = new Thickness { Left = 10 },
                HorizontalAlignment = HorizontalAlignment.Left,
            };
            
            tbkRemark = new TextBlock {
                FontSize = 24,
                MaxWidth = 120,
                TextTrimming = TextTrimming.WordEllipsis,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground,
                HorizontalAlignment = HorizontalAlignment.Left,
            };

            sp.Children.Add(tbkUserName);

            sp.Children.Add(tbkRemark);
            Grid.SetColumn(sp, 1);
            root.Children.Add(sp);
            
            // The indicator is created only when relations are shown; its manipulation starts a
            // chat instead of opening the profile.
            if (IsShowRelation) {
                imgIndicator = new Image {
                    Height = 50,
                    Width = 50,
                    Source = Application.Current.Resources["S_DM_Indicator"] as BitmapImage,
                    VerticalAlignment = VerticalAlignment.Top
                };
                imgIndicator.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(imgIndicator_ManipulationCompleted);

                Grid.SetColumn(imgIndicator, 2);
                root.Children.Add(imgIndicator);
            }

            Content = root;
        }

        /// <summary>
        /// ViewUserCommand takes priority, and the JUser is passed to whichever command runs.
        /// </summary>
        void root_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            if (ViewUserCommand != null)
                ViewUserCommand.Execute(Data);
            else
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data);
        }
        /// <summary>
        /// Marking the manipulation handled keeps ancestor ManipulationCompleted handlers from also
        /// responding to this gesture.
        /// </summary>
        void imgIndicator_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            e.Handled = true;
            ViewModelLocator.Instance.MainUserPageVM.SelectUserGroupToChatCommand.Execute(Data);
        }

    }
}
