/*
 * Builds an editable collage page from the images the view model has selected. Each image sits in
 * its own bordered ScrollViewer cell on a canvas, and a PuzzleTemplate lays the cells out. The
 * user can pick one of the layouts offered for the current image count, tap a cell to select it
 * for rotating or flipping, pinch to zoom inside a cell, or hold and drag a cell to swap places
 * with another. Each cell's position data (CenterPoint and the two radii) is kept in step with
 * every swap and template change, so later drops hit the right target. Layout changes and swaps
 * all run through one shared Storyboard, and isAnimating blocks taps, holds, drag starts and
 * template changes until that storyboard completes. Loaded builds the cells once, and the OK
 * button renders the canvas into a bitmap for the view model.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.Windows.Resources;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using CyneRel.ViewModel;
using System.Threading;
using CyneRel.Model;
using CyneRel.Common;
using JalvabexUI.Sevices;
using Microsoft.Phone.Controls.Primitives;

namespace CyneRel.View
{
    public partial class PuzzleView : PhoneApplicationPage
    {
        //用的样式是边框，边框颜色的意图透露给用户索引位置
        /// <summary>
        /// 白色点类型
        /// </summary>
        private static readonly SolidColorBrush COLOR_White = new SolidColorBrush(Colors.White);
        /// <summary>
        /// 红色点类型
        /// </summary>
        private static readonly SolidColorBrush COLOR_Red =Application.Current.Resources["S_PhotoItem_Border"] as SolidColorBrush;

        //Page可能会返回两次，SliderPage返回时，通过Loaded触发拼接，拼接完成后SliderPage再返回时会再次触发拼接，所以需要判断是否是第一次加载Loaded，同时无论如何监听计数为2
        private bool isLoaded = false;
        
        #region 数据成员
        /// <summary>
        /// Images handed over by the view model on first load; its Count fixes the number of cells,
        /// template thumbnails and animation sets.
        /// </summary>
        private List<CyneRel.ViewModel.ImageItem> list = new List<ViewModel.ImageItem>();
        #endregion
        
        #region 视图成员
        /// <summary>
        /// 动画是否正在执行
        /// </summary>
        private bool isAnimating = false;
        /// <summary>
        /// 缩放比
        /// </summary>
        double _initialScale;
        /// <summary>
        /// 模板图片索引
        /// </summary>
        private int templateIndex;
        /// <summary>
        /// 移动操作时使用
        /// </summary>
        private int holdIndex = -1;
        /// <summary>
        /// 类似于向前移动使用，未选中始终为1，选中为2，防止选中图片加载到全屏时被遮盖
        /// </summary>
        private int oldZIndex;
        /// <summary>
        /// 选中Item的索引
        /// </summary>
        private int _tappedIndex = -1;
        /// <summary>
        /// 选中Item的索引
        /// </summary>
        private int TappedIndex
        {
            set
            {
                _tappedIndex = value;
                // -1 means no selection: the rotate/flip panel is hidden and the template panel
                // shown, so exactly one of the two panels is visible at a time.
                if (value == -1)
                {
                    if (bdRotate.Visibility == Visibility.Visible)
                        bdRotate.Visibility = Visibility.Collapsed;
                    if (bdTemplate.Visibility == Visibility.Collapsed)
                        bdTemplate.Visibility = Visibility.Visible;
                    ClearBorderBrush();
                    return;
                }
                if (bdRotate.Visibility == Visibility.Collapsed)
                    bdRotate.Visibility = Visibility.Visible;
                if (bdTemplate.Visibility == Visibility.Visible)
                    bdTemplate.Visibility = Visibility.Collapsed;
                // Any other value must be a valid index into cells; all borders are reset first so
                // only the newly selected cell carries the red brush.
                ClearBorderBrush();
                cells[value].SV.BorderBrush = COLOR_Red;
            }
            get
            {
                return _tappedIndex;
            }
        }
        /// <summary>
        /// 图片布局模板
        /// </summary>
        private PuzzleTemplate distance;
        /// <summary>
        /// StoryBoard,用于（交换位置、切换模板）时使用
        /// </summary>
        private Storyboard sb = new Storyboard();
        /// <summary>
        /// One entry per image, in the same order as list and as the ScrollViewers added to the
        /// canvas. An entry keeps its image when cells are swapped; only its position, size,
        /// CenterPoint and radii change.
        /// </summary>
        private PuzzleCell[] cells;

        #endregion

        #region private

        /// <summary>
        /// Set by the OK button so that leaving the page afterwards removes two back-stack entries
        /// in OnNavigatedFrom.
        /// </summary>
        private bool _isRemoveEntry;
        private PuzzleViewModel _vm;
        private ApplicationBarIconButton _okButton;
        private ApplicationBarIconButton _addCancelButton;

        #endregion

        #region public

        /// <summary>
        /// Resolved lazily from DataContext and cached; if read while DataContext is not a
        /// PuzzleViewModel it returns null and tries again on the next read, because _vm stays
        /// null.
        /// </summary>
        public PuzzleViewModel VM
        {
            get
            {
                if (_vm == null)
                {
                    _vm = this.DataContext as PuzzleViewModel;
                }
                return _vm;
            }
        }
        
        public PuzzleView()
        {
            InitializeComponent();
            // Built in the constructor rather than in Loaded, which can fire more than once for
            // the same instance; calling InitAppbar again would add the two buttons a second time.
            InitAppbar();

            this.Loaded += new RoutedEventHandler(PuzzleView_Loaded);
        }

        void PuzzleView_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext == null)
            {
                //加载编程模式下的PuzzleView或者网络Tombsone
                this.DataContext = new PuzzleViewModel(new ApplicationFrameNavigationService((Application.Current as App).RootFrame));
            }
            if (isLoaded)
                return;
            isLoaded = true;
            // The list reference is taken from the view model once; later loads are stopped by
            // isLoaded and keep the cells built from it.
            list = VM.SelectedImages;
            // The work item only hops back to the UI thread, so InitImages runs after this Loaded
            // handler has returned rather than inside it. It has to run on the dispatcher because
            // it creates and configures UI elements.
            WaitCallback wCallback = new WaitCallback(o => 
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        InitImages();
                    });
            });
            ThreadPool.QueueUserWorkItem(wCallback);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        { 
            // With a selection, the first Back press only clears it and keeps the page open.
            if (TappedIndex != -1)
            {
                TappedIndex = -1;
                ClearBorderBrush();
                //直接进行返回会出现和Pivot显示不同
                e.Cancel = true;
                return;
            }
            // With no selection the user must confirm abandoning the collage; Cancel keeps the
            // page.
            if (MessageBox.Show(Languages.TalnenexLanguages.AbandonPuzzle,Languages.TalnenexLanguages.Tip, MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
                return;
            }
            // On confirmation the most recent back entry is removed and the default handling is
            // posted to the dispatcher. e.Cancel stays false, so the back navigation proceeds and
            // skips the page that preceded this one.
            this.NavigationService.RemoveBackEntry();
            Deployment.Current.Dispatcher.BeginInvoke(() => base.OnBackKeyPress(e));
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            // Only after OK: the trimming is posted to the dispatcher and needs at least two
            // entries, so a shorter back stack is left untouched.
            if (_isRemoveEntry)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (this.NavigationService.BackStack.Count() >= 2)
                    {
                        //移除掉
                        this.NavigationService.RemoveBackEntry();
                        this.NavigationService.RemoveBackEntry();
                    }
                });
            }
        }

        #endregion

        #region 应用程序栏

        /// <summary>
        /// Creates the bar if none exists yet, appends the OK and add/delete buttons, and applies
        /// the shared app-bar colours.
        /// </summary>
        private void InitAppbar()
        {
            if (this.ApplicationBar == null)
            {
                this.ApplicationBar = new ApplicationBar();
            }
            _okButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            _okButton.Text = Languages.TalnenexLanguages.OK;
            _okButton.Click += new EventHandler(_okButton_Click);
            _addCancelButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_cancel.png", UriKind.Relative));
            _addCancelButton.Text = Languages.TalnenexLanguages.Puzzle_AddDelete;
            // Returns to the previous page without the confirmation dialog that the hardware Back
            // key shows; the CanGoBack guard skips the call when there is no back entry.
            _addCancelButton.Click += new EventHandler((e1, e2) =>
            {
                if (this.NavigationService.CanGoBack)
                {
                    this.NavigationService.GoBack();
                }
            });
            this.ApplicationBar.Buttons.Add(_okButton);
            this.ApplicationBar.Buttons.Add(_addCancelButton);
            this.ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        #endregion


        #region 初始化图片

        /// <summary>
        /// 初始化界面上所有的图片
        /// </summary>
        private void InitImages()
        {
            // PuzzleTemplate is built from the image count and canvas size. Every later geometry
            // query is (cell index, template index), and template 0 is the initial layout.
            distance=new PuzzleTemplate(list.Count, canvas.Width, canvas.Height);

            List<FilterInfo> colorInfos = new List<FilterInfo>();
            // One template thumbnail per image: for three images the entries load jigsaw_3_1.png
            // to jigsaw_3_3.png, and their Index values 0–2 are the template indices later passed
            // to ReArrange. The first entry starts focused and becomes preFi, so Button_Click can
            // unfocus it.
            for (int i = 0; i < list.Count; i++)
            {
                FilterInfo fi = new FilterInfo();
                fi.Index = i;
                if (i == 0)
                {
                    fi.IsFocused = System.Windows.Visibility.Visible;
                    preFi = fi;
                }
                fi.ImgUrl = string.Format("/Skins/Image/Common/jigsaw_{0}_{1}.png", list.Count, i + 1);
                colorInfos.Add(fi);
            }
            lbx_template.ItemsSource = colorInfos;

            cells = new PuzzleCell[list.Count];
            Duration duration = new Duration(TimeSpan.FromSeconds(0.3));
            for (int i = 0; i < list.Count; i++)
            {
                cells[i] = new PuzzleCell();
                // Each cell is a ScrollViewer with a 3-pixel border, named by its index. The
                // border shows selection and hold state, and the TranslateTransform is what
                // DragDelta moves while the cell is dragged.
                cells[i].SV = new ScrollViewer() { BorderThickness = new Thickness(3), BorderBrush = COLOR_White };
                cells[i].SV.Hold += new EventHandler<System.Windows.Input.GestureEventArgs>(SV_Hold);
                cells[i].SV.RenderTransform = new TranslateTransform();
                cells[i].SV.Name = i + "";
                // CenterPoint and the radii form the hit box that svListener_DragCompleted tests
                // drop points against.
                cells[i].CenterPoint = distance.GetCenter(i, 0);
                cells[i].RadiusX = distance.GetWidth(i, 0) / 2;
                cells[i].RadiusY = distance.GetHeight(i, 0) / 2;
                canvas.Children.Add(cells[i].SV);
                Canvas.SetLeft(cells[i].SV, distance.GetLeft(i, 0));
                Canvas.SetTop(cells[i].SV, distance.GetTop(i, 0));
                cells[i].SV.Width = distance.GetWidth(i, 0);
                cells[i].SV.Height = distance.GetHeight(i, 0);
                cells[i].SV.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                cells[i].SV.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                // Cell structure is ScrollViewer → inner Canvas → Image. The other handlers rely
                // on this shape, reading the image as Children[0] and walking Parent twice from
                // the image to reach its cell.
                Canvas innerCan = new Canvas();
                cells[i].SV.Content = innerCan;
                Image image = new Image();
                image.Source = list[i].Image;
                // Stretch.None keeps the image element at the bitmap's pixel size, so the
                // ActualWidth/ActualHeight used elsewhere are pixel dimensions and all sizing goes
                // through ScaleTrans.
                image.Stretch = Stretch.None;
                image.RenderTransformOrigin = new Point(0.5, 0.5);
                image.RenderTransform = cells[i].TransGroup;
                image.Projection = cells[i].Project;
                innerCan.Children.Add(image);
                WriteableBitmap wb = list[i].Image;
                // Cover fit: the larger of the two ratios makes the image fill the cell in both
                // directions, with the excess scrolled out of view. Example: a 200×100 cell and a
                // 400×400 bitmap give sx 0.5 and sy 0.25, so the scale is 0.5 and the inner canvas
                // 200×200.
                double sx = cells[i].SV.Width / wb.PixelWidth;
                double sy = cells[i].SV.Height / wb.PixelHeight;
                if (sx >= sy)
                {
                    innerCan.Width = cells[i].SV.Width;
                    cells[i].ScaleTrans.ScaleX = sx;
                    cells[i].ScaleTrans.ScaleY = sx;
                    innerCan.Height = wb.PixelHeight * sx;
                }
                else
                {
                    innerCan.Height = cells[i].SV.Height;
                    cells[i].ScaleTrans.ScaleX = sy;
                    cells[i].ScaleTrans.ScaleY = sy;
                    innerCan.Width = sy * wb.PixelWidth;
                }
                // The unscaled image is offset so its centre sits at the inner canvas centre. With
                // the example above it is placed at (−100, −100), and scaling by 0.5 about its
                // centre then covers 0 to 200 in both directions.
                Canvas.SetLeft(image, (innerCan.Width - wb.PixelWidth) / 2);
                Canvas.SetTop(image, (innerCan.Height - wb.PixelHeight) / 2);
                cells[i].ScaleTrans.CenterX = wb.PixelWidth / 2;
                cells[i].ScaleTrans.CenterY = wb.PixelHeight / 2;
                // Scrolls to centre the crop: in the example the horizontal offset is 0 and the
                // vertical one (200 − 100) / 2 = 50.
                cells[i].SV.ScrollToHorizontalOffset((innerCan.Width - cells[i].SV.Width) / 2);
                cells[i].SV.ScrollToVerticalOffset((innerCan.Height - cells[i].SV.Height) / 2);
                // Gestures are attached to the image, not the cell, so the pinch and tap handlers
                // find their cell through the image's parents.
                GestureListener gl = GestureService.GetGestureListener(image);
                gl.PinchStarted += new EventHandler<PinchStartedGestureEventArgs>(listener_PinchStarted);
                gl.PinchDelta += new EventHandler<PinchGestureEventArgs>(listener_PinchDelta);
                gl.Tap += new EventHandler<Microsoft.Phone.Controls.GestureEventArgs>(listener_Tap);
                
                //动画方面
                cells[i].xAnimation = new DoubleAnimation() { Duration = duration };
                cells[i].yAnimation = new DoubleAnimation() { Duration = duration };
                cells[i].wAnimation = new DoubleAnimation() { Duration = duration };
                cells[i].hAnimation = new DoubleAnimation() { Duration = duration };
                // Every cell's animations live in the single shared storyboard, so each Begin
                // animates every cell. Callers therefore set From and To on all of them, with From
                // equal to To for cells that should stay put.
                sb.Children.Add(cells[i].xAnimation);
                sb.Children.Add(cells[i].yAnimation);
                sb.Children.Add(cells[i].wAnimation);
                sb.Children.Add(cells[i].hAnimation);
                Storyboard.SetTarget(cells[i].xAnimation, cells[i].SV);
                Storyboard.SetTarget(cells[i].yAnimation, cells[i].SV);
                Storyboard.SetTarget(cells[i].wAnimation, cells[i].SV);
                Storyboard.SetTarget(cells[i].hAnimation, cells[i].SV);
                // Left and Top are attached properties, hence the parenthesised paths; width and
                // height animate the ScrollViewer itself, so the crop window resizes during the
                // move.
                Storyboard.SetTargetProperty(cells[i].xAnimation, new PropertyPath("(Canvas.Left)"));
                Storyboard.SetTargetProperty(cells[i].yAnimation, new PropertyPath("(Canvas.Top)"));
                Storyboard.SetTargetProperty(cells[i].wAnimation, new PropertyPath("(Width)"));
                Storyboard.SetTargetProperty(cells[i].hAnimation, new PropertyPath("(Height)"));
            }
            // The storyboard's own duration matches its 0.3-second children, and Completed is the
            // only place isAnimating is cleared.
            sb.Duration = duration;
            sb.Completed += new EventHandler(StoryBoard_Completed);
            // Hides the progress indicator once every cell exists.
            loading.IsIndeterminate = false;
            loading.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region 图片Hold

        /// <summary>
        /// Leaves hold mode for the given cell. The other cells return to full opacity; the held
        /// cell gets a white border back, becomes hit-testable again and loses its drag and
        /// manipulation handlers. Removing with new delegate instances works because delegates
        /// compare equal when they wrap the same method on the same target.
        /// </summary>
        private void ResetHoldState(ScrollViewer sv)
        {
            foreach (PuzzleCell pc in cells)
            {
                if (pc.SV != sv)
                {
                    pc.SV.Opacity = 1;
                    continue;
                }
                sv.BorderBrush = new SolidColorBrush(Colors.White);
                pc.SV.IsHitTestVisible = true;
                GestureListener svListener = GestureService.GetGestureListener(sv);
                svListener.DragStarted -= new EventHandler<DragStartedGestureEventArgs>(svListener_DragStarted);
                svListener.DragDelta -= new EventHandler<DragDeltaGestureEventArgs>(svListener_DragDelta);
                svListener.DragCompleted -= new EventHandler<DragCompletedGestureEventArgs>(svListener_DragCompleted);
                (sv.Content as Canvas).ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(innerCan_ManipulationCompleted);
            }
        }
        /// <summary>
        /// Enters hold mode visually: every other cell is dimmed to 0.7 with a white border, and
        /// the held cell stops taking hit tests.
        /// </summary>
        private void SetHoldState(ScrollViewer sv)
        {
            foreach (PuzzleCell pc in cells)
            {
                if (pc.SV != sv)
                {
                    pc.SV.Opacity = .7;
                    pc.SV.BorderBrush = COLOR_White;
                    continue;
                }
                pc.SV.IsHitTestVisible = false;
            }
        }

        /// <summary>
        /// A hold starts a move, and is ignored while an animation runs. It clears any selection
        /// and finds holdIndex by reference comparison. It then marks the cell with a black border
        /// and attaches drag handlers plus a manipulation-completed handler, which stay until
        /// ResetHoldState removes them.
        /// </summary>
        private void SV_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            if (isAnimating)
                return;
            TappedIndex = -1;
            ScrollViewer sv = sender as ScrollViewer;
            SetHoldState(sv);
            holdIndex = -1;
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].SV == sv)
                {
                    holdIndex = i;
                    break;
                }
            }
            sv.BorderBrush = new SolidColorBrush(Colors.Black);
            GestureListener svListener = GestureService.GetGestureListener(sv);
            svListener.DragStarted += new EventHandler<DragStartedGestureEventArgs>(svListener_DragStarted);
            svListener.DragDelta += new EventHandler<DragDeltaGestureEventArgs>(svListener_DragDelta);
            svListener.DragCompleted += new EventHandler<DragCompletedGestureEventArgs>(svListener_DragCompleted);
            Canvas inner = sv.Content as Canvas;
            inner.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(innerCan_ManipulationCompleted);
        }

        /// <summary>
        /// Ends hold mode when a manipulation on the inner canvas finishes with zero total
        /// translation, meaning a touch without dragging; holdIndex is reset so a repeat does
        /// nothing.
        /// </summary>
        void innerCan_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Point pt = e.TotalManipulation.Translation;
            if (pt.X == 0)
            {
                if (e.TotalManipulation.Translation.Y == 0)
                {
                    if (holdIndex != -1)
                    {
                        //只会触发一次
                        ResetHoldState(cells[holdIndex].SV);
                        holdIndex = -1;
                        TappedIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Drop handling: the drop point is the held cell's stored centre plus the total drag
        /// offset, and the first other cell whose half-width/half-height box contains it becomes
        /// the swap partner. Example: centre (100, 50) with a drag of (+240, 0) gives (340, 50),
        /// which hits a cell centred at (360, 60) with radii 120 and 50.
        /// </summary>
        void svListener_DragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
            ScrollViewer srcSV = sender as ScrollViewer;
            ResetHoldState(srcSV);
            // Restores the z-index saved by svListener_DragStarted.
            Canvas.SetZIndex(srcSV, oldZIndex);
           
            Point centerPt = cells[holdIndex].CenterPoint;
            Point movePt = new Point(centerPt.X + e.HorizontalChange, centerPt.Y + e.VerticalChange);
            int swapIndex = -1;
            for (int i = 0; i < list.Count; i++)
            {
                if (i != holdIndex)
                {
                    Point de = cells[i].CenterPoint;
                    double ltx = cells[i].RadiusX;
                    double lty = cells[i].RadiusY;
                    if (Math.Abs(de.X - movePt.X) <= ltx && Math.Abs(de.Y - movePt.Y) <= lty)
                    {
                        swapIndex = i;
                        break;
                    }
                }
            }
            //重置起始位置
            for (int i = 0; i < cells.Length; i++)
            {
                // Every cell first gets From equal to To at its current place, so the shared
                // storyboard leaves cells that take no part in this drop where they are.
                cells[i].xAnimation.From = Canvas.GetLeft(cells[i].SV);
                cells[i].yAnimation.From = Canvas.GetTop(cells[i].SV);
                cells[i].wAnimation.From = cells[i].SV.Width;
                cells[i].hAnimation.From = cells[i].SV.Height;

                cells[i].xAnimation.To = cells[i].xAnimation.From;
                cells[i].yAnimation.To = cells[i].yAnimation.From;
                cells[i].wAnimation.To = cells[i].wAnimation.From;
                cells[i].hAnimation.To = cells[i].hAnimation.From;
            }
            (srcSV.RenderTransform as TranslateTransform).X = (srcSV.RenderTransform as TranslateTransform).Y = 0;

            //如果不发生交换，设置回去，发生交换就设置与相关的Image根据SV所占位置发生的变化
            if (swapIndex == -1)
            {
                // No partner: the drag translation has just been zeroed, so the position animation
                // starts where the cell was visually dropped (Left plus the total drag) and glides
                // back to its own slot; size does not change.
                cells[holdIndex].xAnimation.From = Canvas.GetLeft(srcSV) + e.HorizontalChange;
                cells[holdIndex].yAnimation.From = Canvas.GetTop(srcSV) + e.VerticalChange;
                cells[holdIndex].wAnimation.From = srcSV.Width;
                cells[holdIndex].hAnimation.From = srcSV.Height;

                cells[holdIndex].xAnimation.To = Canvas.GetLeft(srcSV);
                cells[holdIndex].yAnimation.To = Canvas.GetTop(srcSV);
                cells[holdIndex].wAnimation.To = srcSV.Width;
                cells[holdIndex].hAnimation.To = srcSV.Height;
                
                isAnimating = true;
                sb.Begin();
                return;
            }

            // Partner found: the partner cell animates into the held cell's slot and size.
            ScrollViewer swapSV = cells[swapIndex].SV;
            Canvas swapSVInner = swapSV.Content as Canvas;
            Image swapSVImage = swapSVInner.Children[0] as Image;
            Canvas srcSVInner = cells[holdIndex].SV.Content as Canvas;
            Image srcSVImage = srcSVInner.Children[0] as Image;
            cells[swapIndex].xAnimation.From = Canvas.GetLeft(swapSV);
            cells[swapIndex].yAnimation.From = Canvas.GetTop(swapSV);
            cells[swapIndex].wAnimation.From = swapSV.Width;
            cells[swapIndex].hAnimation.From = swapSV.Height;

            cells[swapIndex].xAnimation.To = Canvas.GetLeft(srcSV);
            cells[swapIndex].yAnimation.To = Canvas.GetTop(srcSV);
            cells[swapIndex].wAnimation.To = srcSV.Width;
            cells[swapIndex].hAnimation.To = srcSV.Height;
            // Before the partner moves into its new slot, its zoom is raised to the cover-fit
            // minimum for that slot if needed; a larger user zoom is kept. Example: a 200×100 slot
            // and a 400×300 image give sx 0.5 and sy 0.33, so any zoom below 0.5 becomes 0.5.
            double sx = srcSV.Width / swapSVImage.ActualWidth;
            double sy = srcSV.Height / swapSVImage.ActualHeight;
            if (sx >= sy)
            {
                if (cells[swapIndex].ScaleTrans.ScaleX < sx)
                {
                    cells[swapIndex].ScaleTrans.ScaleX = sx;
                    cells[swapIndex].ScaleTrans.ScaleY = sx;
                }
            }
            else
            {
                if (cells[swapIndex].ScaleTrans.ScaleY < sy)
                {
                    cells[swapIndex].ScaleTrans.ScaleX = sy;
                    cells[swapIndex].ScaleTrans.ScaleY = sy;
                }
            }
            // The inner canvas size and image offset are recomputed from the final zoom, using the
            // same centring rule as InitImages.
            swapSVInner.Width = cells[swapIndex].ScaleTrans.ScaleX * swapSVImage.ActualWidth;
            swapSVInner.Height = cells[swapIndex].ScaleTrans.ScaleY * swapSVImage.ActualHeight;
            Canvas.SetLeft(swapSVImage, (swapSVImage.ActualWidth * cells[swapIndex].ScaleTrans.ScaleX - swapSVImage.ActualWidth) / 2);
            Canvas.SetTop(swapSVImage, (swapSVImage.ActualHeight * cells[swapIndex].ScaleTrans.ScaleY - swapSVImage.ActualHeight) / 2);

            // The held cell starts where it was dropped and moves into the partner's former slot
            // and size.
            cells[holdIndex].xAnimation.From = Canvas.GetLeft(srcSV) + e.HorizontalChange;
            cells[holdIndex].yAnimation.From = Canvas.GetTop(srcSV) + e.VerticalChange;
            cells[holdIndex].wAnimation.From = srcSV.Width;
            cells[holdIndex].hAnimation.From = srcSV.Height;

            cells[holdIndex].xAnimation.To = Canvas.GetLeft(swapSV);
            cells[holdIndex].yAnimation.To = Canvas.GetTop(swapSV);
            cells[holdIndex].wAnimation.To = swapSV.Width;
            cells[holdIndex].hAnimation.To = swapSV.Height;

            // Same cover-fit check for the held cell, this time against the partner's slot.
            double scale1 = swapSV.Width / (((srcSV.Content as Canvas).Children[0] as Image).ActualWidth);
            double scale2 = swapSV.Height / ((((srcSV.Content as Canvas).Children[0] as Image)).ActualHeight);
            
            if (scale1 >= scale2)
            {
                if (cells[holdIndex].ScaleTrans.ScaleX < scale1)
                {
                    cells[holdIndex].ScaleTrans.ScaleX = scale1;
                    cells[holdIndex].ScaleTrans.ScaleY = scale1;
                }
            }
            else
            {
                if (cells[holdIndex].ScaleTrans.ScaleY < scale2)
                {
                    cells[holdIndex].ScaleTrans.ScaleX = scale2;
                    cells[holdIndex].ScaleTrans.ScaleY = scale2;
                }
            }
            srcSVInner.Width = cells[holdIndex].ScaleTrans.ScaleX * srcSVImage.ActualWidth;
            srcSVInner.Height = cells[holdIndex].ScaleTrans.ScaleY * srcSVImage.ActualHeight;
            Canvas.SetLeft(srcSVImage, (srcSVImage.ActualWidth * cells[holdIndex].ScaleTrans.ScaleX - srcSVImage.ActualWidth) / 2);
            Canvas.SetTop(srcSVImage, (srcSVImage.ActualHeight * cells[holdIndex].ScaleTrans.ScaleY - srcSVImage.ActualHeight) / 2);

            //中点交换
            Point pt = cells[holdIndex].CenterPoint;
            // The slots were exchanged, so the hit-box data is exchanged too; otherwise the next
            // drop would be tested against each cell's old place.
            cells[holdIndex].CenterPoint = cells[swapIndex].CenterPoint;
            cells[swapIndex].CenterPoint = pt;
            double tempWidth = cells[holdIndex].RadiusX;
            cells[holdIndex].RadiusX = cells[swapIndex].RadiusX;
            cells[swapIndex].RadiusX = tempWidth;
            double tempHeight = cells[holdIndex].RadiusY;
            cells[holdIndex].RadiusY = cells[swapIndex].RadiusY;
            cells[swapIndex].RadiusY = tempHeight;
            
            // isAnimating stays true until StoryBoard_Completed runs.
            isAnimating = true;
            sb.Begin();
        }

        /// <summary>
        /// Moves the cell with the finger through its TranslateTransform only; Canvas.Left/Top stay
        /// unchanged until the drop animation.
        /// </summary>
        void svListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            ScrollViewer sv = sender as ScrollViewer;
            if (sv != null)
            {
                (sv.RenderTransform as TranslateTransform).X += e.HorizontalChange;
                (sv.RenderTransform as TranslateTransform).Y += e.VerticalChange;
            }
        }

        /// <summary>
        /// Saves the cell's z-index and raises it to list.Count, drawing it above cells at lower
        /// z-indexes while it is dragged; ignored during an animation.
        /// </summary>
        void svListener_DragStarted(object sender, DragStartedGestureEventArgs e)
        {
            if (isAnimating)
                return;
            //放在Hold时会出现，hold同时拖动时候，图片会飞到其他位置在恢复过来，也是由于switch引起的
            ScrollViewer sv = sender as ScrollViewer;
            oldZIndex = Canvas.GetZIndex(sv);
            Canvas.SetZIndex(sv, list.Count);
        }

        private void StoryBoard_Completed(object sender, EventArgs e)
        {
            isAnimating = false;
        }


        /// <summary>
        /// Storyboard动画准备，同时重置缩略图
        /// </summary>
        /// <param name="index">模板索引</param>
        private void ReArrange(int index)
        {
            //重置起始位置，结束位置，起始大小，结束大小
            for (int i = 0; i < list.Count; i++)
            {
                // Each cell animates from its current geometry to slot i of the chosen template.
                // Cell i always lands in slot i, so earlier swaps are not carried into the new
                // layout.
                cells[i].xAnimation.From = Canvas.GetLeft(cells[i].SV);
                cells[i].yAnimation.From = Canvas.GetTop(cells[i].SV);
                cells[i].wAnimation.From = cells[i].SV.Width;
                cells[i].hAnimation.From = cells[i].SV.Height;

                cells[i].xAnimation.To = distance.GetLeft(i, index);
                cells[i].yAnimation.To = distance.GetTop(i, index);
                cells[i].wAnimation.To = distance.GetWidth(i, index);
                cells[i].hAnimation.To = distance.GetHeight(i, index);

                //重新设置居右是<img>屏幕中间，已经发生了交换动画
                cells[i].CenterPoint = distance.GetCenter(i, index);
                // The hit box is set to the target slot at once, before the animation finishes.
                cells[i].RadiusX = distance.GetWidth(i, index) / 2;
                cells[i].RadiusY = distance.GetHeight(i, index) / 2;

                //重置缩略图
                Canvas innerCan = cells[i].SV.Content as Canvas;
                Image image = innerCan.Children[0] as Image;
                // Zoom is raised to the cover-fit value for the new slot when it is below it. On
                // an exact tie of scaleX and scaleY the else branch runs and gives the same
                // result. The inner canvas is resized now, while the cell size is still animating.
                double scaleX = distance.GetWidth(i, index) / image.ActualWidth;
                double scaleY = distance.GetHeight(i, index) / image.ActualHeight;
                if (scaleX > scaleY)
                {
                    if (cells[i].ScaleTrans.ScaleX < scaleX)
                    {
                        cells[i].ScaleTrans.ScaleX = scaleX;
                        cells[i].ScaleTrans.ScaleY = scaleX;
                    }
                }
                else
                {
                    if (cells[i].ScaleTrans.ScaleY < scaleY)
                    {
                        cells[i].ScaleTrans.ScaleX = scaleY;
                        cells[i].ScaleTrans.ScaleY = scaleY;
                    }
                }

                innerCan.Width = cells[i].ScaleTrans.ScaleX * image.ActualWidth;
                innerCan.Height = cells[i].ScaleTrans.ScaleY * image.ActualHeight;
                Canvas.SetLeft(image, (cells[i].ScaleTrans.ScaleX * image.ActualWidth - image.ActualWidth) / 2);
                Canvas.SetTop(image, (cells[i].ScaleTrans.ScaleY * image.ActualHeight - image.ActualHeight) / 2);
            }
            isAnimating = true;
            sb.Begin();
        }

        /// <summary>
        /// Zoom within a cell: scale is the zoom at pinch start times the distance ratio. The lower
        /// bound is the cover-fit value (the larger of maxScaleX and maxScaleY) and the upper bound
        /// is 6; pinching in while already at or below the lower bound changes nothing.
        /// </summary>
        void listener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            Image image = sender as Image;
            Canvas innerCan = image.Parent as Canvas;
            ScrollViewer sv = innerCan.Parent as ScrollViewer;
            int index = -1;
            //缩放时点在SV上父元素属性还是原来的，用此方法进行判断
            index = canvas.Children.IndexOf(sv);
            // Leaves the zoom unchanged when the ScrollViewer is not a child of canvas.
            if (index == -1)
                return;
            // Example: a 200×100 cell with a 400×400 image gives bounds of 0.5 (X) and 0.25 (Y),
            // so 0.5 is the floor. Starting at 0.5, a ratio of 0.8 gives 0.4 and returns; a ratio
            // of 1.5 gives 0.75, an inner canvas of 300×300 and an image offset of (300 − 400) / 2
            // = −50.
            double scale = _initialScale * e.DistanceRatio;
            double maxScaleY = sv.Height / image.ActualHeight;
            double maxScaleX = sv.Width / image.ActualWidth;
            if (maxScaleX >= maxScaleY)
            {
                if (e.DistanceRatio <= 1 && scale <= maxScaleX)
                    return;
                if (scale < maxScaleX)
                    scale = maxScaleX;
            }
            else
            {
                if (e.DistanceRatio <= 1 && scale <= maxScaleY)
                    return;
                if (scale < maxScaleY)
                    scale = maxScaleY;
            }
            // Once either axis has reached 6, further spreading is ignored; a larger computed
            // value is capped at 6.
            if ((cells[index].ScaleTrans.ScaleX >= 6 && e.DistanceRatio >= 1) || (cells[index].ScaleTrans.ScaleY >= 6 && e.DistanceRatio >= 1))
                return;
            if (scale > 6)
                scale = 6;
            cells[index].ScaleTrans.ScaleY = scale;
            cells[index].ScaleTrans.ScaleX = scale;
            // The inner canvas size follows the zoom, so the ScrollViewer's scroll range covers
            // the whole scaled image.
            innerCan.Width = scale * image.ActualWidth;
            innerCan.Height = scale * image.ActualHeight;
            Canvas.SetLeft(image, (image.ActualWidth * scale - image.ActualWidth) / 2);
            Canvas.SetTop(image, (image.ActualHeight * scale - image.ActualHeight) / 2);
        }

        /// <summary>
        /// Records the zoom at pinch start (ScaleTrans.ScaleX) as the base that each PinchDelta
        /// multiplies, and reassigns the cell's transform group to the image.
        /// </summary>
        void listener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            Image image = sender as Image;
            Canvas innerCan = image.Parent as Canvas;
            ScrollViewer sv = innerCan.Parent as ScrollViewer;
            int index = canvas.Children.IndexOf(sv);
            if (index >= 0)
            {
                image.RenderTransform = cells[index].TransGroup;
                _initialScale = cells[index].ScaleTrans.ScaleX;
            }
        }

        /// <summary>
        /// Tap selection, ignored while an animation runs. With nothing selected the tapped cell
        /// becomes selected; with a selection, tapping that cell again deselects it and tapping
        /// another moves the selection. The TappedIndex setter does the border and panel switching.
        /// </summary>
        private void listener_Tap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (isAnimating)
                return;
            Image image = sender as Image;
            Canvas innerCan = image.Parent as Canvas;
            ScrollViewer sv = innerCan.Parent as ScrollViewer;
            int index = canvas.Children.IndexOf(sv);
            if (sv == null || index == -1)
                return;
            if (TappedIndex != -1)
            {
                if (index == TappedIndex)
                {
                    TappedIndex = -1;
                    return;
                }
                this.TappedIndex = index;
                return;
            }
            for (int i = 0; i < cells.Length; i++)
            {
                if (cells[i].SV == sv)
                {
                    TappedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Resets every ScrollViewer on the canvas to the white border, replacing both the red
        /// selection marker and the black hold marker.
        /// </summary>
        private void ClearBorderBrush()
        {
            foreach (UIElement uie in canvas.Children)
            {
                ScrollViewer sv = uie as ScrollViewer;
                if (sv != null)
                {
                    sv.BorderBrush = COLOR_White;
                }
            }
        }

        #endregion

        /// <summary>
        /// 确定图片模板模板
        /// </summary>
        private void _okButton_Click(object sender, EventArgs e)
        {
            // Makes the later OnNavigatedFrom remove two back-stack entries.
            _isRemoveEntry = true;
            // The red selection border is cleared before capture so it does not appear in the
            // output; the selection itself is not reset.
            if (TappedIndex != -1)
            {
                ClearBorderBrush();
            }
            // Renders the canvas as currently drawn, with each cell's zoom, crop and white border,
            // into a bitmap handed to the view model.
            WriteableBitmap bitmap = new System.Windows.Media.Imaging.WriteableBitmap(canvas, null);

            VM.PuzzleCompleted(bitmap);
        }

        #region 按钮设置

        /// <summary>
        /// Template thumbnail that currently shows the focus marker; first set in InitImages.
        /// </summary>
        FilterInfo preFi;
        /// <summary>
        /// Template choice, ignored while an animation runs. It moves the focus marker to the
        /// pressed thumbnail (whose DataContext is its FilterInfo), stores the index and animates
        /// all cells into that template.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (isAnimating)
                return;
            Button btn = sender as Button;
            if (btn != null)
            {
                FilterInfo fi = btn.DataContext as FilterInfo;
                if (fi != null)
                {
                    if (preFi != null && fi != preFi && preFi.IsFocused == System.Windows.Visibility.Visible)
                    {
                        preFi.IsFocused = System.Windows.Visibility.Collapsed;
                    }
                    preFi = fi;
                    fi.IsFocused = System.Windows.Visibility.Visible;
                    templateIndex = fi.Index;
                    ReArrange(fi.Index);
                }
            }
        }
        /// <summary>
        /// Rotates the selected image 90 degrees by replacing its bitmap with a rotated copy, then
        /// refits the zoom. count is even when the angle is a multiple of 180, in which case width
        /// and height are kept. With RotateTrans.Angle at 0 the angle becomes 90, count becomes 1
        /// and the sides are swapped.
        /// </summary>
        private void btnRotate_Click(object sender, RoutedEventArgs e)
        {
            if (TappedIndex == -1)
                return;
            double angle = cells[TappedIndex].RotateTrans.Angle;
            angle += 90;
            bool sidesKept = false;
            int count = (int)angle / 90;
            //原图选一半是相同位置
            if (count % 2 == 0)
                sidesKept = true;
            Canvas inner = cells[TappedIndex].SV.Content as Canvas;
            Image imgSet = inner.Children[0] as Image;
            // Read before the new Source is assigned, so these are the pre-rotation sizes;
            // swapping them gives the rotated bitmap's dimensions.
            double wPixel = imgSet.ActualWidth;
            double hPixel = imgSet.ActualHeight;
            if (!sidesKept)
            {
                wPixel = imgSet.ActualHeight;
                hPixel = imgSet.ActualWidth;
            }
            //图片旋转
            imgSet.Source = (imgSet.Source as WriteableBitmap).Rotate(90);
            //未重置Width、Height,需要以ScrollViewer为基准重新设置图片大小
            double scaleX = cells[TappedIndex].SV.Width / wPixel;
            // Cover fit against the unchanged cell size. Example: a 200×100 cell with a 400×300
            // image becomes 300×400 after rotation, giving scaleX 0.67 and scaleY 0.25, so the
            // zoom is raised to at least 0.67.
            double scaleY = cells[TappedIndex].SV.Height / hPixel;
            //重新设置缩放比例
            if (scaleX > scaleY)
            {
                if (cells[TappedIndex].ScaleTrans.ScaleX < scaleX)
                {
                    cells[TappedIndex].ScaleTrans.ScaleX = scaleX;
                    cells[TappedIndex].ScaleTrans.ScaleY = scaleX;
                }
            }
            else
            {
                if (cells[TappedIndex].ScaleTrans.ScaleY < scaleY)
                {
                    cells[TappedIndex].ScaleTrans.ScaleX = scaleY;
                    cells[TappedIndex].ScaleTrans.ScaleY = scaleY;
                }
            }
            // Inner canvas size and image offset use the rotated dimensions.
            inner.Width = cells[TappedIndex].ScaleTrans.ScaleX * wPixel;
            inner.Height = cells[TappedIndex].ScaleTrans.ScaleY * hPixel;
            Canvas.SetLeft(imgSet, (cells[TappedIndex].ScaleTrans.ScaleX * wPixel - wPixel) / 2);
            Canvas.SetTop(imgSet, (cells[TappedIndex].ScaleTrans.ScaleY * hPixel - hPixel) / 2);
            //原始图大小和缩略图大小是按照旋转之前大小来算的
            cells[TappedIndex].ScaleTrans.CenterX = wPixel / 2;
            // The ScaleTrans centre moves to the centre of the rotated bitmap.
            cells[TappedIndex].ScaleTrans.CenterY = hPixel / 2;
        }

        /// <summary>
        /// Adds 180 degrees to the projection's Y rotation for the selected image, turning it over
        /// left to right; a second press brings it back.
        /// </summary>
        private void btnLeftRight_Click(object sender, RoutedEventArgs e)
        {
            if (TappedIndex == -1)
                return;
            cells[TappedIndex].Project.RotationY += 180;
        }

        /// <summary>
        /// Adds 180 degrees to the projection's X rotation for the selected image, turning it over
        /// top to bottom; a second press brings it back.
        /// </summary>
        private void btnTopBottom_Click(object sender, RoutedEventArgs e)
        {
            if (TappedIndex == -1)
                return;
            cells[TappedIndex].Project.RotationX += 180;
        }

        #endregion

        #region 自定义拼接
        /// <summary>
        /// 生成整幅图像，仅供测试使用
        /// </summary>
        private void CreateFlowImage()
        {
            // Scales each image to the canvas width, keeping its aspect, and stacks the results
            // top to bottom in one tall bitmap. Example: a width of 480 and a 960×640 image give a
            // scale of 0.5 and a strip height of 320, stored in FlowHeight for the second pass.
            int totalHeight = 0;
            int width = (int)canvas.Width;
            foreach (var item in list)
            {
                var temp = item.Image;
                double scale = width * 1.0 / (temp.PixelWidth);
                int realheight = (int)(temp.PixelHeight * scale);
                totalHeight += realheight;
                item.FlowHeight = realheight;
            }
            // The second pass resizes each image to its strip with nearest-neighbour sampling and
            // blits it in at the running height curHeight.
            WriteableBitmap bitmap = new WriteableBitmap(width, totalHeight);
            int curHeight = 0;
            foreach (var item in list)
            {
                var itemImg = WriteableBitmapExtensions.Resize(item.Image, width, item.FlowHeight, WriteableBitmapExtensions.Interpolation.NearestNeighbor);
                Rect rect = new Rect(0, curHeight, width, item.FlowHeight);
                Rect target = new Rect(0, 0, width, item.FlowHeight);
                bitmap.Blit(rect, itemImg, target);
                curHeight += item.FlowHeight;

            }
            VM.SendFlowImage(bitmap);
        }
        #endregion 自定义拼接

    }
}
