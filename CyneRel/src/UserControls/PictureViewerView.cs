/*
 * Drives a horizontal three-panel picture viewer by moving CompositeTransforms, one per
 * ScrollHost, in pages 480 units wide. The constructor attaches the left, center and right host
 * transforms to the parent's image panels. Initialize lazily resets each host and runs at the
 * start of every public entry point, so Invalidate only clears a flag. ScrollTo clamps the index,
 * jumps the layout-root transform to the target page and animates the three panels by the same
 * distance. A storyboard's completion then raises ScrollCompleted with the page derived from
 * Position, and ScrollSkip finishes a running animation at once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CyneRel.UserControls
{
    public class PictureViewerView
    {
        private const string LayoutRootName = "LayoutRootName";
        private const double AnimationDuration = 1000;

        /// <summary>
        /// ScrollHost is a struct, so these are mutable fields: Reset and the Transform assignments
        /// act on the stored field itself, not on a copy.
        /// </summary>
        private ScrollHost LayoutRootHost;                  // 全局滚动分组
        private ScrollHost LeftItemHost;                    // 左图片分组
        private ScrollHost CenterItemHost;                  // 中图片分组
        private ScrollHost RightItemHost;                   // 右图片分组

        private Storyboard Storyboard;                      // 动画
        internal event ScrollCompletedEventHandler ScrollCompleted;

        private PictureViewer Parent;
        private Grid LayoutRoot;
        public IList<BitmapImage> Items;
        private bool _ready;

        #region Scroll

        //
        // 水平容器初始化
        public PictureViewerView(PictureViewer parent)
        {
            Parent = parent;
            LayoutRoot = parent.LayoutRoot;
            Items = parent.Images;

            // The panels below share these same transform objects, so animating a host's
            // TranslateX moves its panel.
            LayoutRootHost.Transform = new CompositeTransform();
            LeftItemHost.Transform = new CompositeTransform();
            CenterItemHost.Transform = new CompositeTransform();
            RightItemHost.Transform = new CompositeTransform();

            parent.LeftImagePanel.RenderTransform = LeftItemHost.Transform;
            parent.CenterImagePanel.RenderTransform = CenterItemHost.Transform;
            parent.RightImagePanel.RenderTransform = RightItemHost.Transform;

            // The images inside the panels get their own separate transforms, which scrolling here
            // never touches.
            parent.LeftImage.image.RenderTransform = new CompositeTransform();
            parent.CenterImage.image.RenderTransform = new CompositeTransform();
            parent.RightImage.image.RenderTransform = new CompositeTransform();
        }

        //
        // 初始化
        public void Initialize()
        {
            // Runs once until Invalidate clears _ready. Reset only sets Width to 0 and Speed to 1,
            // so current translations are kept and reinitializing does not move the panels.
            if (!_ready)
            {
                LayoutRootHost.Reset();
                LeftItemHost.Reset();
                CenterItemHost.Reset();
                RightItemHost.Reset();

                // The root spans three pages of 480, and each panel is one page wide.
                LayoutRootHost.Width = 1440;
                LeftItemHost.Width = 480;
                CenterItemHost.Width = 480;
                RightItemHost.Width = 480;

                _ready = true;
            }
        }

        //
        // 使组无效化
        public void Invalidate(bool lazy = true)
        {
            // With lazy left true, the reset waits for the next call that runs Initialize.
            _ready = false;
            if (!lazy) Initialize();
        }

        //
        // 根据页数滚动
        public void MoveTo(int index)
        {
            Initialize();
 
            if (Items.Count == 0) return;
            // The Position setter finishes any running animation, then adds index * 480 (times
            // each Speed) to every translation rather than setting an absolute offset; no clamping
            // happens on this path.
            Position = index * 480;
        }

        //
        // 根据索引动态滚动
        public void ScrollTo(int index, Snapping snap = Snapping.SnapLeft)
        {
            Initialize();

            if (Items.Count == 0) return;
            ScrollStart(index, snap, AnimationDuration);
        }

        public void ScrollSkip()
        {
            Initialize();

            if (Items.Count == 0) return;
            // Only an active storyboard is skipped. SkipToFill jumps its animations to their end
            // values, and completion is raised by hand, which also detaches the handler. The
            // reference is then dropped so the same storyboard is not skipped twice.
            if (Storyboard != null && Storyboard.GetCurrentState() == ClockState.Active)
            {
                Storyboard.SkipToFill();
                Storyboard_Completed(Storyboard, new EventArgs());
                Storyboard = null;
            }
        }

        public double Position
        {
            get
            {
                Initialize();

                // Position is the negated root translation, so page n reads as n * 480.
                var value = -LayoutRootHost.Transform.TranslateX;
                return value;
            }
            set
            {
                Initialize();

                if (Items.Count == 0) return;
                ScrollSkip();

                var deltaX = value;

                // Every host shifts by the same delta times its own Speed; with Speed 1 from
                // Reset, the root and all three panels move together.
                LayoutRootHost.Transform.TranslateX += deltaX * LayoutRootHost.Speed;
                LeftItemHost.Transform.TranslateX += deltaX * LeftItemHost.Speed;
                CenterItemHost.Transform.TranslateX += deltaX * CenterItemHost.Speed;
                RightItemHost.Transform.TranslateX += deltaX * RightItemHost.Speed;
            }
        }

        private void ScrollStart(int index, Snapping snap, double milliseconds = 0)
        {
            Initialize();

            // Negative indexes clamp to page 0. The public callers return early when there are no
            // items, so Items.Count - 1 is at least 0 here.
            if (index < 0)
                index = 0;
            if (index > Items.Count - 1)
            {
                // Past the last image in guide mode, the viewer leaves through the command
                // instead of scrolling; otherwise it clamps to the last page.
                if (Parent.ViewerMode == ViewMode.UserGuide && Parent.NavigateCommand != null)
                {
                    Parent.NavigateCommand.Execute(null);
                    return;
                }
                index = Items.Count - 1;
            }

            double AnchorToX = 0;
            double OriginX = 0;
            double LeftOriginX = 0;
            double RightOriginX = 0;

            if (snap == Snapping.SnapLeft)
            {
                AnchorToX = (index) * 480;
            }
            else
            {
                AnchorToX = (index) * 480;
            }

            // The distance to the target sets the duration. Example: Position 800 and index 2 give
            // AnchorToX 960 and a difference of 160, so 1000 ms becomes about 333 ms. A difference
            // of 480 or more keeps the full time.
            double difference = AnchorToX - Position;
            if (Math.Abs(difference) < 480d)
            {
                // 当间距小于一页宽度的时候按比例缩短动画时间
                milliseconds *= Math.Abs(difference) / 480d;
            }

            // Each panel's end value is its current translation minus the same difference, so all
            // three move the same distance in the same direction.
            LeftOriginX = (LeftItemHost.Transform.TranslateX - difference);
            OriginX = CenterItemHost.Transform.TranslateX - difference;
            RightOriginX = (RightItemHost.Transform.TranslateX - difference);

            Storyboard = new Storyboard();
            Storyboard.Completed += new EventHandler(Storyboard_Completed);

            // The root transform jumps straight to the target instead of animating. Position
            // therefore already reads AnchorToX while the panels are still moving, and the
            // completed handler computes the page from it.
            LayoutRootHost.Transform.TranslateX = -AnchorToX;
            
            Storyboard.Children.Add(CreateAnimation(CenterItemHost.Transform, CompositeTransform.TranslateXProperty, OriginX, milliseconds));
            Storyboard.Children.Add(CreateAnimation(LeftItemHost.Transform, CompositeTransform.TranslateXProperty, LeftOriginX, milliseconds));
            Storyboard.Children.Add(CreateAnimation(RightItemHost.Transform, CompositeTransform.TranslateXProperty, RightOriginX, milliseconds));
            Storyboard.Begin();
        }

        /// <summary>
        /// From is read from the property when the animation is created, so it starts wherever the
        /// panel currently is, even mid-way through an earlier move. HoldEnd keeps the end value
        /// after the storyboard finishes.
        /// </summary>
        public DoubleAnimation CreateAnimation(DependencyObject obj, DependencyProperty prop, double value, double milliseconds, EasingMode easing = EasingMode.EaseOut)
        {
            // easing
            var ease = new CubicEase() { EasingMode = easing };

            // 创建DoubleAnimation并准备相关属性
            var storyboardAnimation = new DoubleAnimation()
            {
                Duration = new Duration(TimeSpan.FromMilliseconds(milliseconds)),
                From = Convert.ToDouble(obj.GetValue(prop)),
                To = Convert.ToDouble(value),
                FillBehavior = FillBehavior.HoldEnd,
                EasingFunction = ease,
            };

            // 绑定Target到动画
            Storyboard.SetTarget(storyboardAnimation, obj);
            Storyboard.SetTargetProperty(storyboardAnimation, new PropertyPath(prop));

            return storyboardAnimation;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // The handler removes itself, so each storyboard reports completion through it once.
            var s = sender as Storyboard;
            if (s != null)
                s.Completed -= Storyboard_Completed;

            // Truncating division turns Position back into a page index: 960 / 480 gives 2, and a
            // fractional position rounds toward zero.
            var index = (int)(Position / 480d);
            if (ScrollCompleted != null) ScrollCompleted(this, new ScrollCompletedEventArgs() { SelectedIndex = index });
        }
        #endregion
    }

    internal class ScrollCompletedEventArgs
    {
        public int SelectedIndex;
    }

    internal struct ScrollHost
    {
        public CompositeTransform Transform;              // 变换
        public double Width;                              // 宽度
        public double Speed;                              // 滚动速度（为0的时候不滚动，为负的时候反方向滚动）

        public void Reset()
        {
            Width = 0;
            Speed = 1;
        }
    }
}
