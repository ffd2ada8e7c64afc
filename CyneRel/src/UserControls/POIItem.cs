/*
 * Shows one place (POIInfo) as a list entry: a category icon, the name, the address, a check-in
 * count with its icon, and a mark when the place is the one currently chosen. The layout grid is
 * built when Data changes from null to a value. Each later change only refreshes the texts and
 * images through UpdateData. Tapping the entry hands Data to the current page's
 * POISelectViewModel. The selected mark compares the title with the send view model's SelectPOI
 * and Address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalbeVo.Model.JObjectDefine;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyneRel.Common;

namespace CyneRel.UserControls
{
    public class POIItem : ContentControl
    {
        /// <summary>
        /// Changes go through OnDataChanged, which builds the UI or refreshes it.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(POIInfo), typeof(POIItem), new PropertyMetadata(null, OnDataChanged));

        Image imgCategary;
        Image imgSelected;
        Image imgNumber;
        TextBlock tbkName;
        TextBlock tbkAddress;
        TextBlock tbkNumber;

        public POIInfo Data
        {
            get { return (POIInfo)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Looked up on every access from the page in the root frame. It is null when that page's
        /// DataContext is not a POISelectViewModel.
        /// </summary>
        public CyneRel.ViewModel.POISelectViewModel VM
        {
            get
            {
                return (
                    (App.Current.RootVisual as System.Windows.Controls.Frame).Content as
                    Microsoft.Phone.Controls.PhoneApplicationPage).DataContext as CyneRel.ViewModel.POISelectViewModel;
            }
        }

        // Using a DependencyProperty as the backing store for LoadMoreContent.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LoadMoreContentProperty =
            DependencyProperty.Register("LoadMoreContent", typeof(string), typeof(POIItem), new PropertyMetadata(Languages.TalnenexLanguages.More));
        // Using a DependencyProperty as the backing store for LoadMoreCommand.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LoadMoreCommandProperty =
            DependencyProperty.Register("LoadMoreCommand", typeof(ICommand), typeof(POIItem), null);
        /// <summary>
        /// Defaults to Languages.TalnenexLanguages.More when nothing sets it.
        /// </summary>
        public string LoadMoreContent
        {
            get { return (string)GetValue(LoadMoreContentProperty); }
            set { SetValue(LoadMoreContentProperty, value); }
        }
        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public POIItem()
        {
            // Stretching the content lets the grid and its Star column take the full row width.
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.Tap += new EventHandler<GestureEventArgs>(POIItem_Tap);
        }

        void POIItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            VM.SelectPOIInfoCommand.Execute(Data);
        }        

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            POIItem vsbitem = d as POIItem;

            // A null new value changes nothing, so the previous texts stay. Null followed by a
            // value counts as a first value again, and BuildUI replaces Content with a fresh grid.
            if (e.NewValue != null)
            {
                if (e.OldValue != null)
                {
                    vsbitem.UpdateData(e.OldValue as POIInfo, e.NewValue as POIInfo);
                }
                else
                {
                    //初始化UI
                    vsbitem.BuildUI();
                    //赋值
                    vsbitem.UpdateData(e.OldValue as POIInfo, e.NewValue as POIInfo);
                }
            }           
        }

        private void BuildUI()
        {
            // Transparent rather than null background so taps on empty areas still reach the
            // item's Tap handler.
            Grid grid1 = new Grid()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness
                {
                    Bottom = 10,
                    Top = 30,
                    Left = 24,
                    Right = 24,
                },
                Background = new SolidColorBrush(Colors.Transparent),
             
            };

            //行定义
            grid1.RowDefinitions.Add(new RowDefinition()); //行1：区块自身即icon，选中，人数
            // Row 0 holds the name and row 1 the address; row 2 holds the check-in icon and count.
            grid1.RowDefinitions.Add(new RowDefinition()); //行2：位置名字，地址
            grid1.RowDefinitions.Add(new RowDefinition()); //行3：多余的行，占位

            //列定义
            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(54, GridUnitType.Auto) }); //列1：类别icon（Width:54）
            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }); ////列2：位置名字、地址、人数字样
            grid1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(36) }); //列3：icon右侧...（Width:36）

            imgCategary = new Image()
            {
                Width = 54,
                Height = 54,
                Margin = new Thickness()
                {
                    Right = 14
                },
                VerticalAlignment = VerticalAlignment.Top

            };
            //自身icon
            Grid.SetRowSpan(imgCategary, 2);

            //绑定
            grid1.Children.Add(imgCategary);

            imgSelected = new Image()
            {
                Width = 36,//声明的宽度，非指定宽度
                Height = 54,//声明的宽度，非指定宽度
                VerticalAlignment = VerticalAlignment.Top,
                Source = ResourceConstants.S_POISelected,
                Visibility = Visibility.Collapsed
            };

            // Spans the name and address rows in the fixed 36-wide right column.
            Grid.SetRowSpan(imgSelected, 2);
            Grid.SetColumn(imgSelected, 2);

            //绑定
            grid1.Children.Add(imgSelected);

            imgNumber = new Image()
            {
                Width = 13,
                Height = 16,
                VerticalAlignment = VerticalAlignment.Top,
                Source = ResourceConstants.S_POINumber,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                Margin = new Thickness()
                {
                    Top = 10,
                    Right = 10
                }
            };
            // Row 2, left-aligned in the text column; its 13 width plus 10 right margin is what
            // the count text skips.
            Grid.SetColumn(imgNumber, 1);
            Grid.SetRow(imgNumber, 2);

            grid1.Children.Add(imgNumber);


            //来签位置名称
            tbkName = new TextBlock()
            {
                TextTrimming = TextTrimming.WordEllipsis,
                Margin = new Thickness()
                {
                    Top = -5
                },
                Style = ResourceConstants.S_tbkPOIName
            };

            Grid.SetColumn(tbkName, 1);
            grid1.Children.Add(tbkName);

            //地址
            tbkAddress = new TextBlock()
            {
                TextTrimming = TextTrimming.WordEllipsis,
                Style = ResourceConstants.S_tbkPOIAddress
            };

            Grid.SetColumn(tbkAddress, 1);
            Grid.SetRow(tbkAddress, 1);
            grid1.Children.Add(tbkAddress);


            //人数
            tbkNumber = new TextBlock()
            {
                Margin = new Thickness() { Left = 23, Top = 5 },
                Style = ResourceConstants.S_tbkPOINum
            };

            Grid.SetColumn(tbkNumber, 1);
            Grid.SetRow(tbkNumber, 2);
            grid1.Children.Add(tbkNumber);


            //绑定
            this.Content = grid1;           
                        
        }

        private void UpdateData(POIInfo oldValue, POIInfo newValue)
        {
            imgCategary.Source = GetCategoryImage(newValue.Categorys);
            tbkName.Text = newValue.Title;
            tbkAddress.Text = newValue.Address;
            // Built even for an empty count, and then hidden below. For example, "12" becomes "12
            // " followed by the localized person word.
            tbkNumber.Text = newValue.Checkin_user_num + " " + Languages.TalnenexLanguages.Person;

            if (!string.IsNullOrEmpty(newValue.Checkin_user_num))
            {
                // "0" hides the count row and "3" shows it. The string must parse as an integer
                // for Convert.ToInt32.
                tbkNumber.Visibility = Convert.ToInt32(newValue.Checkin_user_num) > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                tbkNumber.Visibility = Visibility.Collapsed;
            }

            // The icon always follows the count text's visibility.
            imgNumber.Visibility = tbkNumber.Visibility;

            // Checked in order: a title match against SelectPOI, then a non-empty Address, which
            // overrides the first result. If neither applies, the mark keeps its earlier
            // visibility.
            POIInfo pOI = ViewModelLocator.Instance.SendWeiBoViewModel.SelectPOI;
            if (pOI != null)
            {
                imgSelected.Visibility = (pOI.Title == newValue.Title) ? Visibility.Visible : Visibility.Collapsed;
            }
            if(ViewModelLocator.Instance.SendWeiBoViewModel.Address!="")
            {
                imgSelected.Visibility = (ViewModelLocator.Instance.SendWeiBoViewModel.Address == newValue.Title) ? Visibility.Visible : Visibility.Collapsed;
            }

        }

        private BitmapImage GetCategoryImage(string categorys)
        {
            // Only the first space-separated code is used. For example, "64 12" gives "64" and the
            // food icon; an unlisted or empty code gives the generic location icon.
            string cat = categorys.Split(' ')[0];
            BitmapImage img = null;
            switch (cat)
            {
                case "115":
                    img = ResourceConstants.S_POIShopping;
                    break;
                case "169":
                    img = ResourceConstants.S_POIEntertainment;
                    break;
                case "19":
                    img = ResourceConstants.S_POIHotel;
                    break;
                case "194":
                    img = ResourceConstants.S_POIPark;
                    break;
                case "51":
                    img = ResourceConstants.S_POISchool;
                    break;
                case "64":
                    img = ResourceConstants.S_POIFood;
                    break;
                case "258":
                    img = ResourceConstants.S_POICompany;
                    break;
                case "300":
                    img = ResourceConstants.S_POI2012;
                    break;
                case "44":
                    img = ResourceConstants.S_POIBuilding;
                    break;
                default:
                    img = ResourceConstants.S_POILocation;
                    break;
            }

            return img;
        }
    }
}
