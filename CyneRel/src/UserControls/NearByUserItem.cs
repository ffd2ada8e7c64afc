/*
 * Renders one nearby-user entry as a tappable row and keeps it in step with its JUser data object.
 * BuildBody creates the visual tree once, and UpdateData fills it each time the bound user
 * changes. Loaded, Unloaded and UpdateData move the PropertyChanged subscription so that "IsMore"
 * changes add or remove a single load-more button. A tap on the row opens the profile through the
 * current page's NearByPersonViewModel, except the one tap that follows a press on the load-more
 * button, which the isMoreButtonClicked flag swallows. Avatars come from ImageDLoader and are
 * shown only if the download still matches the bound user.
 */
using CyneRel.Common;
using CyneRel.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TalbeVo.Model.JObjectDefine;
using GarraRio;
using System.Windows.Media.Imaging;
using JalvabexUI.Command;
using Microsoft.Phone.Controls;

namespace CyneRel.UserControls
{
    /// <summary>
    /// Data, IsNoImage, ProfileImage, ProfileImageUrl, ProfileImgStoryboard, IsScrolling and
    /// LoadMoreCommand are inherited from ObservableBaseControl.
    /// </summary>
    public class NearByUserItem : ObservableBaseControl<JUser>
    {
        /// <summary>
        /// A three-row, two-column grid that holds every part of the row; the load-more button is
        /// added to and removed from its children at run time.
        /// </summary>
        protected Grid root;
        private TextBlock tbkUserName;
        private Image imgVerified;
        private Image imgWoman;
        private Image imgMan;
        private TextBlock tbkLastAtTime;
        private TextBlock tbkDistance;
        private TextBlock tbkDescription;
        private Button btnRoot;

        /// <summary>
        /// Created on the first IsMore and then reused, so each control has at most one instance.
        /// </summary>
        private Button btnLoadMore;

        /// <summary>
        /// Set when the load-more button finishes a manipulation and cleared by the next row Tap,
        /// so that tap is consumed instead of opening the profile.
        /// </summary>
        private bool isMoreButtonClicked;

        /// <summary>
        /// Looked up again on every access from the DataContext of the page the root frame is
        /// showing, so it follows whichever page is current; the "as" cast yields null when that
        /// DataContext is another type.
        /// </summary>
        private static NearByPersonViewModel vm
        {
            get { return (((Application.Current.RootVisual as Frame).Content) as PhoneApplicationPage).DataContext as NearByPersonViewModel; }
        }
        protected override void BuildBody(Canvas header)
        {
            // The outer button turns the whole row into one tap target, and its content is the
            // grid built below.
            btnRoot = new Button()
            {
                BorderThickness = new Thickness(0),
                BorderBrush = null,
                Style = (Style)Application.Current.Resources["S_btnList"],
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(5, 0, 0, 20),
            };
            btnRoot.Tap += btnRoot_Tap;
            root = new Grid
            {
                Margin = new Thickness(0)
            };
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            // Column 0 is Auto-sized to the avatar canvas, and column 1 takes the rest of the
            // width for the texts.
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            btnRoot.Content = root;
            Canvas cav;
            // The avatar canvas spans rows 0 and 1 of column 0; with IsNoImage it is never added,
            // and the Auto column then takes no width.
            if (!IsNoImage)
            {
                cav = header;
                Grid.SetRowSpan(cav, 2);
                root.Children.Add(cav);
            }
            // Row 0, column 1 holds the name, trimmed at 280 pixels with an ellipsis, followed by
            // the verification badge.
            StackPanel panUserName = new StackPanel()
            {
                Margin = new Thickness() { Top = -6, Left = 10 },
                HorizontalAlignment = HorizontalAlignment.Left,
                Orientation = Orientation.Horizontal
            };
            tbkUserName = new TextBlock
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 280,
                TextTrimming = TextTrimming.WordEllipsis,
                Foreground = ResourceConstants.DisplayNameForeground,
            };
            panUserName.Children.Add(tbkUserName);
            imgVerified = new Image();

            panUserName.Children.Add(imgVerified);
            Grid.SetColumn(panUserName, 1);
            root.Children.Add(panUserName);

            // In row 1 both gender icons are added and UpdateData collapses one of them; the
            // distance and last-active time follow.
            StackPanel panSex = new StackPanel() 
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness() {Left = 10,Top = 2 }
            };

            imgWoman = new Image()
            {
                Source = (BitmapImage)Application.Current.Resources["S_Gender_Woman"]
            };
            imgMan = new Image()
            {
                Source = (BitmapImage)Application.Current.Resources["S_Gender_Man"]
            };

            panSex.Children.Add(imgWoman);
            panSex.Children.Add(imgMan);
            tbkDistance = new TextBlock
            {
                FontSize = 15,
                Margin = new Thickness(10, 0, 0, 0),
                Foreground = ResourceConstants.FromForeground
            };
            tbkLastAtTime = new TextBlock
            {
                FontSize = 15,
                Margin = new Thickness(18, 0, 0, 0),
                Foreground = ResourceConstants.FromForeground
            };
            panSex.Children.Add(tbkDistance);
            panSex.Children.Add(tbkLastAtTime);
            Grid.SetRow(panSex, 1);
            Grid.SetColumn(panSex, 1);
            root.Children.Add(panSex);

            // The description sits in row 2, the same row the load-more button takes when it is
            // shown.
            tbkDescription = new TextBlock
            {
                FontSize = 18,
                Margin = new Thickness(10, -2, 10, 0),
                Foreground = ResourceConstants.FromForeground
            };
            Grid.SetRow(tbkDescription, 2);
            Grid.SetColumn(tbkDescription, 1);
            root.Children.Add(tbkDescription);
            // Tilt is enabled on the grid that fills the button, so the press feedback covers the
            // whole row.
            TiltEffect.SetIsTiltEnabled(this.root, true);
            this.Content = btnRoot;
        }

        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // There is nothing to detach when no data is bound.
            if (Data == null) 
            {
                return;
            }
            // Detaching keeps the data object's event from holding this control after it leaves
            // the tree. A new delegate over the same method removes the earlier subscription
            // because delegates compare by target and method.
            Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
        }

        /// <summary>
        /// 加载事件，添加了数据刷新绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null) 
            {
                // Removing before adding leaves exactly one subscription even if Loaded runs more
                // than once or UpdateData already attached the handler; removing a handler that is
                // absent does nothing.
                Data.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged);
                Data.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged);
            }

            // This also runs with no data bound, in which case any existing load-more button is
            // taken out.
            UpdateLoadMoreButton();
        }

        /// <summary>
        /// Only "IsMore" is acted on; every other field is copied once in UpdateData.
        /// </summary>
        private void NewValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsMore":
                    UpdateLoadMoreButton();
                    break;
                default:
                    break;
            }
        }
        

        void btnRoot_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // A tap that follows the load-more manipulation is consumed once and the flag reset,
            // so the next tap opens the profile again.
            if (isMoreButtonClicked)
            {
                isMoreButtonClicked = false;
                return;
            }
            ViewProfile();
        }

        /// <summary>
        /// 重载实现数据更新接口
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void UpdateData(TalbeVo.Model.JObjectDefine.JUser oldValue, TalbeVo.Model.JObjectDefine.JUser newValue)
        {
            // The handler moves from the previous user to the new one so that only the bound
            // object drives the button.
            if (oldValue != null) 
            {
                 oldValue.PropertyChanged -= new PropertyChangedEventHandler(NewValue_PropertyChanged); 
            }
            newValue.PropertyChanged += new PropertyChangedEventHandler(NewValue_PropertyChanged); 

            tbkUserName.Text = Data.ScreenName;
            // A Gender equal to either of the first two entries of Constants.MaleString shows the
            // man icon; any other value, null included, shows the woman icon.
            if (Data.Gender == Constants.MaleString[0]
                || Data.Gender == Constants.MaleString[1])
            {
                imgMan.Visibility = Visibility.Visible;
                imgWoman.Visibility = Visibility.Collapsed;
            }
            else
            {
                imgMan.Visibility = Visibility.Collapsed;
                imgWoman.Visibility = Visibility.Visible;
            }

            //根据用户最后发送时间对应计算时间差
            tbkLastAtTime.Text = TalbeVo.WeiboTool.ConvertToRelativeDate(Data.LastAtTime.ToString());
            // The distance number is joined with the localized meters text, so a Distance of 350
            // shows as 350 followed by that suffix.
            tbkDistance.Text = Data.Distance + Languages.TalnenexLanguages.Meters;
            tbkDescription.Text = Utils.ChineseWordHelper.GetString(Data.Description, 18);
            // The badge is chosen in the order personal, enterprise, then DaRen; a verified user
            // with none of these flags keeps the badge visible with whatever Source it had before.
            if (Data.IsIdentityVerified)
            {
                imgVerified.Visibility = Visibility.Visible;
                if (Data.IsPersonnalVerified)
                {
                    imgVerified.Source = ResourceConstants.VipImage;
                }
                else if (Data.IsEnterpriseVerified)
                {
                    imgVerified.Source = ResourceConstants.EnterpriseVipImage;
                }
                else if (Data.IsDaRen)
                {
                    imgVerified.Source = ResourceConstants.DaRenImage;
                }
            }
            else
            {
                imgVerified.Visibility = Visibility.Collapsed;
            }
            // A cached image is shown at once; otherwise setting ProfileImageUrl hands the URL to
            // the base control.
            if (Data.IsImageLoaded)
            {
                ProfileImage.Source = Data.ImageSource;
            }
            else
            {
                ProfileImageUrl = Data.ProfileImageUrl;
            }
            UpdateLoadMoreButton();

            // With images enabled the same choice is made again, and the fade-in storyboard starts
            // only for an image that is already loaded.
            if (!IsNoImage)
            {
                if (!Data.IsImageLoaded) 
                {
                    ProfileImageUrl = Data.ProfileImageUrl;
                }
                ProfileImage.Source = Data.ImageSource;
                if (Data.IsImageLoaded) 
                {
                    ProfileImgStoryboard.Begin();
                }
            }
        }

        
        /// <summary>
        /// When IsMore is true the button is built once, removed if already present and added
        /// again, which makes it the last child of the grid. When IsMore is false or no data is
        /// bound, the button is removed if present.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data != null && Data.IsMore)
            {
                if (btnLoadMore == null)
                {
                    btnLoadMore = createButtonMore();
                }
                else if (root.Children.Contains(btnLoadMore))
                {
                    root.Children.Remove(btnLoadMore);
                }
                root.Children.Add(btnLoadMore);
            }
            else if (btnLoadMore != null && root.Children.Contains(btnLoadMore))
            {
                root.Children.Remove(btnLoadMore);
            }
        }

        /// <summary>
        /// Builds the full-width load-more button for row 2 across both columns. Its content is
        /// bound to LoadMoreContent on the page view model found when the button is first created.
        /// </summary>
        private Button createButtonMore() 
        {
            Button btn = new Button()
            {
                Height = 80,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle,
                Margin = new Thickness(0, 10, 0, 0)
            };

            // The manipulation handler marks the tap so the row ignores it and runs the view
            // model's GetMoreCommand; the button also carries LoadMoreCommand through SetCommand.
            btn.ManipulationCompleted += button_ManipulationCompleted;

            Binding bindingFillModeByColumnType = new Binding("LoadMoreContent");
            bindingFillModeByColumnType.Source = vm;
            btn.SetBinding(ContentControl.ContentProperty, bindingFillModeByColumnType);

            Grid.SetRow(btn, 2);
            Grid.SetColumnSpan(btn, 2);
            //绑定加载更多的Command
            btn.SetCommand(LoadMoreCommand);
            
            return btn;
        }

        private void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // 不作为row的点击事件
            isMoreButtonClicked = true;
            vm.GetMoreCommand.Execute(null);
        }

        

        /// <summary>
        /// Reports the cache state held on the user object rather than on the control.
        /// </summary>
        protected override bool IsProfileImageDownloaded()
        {
            return Data.IsImageLoaded;
        }

        protected override void LoadProfileImage()
        {
            // Nothing is queued when images are hidden or the user already has a cached image.
            if (IsNoImage || Data.IsImageLoaded)
            {
                return;
            }
            // The download is queued in ImageDLoader's pool under the user's Id, and the callback
            // may arrive after the control has been bound to another user.
            ImageDLoader.InserToPool(new ImageDLoader.ImageTask
            {
                id = Data.Id,
                url = Data.ProfileImageUrl,
                type = ImageDefine.DImageType.head,
                loadCompleted = new ImageDLoader.Imageloaded((id, url, image, stream) =>
                {
                    // The result is used only if the list is not scrolling, the image is non-null
                    // and its id still equals the bound user's Id, so a late download for a
                    // rebound row cannot show the wrong avatar; results that fail are dropped.
                    if (!IsScrolling && image != null && !string.IsNullOrEmpty(id) && id.Equals(Data.Id))
                    {
                        // Caches the image on the user object, then shows Data.ImageSource and
                        // starts the fade-in.
                        Data.SetProfileImageSource(image as System.Windows.Media.Imaging.BitmapImage);
                        ProfileImage.Source = Data.ImageSource;
                        ProfileImgStoryboard.Begin();
                    }
                })
            });
        }

        /// <summary>
        /// Passes the bound JUser to the page view model's ViewProfileCommand; subclasses can
        /// override this.
        /// </summary>
        protected virtual void ViewProfile()
        {
            vm.ViewProfileCommand.Execute(Data);
        }
    }
}
