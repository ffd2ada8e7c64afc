/*
 * Fills a wrap panel with one tile per emotion from EmotionFactory and reports which one the user
 * taps. Each tile is a grey Grid whose Name holds the emotion's phrase and whose only child is the
 * emotion image. Pressing a tile shrinks its image through one shared ScaleTransform, and ending
 * the gesture restores it. If the finger did not move at all, SelectEvent is raised with the
 * phrase as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Utils;
using System.Windows.Controls.Primitives;
using CyneRel.Common;
using ImageTools.IO;
using ImageTools.IO.Gif;
using ImageTools;

using System.Windows.Threading;

using CyneRel;
using ImageTools.IO.Png;

namespace CyneRel.UserControls
{
    public class WeiboEmotionPanel : Microsoft.Phone.Controls.WrapPanel
    {
        /// <summary>
        /// 表情宽度
        /// </summary>
        public const double EmotionWidth = 32;
        /// <summary>
        /// 表情高度
        /// </summary>
        public const double EmotionHeight = 32;
        /// <summary>
        /// 效果变化
        /// </summary>
        public ScaleTransform scaleTransform;
        /// <summary>
        /// 选择图片
        /// </summary>
        public event EventHandler SelectEvent;

        /// <summary>
        /// 表情信息
        /// </summary>
        public WeiboEmotionPanel()
        {
            Init();
            InitEmotion();
        }

        private void Init()
        {
            // One transform instance serves every tile; it is set on the pressed image and cleared
            // when the gesture ends.
            scaleTransform = new ScaleTransform();
            // Scales to 92% around (20, 20) in the image's coordinates, a little right of and
            // below the centre (16, 16) of a 32 by 32 image.
            scaleTransform.CenterX = 20;
            scaleTransform.CenterY = 20;
            scaleTransform.ScaleX = 0.92;
            scaleTransform.ScaleY = 0.92;

        }


        /// <summary>
        /// 加载表情信息
        /// </summary>
        private void InitEmotion()
        {
            // An exception from EmotionFactory is logged and ends the loop; tiles added before it
            // stay in the panel.
            try
            {
                EmotionFactory emotionFactory = new EmotionFactory();
                for (int i = 0; i < EmotionFactory.Count; i++)
                {
                    Grid grid = new Grid();
                    grid.Background = new SolidColorBrush(Color.FromArgb(255, 71, 71, 71));
                    // Inside, each tile is 32 + 12 + 14 = 58 wide and 32 + 18 + 12 = 62 high; with
                    // 3 on every side it takes 64 by 68 in the wrap.
                    grid.Margin = new Thickness(3);
                    Image image = new Image();
                    image.Margin = new Thickness(12, 18, 14, 12);
                    image.Width = EmotionWidth;
                    image.Height = EmotionHeight;
                    image.Source = EmotionFactory.getEmotionImage(i);
                    // The phrase is kept in Name so the completion handler can read it straight
                    // from the tile.
                    grid.Name = EmotionFactory.GetPhrase(i);
                    grid.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(grid_ManipulationStarted);
                    grid.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(grid_ManipulationCompleted);
                    grid.Children.Add(image);
                    this.Children.Add(grid);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        void grid_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid.Children.Count >= 1)
            {
                Point pt = e.TotalManipulation.Translation;
                // Selection needs exactly zero movement on both axes; any drag, even of one pixel,
                // only resets the image.
                if (Math.Abs(pt.X) == 0)
                {
                    if (Math.Abs(e.TotalManipulation.Translation.Y) == 0)
                    {
                        string name = grid.Name;
                        if (!string.IsNullOrEmpty(name))
                        {
                            if (SelectEvent != null)
                            {
                                // The phrase string, not the panel, is passed as sender.
                                SelectEvent(name, new EventArgs());
                            }
                        }
                    }
                }
                // The image is reset whether or not a selection was raised.
                Image image = grid.Children[0] as Image;
                if (image != null)
                {
                    image.RenderTransform = null;
                }
            }
        }

        void grid_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid.Children.Count >= 1)
            {
                Image image = grid.Children[0] as Image;
                if (image != null)
                {
                    image.RenderTransform = scaleTransform;
                }
            }
        }
    }
}
