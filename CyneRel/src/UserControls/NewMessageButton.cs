/*
 * Declares a Button that takes its default style by its own type and adds an Image dependency
 * property, so a template can bind an icon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Utils;

namespace CyneRel.UserControls
{
    public class NewMessageButton : Button
    {
        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
        public NewMessageButton()
        {
            this.DefaultStyleKey = typeof(NewMessageButton);
        }

        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
       DependencyProperty.Register("Image", typeof(ImageSource), typeof(NewMessageButton), null);

    }
}
