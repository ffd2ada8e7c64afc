/*
 * Shows a swipeable sequence of BitmapImages using three reusable template panels, with each
 * picture placed in the panel picked by its index modulo 3. Touch manipulation events feed a
 * ManipulationTracker and a PictureViewerView. Drags move the view, and on release either a fling
 * or the drop position picks the next index, which comes back through ScrollCompleted as
 * SelectedIndex. The SelectedIndex callback resets zoom, loads the neighbouring picture into the
 * spare panel, syncs SelectedItem and raises SelectionChanged. A tap toggles a zoom mode in which
 * captions are hidden and drags pan, and pinches scale, the current image instead of scrolling;
 * the ifMoving and ifTaped flags are the state these handlers share.
 */
namespace CyneRel.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Device.Location;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Resources;
    using Microsoft.Phone.Controls;

    /// <summary>
    /// Templated control whose visual parts are looked up by the names in the table below once the
    /// template is applied; Images must be set before any picture shows.
    /// </summary>
    public class PictureViewer : Control
    {
        /// <summary>
        /// Id表.
        /// </summary>
        private const string LayoutRootPanelName = "LayoutRootPanelName"
            , LeftImageName = "LeftImageName"
            , CenterImageName = "CenterImageName"
            , RightImageName = "RightImageName"
            , LeftImagePanelName = "LeftImagePanelName"
            , CenterImagePanelName = "CenterImagePanelName"
            , RightImagePanelName = "RightImagePanelName"
            , LeftImageDesName = "LeftImageDes"
            , CenterImageDesName = "CenterImageDes"
            , RightImageDesName = "RightImageDes"
            , IndexPanelName = "IndexPanelName"
            , MainDesTBKName = "MainDesTBKName"
            , CountTextBlock = "countTextBlock";

        /// <summary>
        /// Field written by the ViewerMode property callback for this instance. It is read when
        /// the template is applied and on every tap.
        /// </summary>
        private ViewMode viwerMode = ViewMode.PictureListViewer;

        /// <summary>
        /// Gets or sets ViewerMode
        /// </summary>
        public static readonly DependencyProperty ViewerModeProperty = DependencyProperty.Register(
                "ViewerMode",
                typeof(ViewMode),
                typeof(PictureViewer),
                new PropertyMetadata(ViewMode.PictureListViewer, (s, e) =>
                {
                    ((PictureViewer)s).viwerMode = (ViewMode)e.NewValue;
                }));

        /// <summary>
        /// Gets or sets Images
        /// </summary>
        public static readonly DependencyProperty ImagesProperty = DependencyProperty.Register("Images", typeof(IList<BitmapImage>), typeof(PictureViewer), new PropertyMetadata(null, OnImagesChanged));

        /// <summary>
        /// Gets or sets SelectedItem
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(BitmapImage), typeof(PictureViewer), new PropertyMetadata(OnSelectedItemChanged));

        /// <summary>
        /// Gets or sets SelectedIndex
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(PictureViewer), new PropertyMetadata(OnSelectedIndexChanged));

        /// <summary>
        /// Gets or sets NavigateCommand
        /// </summary>
        public static readonly DependencyProperty NavigateCommandProperty = DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(PictureViewer), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value indicating whether is ifMoving
        /// </summary>
        public bool IfMoving
        {
            get
            {
                // Reads the flag that the manipulation handlers and the ScrollCompleted handler
                // write; it is true from the release of a scrolling drag until that scroll
                // completes.
                return this.ifMoving;
            }

            internal set
            {
                this.ifMoving = value;
            }
        }

        /// <summary>
        /// Template parts filled by OnApplyTemplate; each is null if the template lacks a part of
        /// that name or type, and only IndexPanel, TotolCountTBK, MainDesTBK and the caption blocks
        /// are null-checked before use.
        /// </summary>
        public Grid LayoutRoot;
        public Grid LeftImagePanel, RightImagePanel, CenterImagePanel;
        /// <summary>
        /// The three slots stand for indexes 0, 1 and 2 of SelectedIndex % 3; their image member is
        /// what the pinch listeners, the zoom pan and the zoom reset act on.
        /// </summary>
        public ImageElement LeftImage, RightImage, CenterImage;
        public TextBlock LeftImageDes, RightImageDes, CenterImageDes;
        TextBlock MainDesTBK;
        public StackPanel IndexPanel;
        /// <summary>
        /// Shows Items.Count as text; it is written both on template apply and when Images changes,
        /// so whichever happens later finds the part present.
        /// </summary>
        public TextBlock TotolCountTBK;

        /// <summary>
        /// Created in OnApplyTemplate and null before then, which is why ScrollPrev, ScrollNext,
        /// MoveTo and OnImagesChanged test it.
        /// </summary>
        private PictureViewerView PicView;
        /// <summary>
        /// Working list taken from Images only when Images changes to a non-null value; setting
        /// Images to null leaves the previous list here.
        /// </summary>
        private IList<BitmapImage> Items;
        /// <summary>
        /// Replaced on each manipulation start that is not during a scroll; the delta and completed
        /// handlers read its Canceled, Completed and Position.
        /// </summary>
        private ManipulationTracker _tracker;

        public PictureViewer()
        {
            // Makes the platform look up the default style, and so the template, keyed by this
            // type.
            this.DefaultStyleKey = typeof(PictureViewer);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The names come from the constant table; the as-casts leave a field null when the
            // part is missing or of another type.
            LayoutRoot = GetTemplateChild(LayoutRootPanelName) as Grid;
            // Each ImageElement gets its slot number 0, 1 or 2, matching the SelectedIndex % 3
            // mapping used by the GetCurrentDisplay methods.
            LeftImage = new ImageElement(GetTemplateChild(LeftImageName) as Image, 0);
            CenterImage = new ImageElement(GetTemplateChild(CenterImageName) as Image, 1);
            RightImage = new ImageElement(GetTemplateChild(RightImageName) as Image, 2);

            LeftImagePanel = GetTemplateChild(LeftImagePanelName) as Grid;
            CenterImagePanel = GetTemplateChild(CenterImagePanelName) as Grid;
            RightImagePanel = GetTemplateChild(RightImagePanelName) as Grid;
            LeftImageDes = GetTemplateChild(LeftImageDesName) as TextBlock;
            CenterImageDes = GetTemplateChild(CenterImageDesName) as TextBlock;
            RightImageDes = GetTemplateChild(RightImageDesName) as TextBlock;

            IndexPanel = GetTemplateChild(IndexPanelName) as StackPanel;
            TotolCountTBK = GetTemplateChild(CountTextBlock) as TextBlock;
            MainDesTBK = GetTemplateChild(MainDesTBKName) as TextBlock;
            this.Hook();
            PicView = new PictureViewerView(this);

            // When a scroll finishes, its index becomes SelectedIndex, which rebinds the panels,
            // and the ifMoving flag set on release is cleared so the next drag is accepted.
            PicView.ScrollCompleted += (s, args) =>
            {
                this.SelectedIndex = args.SelectedIndex;
                ifMoving = false;
                if (this.IndexPanel != null)
                {
                    this.IndexPanel.Visibility = Visibility.Visible;
                }
            };

            // Resets to -1 so that a later assignment of 0 is a real change; the callback itself
            // ignores -1 because it is negative.
            this.SelectedIndex = -1;

            if (this.IndexPanel != null)
            {
                // Bindings inside the index panel resolve against this control.
                this.IndexPanel.DataContext = this;
            }

            if (this.TotolCountTBK != null && this.Items != null)
            {
                this.TotolCountTBK.Text = this.Items.Count.ToString();
            }

            // Covers the case where Images was set before the template; OnImagesChanged handles
            // the other order.
            if (this.PicView != null && this.Items != null)
            {
                this.PicView.Items = this.Items;
                // Going from -1 to 0 takes the forward path with index 0, which binds the first
                // pictures, up to three of them.
                this.SelectedIndex = 0;
            }

            // The mode is checked only here, so pinch listeners are attached or not at template
            // time; later ViewerMode changes do not add or remove them, though OnTap reads the
            // mode on each tap.
            if (viwerMode == ViewMode.PictureListViewer)
            {
                GestureListener leftImagelisnter = Microsoft.Phone.Controls.GestureService.GetGestureListener(this.LeftImage.image);
                GestureListener rightImagelisnter = Microsoft.Phone.Controls.GestureService.GetGestureListener(this.RightImage.image);
                GestureListener centerImagelisnter = Microsoft.Phone.Controls.GestureService.GetGestureListener(this.CenterImage.image);
                // All three images share one handler pair, which acts on the sender's own
                // transform.
                leftImagelisnter.PinchStarted += new EventHandler<PinchStartedGestureEventArgs>(leftImagelisnter_PinchStarted);
                rightImagelisnter.PinchStarted += new EventHandler<PinchStartedGestureEventArgs>(leftImagelisnter_PinchStarted);
                centerImagelisnter.PinchStarted += new EventHandler<PinchStartedGestureEventArgs>(leftImagelisnter_PinchStarted);
                leftImagelisnter.PinchDelta += new EventHandler<PinchGestureEventArgs>(leftImagelisnter_PinchDelta);
                rightImagelisnter.PinchDelta += new EventHandler<PinchGestureEventArgs>(leftImagelisnter_PinchDelta);
                centerImagelisnter.PinchDelta += new EventHandler<PinchGestureEventArgs>(leftImagelisnter_PinchDelta);
            }
        }

        /// <summary>
        /// Gets or sets ViewerMode
        /// </summary>
        public ViewMode ViewerMode
        {
            get { return (ViewMode)this.GetValue(ViewerModeProperty); }
            set { this.SetValue(ViewerModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets Images
        /// </summary>
        public IList<BitmapImage> Images
        {
            get { return (IList<BitmapImage>)this.GetValue(ImagesProperty); }
            set { this.SetValue(ImagesProperty, value); }
        }

        protected static void OnImagesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PictureViewer pic = sender as PictureViewer;
            // Only a non-null list is taken; clearing Images leaves Items, the count text and the
            // panels as they were.
            if (e.NewValue != null)
            {
                pic.Items = e.NewValue as IList<BitmapImage>;
                if (pic.TotolCountTBK != null && pic.Items != null)
                {
                    pic.TotolCountTBK.Text = pic.Items.Count.ToString();
                }

                // Rebinding only happens once the template is applied. Before that,
                // OnApplyTemplate does the same steps from Items. The index is moved to -1 first
                // so that setting it to 0 always triggers the callback.
                if (pic.PicView != null && pic.Items != null)
                {
                    pic.PicView.Items = pic.Items;
                    pic.SelectedIndex = -1;
                    pic.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Gets or sets SelectedItem
        /// </summary>
        public BitmapImage SelectedItem
        {
            get { return (BitmapImage)this.GetValue(SelectedItemProperty); }
            set { this.SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemHub = (PictureViewer)d;
            var oldSelectedItem = (BitmapImage)e.OldValue;
            var newSelectedItem = (BitmapImage)e.NewValue;
            // IndexOf finds the first equal entry, so a picture listed twice maps to its first
            // position.
            var index = itemHub.Items.IndexOf(newSelectedItem);

            // A null or unknown item falls back to the old item's index; if that is also absent
            // the index becomes -1, which OnSelectedIndexChanged ignores, leaving the panels
            // unchanged.
            if (newSelectedItem == null || index == -1)
            {
                index = itemHub.Items.IndexOf(oldSelectedItem);
            }

            // When the item was set by OnSelectedIndexChanged, this index equals the current one,
            // so setting it raises no further change.
            itemHub.SelectedIndex = index;
        }

        /// <summary>
        /// 当图片有切换时的事件
        /// </summary>
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Gets or sets SelectedIndex
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)this.GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itemHub = (PictureViewer)d;
            var oldSelectedIndex = (int)e.OldValue;
            var newSelectedIndex = (int)e.NewValue;

            BitmapImage oldItem = null;
            BitmapImage newItem = null;

            // Items is null until Images is set; counting it as 0 makes the guard below return.
            var itemsCount = itemHub.Items == null ? 0 : itemHub.Items.Count;

            // Nothing happens for an unchanged index, for a negative one such as the -1 reset, or
            // for an empty list.
            if (newSelectedIndex == oldSelectedIndex || newSelectedIndex < 0 || itemsCount == 0)
            {
                return;
            }

            //////若图片加载的时候，有放大，则重新将待加载的图片大小设置为原始大小
            if (itemHub.LeftImage.image.RenderTransform is CompositeTransform)
            {
                (itemHub.LeftImage.image.RenderTransform as CompositeTransform).ScaleX = 1;
                (itemHub.LeftImage.image.RenderTransform as CompositeTransform).ScaleY = 1;
            }

            if (itemHub.RightImage.image.RenderTransform is CompositeTransform)
            {
                (itemHub.RightImage.image.RenderTransform as CompositeTransform).ScaleX = 1;
                (itemHub.RightImage.image.RenderTransform as CompositeTransform).ScaleY = 1;
            }
            
            if (itemHub.CenterImage.image.RenderTransform is CompositeTransform)
            {
                (itemHub.CenterImage.image.RenderTransform as CompositeTransform).ScaleX = 1;
                (itemHub.CenterImage.image.RenderTransform as CompositeTransform).ScaleY = 1;
            }

            //////判断是单纯的滑动
            if (newSelectedIndex > oldSelectedIndex)
            {
                //////判断如果第一张图片
                if (newSelectedIndex == 0)
                {
                    // Reached only when the old index is negative, that is after the reset for a
                    // new list, so the first pictures go into Left, Center and Right in slot
                    // order; with one or two pictures the unused panels are collapsed.
                    switch (itemHub.Items.Count)
                    {
                        case 1:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.RightImagePanel.Visibility = Visibility.Collapsed;
                            itemHub.CenterImagePanel.Visibility = Visibility.Collapsed;
                            break;
                        case 2:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[1];
                            itemHub.RightImagePanel.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[1];
                            itemHub.RightImagePanel.DataContext = itemHub.Items[2];
                            break;
                    }
                }

                //////当图片中有两张以上时，拉取到最后一张，则不会进行此步骤
                if (newSelectedIndex < itemsCount - 1 && newSelectedIndex > 1)
                {
                    // Preloads item new+1 into the panel of slot (new+1) % 3, which held item
                    // new-2. For example, with five pictures, moving to 3 puts item 4 into Center.
                    // Index 1 is excluded because item 2 was bound at the start, and the last
                    // index is handled below. Panel offsets are set in steps of 480, the
                    // per-picture width also used by the release logic.
                    switch (newSelectedIndex % 3)
                    {
                        case 0:
                            (itemHub.CenterImagePanel.RenderTransform as CompositeTransform).TranslateX = 0;
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[newSelectedIndex + 1];
                            break;
                        case 1:
                            (itemHub.RightImagePanel.RenderTransform as CompositeTransform).TranslateX = -1 * 480;
                            itemHub.RightImagePanel.DataContext = itemHub.Items[newSelectedIndex + 1];
                            break;
                        case 2:
                            (itemHub.LeftImagePanel.RenderTransform as CompositeTransform).TranslateX = 1 * 480;
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[newSelectedIndex + 1];
                            break;
                    }
                }

                //////最后一张图片不做任何事情
                if (newSelectedIndex == itemsCount - 1)
                {
                    // At the last index there is no next picture, so the panel that would hold it
                    // is cleared instead; for example, with five pictures, reaching 4 clears Right
                    // (slot 2).
                    switch (newSelectedIndex % 3)
                    {
                        case 0:
                            (itemHub.CenterImagePanel.RenderTransform as CompositeTransform).TranslateX = 0;
                            itemHub.CenterImagePanel.DataContext = null;
                            break;
                        case 1:
                            (itemHub.RightImagePanel.RenderTransform as CompositeTransform).TranslateX = -1 * 480;
                            itemHub.RightImagePanel.DataContext = null;
                            break;
                        case 2:
                            (itemHub.LeftImagePanel.RenderTransform as CompositeTransform).TranslateX = 1 * 480;
                            itemHub.LeftImagePanel.DataContext = null;
                            break;
                    }
                }
            }
            else
            {
                // Returning from 1 to 0 rebinds the first three pictures.
                if (newSelectedIndex == 0 && oldSelectedIndex == 1)
                {
                    switch (itemHub.Items.Count)
                    {
                        case 1:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.RightImagePanel.Visibility = Visibility.Collapsed;
                            itemHub.CenterImagePanel.Visibility = Visibility.Collapsed;
                            break;
                        case 2:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[1];
                            itemHub.RightImagePanel.Visibility = Visibility.Collapsed;
                            break;
                        default:
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[0];
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[1];
                            itemHub.RightImagePanel.DataContext = itemHub.Items[2];
                            break;
                    }
                }
                else
                {
                    // Moving back preloads item new-1 into slot (new-1) % 3, which held item
                    // new+2; for example, stepping from 4 to 3 puts item 2 into Right with an
                    // offset of three widths to the left.
                    switch (newSelectedIndex % 3)
                    {
                        case 0:
                            (itemHub.RightImagePanel.RenderTransform as CompositeTransform).TranslateX = -3 * 480;
                            itemHub.RightImagePanel.DataContext = itemHub.Items[newSelectedIndex - 1];
                            break;
                        case 1:
                            (itemHub.LeftImagePanel.RenderTransform as CompositeTransform).TranslateX = -1 * 480;
                            itemHub.LeftImagePanel.DataContext = itemHub.Items[newSelectedIndex - 1];
                            break;
                        case 2:
                            (itemHub.CenterImagePanel.RenderTransform as CompositeTransform).TranslateX = -2 * 480;
                            itemHub.CenterImagePanel.DataContext = itemHub.Items[newSelectedIndex - 1];
                            break;
                    }
                }
            }

            // Setting SelectedItem calls OnSelectedItemChanged, which maps the item back to this
            // same index.
            itemHub.SelectedItem = itemHub.Items[newSelectedIndex];
            if (itemHub.Items != null)
            {
                // Out-of-range indexes, including the -1 starting value, give an empty list
                // instead of an item, so the first selection after a reset reports no removed
                // item.
                oldItem = (oldSelectedIndex < 0 || oldSelectedIndex >= itemsCount) ? null : itemHub.Items[oldSelectedIndex];
                newItem = (newSelectedIndex < 0 || newSelectedIndex >= itemsCount) ? null : itemHub.Items[newSelectedIndex];
                // Each list passed to SelectionChanged holds at most one picture.
                var args = new SelectionChangedEventArgs(oldItem == null ? new List<BitmapImage>() : new List<BitmapImage> { oldItem }, newItem == null ? new List<BitmapImage>() : new List<BitmapImage> { newItem });
                itemHub.OnSelectionChanged(args);
            }
        }

        /// <summary>
        /// Called when seleciton changed.
        /// </summary>
        /// <param name="args">来自选择的图片指数的变化而发生的事件数据</param>
        protected virtual void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, args);
            }
        }

        /// <summary>
        /// Gets or sets NavigateCommand
        /// </summary>
        public ICommand NavigateCommand
        {
            get { return (ICommand)this.GetValue(NavigateCommandProperty); }
            set { this.SetValue(NavigateCommandProperty, value); }
        }

        #region Events actions
        /// <summary>
        /// The _hook
        /// </summary>
        private ManipulationHook _hook = new ManipulationHook();

        /// <summary>
        /// Called when manipulation started.
        /// </summary>
        /// <param name="sender">操作作为操纵对象，得到所发生Object</param>
        /// <param name="e">The System.Windows.Input.ManipulationStartedEventArgs</param>
        private void PictureViewer_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Exceptions in this setup are swallowed, so a start that fails part way leaves the
            // previous _tracker in place for the delta handler.
            try
            {
                // A drag that starts while a released scroll is still running is not hooked or
                // tracked, and its deltas are ignored too.
                if (!ifMoving)
                {
                    // Hooks the panel now on screen, chosen by SelectedIndex % 3.
                    _hook.Hook(GetCurrentDisplayPanel());
                    _hook.HookDeltaHandler(this.OnManipulationDelta);
                    PicView.ScrollSkip();
                    // The tracker is recreated for each drag, horizontal only, and seeded with the
                    // view's current Position; ManipulationCompleted later reads its Position.X to
                    // pick an index.
                    _tracker = new ManipulationTracker(System.Windows.Controls.Orientation.Horizontal, 0);
                    _tracker.StartTracking(new System.Windows.Point(PicView.Position, 0));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Called when manipulation delta.
        /// </summary>
        /// <param name="sender">操作作为操纵对象，得到所发生Object</param>
        /// <param name="e">The System.Windows.Input.ManipulationDeltaEventArgs</param>
        private void PictureViewer_ManipulationDelta(object sender, System.Windows.Input.ManipulationDeltaEventArgs e)
        {
            if (!ifMoving)
            {
                try
                {
                    // Events already handled by another listener are skipped, and so are all
                    // events once the tracker reports cancellation.
                    if (e.Handled)
                    {
                        return;
                    }

                    if (_tracker.Canceled)
                    {
                        return;
                    }

                    // At the last picture a leftward delta (negative X) is consumed, so the view
                    // cannot be dragged past the end; note this compares against Images, not
                    // Items.
                    if (this.SelectedIndex == this.Images.Count - 1)
                    {
                        if (e.DeltaManipulation.Translation.X < 0)
                        {
                            e.Handled = true;
                            return;
                        }
                    }

                    // Outside zoom mode a drag scrolls: the index dots hide until ScrollCompleted
                    // shows them again, and Position receives this event's delta rather than a
                    // running total. In zoom mode the delta instead pans the current image in X
                    // and Y.
                    if (!ifTaped)
                    {
                        e.Handled = true;

                        if (this.IndexPanel != null)
                        {
                            this.IndexPanel.Visibility = Visibility.Collapsed;
                        }

                        PicView.Position = e.DeltaManipulation.Translation.X;
                    }
                    else
                    {
                        (this.GetCurrentDisplayImage().RenderTransform as CompositeTransform).TranslateX += e.DeltaManipulation.Translation.X;
                        (this.GetCurrentDisplayImage().RenderTransform as CompositeTransform).TranslateY += e.DeltaManipulation.Translation.Y;
                    }
                    
                    // Ends the manipulation once the tracker reports it is done, which leads on to
                    // ManipulationCompleted.
                    if (_tracker.Completed)
                    {
                        e.Complete();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Called when manipulation completed.
        /// </summary>
        /// <param name="sender">操作作为操纵对象，得到所发生Object</param>
        /// <param name="e">The System.Windows.Input.ManipulationCompletedEventArgs</param>
        private void PictureViewer_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
        {
            if (!ifMoving)
            {
                //////若初步判定手势动作的对象为点击，则不多余执行手势处理部分的代码，直接退出。
                if (e.TotalManipulation.Translation.X == 0 && e.TotalManipulation.Translation.Y == 0)
                {
                    return;
                }

                // Set before any scroll starts, so new drags are ignored until ScrollCompleted
                // clears the flag.
                ifMoving = true;
                if (!ifTaped)
                {
                    if (_tracker.Canceled)
                    {
                        return;
                    }

                    // Sign of the negated velocity: a leftward fling (negative X velocity) gives 1
                    // and moves to the next picture, and a rightward one gives -1 and moves back;
                    // only an exactly zero velocity falls through to the position check.
                    var flingDirection = Math.Sign(0 - e.FinalVelocities.LinearVelocity.X);
                    switch (flingDirection)
                    {
                        case -1:
                            this.ScrollPrev();
                            return;
                        case 1:
                            this.ScrollNext();
                            return;
                        default:
                            // With no fling, the tracked position plus half a width (240 of 480)
                            // picks the picture. For example, Position.X 700 gives offset 940 and
                            // index 1, snapped left because 700 > 240, while Position.X 100 gives
                            // offset 340 and index 0, snapped right.
                            double offset = _tracker.Position.X + 240;
                            // Offsets before 0 or past the total strip width (480 per picture) use
                            // the step methods instead of a computed index.
                            if (offset < 0)
                            {
                                this.ScrollPrev();
                                return;
                            }

                            if (offset > 480 * this.Items.Count)
                            {
                                this.ScrollNext();
                                return;
                            }

                            var index = (int)(offset / 480);
                            if (_tracker.Position.X > 240)
                            {
                                PicView.ScrollTo(index, Snapping.SnapLeft);
                                return;
                            }

                            PicView.ScrollTo(index, Snapping.SnapRight);
                            return;
                    }
                }

                // In zoom mode the drag only panned the image, so nothing scrolls and the flag is
                // cleared at once.
                ifMoving = false;
                return;
            }

            // A completion that arrives while a scroll is running clears the flag, so the next
            // drag is accepted even if ScrollCompleted has not fired yet.
            ifMoving = false;
        }

        /// <summary>
        /// 跳出图片页
        /// </summary>
        public void ScrollPrev()
        {
            // The target is SelectedIndex - 1 as it stands; SelectedIndex itself changes only when
            // ScrollCompleted reports the finished scroll.
            if (PicView != null)
            {
                PicView.ScrollSkip();
                PicView.ScrollTo(SelectedIndex - 1, Snapping.SnapLeft);
            }
        }

        /// <summary>
        /// 转移至下一个图片
        /// </summary>
        public void ScrollNext()
        {
            // Both step methods call ScrollSkip first, as the drag start does, and both snap left.
            if (PicView != null)
            {
                PicView.ScrollSkip();
                PicView.ScrollTo(SelectedIndex + 1, Snapping.SnapLeft);
            }
        }

        /// <summary>
        /// 直接往指定数字图片
        /// </summary>
        /// <param name="index">The index.</param>
        private void MoveTo(int index)
        {
            // Does nothing before the template is applied, since PicView is null until then.
            if (PicView != null)
            {
                PicView.ScrollSkip();
                PicView.MoveTo(index);
            }
        }

        /// <summary>
        /// 绑定手势事件
        /// </summary>
        private void Hook()
        {
            // OnApplyTemplate calls this each time it runs; UnHook removes the same three
            // handlers.
            this.ManipulationStarted += this.PictureViewer_ManipulationStarted;
            this.ManipulationDelta += this.PictureViewer_ManipulationDelta;
            this.ManipulationCompleted += this.PictureViewer_ManipulationCompleted;
        }

        /// <summary>
        /// 解除手势绑定事件
        /// </summary>
        private void UnHook()
        {
            this.ManipulationStarted -= this.PictureViewer_ManipulationStarted;
            this.ManipulationDelta -= this.PictureViewer_ManipulationDelta;
            this.ManipulationCompleted -= this.PictureViewer_ManipulationCompleted;
        }
        #endregion

        #region Tap methods

        /// <summary>
        /// 判定是否进行点击触发，如第一次则将title和footer隐藏，反之则显示
        /// </summary>
        protected override void OnTap(System.Windows.Input.GestureEventArgs e)
        {
            // Taps toggle zoom mode only in PictureListViewer mode and once a list is set; a tap
            // here is a manipulation with zero total translation, which ManipulationCompleted
            // leaves alone.
            if (this.Items != null && viwerMode == ViewMode.PictureListViewer)
            {
                if (ifTaped == false)
                {
                    ifTaped = true;
                    if (this.MainDesTBK != null)
                    {
                        this.MainDesTBK.Visibility = Visibility.Collapsed;
                    }

                    if (this.IndexPanel != null)
                    {
                        this.IndexPanel.Visibility = Visibility.Collapsed;
                    }

                    // The caption is the one belonging to the panel of SelectedIndex % 3.
                    if (this.GetCurrentDisplayTextBlock() != null)
                    {
                        this.GetCurrentDisplayTextBlock().Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Leaving zoom mode restores the captions and index dots, then puts the
                    // current image back at its original place and size; the other slot images
                    // were reset to scale 1 on the last index change.
                    ifTaped = false;
                    if (this.MainDesTBK != null)
                    {
                        this.MainDesTBK.Visibility = Visibility.Visible;
                    }

                    if (this.IndexPanel != null)
                    {
                        this.IndexPanel.Visibility = Visibility.Visible;
                    }

                    if (this.GetCurrentDisplayTextBlock() != null)
                    {
                        this.GetCurrentDisplayTextBlock().Visibility = Visibility.Visible;
                    }

                    //////设定当前Image的位移值和Scale回复原始值的大小
                    CompositeTransform imagetransform = this.GetCurrentDisplayImage().RenderTransform as CompositeTransform;
                    CompositeTransform panelTransform = this.GetCurrentDisplayPanel().RenderTransform as CompositeTransform;

                    imagetransform.TranslateX = 0;
                    imagetransform.TranslateY = 0;
                    imagetransform.ScaleX = 1;
                    imagetransform.ScaleY = 1;
                }
            }

            // The base Tap handling runs in every case, whether zoom was toggled or not.
            base.OnTap(e);
        }
        #endregion

        /// <summary>
        /// The ifMoving
        /// </summary>
        private bool ifMoving;

        /// <summary>
        /// The ifTaped
        /// </summary>
        private bool ifTaped = false;

        /// <summary>
        /// This handler is shared by all three slot images. It only acts while
        /// captions are hidden.
        /// </summary>
        private void leftImagelisnter_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // Pinches are ignored outside zoom mode.
            if (ifTaped)
            {
                // Scale is relative to the value saved at pinch start, and only values above 1 are
                // applied, so the image never shrinks below its original size. For example, a
                // start of 1.5 with ratio 0.5 gives 0.75 and the previous scale stays, while ratio
                // 2 gives 3.
                double newScale = initialScale * e.DistanceRatio;
                if (newScale > 1)
                {
                    // sender is the Image whose listener fired, so this handler works for any of
                    // the three slots.
                    Image image = sender as Image;
                    //////获得当前图片的transform集合实例
                    transform = image.RenderTransform as CompositeTransform;
                    transform.ScaleX = transform.ScaleY = initialScale * e.DistanceRatio;
                }
            }
        }

        private void leftImagelisnter_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // Records the starting scale that PinchDelta multiplies; ScaleX stands for both axes
            // because this class always sets ScaleX and ScaleY together.
            if (ifTaped)
            {
                Image image = sender as Image;
                //////获得当前图片的transform集合实例
                transform = image.RenderTransform as CompositeTransform;
                initialAngle = transform.Rotation;
                initialScale = transform.ScaleX;
            }
        }

        /// <summary>
        /// These fields are static, so all PictureViewer instances share the pinch starting values
        /// and the last transform touched.
        /// </summary>
        private static double initialAngle;
        private static double initialScale;
        private static CompositeTransform transform = null;

        /// <summary>
        /// The C# % operator keeps the sign, so a SelectedIndex of -1 gives -1 and the default case
        /// returns the left panel; non-negative indexes cycle through Left, Center and Right.
        /// </summary>
        private Grid GetCurrentDisplayPanel()
        {
            switch (SelectedIndex % 3)
            {
                case 0:
                    return this.LeftImagePanel;

                case 1:
                    return this.CenterImagePanel;

                case 2:
                    return this.RightImagePanel;

                default:
                    return this.LeftImagePanel;
            }
        }

        /// <summary>
        /// Uses the same slot mapping as GetCurrentDisplayPanel but returns the slot's Image; zoom
        /// panning and the zoom reset act on it.
        /// </summary>
        private Image GetCurrentDisplayImage()
        {
            switch (SelectedIndex % 3)
            {
                case 0:
                    return this.LeftImage.image;

                case 1:
                    return this.CenterImage.image;

                case 2:
                    return this.RightImage.image;

                default:
                    return this.LeftImage.image;
            }
        }

        /// <summary>
        /// Uses the same mapping for the caption block; the result is null when the template lacks
        /// that part, which OnTap checks for.
        /// </summary>
        private TextBlock GetCurrentDisplayTextBlock()
        {
            switch (SelectedIndex % 3)
            {
                case 0:
                    return this.LeftImageDes;

                case 1:
                    return this.CenterImageDes;

                case 2:
                    return this.RightImageDes;

                default:
                    return this.LeftImageDes;
            }
        }
    }
}
