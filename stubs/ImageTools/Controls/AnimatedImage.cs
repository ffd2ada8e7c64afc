// Stands in for ImageTools' AnimatedImage control. Nothing is drawn: it holds the ExtendedImage it shows.
using System.Windows;
using System.Windows.Controls;

namespace ImageTools.Controls
{
    public class AnimatedImage : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ExtendedImage), typeof(AnimatedImage), new PropertyMetadata(null));

        public ExtendedImage Source
        {
            get { return (ExtendedImage)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
