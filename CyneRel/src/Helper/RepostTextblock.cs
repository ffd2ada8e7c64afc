/*
 * Fills a TextBlock with a reposted status: "@" and the author's screen name in the given brush, a
 * colon, then the status text, wrapped with word ellipsis and the given style.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Helper
{
    public class RepostTextblock
    {
        public static void ConvertToRepost(TextBlock tbk, JStatus data, SolidColorBrush screenNameStyle, Style textBlockStyle)
        {
            if (tbk == null)
                return;

            // Cleared before the null-data check, so a reused TextBlock shows nothing instead of
            // an earlier status.
            tbk.Inlines.Clear();

            if (data == null)
                return;
            tbk.TextTrimming = TextTrimming.WordEllipsis;
            tbk.Style = textBlockStyle;
            tbk.TextWrapping = TextWrapping.Wrap;

            if (data.User != null)
            {
                tbk.Inlines.Add(new Run
                {
                    Text = "@" + data.User.ScreenName,
                    Foreground = screenNameStyle
                });

                tbk.Inlines.Add(new Run {Text = ":"});
            }
            tbk.Inlines.Add(new Run { Text = data.Text });
        }
    }
}
