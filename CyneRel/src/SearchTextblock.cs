/*
 * Shows a string with each case-insensitive match of SearchText drawn in the SearchTextColor
 * brush. Setting Status runs the change callback, which builds a new TextBlock of plain and
 * coloured Run inlines and makes it the Content. SearchText, SearchTextColor and TextBlockStyle
 * are read only inside that callback and have no callbacks of their own, so they must be set
 * before Status for their values to show.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;

namespace CyneRel
{

    public class SearchTextblock : ContentControl
    {
        public static readonly DependencyProperty SearchTextProperty =
            DependencyProperty.Register("SearchText",
            typeof(string),
            typeof(SearchTextblock),
            new PropertyMetadata(null));
        public static readonly DependencyProperty TextBlockStyleProperty =
            DependencyProperty.Register("TextBlockStyle",
            typeof(Style),
            typeof(SearchTextblock),
            new PropertyMetadata(null));
        public static readonly DependencyProperty SearchTextColorProperty =
            DependencyProperty.Register("SearchTextColor",
            typeof(SolidColorBrush),
            typeof(SearchTextblock),
            new PropertyMetadata(new SolidColorBrush(Colors.Red)));
        public SolidColorBrush SearchTextColor
        {
            get { return (SolidColorBrush)GetValue(SearchTextColorProperty); }
            set { SetValue(SearchTextColorProperty, value); }
        }

        public Style TextBlockStyle
        {
            get { return (Style)GetValue(TextBlockStyleProperty); }
            set
            {
                SetValue(TextBlockStyleProperty, value);

            }
        }
        public string Status
        {
            get { return GetValue(StatusProperty).ToString(); }
            set
            {
                SetValue(StatusProperty, value);

            }
        }
        public string SearchText
        {
            get
            {
                var value = GetValue(SearchTextProperty);
                // Unlike the Status getter, this one returns null rather than calling ToString on
                // an unset value.
                return value == null ? null : value.ToString();
            }
            set
            {
                SetValue(SearchTextProperty, value);
            }
        }
        public static readonly DependencyProperty StatusProperty =
        DependencyProperty.Register("Status",
        typeof(string),
        typeof(SearchTextblock),
        new PropertyMetadata(null, (obj, e) =>
        {
            var control = obj as SearchTextblock;
            if (control != null)
            {
                // A null status is treated as an empty string, so the search loop finds nothing
                // and the result is an empty TextBlock.
                var status = e.NewValue == null ? string.Empty : e.NewValue.ToString();
                var prevIndex = 0;
                var index = 0;
                // A new TextBlock is built on every change, and it takes whatever TextBlockStyle
                // holds at that moment.
                var textBlock = new TextBlock();
                textBlock.TextTrimming = TextTrimming.WordEllipsis;
                textBlock.Style = control.TextBlockStyle;
                textBlock.TextWrapping = TextWrapping.Wrap;
                // When SearchText is null or empty the loop is skipped, and the check after the
                // loop adds the whole status as one plain run.
                if (!string.IsNullOrEmpty(control.SearchText))
                {
                    // Example: status "Bob and bob", search "bob". The first match is at 0 and
                    // gives a coloured "Bob", with prevIndex 3. The next match is at 8 and gives a
                    // plain " and " and a coloured "bob", with prevIndex 11. IndexOf from 11
                    // returns -1.
                    while ((index = status.IndexOf(control.SearchText, prevIndex, StringComparison.InvariantCultureIgnoreCase)) >= 0)
                    {


                        // If two matches sit next to each other, index equals prevIndex and no
                        // empty plain run is added.
                        if (index > prevIndex)
                        {
                            textBlock.Inlines.Add(new Run { Text = status.Substring(prevIndex, index - prevIndex) });
                        }
                        var matchRun = new Run();
                        // The coloured run takes its text from status, so it keeps the status's own
                        // casing, not the search string's.
                        matchRun.Text = status.Substring(index, control.SearchText.Length);
                        matchRun.Foreground = control.SearchTextColor;
                        textBlock.Inlines.Add(matchRun);

                        // The search resumes after the whole match, so matches never overlap: with
                        // "aaa" and "aa" only the first two characters are coloured.
                        prevIndex = index + control.SearchText.Length;
                        // IndexOf throws when its start index is past the end of the string, so
                        // the loop stops before that can happen.
                        if (prevIndex > status.Length)
                            break;
                    }
                }
                // Adds the text after the last match, or the whole status when nothing matched.
                if (status.Length > prevIndex)
                {
                    textBlock.Inlines.Add(new Run { Text = status.Substring(prevIndex, status.Length - prevIndex) });
                }
                // Replaces the whole content, so runs from a previous Status never remain.
                control.Content = textBlock;
            }
        }));
        private static PropertyChangedCallback vw;
    }

}
