/*
 * Rich text box that shows a welcome line until follow counts arrive, then a localized sentence
 * with both counts picked out in colour. A change to either count property runs the shared
 * BuildRichText, which clears and refills the single paragraph built in the constructor. In that
 * sentence the template text uses the TextBlockStyle brush and the numbers use the S_NewCount
 * resource brush.
 */
using Languages;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace CyneRel.UserControls
{
    public class FollowResultTextBlock : RichTextBox
    {
        private static PropertyChangedCallback cbTextBlockStyle, cbColorfulControlStyle;

        /// <summary>
        /// Registered with no change callback, so setting this brush alone does not redraw the
        /// text; the new brush shows only on the next rebuild, which a count change triggers.
        /// </summary>
        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(SolidColorBrush), typeof(FollowResultTextBlock), new PropertyMetadata((PropertyChangedCallback)null));
        
        /// <summary>
        /// Each change rebuilds the whole text, so setting both counts one after the other rebuilds
        /// twice, and the first rebuild reads the other count's current value.
        /// </summary>
        public static readonly DependencyProperty FollowedPersonsCountProperty = DependencyProperty.Register("FollowedPersonsCount", typeof(int), typeof(FollowResultTextBlock),
            new PropertyMetadata(default(int), (obj, e) =>
                {
                    var ftb = obj as FollowResultTextBlock;
                    if (ftb != null)
                    {
                        BuildRichText(ftb);
                    }
                }));

        public static readonly DependencyProperty FollowedTopicsCountProperty = DependencyProperty.Register("FollowedTopicsCount", typeof(int), typeof(FollowResultTextBlock),
            new PropertyMetadata(default(int), (obj, e) =>
            {
                var ftb = obj as FollowResultTextBlock;
                if (ftb != null)
                {
                    BuildRichText(ftb);
                }
            }));

        /// <summary>
        /// The one paragraph added to Blocks; BuildRichText only touches its inlines, so it must
        /// stay the paragraph that is shown.
        /// </summary>
        public Paragraph ParagContent { get; set; }

        public FollowResultTextBlock()
        {
            this.VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
            this.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            this.TextAlignment = System.Windows.TextAlignment.Left;

            ParagContent = new Paragraph();
            ParagContent.TextAlignment = this.TextAlignment;
            // The first welcome text uses the S_DraftCreateTime resource brush, unlike rebuilt
            // text, which uses TextBlockStyle.
            ParagContent.Inlines.Add(new Run
            {
                Text = TalnenexLanguages.GuideWeclome,
                Foreground = Application.Current.Resources["S_DraftCreateTime"] as SolidColorBrush,
            });

            Blocks.Add(ParagContent);
        }
        
        private static void BuildRichText(FollowResultTextBlock tb)
        {
            tb.ParagContent.Inlines.Clear();

            // When both counts are zero, the welcome text goes back in place of a result sentence
            // with two zeros.
            if (tb.FollowedPersonsCount == 0 && tb.FollowedTopicsCount == 0)
            {
                tb.ParagContent.Inlines.Add(new Run
                {
                    Text = TalnenexLanguages.GuideWeclome,
                    Foreground = tb.TextBlockStyle,
                });

                return;
            }

            // GuideResult must contain {0} and, later on, {1}; if either is missing or they are
            // out of order, IndexOf gives -1 or the length is negative and Substring throws.
            // Example: "X{0}Y{1}Z" has {0} at 1 and {1} at 5, so left is "X", middle is
            // Substring(4, 5-1-3=1) = "Y" and right is Substring(8) = "Z".
            string sourceStr = TalnenexLanguages.GuideResult;
            string leftStr = sourceStr.Substring(0, sourceStr.IndexOf("{0}"));
            string middleStr = sourceStr.Substring(sourceStr.IndexOf("{0}") + 3, sourceStr.IndexOf("{1}") - sourceStr.IndexOf("{0}") - 3);
            string rightStr = sourceStr.Substring(sourceStr.IndexOf("{1}") + 3);
                                    
            // Five runs alternate template text and numbers, with a space added on each side of
            // every number.
            tb.ParagContent.Inlines.Add(new Run
            {
                Text = leftStr + " ",
                Foreground = tb.TextBlockStyle,
            });

            tb.ParagContent.Inlines.Add(new Run
            {
                Text = tb.FollowedPersonsCount.ToString(),
                Foreground = Application.Current.Resources["S_NewCount"] as SolidColorBrush,
            });

            tb.ParagContent.Inlines.Add(new Run
            {
                Text = " " + middleStr + " ",
                Foreground = tb.TextBlockStyle,
            });

            tb.ParagContent.Inlines.Add(new Run
            {
                Text = tb.FollowedTopicsCount.ToString(),
                Foreground = Application.Current.Resources["S_NewCount"] as SolidColorBrush,
            });

            tb.ParagContent.Inlines.Add(new Run
            {
                Text = " " + rightStr,
                Foreground = tb.TextBlockStyle,
            });
        }

        public SolidColorBrush TextBlockStyle
        {
            get { return (SolidColorBrush)this.GetValue(TextBlockStyleProperty); }
            set { this.SetValue(TextBlockStyleProperty, value); }
        }

        public int FollowedPersonsCount
        {
            get { return (int)this.GetValue(FollowedPersonsCountProperty); }
            set { this.SetValue(FollowedPersonsCountProperty, value); }
        }

        public int FollowedTopicsCount
        {
            get { return (int)this.GetValue(FollowedTopicsCountProperty); }
            set { this.SetValue(FollowedTopicsCountProperty, value); }
        }
    }
}
