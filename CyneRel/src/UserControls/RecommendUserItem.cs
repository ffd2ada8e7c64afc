/*
 * List row control for a recommended user, built in code rather than markup. BuildBody creates a
 * tappable row with an optional profile header, the nickname, the follower count and a follow
 * button. UpdateData fills that tree from Data whenever the item changes, moves the
 * PropertyChanged subscription to the new item and rebinds the follow button. While the item's
 * IsMore flag is set, a load-more button is also shown. Commands come from the view model that is
 * the DataContext of the page shown in the root frame, and profile images are queued to
 * ImageDLoader and cached back on the item.
 */
using Microsoft.Phone.Controls;
using GarraRio;
using CyneRel.Common;
using CyneRel.Converter;
using CyneRel.Model;
using CyneRel.ViewModel;
using Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TalbeVo.Model.JObjectDefine;
using CmdExtensions = JalvabexUI.Command.ButtonBaseExtensions;

namespace CyneRel.UserControls
{
    public class RecommendUserItem : ObservableBaseControl<RecommendUser>
    {
        /// <summary>
        /// Outer grid set as btnRoot's content; column 0 holds the user details, column 1 the
        /// follow button, and the load-more button is added to or removed from its children.
        /// </summary>
        private Grid root;
        /// <summary>
        /// Stays null until IsMore is first true, then is created once and reused by
        /// UpdateLoadMoreButton.
        /// </summary>
        protected Button btnLoadMore;

        private StackPanel panUserName;
        /// <summary>
        /// Typed as FrameworkElement but created as a TextBlock, which UpdateData relies on when it
        /// casts it.
        /// </summary>
        private FrameworkElement tbkUserName;
        private TextBlock tbkFollowerCount;
        private Button btnRoot;
        /// <summary>
        /// Created only by SetFollowButton; an override that skips creating it must also override
        /// SetFollowBinding, which dereferences it.
        /// </summary>
        protected Button btnFollow;

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription even when Loaded
        /// fires repeatedly; the button is then resynced because IsMore may have changed while the
        /// control was unloaded.
        /// </summary>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null) { Data.PropertyChanged -= newValue_PropertyChanged; Data.PropertyChanged += newValue_PropertyChanged; }
            UpdateLoadMoreButton();
        }
        /// <summary>
        /// Detaching lets the data item stop referencing this control, and stops IsMore changes
        /// from touching a control that is off the tree.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Data != null) Data.PropertyChanged -= newValue_PropertyChanged;
        }

        /// <summary>
        /// The header canvas from the base class carries the profile image, and is placed only when
        /// images are enabled.
        /// </summary>
        protected override void BuildBody(Canvas header)
        {
            btnRoot = new Button
            {
                BorderThickness = new Thickness(0),
                BorderBrush = null,
                Style = Application.Current.Resources["S_btnList"] as Style,
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                Margin = new Thickness(5, 0, 0, 20),
            };

            root = new Grid { Margin = new Thickness(0) };
            btnRoot.Content = root;
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
                      
            // A transparent brush, unlike a null background, is hit-testable, so taps on empty
            // space inside the grid still raise Tap.
            var left = new Grid { Background = new SolidColorBrush(Colors.Transparent) };
            left.RowDefinitions.Add(new RowDefinition());
            left.RowDefinitions.Add(new RowDefinition());
            left.RowDefinitions.Add(new RowDefinition());

            left.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) });
            left.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });          
            left.Tap += left_Tap;
          
            // With no image, column 0 is Auto and empty, so it collapses to zero width and the
            // text starts at the left edge.
            if (!IsNoImage)
            {
                var tempHeader = header;
                // Spanning both rows keeps the image beside the name and the follower counter,
                // which stack in column 1.
                Grid.SetRowSpan(tempHeader, 2);
                left.Children.Add(tempHeader);
               
            }
          

            panUserName = new StackPanel()
            {
                Margin = new Thickness
                {
                    Left = 10,
                },
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Vertical
            };

            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                Foreground = ResourceConstants.DisplayNameForeground
            };

            panUserName.Children.Add(tbkUserName);
         

            Grid.SetColumn(panUserName, 1);
            left.Children.Add(panUserName);

            // Placed in row 1 under the name panel and aligned to the bottom of that row.
            var stackPanelCounter = new StackPanel
            {
                Orientation = Orientation.Vertical,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin=new Thickness{Bottom=7,Top=10}
            };
            
            var txtForward = new TextBlock
            {
                FontSize = 16,
                Margin = new Thickness(10, 0, 10, 0),
                Foreground = ResourceConstants.FromForeground,
                Text = Languages.TalnenexLanguages.Followers
            };
            
            tbkFollowerCount = new TextBlock
            {
                FontSize = 16,
                Margin = new Thickness(0, 0, 10, 0),
                Foreground = ResourceConstants.FromForeground
            };

            stackPanelCounter.Children.Add(txtForward);
            stackPanelCounter.Children.Add(tbkFollowerCount);
         
            Grid.SetRow(stackPanelCounter, 1);
            Grid.SetColumn(stackPanelCounter, 1);
            left.Children.Add(stackPanelCounter);
          
            Grid.SetColumn(left, 0);
            root.Children.Add(left);
            // Must run after root exists, since the follow button is added to root's children.
            SetFollowButton();

            Content = btnRoot;
        }

        /// <summary>
        /// Builds a JUser from Data.User and opens that profile through the main user page's
        /// command; Data must be set before a tap.
        /// </summary>
        public virtual void left_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var user = new JUser
            {
                Id = Data.User.Uid,
                ScreenName = Data.User.Nick,
                ProfileImageUrl = Data.User.Portrait
            };

            ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(user);
        }

        public virtual void SetFollowButton()
        {
            // The negative top margin of 12 pulls the button up into row 0, level with the name.
            btnFollow = new Button()
                  {
                      HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                      VerticalAlignment = System.Windows.VerticalAlignment.Top,
                      Margin = new Thickness(0, -12, 0, 0),
                      Style = Application.Current.Resources["S_Btn_Follow"] as Style
                  };
          
            
            Grid.SetColumn(btnFollow, 1);
            root.Children.Add(btnFollow);
            
        }

        /// <summary>
        /// IsEnabled follows IsFollowEnabled, while Content and Style both derive from IsFollowed
        /// through converters, so toggling IsFollowed on the item changes the label and the look
        /// together. Runs on every UpdateData, replacing the previous bindings with ones sourced
        /// from the new item.
        /// </summary>
        public virtual void SetFollowBinding()
        {
            var binding1 = new Binding("IsFollowEnabled") { Mode = BindingMode.TwoWay };
            binding1.Source = this.Data;

            btnFollow.SetBinding(Button.IsEnabledProperty, binding1);

            var binding2 = new Binding("IsFollowed") { Mode = BindingMode.TwoWay }; 
             binding2.Source = this.Data;
            binding2.Converter = new BoolToFollowConverter();

            btnFollow.SetBinding(Button.ContentProperty, binding2);

            var sbinding = new Binding("IsFollowed") { Mode = BindingMode.TwoWay };
            sbinding.Source = this.Data;
            sbinding.Converter = new IsFollowToStyleConverter();

            btnFollow.SetBinding(Button.StyleProperty, sbinding);

            SetCommand();
        }


        public virtual void SetCommand()
        {
            // The cast chain throws if the root visual is not a Frame or its content is not a
            // PhoneApplicationPage; on any other kind of DataContext the button gets no command.
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as UserGuideViewModel;
            if (viewmodel != null)
            {
                CmdExtensions.SetCommand(btnFollow, viewmodel.FollowCommand);
                // The parameter is the current item, so the command knows which user to follow.
                CmdExtensions.SetCommandParameter(btnFollow, Data);
            }
        }
        public virtual void SetLoadMoreCommand()
        {
            var viewmodel = ((PhoneApplicationPage)((Frame)Application.Current.RootVisual).Content).DataContext as UserGuideViewModel;
            // The button's Content follows the view model's LoadMoreContent, and a tap runs
            // GetMoreCommand.
            var binding = new Binding("LoadMoreContent");
            binding.Source = viewmodel;
            btnLoadMore.SetBinding(ContentControl.ContentProperty, binding);
            CmdExtensions.SetCommand(btnLoadMore, viewmodel.GetMoreCommand);                  
        }

        private Button createButtonMore()
        {
            var btn_GetMore = new Button()
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,               
                BorderBrush = null
            };
            // Row index 2 with a column span of 2 places the button under the user details, across
            // both columns.
            Grid.SetRow(btn_GetMore, 2);
            Grid.SetColumnSpan(btn_GetMore, 2);
            return btn_GetMore;
        }

        /// <summary>
        /// Order matters: the subscription moves first, the texts and load-more button then reflect
        /// the new item, the image follows, and the bindings come last so they point at the new
        /// item; newValue must not be null.
        /// </summary>
        protected override void UpdateData(RecommendUser oldValue, RecommendUser newValue)
        {
            if (oldValue != null) oldValue.PropertyChanged -= newValue_PropertyChanged;
            newValue.PropertyChanged += newValue_PropertyChanged;

            (tbkUserName as TextBlock).Text = ChineseWordHelper.GetString(Data.User.Nick, 7);
            tbkFollowerCount.Text=Data.User.Num.ToString();
            UpdateLoadMoreButton();
            ProfileImageUrl = Data.User.Portrait;
            if (!IsNoImage)
            {
                // The storyboard plays only when the item already holds a downloaded image;
                // otherwise the image comes later through LoadProfileImage.
                ProfileImage.Source = Data.ImageSource;
                if (Data.IsImageLoaded)
                {
                    ProfileImgStoryboard.Begin();
                }
            }
            SetFollowBinding();

        }
        private void newValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsMore needs handling here; the follow state reaches the button through its
            // bindings.
            if (e.PropertyName == "IsMore") UpdateLoadMoreButton();
        }

        /// <summary>
        /// The button is removed and re-added so it is always the last child and never appears
        /// twice. For example, IsMore true creates and adds it, false removes it, and true again
        /// reuses the same instance.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data != null && Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = createButtonMore();
                    SetLoadMoreCommand();
                }
                else if (root.Children.Contains(btnLoadMore)) root.Children.Remove(btnLoadMore);

                root.Children.Add(btnLoadMore);
            }
            else
            {
                if (btnLoadMore != null && root.Children.Contains(btnLoadMore)) root.Children.Remove(btnLoadMore);
            }
        }

        protected override bool IsProfileImageDownloaded()
        {
            // The base class uses this flag to skip downloading an image the item already cached.
            return Data.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            if (IsNoImage)
            {
                return;
            }

            // The item is captured before queueing because the control can be recycled for another
            // item before the download finishes.
            var item = Data;
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask()
              {
                  url = Data.User.Portrait,
                  type = ImageDefine.DImageType.Thumb,
                  loadCompleted = (id, url, image, stream) =>
                  {
                      if (image != null)
                      {
                          var img = image as System.Windows.Media.Imaging.BitmapImage;
                          // The visible image is set only if the control still shows the same
                          // item, so a late download never lands on another user's row.
                          if (item == Data) SetProfileImage(img);
                          // The image is always stored on the item, so the next time the item is
                          // shown UpdateData can use it without a new download.
                          item.SetProfileImageSource(img);
                      };
                  }
              });
        }
    }
}
