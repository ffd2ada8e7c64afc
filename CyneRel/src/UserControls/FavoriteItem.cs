/*
 * Renders one favorited status as a list item, building its whole visual tree in code and
 * refilling it whenever the bound JFavorite changes. BuildBody runs once to lay out an eight-row
 * grid: avatar header, name and counters, text, retweet block or preview image, time and source,
 * and an optional load-more button. UpdateData then fills those elements and moves the shared
 * preview image border between the main grid and the retweet grid. Loaded and Unloaded attach and
 * detach the property-change handlers and the context menu, which SetupMenu must already have
 * built during BuildBody. Image download callbacks apply their result only if its id still matches
 * the item the control shows at that time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Device.Location;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using GarraRio;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.ViewModel;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using Languages;
using JalvabexUI;

namespace CyneRel.UserControls
{
    /// <summary>
    /// The JFavorite is reached through Data, and the real content sits in Data.Statues. Most
    /// members below dereference it without a null check, so a favorite must always carry a status.
    /// </summary>
    public class FavoriteItem : ObservableBaseControl<JFavorite>
    {
        private StackPanel panUserName;
        private TextBlock tbkUserName;
        private Image imgVerified;
        private Image pic;
        private StackPanel panStatus;
        private Image imgForward;
        private TextBlock tbkForward;
        private Image imgComment;
        private TextBlock tbkComment;
        /// <summary>
        /// Created only for the themes listed in BuildRetweetPanel and null for every other theme.
        /// UpdateData uses that null to choose whether it shows or hides this grid or bdRepost.
        /// </summary>
        private Grid panRetweet;
        /// <summary>
        /// Declared as FrameworkElement but always built as a TextBlock, so every use casts it back
        /// to TextBlock.
        /// </summary>
        private FrameworkElement tbkWeibo;
        private TextBlock tbkReteet;
        protected TextBlock tbkCreatedTime;
        private TextBlock tbkSource;
        private Border imageContainer;
        private Image imgLocation;
        protected Button btnLoadMore;
        protected Grid root;
        private Border bdRepost;
        private Grid panRepost;
        /// <summary>
        /// One-shot flag. A tap on the name, avatar or load-more button sets it, and OnTap then
        /// consumes and clears it so the same tap does not also open the detail view.
        /// </summary>
        private bool isButtonClicked;
        /// <summary>
        /// Built lazily on the first status flagged as a rumour, then kept and reused;
        /// UpdateRumourPanel adds it to and removes it from root.
        /// </summary>
        private Panel rumourPanel;
        /// <summary>
        /// Same lazy reuse as rumourPanel, but this one lives inside panRepost for a retweeted
        /// status that is flagged as a rumour.
        /// </summary>
        private Panel repostRumourPanel;

        /// <summary>
        /// Mirror of JItemBaseControl_Loaded. It detaches the handlers so the favorite and its
        /// status no longer hold a reference to this control after it leaves the tree, and it
        /// releases the context menu.
        /// </summary>
        public override void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                Data.PropertyChanged -= NewValue_PropertyChanged;

                if (Data.Statues != null)
                {
                    Data.Statues.PropertyChanged -= Statues_PropertyChanged;
                }
            }
            ClearMenuCommand();
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps exactly one handler attached when Loaded fires
        /// again, or after UpdateData has already subscribed. The counters are redrawn because they
        /// may have changed while the control was unloaded, and the font sizes are read again so a
        /// changed setting takes effect.
        /// </summary>
        public override void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Data != null)
            {
                Data.PropertyChanged -= NewValue_PropertyChanged;
                Data.PropertyChanged += NewValue_PropertyChanged;

                if (Data.Statues != null)
                {
                    Data.Statues.PropertyChanged -= Statues_PropertyChanged;
                    Data.Statues.PropertyChanged += Statues_PropertyChanged;
                }

                ShowCommentCountAndPic(Data.Statues);
                ShowForwardCountAndPic(Data.Statues);
                SetupMenuCommand();
                UpdateLoadMoreButton();
            }

            UpdateFontSize();
        }

        /// <summary>
        /// Reacts only to the three status properties shown on this item, and ignores every other
        /// property name. The names must match the status model's property names exactly, including
        /// the spelling FowardCount.
        /// </summary>
        void Statues_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayCreateAt":
                    tbkCreatedTime.Text = Data.Statues.DisplayCreateAt;
                    break;

                case "FowardCount":
                    ShowForwardCountAndPic(Data.Statues);
                    break;
                case "CommentCount":
                    ShowCommentCountAndPic(Data.Statues);
                    break;
            }
        }

        /// <summary>
        /// Undoes SetupMenuCommand. The four menu items are created together in SetupMenu, so
        /// checking miRepost alone is enough to know the other three exist.
        /// </summary>
        protected virtual void ClearMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, null);

            if (miRepost != null)
            {
                miRepost.Click -= miRepost_Click;
                miComment.Click -= miComment_Click;
                miFavorite.Click -= miFavorite_Click;
                miCopyStatus.Click -= miCopyStatus_Click;
            }

            if (menu != null)
            {
                menu.Loaded -= contextMenu_Loaded;
                menu.Unloaded -= contextMenu_Unloaded;
            }
        }

        /// <summary>
        /// Must run after SetupMenu has filled menu and the four items. Handlers added here are
        /// removed by ClearMenuCommand in Unloaded, so each Loaded and Unloaded pair leaves them
        /// attached only while the control is in the tree.
        /// </summary>
        protected virtual void SetupMenuCommand()
        {
            ContextMenuService.SetContextMenu(root, menu);

            if (miRepost != null)
            {
                miRepost.Click += miRepost_Click;
                miComment.Click += miComment_Click;
                miFavorite.Click += miFavorite_Click;
                miCopyStatus.Click += miCopyStatus_Click;
            }

            if (menu != null)
            {
                menu.Loaded += contextMenu_Loaded;
                menu.Unloaded += contextMenu_Unloaded;
            }
        }

        /// <summary>
        /// Pulls the current sizes from the settings view model on every load, so a size changed in
        /// settings reaches items that already exist.
        /// </summary>
        private void UpdateFontSize()
        {
            if (tbkWeibo != null)
            {
                ((TextBlock)tbkWeibo).FontSize = ViewModelLocator.Instance.SettingVM.FontSize;
            }

            if (tbkReteet != null)
            {
                tbkReteet.FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize;
            }
        }

        /// <summary>
        /// Row use: 1 holds the name and counters, 2 has zero height and is where the rumour panel
        /// goes, 3 holds the text, 4 holds the retweet block or the preview image, 5 holds time and
        /// source, and 6 holds the load-more button. Column 0 has zero width and column 1 takes the
        /// rest.
        /// </summary>
        protected override void BuildBody(Canvas header)
        {
            root = new Grid()
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Margin = new Thickness() { Bottom = 10, Top = 5, Left = -12, Right = 8 },
                Background = new SolidColorBrush(Colors.Transparent)
            };

            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            // This row is fixed at zero height; UpdateRumourPanel places the rumour panel in it.
            root.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) });
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition());

            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0) });
            root.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

            // With the avatar shown, the header canvas spans rows 1 to 4 and opens the profile on
            // a near-stationary touch. Without it, the root margin changes instead, and the left
            // margins are adjusted again at the end of this method.
            if (!IsNoImage)
            {
                header.Margin = new Thickness(24, 12, 10, 0);
                header.ManipulationCompleted += gdProfile_ManipulationCompleted;
                Grid.SetRowSpan(header, 4);
                Grid.SetRow(header, 1);
                root.Children.Add(header);
            }
            else
            {
                root.Margin = new Thickness() { Bottom = 10, Top = 5, Left = 0, Right = 5 };
            }

            //first row
            panUserName = new StackPanel()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = 200,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0)
            };

            tbkUserName = new TextBlock()
            {
                FontSize = 24,
                VerticalAlignment = VerticalAlignment.Top,
                MaxWidth = 180,
                TextTrimming = TextTrimming.WordEllipsis,
                Foreground = ResourceConstants.DisplayNameForeground
            };
            tbkUserName.Tap += tbkUserName_Tap;
            panUserName.Children.Add(tbkUserName);

            imgVerified = new Image();
            panUserName.Children.Add(imgVerified);

            panStatus = new StackPanel()
            {
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Right,
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                Margin = new Thickness(0, 7, 0, 0)
            };

            var weiboLocationImagSource = ResourceConstants.S_SmallLocation;
            imgLocation = new Image()
            {
                Source = weiboLocationImagSource,
                Margin = new Thickness { Right = 5 }
            };

            panStatus.Children.Add(imgLocation);

            // The small picture indicator exists only outside PreviewImage mode, where no
            // thumbnail is drawn. In PreviewImage mode pic stays null, and UpdateData touches it
            // only in the other mode.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                pic = new Image()
                {
                    Source = ResourceConstants.ImgIndicator,
                    Margin = new Thickness { Right = 5 }
                };

                panStatus.Children.Add(pic);
            }

            imgForward = new Image()
            {
                Source = ResourceConstants.RepostIndicatorImg
            };
            panStatus.Children.Add(imgForward);

            // The forward and comment counters start empty; ShowForwardCountAndPic and
            // ShowCommentCountAndPic fill them and hide them when a count is zero.
            tbkForward = new TextBlock()
            {
                FontSize = 14,
                Margin = new Thickness() { Right = 5, Top = 3 },
                Foreground = ResourceConstants.S_ForwordColor
            };

            panStatus.Children.Add(tbkForward);

            imgComment = new Image()
            {
                Source = ResourceConstants.CommentIndicatorImage
            };

            panStatus.Children.Add(imgComment);

            tbkComment = new TextBlock()
            {
                Margin = new Thickness() { Top = 3 },
                FontSize = 14,
                Foreground = ResourceConstants.S_ForwordColor
            };

            panStatus.Children.Add(tbkComment);

            // The name panel and the counter panel share row 1 of column 1; one is aligned left
            // and the other right.
            Grid.SetColumn(panUserName, 1);
            Grid.SetRow(panUserName, 1);
            root.Children.Add(panUserName);

            Grid.SetColumn(panStatus, 1);
            Grid.SetRow(panStatus, 1);
            root.Children.Add(panStatus);

            // Main status text, placed in row 3. Its font size comes from settings and
            // UpdateFontSize refreshes it on each load.
            tbkWeibo = new TextBlock()
            {
                Foreground = ResourceConstants.DisplayNameForeground,
                TextWrapping = TextWrapping.Wrap,
                FontSize = ViewModelLocator.Instance.SettingVM.FontSize,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness() { Top = 8 },
                LineHeight = 30
            };

            Grid.SetRow(tbkWeibo, 3);
            Grid.SetColumn(tbkWeibo, 1);
            root.Children.Add(tbkWeibo);

            //retweet panel
            BuildRetweetPanel();

            //init from, createat and image
            var sp = new StackPanel()
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Margin = new Thickness() { Bottom = 7, Top = 5 }
            };

            // The time and source row sits below the retweet block, in row 5.
            Grid.SetRow(sp, 5);
            Grid.SetColumn(sp, 1);
            root.Children.Add(sp);

            tbkCreatedTime = new TextBlock()
            {
                FontSize = 14,
            };

            sp.Children.Add(tbkCreatedTime);

            tbkSource = new TextBlock()
            {
                Margin = new Thickness() { Left = 10 },
                FontSize = 14,
                Foreground = ResourceConstants.FromForeground
            };

            sp.Children.Add(tbkSource);

            // The preview image border is built once here and reused for every item this control
            // shows. UpdateData uses it only in this same reading mode.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage)
            {
                imageContainer = CreateImage();
            }

            // The menu must exist before JItemBaseControl_Loaded calls SetupMenuCommand, which
            // hands it to ContextMenuService.
            SetupMenu();

            // Without an avatar the content moves to the left edge, so every block gets the same
            // left inset of 12. bdRepost already exists because BuildRetweetPanel ran above.
            if (IsNoImage)
            {
                panUserName.Margin = new Thickness(12, 0, 0, 0);
                tbkWeibo.Margin = new Thickness(12, 0, 0, 0);
                tbkCreatedTime.Margin = new Thickness(12, 0, 0, 0);
                bdRepost.Margin = new Thickness(12, 0, 0, 0);
            }

            Content = root;
        }

        /// <summary>
        /// The event is marked handled, and isButtonClicked is set even while scrolling, so the
        /// item's own OnTap never treats a tap on the name as a request for the detail view.
        /// </summary>
        void tbkUserName_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }

            e.Handled = true;
            isButtonClicked = true;
        }

        /// <summary>
        /// A gesture counts as a tap only if it moved less than 5 pixels horizontally. For example,
        /// a 3-pixel drift opens the profile, while a 12-pixel swipe does nothing. The gesture is
        /// also ignored while scrolling or while the context menu is open.
        /// </summary>
        private void gdProfile_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!IsScrolling && !isMenuDisplayed)
            {
                if (Math.Abs(e.TotalManipulation.Translation.X) < 5)
                {
                    ViewProfile();

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Opens the profile unless the list is scrolling, and marks the event handled in both
        /// cases.
        /// </summary>
        private void gdProfile_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!IsScrolling)
            {
                ViewProfile();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Builds one of two layouts for a retweet. For the listed themes it is a bordered, filled
        /// box with a small quote arrow over its top edge, wrapped in panRetweet. For any other
        /// theme it is a 4-pixel left bar on bdRepost alone. In both layouts panRepost has three
        /// rows: the rumour panel in row 0, the retweet text in row 1 and the preview image in row
        /// 2.
        /// </summary>
        private void BuildRetweetPanel()
        {
            tbkReteet = new TextBlock()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                FontSize = ViewModelLocator.Instance.SettingVM.RetweetFontSize
            };

            bdRepost = new Border()
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                BorderBrush = ResourceConstants.S_Retweet_Border
            };

            panRepost = new Grid();
            panRepost.RowDefinitions.Add(new RowDefinition());
            panRepost.RowDefinitions.Add(new RowDefinition());
            panRepost.RowDefinitions.Add(new RowDefinition());

            var themType = ThemeHelper.GetCurrentTheme();
            // Only these five theme types get the boxed layout; every other value falls through to
            // the left-bar layout.
            if (themType == ThemeType.AdvancedDark ||
                themType == ThemeType.SkyBlue ||
                themType == ThemeType.Coffee ||
                themType == ThemeType.GrassGreen ||
                themType == ThemeType.Pink)
            {
                panRetweet = new Grid()
                {
                    Margin = new Thickness(0, 8, 8, 8)
                };

                bdRepost.BorderThickness = new Thickness(1);
                // The top margin of 7 pushes the box down so the 8-pixel arrow, aligned to the top
                // of the same grid cell, shows at its upper edge.
                bdRepost.Margin = new Thickness() { Top = 7 };
                bdRepost.Background = ResourceConstants.S_retweetBG;
                tbkReteet.Margin = new Thickness(15, 15, 8, 15);
                Grid.SetRow(tbkReteet, 1);
                panRepost.Children.Add(tbkReteet);

                bdRepost.Child = panRepost;

                // The arrow image is loaded from a relative package path with a bitmap cache and
                // left unstretched at 8 pixels high, indented 18 pixels from the left.
                var upArrow = new Image()
                {
                    Height = 8,
                    Margin = new Thickness() { Left = 18 },
                    Stretch = System.Windows.Media.Stretch.None,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                    CacheMode = new BitmapCache(),
                    Source = new BitmapImage(new Uri("\\Skins\\Image\\AdvancedDark\\QuoteArrow.png", UriKind.Relative))
                };

                panRetweet.Children.Add(bdRepost);

                panRetweet.Children.Add(upArrow);

                Grid.SetRow(panRetweet, 4);
                Grid.SetColumn(panRetweet, 1);
                root.Children.Add(panRetweet);
            }
            else
            {
                bdRepost.Margin = new Thickness()
                {
                    Top = 8,
                    Bottom = 7
                };

                bdRepost.BorderThickness = new Thickness(4, 0, 0, 0);
                tbkReteet.Margin = new Thickness(10, 0, 0, 0);
                Grid.SetRow(tbkReteet, 1);
                panRepost.Children.Add(tbkReteet);

                bdRepost.Child = panRepost;

                Grid.SetRow(bdRepost, 4);
                Grid.SetColumn(bdRepost, 1);
                root.Children.Add(bdRepost);
            }
        }

        /// <summary>
        /// Creates the single preview border and assigns the shared WeiboImage, a fixed 110 by 110
        /// cropped thumbnail. The border's brushes are read from application resources by key and
        /// cast to SolidColorBrush.
        /// </summary>
        private Border CreateImage()
        {
            var bdImage = new Border()
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                BorderThickness = new Thickness(1)
            };

            WeiboImage = new Image()
            {
                Margin = new Thickness(4),
                Width = 110,
                Height = 110,
                Stretch = System.Windows.Media.Stretch.UniformToFill,
                CacheMode = new BitmapCache()
            };
            bdImage.Tap += bd_Tap;

            bdImage.Child = WeiboImage;

            bdImage.BorderBrush = (SolidColorBrush)Application.Current.Resources["S_ImageBorder"];
            bdImage.Background = (SolidColorBrush)Application.Current.Resources["S_ImageBG"];

            return bdImage;
        }

        /// <summary>
        /// Prefers the status's own medium-size picture and falls back to the retweeted status's
        /// picture. If neither exists the tap is not handled, so it reaches OnTap and opens the
        /// detail view.
        /// </summary>
        private void bd_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (!IsScrolling)
            {
                // Passing null to GetPosition gives the tap position relative to the application's
                // root visual.
                var startPoint = e.GetPosition(null);

                if (Data != null && !string.IsNullOrEmpty(Data.Statues.BmiddlePic))
                {
                    ViewBigImage(Data.Statues, startPoint);
                    e.Handled = true;
                }
                else if (Data.Statues.RetweetedStatus != null && !string.IsNullOrEmpty(Data.Statues.RetweetedStatus.BmiddlePic))
                {
                    ViewBigImage(Data.Statues.RetweetedStatus, startPoint);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Adds half the thumbnail's rendered size to the tap point. For example, a tap at (100,
        /// 200) on the 110 by 110 image gives (155, 255), which is passed with the status to the
        /// middle-image view model.
        /// </summary>
        protected virtual void ViewBigImage(JStatus status, Point mousePoint)
        {
            Point smallImageCenterPoint = new Point(mousePoint.X + WeiboImage.ActualWidth / 2, mousePoint.Y + WeiboImage.ActualHeight / 2);
            ViewModelLocator.Instance.MiddleImageVM.Open(status, smallImageCenterPoint);
        }

        /// <summary>
        /// The local variable shadows the field, and the caller stores the result. The button's
        /// content is bound to this control's LoadMoreContent property. It sits in row 6 and spans
        /// both columns, so it ignores the zero-width first column.
        /// </summary>
        private Button CreateButtonMore()
        {
            var btnLoadMore = new Button()
            {
                Height = 80,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                Foreground = ResourceConstants.BtnMoreForeground,
                BorderBrush = null,
                Style = ResourceConstants.GeneralButtonStyle
            };
            btnLoadMore.ManipulationCompleted += button_ManipulationCompleted;
            btnLoadMore.SetBinding(ContentProperty, new System.Windows.Data.Binding("LoadMoreContent") { Source = this });

            Grid.SetRow(btnLoadMore, 6);
            Grid.SetColumnSpan(btnLoadMore, 2);

            return btnLoadMore;
        }

        /// <summary>
        /// Runs the base class's LoadMoreCommand with no parameter, and sets isButtonClicked so the
        /// tap that follows in OnTap is swallowed.
        /// </summary>
        private void button_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            LoadMoreCommand.Execute(null);
            isButtonClicked = true;
        }

        /// <summary>
        /// Decides whether the preview image must be moved. It returns false only when the old and
        /// new statuses both have their own picture and no retweet, or both have a retweet that
        /// carries a picture. In every other case it returns true, including the first bind when
        /// oldFavorite is null. For example, old own picture and new retweet picture gives true, so
        /// the border is moved into panRepost.
        /// </summary>
        private static bool IsStatusStructChanged(JFavorite oldFavorite, JFavorite newFavorite)
        {
            if (oldFavorite == null)
            {
                return true;
            }

            JStatus oldStatus = oldFavorite.Statues;
            JStatus newStatus = newFavorite.Statues;

            if (oldStatus != null)
            {
                if ((!string.IsNullOrEmpty(oldStatus.OriginalPic) && !string.IsNullOrEmpty(newStatus.OriginalPic) && oldStatus.RetweetedStatus == null && newStatus.RetweetedStatus == null)
                    || (oldStatus.RetweetedStatus != null
                    && newStatus.RetweetedStatus != null
                    && !string.IsNullOrEmpty(oldStatus.RetweetedStatus.OriginalPic)
                    && !string.IsNullOrEmpty(newStatus.RetweetedStatus.OriginalPic)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The control is reused across list items, so every visual is reset from the new value
        /// here. The image is set back to the placeholder, then the load-more button, rumour
        /// panels, preview placement, text, badges, counters, retweet block and avatar are
        /// refreshed in that order.
        /// </summary>
        protected override void UpdateData(JFavorite oldValue, JFavorite newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= NewValue_PropertyChanged;
            }
            // Only newValue is subscribed here; the status's own handler is attached in
            // JItemBaseControl_Loaded.
            newValue.PropertyChanged += NewValue_PropertyChanged;

            if (WeiboImage != null)
            {
                WeiboImage.Source = ResourceConstants.DefaultProfile;
            }

            UpdateLoadMoreButton();
            UpdateRumourPanel(newValue, oldValue);

            // The preview border is repositioned only in PreviewImage mode and only when the
            // picture layout changed. When the layout is the same, it stays in its current parent,
            // keeps its current margins and keeps its current WeiboImagePath.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode == ReadingMode.PreviewImage && IsStatusStructChanged(oldValue,newValue))
            {
                // Detaching is needed before re-adding, because a panel rejects a child that
                // already has a parent.
                if (oldValue != null && oldValue.Statues.IsHavePic)
                {
                    var oldParent = VisualTreeHelper.GetParent(imageContainer) as Panel;
                    if (oldParent != null && imageContainer != null)
                    {
                        oldParent.Children.Remove(imageContainer);
                    }
                }

                // A picture on the status itself goes to row 4 of root. A picture on the retweet
                // goes to row 2 of panRepost, with tighter top spacing when the advanced theme is
                // active. In both cases WeiboImagePath is set to the matching thumbnail URL.
                if (Data.Statues.IsHavePic)
                {
                    if (Data.Statues.RetweetedStatus == null)
                    {
                        imageContainer.Margin = new Thickness() { Top = 6, Bottom = 5 };
                        Grid.SetColumn(imageContainer, 1);
                        Grid.SetRow(imageContainer, 4);
                        root.Children.Add(imageContainer);

                        WeiboImagePath = Data.Statues.ThumbnailPic;
                    }
                    else
                    {
                        if (ViewModelLocator.Instance.SettingVM.IsAdvancedTheme)
                        {
                            imageContainer.Margin = new Thickness() { Left = 10, Top = -9, Bottom = 15 };
                        }
                        else
                        {
                            imageContainer.Margin = new Thickness() { Left = 10, Top = 0, Bottom = 10 };
                        }

                        Grid.SetRow(imageContainer, 2);
                        panRepost.Children.Add(imageContainer);

                        WeiboImagePath = Data.Statues.RetweetedStatus.ThumbnailPic;
                    }

                    // A cached image is shown at once; otherwise the placeholder stays until
                    // LoadWeiboImage delivers one.
                    if (Data.Statues.IsImageLoaded)
                    {
                        WeiboImage.Source = Data.Statues.ImageSource;
                    }
                    else
                    {
                        WeiboImage.Source = ResourceConstants.DefaultProfile;
                    }
                }
                else
                {
                    // No picture: the path is cleared and the container, removed above when the
                    // old status had a picture, is not re-added.
                    WeiboImagePath = null;
                }
            }

            tbkUserName.Text = Data.Statues.User.ScreenName;
            ((TextBlock)tbkWeibo).Text = Data.Statues.Text;
            if (Data.Statues.User.Verified)
            {
                imgVerified.Visibility = Visibility.Visible;
            }
            else
            {
                imgVerified.Visibility = Visibility.Collapsed;
            }

            // This block sets Visibility in both branches. The badge image is chosen in order:
            // personal, then enterprise, then DaRen. If none of them is true, the image keeps its
            // previous source.
            if (Data.Statues.User.IsIdentityVerified)
            {
                imgVerified.Visibility = Visibility.Visible;

                if (Data.Statues.User.IsPersonnalVerified)
                {
                    imgVerified.Source = ResourceConstants.VipImage;
                }
                else if (Data.Statues.User.IsEnterpriseVerified)
                {
                    imgVerified.Source = ResourceConstants.EnterpriseVipImage;
                }
                else if (Data.Statues.User.IsDaRen)
                {
                    imgVerified.Source = ResourceConstants.DaRenImage;
                }
            }
            else
            {
                imgVerified.Visibility = Visibility.Collapsed;
            }

            if (Data.Statues.IsHasLocation)
            {
                imgLocation.Visibility = Visibility.Visible;
            }
            else
            {
                imgLocation.Visibility = Visibility.Collapsed;
            }

            // pic exists only outside PreviewImage mode, which is the same condition that created
            // it in BuildBody.
            if (ViewModelLocator.Instance.SettingVM.CurrentReadingMode != ReadingMode.PreviewImage)
            {
                if (Data.Statues.IsHavePic)
                {
                    pic.Visibility = Visibility.Visible;
                }
                else
                {
                    pic.Visibility = Visibility.Collapsed;
                }
            }

            ShowForwardCountAndPic(Data.Statues);
            ShowCommentCountAndPic(Data.Statues);

            // A non-null panRetweet means the boxed layout was built, so the outer grid is
            // toggled, arrow included. Otherwise the bare border is toggled.
            if (panRetweet != null)
            {
                if (Data.Statues.RetweetedStatus != null)
                {
                    panRetweet.Visibility = Visibility.Visible;
                }
                else
                {
                    panRetweet.Visibility = Visibility.Collapsed;
                }
            }
            else if (Data.Statues.RetweetedStatus != null)
            {
                bdRepost.Visibility = Visibility.Visible;
            }
            else
            {
                bdRepost.Visibility = Visibility.Collapsed;
            }

            // Called whether or not a retweet exists; when there is none, the surrounding block
            // was collapsed just above.
            RepostTextblock.ConvertToRepost(tbkReteet, Data.Statues.RetweetedStatus, ResourceConstants.S_ScreenNameForeground, ResourceConstants.S_tbkForRepost);

            tbkSource.Text = Data.Statues.From;
            UpdateNewflag();
            tbkCreatedTime.Text = Data.Statues.DisplayCreateAt;

            // If the avatar is not cached, ProfileImageUrl is handed to the base class so it can
            // be fetched. Whatever image the user model currently holds is shown, and it fades in
            // only when it is already loaded.
            if (!IsNoImage)
            {
                if (!Data.Statues.User.IsImageLoaded)
                {
                    ProfileImageUrl = Data.Statues.User.ProfileImageUrl;
                }

                ProfileImage.Source = Data.Statues.User.ImageSource;

                if (Data.Statues.User.IsImageLoaded)
                {
                    ProfileImgStoryboard.Begin();
                }
            }
        }

        /// <summary>
        /// Each panel is removed only when the old status was flagged, and added when the new one
        /// is. This keeps one instance in at most one place. The retweet panel is inserted at index
        /// 0 of panRepost's children, with no row set, so it stays in row 0.
        /// </summary>
        private void UpdateRumourPanel(JFavorite newValue, JFavorite oldValue)
        {
            if (oldValue != null && oldValue.Statues.IsRumour)
            {
                if (rumourPanel != null)
                {
                    root.Children.Remove(rumourPanel);
                }
            }

            if (newValue.Statues.IsRumour)
            {
                if (rumourPanel == null)
                {
                    rumourPanel = CommonListItemHelper.CreateRumourPanel();
                    Grid.SetColumn(rumourPanel, 1);
                    Grid.SetRow(rumourPanel, 2);
                }

                root.Children.Add(rumourPanel);
            }

            if (oldValue != null && oldValue.Statues.RetweetedStatus != null && oldValue.Statues.RetweetedStatus.IsRumour)
            {
                if (repostRumourPanel != null)
                {
                    panRepost.Children.Remove(repostRumourPanel);
                }
            }

            if (newValue.Statues.RetweetedStatus != null && newValue.Statues.RetweetedStatus.IsRumour)
            {
                if (repostRumourPanel == null)
                {
                    repostRumourPanel = CommonListItemHelper.CreateRumourPanel();
                    repostRumourPanel.Margin = new Thickness(15, 15, 8, 0);
                }

                panRepost.Children.Insert(0, repostRumourPanel);
            }
        }


        /// <summary>
        /// In this class the created time is always painted in the old colour, whatever IsNewFlag
        /// holds. It is virtual and is also called when IsNewFlag changes.
        /// </summary>
        protected virtual void UpdateNewflag()
        {
            tbkCreatedTime.Foreground = ResourceConstants.oldColor;
        }

        /// <summary>
        /// Handles changes on the favorite itself. IsMore adds or removes the load-more button,
        /// IsNewFlag recolours the time, and DisplayCreateAt refreshes the time text.
        /// </summary>
        private void NewValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsMore":
                    UpdateLoadMoreButton();
                    break;
                case "IsNewFlag":
                    UpdateNewflag();
                    break;
                case "DisplayCreateAt":
                    tbkCreatedTime.Text = Data.Statues.DisplayCreateAt;
                    break;
            }
        }

        /// <summary>
        /// A positive count shows the number next to its icon, so 3 shows "3". Zero or less hides
        /// both the text and the icon.
        /// </summary>
        private void ShowCommentCountAndPic(JStatus data)
        {
            if (data.CommentCount > 0)
            {
                tbkComment.Text = data.CommentCount.ToString();
                tbkComment.Visibility = imgComment.Visibility = Visibility.Visible;
            }
            else
            {
                tbkComment.Visibility = imgComment.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same rule as the comment counter, applied to FowardCount and the repost icon.
        /// </summary>
        private void ShowForwardCountAndPic(JStatus data)
        {
            if (data.FowardCount > 0)
            {
                tbkForward.Text = data.FowardCount.ToString();

                tbkForward.Visibility = imgForward.Visibility = Visibility.Visible;
            }
            else
            {
                tbkForward.Visibility = imgForward.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The button is created on first need and then reused. When it is already present it is
        /// removed and added again, so it always ends as root's last child and is never added
        /// twice. When IsMore is false, it is only removed.
        /// </summary>
        private void UpdateLoadMoreButton()
        {
            if (Data.IsMore)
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

        /// <summary>
        /// Built on first access around WeiboImage, so it needs CreateImage to have run first,
        /// which happens only in PreviewImage mode.
        /// </summary>
        private Storyboard weiboImgStoryboard;
        public Storyboard WeiboImgStoryboard
        {
            get
            {
                if (weiboImgStoryboard == null)
                {
                    weiboImgStoryboard = CommonListItemHelper.CreateImageFadeStoryboard(WeiboImage);
                }

                return weiboImgStoryboard;
            }
        }

        /// <summary>
        /// Every thumbnail that arrives, cached or downloaded, is shown with the same fade-in.
        /// </summary>
        private void SetWeiboImageSource(ImageSource source)
        {
            WeiboImage.Source = source;
            WeiboImgStoryboard.Begin();
        }

        /// <summary>
        /// Reports true when there is nothing left to fetch: either images are off, or the status
        /// or its retweet already has a cached image.
        /// </summary>
        protected override bool IsWeiboImageDownloaded()
        {
            if (IsNoImage
                || Data.Statues.IsImageLoaded
                || (Data.Statues.RetweetedStatus != null
                && Data.Statues.RetweetedStatus.IsImageLoaded))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cached images are applied directly, with the status's own image taking precedence over
        /// the retweet's. Otherwise a download task is queued for the status's thumbnail, or else
        /// for the retweet's thumbnail. Each task carries an id that the callback compares against
        /// the current data, so a result meant for an item this control no longer shows is dropped.
        /// </summary>
        protected override void LoadWeiboImage()
        {
            if (IsNoImage
                || Data.Statues.IsImageLoaded
                || (Data.Statues.RetweetedStatus != null
                && Data.Statues.RetweetedStatus.IsImageLoaded))
            {
                if (Data.Statues.IsImageLoaded)
                {
                    SetWeiboImageSource(Data.Statues.ImageSource);
                }
                else if (Data.Statues.RetweetedStatus != null)
                {
                    SetWeiboImageSource(Data.Statues.RetweetedStatus.ImageSource);
                }

                return;
            }

            // The own-picture branch is chosen by OriginalPic but downloads ThumbnailPic, and it
            // uses the favorite's Id as the task id.
            if (!string.IsNullOrEmpty(Data.Statues.OriginalPic))
            {
                ImageDLoader.InserToPool(new ImageDLoader.ImageTask()
                {
                    id = Data.Id,
                    url = Data.Statues.ThumbnailPic,
                    type = ImageDefine.DImageType.Statues,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, loadedImage, stream) =>
                    {
                        // Applied only when the list is not scrolling and the id still equals the
                        // favorite's Id. The image is then shown and cached on the status so later
                        // binds skip the download.
                        if (!IsScrolling && !string.IsNullOrEmpty(id) && id.Equals(Data.Id) && loadedImage != null)
                        {
                            var image = loadedImage as BitmapImage;

                            SetWeiboImageSource(image);

                            Data.Statues.SetImageSource(image);
                        }
                    })
                });
            }//end if
            else if (Data.Statues.RetweetedStatus != null && !string.IsNullOrEmpty(Data.Statues.RetweetedStatus.ThumbnailPic))
            {
                ImageDLoader.InserToPool(new ImageDLoader.ImageTask()
                {
                    id = Data.Statues.RetweetedStatus.Id,
                    url = Data.Statues.RetweetedStatus.ThumbnailPic,
                    type = ImageDefine.DImageType.Statues,
                    loadCompleted = new ImageDLoader.Imageloaded((id, url, loadedImage, stream) =>
                    {
                        // The retweet callback matches on the retweeted status's Id and does not
                        // check IsScrolling.
                        if (loadedImage != null && Data.Statues.RetweetedStatus != null && !string.IsNullOrEmpty(id)
                            && id.Equals(Data.Statues.RetweetedStatus.Id)
                            )
                        {
                            var image = loadedImage as BitmapImage;

                            SetWeiboImageSource(image);

                            Data.Statues.RetweetedStatus.SetImageSource(image);
                        }
                    })
                });
            }
        }

        /// <summary>
        /// Builds a four-entry menu with fade and zoom animations turned off. Its styles come from
        /// application resources and its labels from the language resources. The third entry
        /// removes the item from favorites. The result is stored in the menu field for
        /// SetupMenuCommand.
        /// </summary>
        protected virtual void SetupMenu()
        {
            var menu = new ContextMenu();
            menu.IsFadeEnabled = false;
            menu.IsZoomEnabled = false;
            menu.Style = Application.Current.Resources["S_ContextMenu"] as Style;
            var menuItemStyle = Application.Current.Resources["S_ContextMenuItem"] as Style;
            miRepost = new MenuItem() 
            {
                Style = menuItemStyle,
                Header = TalnenexLanguages.Repost
            };
            miComment = new MenuItem() 
            {
                Style = menuItemStyle,
                Header = TalnenexLanguages.Comment
            };

            miFavorite = new MenuItem
            {
                Header = TalnenexLanguages.CancelFavorite,
                Style = menuItemStyle
            };
            miCopyStatus = new MenuItem()
            {
                Style = menuItemStyle,
                Header = TalnenexLanguages.Copy
            };

            menu.Items.Add(miRepost);
            menu.Items.Add(miComment);
            menu.Items.Add(miFavorite);
            menu.Items.Add(miCopyStatus);

            this.menu = menu;
        }

        /// <summary>
        /// Passes the whole favorite to the cancel command, while the other menu handlers pass only
        /// its status.
        /// </summary>
        void miFavorite_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MyProfileVM.CancelFavoriteCommand.Execute(Data);
        }

        void miComment_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CommentStatusCommand.Execute(Data.Statues);
        }

        void miRepost_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.RepostCommand.Execute(Data.Statues);
        }

        void miCopyStatus_Click(object sender, RoutedEventArgs e)
        {
            ViewModelLocator.Instance.MainUserPageVM.CopyCommand.Execute(Data.Statues);
        }

        /// <summary>
        /// Clearing the flag lets the avatar respond to taps again, and tells the main page view
        /// model that the menu is closed.
        /// </summary>
        protected void contextMenu_Unloaded(object sender, RoutedEventArgs e)
        {
            isMenuDisplayed = false;
            ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = false;
        }

        /// <summary>
        /// While the menu is open, gdProfile_ManipulationCompleted ignores avatar gestures, and the
        /// main page view model is told the menu is showing.
        /// </summary>
        protected void contextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            isMenuDisplayed = true;
            ViewModelLocator.Instance.MainUserPageVM.IsContextMenuOpen = true;
        }

        /// <summary>
        /// These four items are created in SetupMenu and stay null until it runs; ClearMenuCommand
        /// and SetupMenuCommand test miRepost for that.
        /// </summary>
        private MenuItem miRepost;
        private MenuItem miComment;
        private MenuItem miFavorite;
        private MenuItem miCopyStatus;
        protected ContextMenu menu;
        private bool isMenuDisplayed;

        /// <summary>
        /// Only the user's cached flag is consulted here, unlike LoadProfileImage, which also
        /// returns early when images are off.
        /// </summary>
        protected override bool IsProfileImageDownloaded()
        {
            return Data.Statues.User.IsImageLoaded;
        }

        /// <summary>
        /// The task is keyed by the user's Id. The callback caches the image on the user model
        /// before showing it, and is ignored while scrolling or when the control has since been
        /// bound to a different user.
        /// </summary>
        protected override void LoadProfileImage()
        {
            if (IsNoImage || Data.Statues.User.IsImageLoaded)
            {
                return;
            }

            ImageDLoader.InserToPool(new ImageDLoader.ImageTask()
            {
                id = Data.Statues.User.Id,
                url = Data.Statues.User.ProfileImageUrl,
                type = ImageDefine.DImageType.Profile,
                loadCompleted = new ImageDLoader.Imageloaded((id, url, loadedImage, stream) =>
                {
                    if (!IsScrolling && loadedImage != null && !string.IsNullOrEmpty(id) && id.Equals(Data.Statues.User.Id))
                    {
                        var image = loadedImage as BitmapImage;
                        Data.Statues.User.SetProfileImageSource(image);
                        SetProfileImage(image);
                    }
                })
            });
        }

        /// <summary>
        /// Another user's profile goes through the main page's view-profile command. For the
        /// signed-in user, the profile page's selected index is set to 0 instead. Either way the
        /// flag is set so OnTap skips the detail view.
        /// </summary>
        protected virtual void ViewProfile()
        {
            if (!Data.Statues.User.Id.Equals(UserAccount.CurrentUser.Uid))
            {
                ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(Data.Statues.User);
            }
            else
            {
                ViewModelLocator.Instance.MyProfileVM.MyProfileSelectIndex = 0;
            }

            isButtonClicked = true;
        }

        /// <summary>
        /// The base handler runs first. A tap already consumed by a child control only clears the
        /// one-shot flag; any other tap opens the detail view unless the list is scrolling.
        /// </summary>
        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            base.OnTap(e);

            if (isButtonClicked)
            {
                isButtonClicked = false;
                return;
            }

            if (!IsScrolling)
            {
                ViewDetailWeibo();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The status is marked as favorited before the detail command runs, since every item in
        /// this list comes from the favorites.
        /// </summary>
        protected virtual void ViewDetailWeibo()
        {
            Data.Statues.Favorited = true;
            ViewModelLocator.Instance.MainUserPageVM.ViewDetailWeiboCommand.Execute(Data.Statues);
        }
    }
}
