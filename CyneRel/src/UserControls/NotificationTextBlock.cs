/*
 * Builds a notification line in which the first occurrence of Number inside Title is drawn with a
 * highlight brush. When either dependency property changes, its callback replaces Content with a
 * new TextBlock from CreateTextBlock, so Title and Number can be set in any order. Both brushes
 * are looked up by key in the application resources. ImageElement pairs an Image with an index.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyneRel.UserControls
{
    public class NotificationTextBlock : ContentControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NotificationTextBlock),
            new PropertyMetadata(null, (obj, e) =>
            {
                NotificationTextBlock nt = obj as NotificationTextBlock;
                if (nt != null)
                {
                    nt.Content = CreateTextBlock(nt.Title, nt.Number);
                }
            }));
        /// <summary>
        /// Example: txt "You have 3 new" with number 3 gives the runs "You have ", "3" in
        /// S_NewNumber_Foreground, and " new". A number of zero or less, or one not found in txt,
        /// gives plain text.
        /// </summary>
        public static TextBlock CreateTextBlock(string txt, int number)
        {
            TextBlock block = new TextBlock
            {
                FontSize = 18,
                Foreground = Application.Current.Resources["S_NotificationSubTitle_Foreground"] as SolidColorBrush,
            };
            block.TextTrimming = TextTrimming.WordEllipsis;
            block.TextWrapping = System.Windows.TextWrapping.Wrap;
            if (number > 0)
            {
                // The search starts at index 0, so only the first occurrence is highlighted.
                int ind = txt.IndexOf(number.ToString(), 0, StringComparison.InvariantCultureIgnoreCase);
                if (ind >= 0)
                {
                    Run run = new Run() { Text = txt.Substring(0, ind) };
                    block.Inlines.Add(run);
                    int endOf = ind + number.ToString().Length;
                    Run numberRun = new Run()
                    {
                        Text = txt.Substring(ind, number.ToString().Length),
                        Foreground = Application.Current.Resources["S_NewNumber_Foreground"] as SolidColorBrush,
                    };
                    block.Inlines.Add(numberRun);
                    // endOf can equal txt.Length, which gives an empty trailing run.
                    Run remain = new Run() { Text = txt.Substring(endOf, txt.Length - endOf) };
                    block.Inlines.Add(remain);
                }
                else
                {
                    block.Text = txt;
                }
            }
            else
            {
                block.Text = txt;
            }
            return block;
        }

        public static readonly DependencyProperty NumberProperty = DependencyProperty.Register("Number", typeof(int), typeof(NotificationTextBlock),
           new PropertyMetadata(0, (DependencyObject obj, DependencyPropertyChangedEventArgs e) =>
           {
               NotificationTextBlock nt = obj as NotificationTextBlock;
               if (nt != null)
               {
                   nt.Content = CreateTextBlock(nt.Title, nt.Number);
               }
           }));

        public string Title
        {
            get
            {
                object obj = GetValue(TitleProperty);
                // Never returns null, so CreateTextBlock can call IndexOf on the title.
                return obj == null ? string.Empty : obj.ToString();
            }
            set { SetValue(TitleProperty, value); }
        }

        public int Number
        {
            // Convert.ToInt32 unboxes the int stored by the property, whose default is 0.
            get { return Convert.ToInt32(GetValue(NumberProperty)); }
            set
            {
                SetValue(NumberProperty, value);
            }
        }
    }

    /// <summary>
    /// Pairs an Image with an integer index, both set by the constructor.
    /// </summary>
    public struct ImageElement
    {
        public Image image;
        public int index;
        public ImageElement(Image aImage, int aIndex)
        {
            image = aImage;
            index = aIndex;
        }
    }
}
