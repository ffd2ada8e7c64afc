/*
 * Builds UI pieces for list items in code: a storyboard that fades an image in, and a tappable
 * notice panel. The panel combines an icon, a fixed label and themed brushes, and a tap on it
 * opens a web page.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Tasks;
using CyneRel.Helper;
using System.Windows.Input;

#endregion

namespace CyneRel.Common
{
    public static class CommonListItemHelper
    {
        /// <summary>
        /// Returns a storyboard that animates the image's Opacity from 0.3 to 1 over 0.4 seconds.
        /// It does not start it, so the caller must call Begin.
        /// </summary>
        public static Storyboard CreateImageFadeStoryboard(Image img)
        {
          DoubleAnimation animation = new DoubleAnimation
          {
            From = 0.3,
            To = 1
          };
          animation.Duration = TimeSpan.FromSeconds(0.4);
          var storyboard = new Storyboard();
          storyboard.Children.Add(animation);
          Storyboard.SetTarget(animation, img);
          Storyboard.SetTargetProperty(animation, new PropertyPath("Opacity"));
          return storyboard;
        }

        public static StackPanel CreateRumourPanel()
        {
            // A 195 by 30 horizontal panel whose background comes from the S_Pack_Bg application
            // resource; if that resource is not a SolidColorBrush, the "as" cast leaves the
            // background null.
            StackPanel packPanel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                Width = 195f,
                Height = 30f,
                Orientation = Orientation.Horizontal,
                Background = Application.Current.Resources["S_Pack_Bg"] as SolidColorBrush
            };
            // Stretch.None draws the icon at its natural size inside the 30-pixel-high panel.
            Image packImage = new Image
            {
                Stretch = Stretch.None
            };
            packImage.Source = new BitmapImage
            {
                UriSource = new Uri("/Skins/Image/Common/pact.png", UriKind.Relative)
            };
            packPanel.Children.Add(packImage);
            // LineHeight matches the panel height so the 18-point label sits level with the icon.
            TextBlock packText = new TextBlock
            {
                FontSize = 18.0,
                LineHeight = 30f,
                Foreground = Application.Current.Resources["S_Pack_Fg"] as SolidColorBrush,
                Margin = new Thickness(10.0, 0.0, 0.0, 0.0)
            };
            packText.Text = "此微博为不实信息";
            packPanel.Children.Add(packText);
            // A tap opens a fixed page in the web browser, and Handled keeps the tap from reaching
            // handlers on the panel's parents.
            packPanel.Tap += delegate(object obj, GestureEventArgs e)
            {
                WebBrowserTask task = new WebBrowserTask
                {
                    Uri = new Uri("http://weibo.com/z/guize/gongyue.html")
                };
                task.Show();
                e.Handled = true;
            };
            return packPanel;
        }
    }
}
