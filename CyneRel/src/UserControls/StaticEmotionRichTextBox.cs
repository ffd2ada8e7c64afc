/*
 * Displays read-only post text in a rich text box, turning entity spans into clickable links and
 * emotion images. Setting Status, Comment or Notice wraps the text and its entities in a
 * WeiboStatus and hands it to BuildRichText, which may add an author link for retweets; PureText
 * and Message render directly. AnalyzeEntities walks the text from left to right, emitting plain
 * runs for gaps and a link or image for each entity that starts at the current position. Every
 * link click goes through one command wrapper to the bound Command, with the clicked entity as
 * parameter. All output lands in the single paragraph created by the constructor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JalvabexUI.Command;
using CyneRel.DataBase;
using CyneRel.Helper;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.UserControls
{
    public class StaticEmotionRichTextBox : RichTextBox
    {
        /// <summary>
        /// Sets up the one paragraph every render path writes into; ParagContent must exist before
        /// any content property is set, which holds because it is created here.
        /// </summary>
        public StaticEmotionRichTextBox()
        {
            // The style is fetched from the application-wide resources by key, so
            // Application.Current must be set when the control is created.
            Style = (Style)Application.Current.Resources["S_RichTextBox"];

            Margin = new Thickness(0);
            VerticalContentAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            TextAlignment = TextAlignment.Left;

            // Each render clears and refills this single paragraph instead of adding new blocks.
            ParagContent = new Paragraph();
            ParagContent.TextAlignment = TextAlignment.Left;
            Blocks.Add(ParagContent);

            // use cache to improve performance
            CacheMode = new BitmapCache();        
        }

        /// <summary>
        /// Brush for plain text runs; it is a SolidColorBrush applied as each run's Foreground, not
        /// a Style.
        /// </summary>
        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(SolidColorBrush), typeof(StaticEmotionRichTextBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ScreenNameStyleProperty = DependencyProperty.Register("ScreenNameStyle", typeof(SolidColorBrush), typeof(StaticEmotionRichTextBox), new PropertyMetadata(null));

        /// <summary>
        /// Plain CLR property rather than a dependency property, so it cannot be data-bound and
        /// must be set before Status or Comment arrives to affect the output; when true,
        /// BuildRichText adds the author link and always runs the entity walk.
        /// </summary>
        public bool IsRetweet { get; set; }

        /// <summary>
        /// The default brush is read from the application resources when the type is first
        /// initialized and is shared by every instance that does not set its own value.
        /// </summary>
        public static readonly DependencyProperty HyperLinkForegroundProperty = DependencyProperty.Register("HyperLinkForeground", typeof(SolidColorBrush), typeof(StaticEmotionRichTextBox), new PropertyMetadata((SolidColorBrush)Application.Current.Resources["S_HyperLinkForeground"]));
        public SolidColorBrush HyperLinkForeground
        {
            get { return (SolidColorBrush)GetValue(HyperLinkForegroundProperty); }
            set { SetValue(HyperLinkForegroundProperty, value); }
        }

        public SolidColorBrush ScreenNameStyle
        {
            get { return (SolidColorBrush)GetValue(ScreenNameStyleProperty); }
            set { SetValue(ScreenNameStyleProperty, value); }
        }

        public SolidColorBrush TextBlockStyle
        {
            get { return (SolidColorBrush)GetValue(TextBlockStyleProperty); }
            set { SetValue(TextBlockStyleProperty, value); }
        }

        /// <summary>
        /// Created in the constructor; assigning another paragraph from outside would make
        /// rendering target a paragraph that is not in Blocks.
        /// </summary>
        public Paragraph ParagContent { get; set; }
        public JComment Comment
        {
            get { return GetValue(CommentProperty) as JComment; }
            set { SetValue(CommentProperty, value); }
        }
        public JStatus Status
        {
            get { return GetValue(StatusProperty) as JStatus; }
            set { SetValue(StatusProperty, value); }
        }
        public Notice Notice
        {
            get { return GetValue(NoticeProperty) as Notice; }
            set { SetValue(NoticeProperty, value); }
        }
        private MessageItem _Message = null;
        /// <summary>
        /// Field-backed rather than a dependency property; setting it renders at once but bypasses
        /// BuildRichText, so no retweet author link is added.
        /// </summary>
        public MessageItem Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                ParagContent.Inlines.Clear();
                // DisplayContent and Entities are wrapped in a WeiboStatus so the same entity walk
                // used by the other inputs can run.
                WeiboStatus status = new WeiboStatus() { Text = _Message.DisplayContent, Entities = _Message.Entities };
                
                // With no entities the whole text becomes one run and the walk is skipped.
                if (status.Entities == null || status.Entities.Count < 1)
                {
                    Run run = new Run { Text = status.Text };
                    run.Foreground = TextBlockStyle;
                    ParagContent.Inlines.Add(run);
                }
                else
                {
                    AnalyzeEntities(status);
                }
            }
        }
        public string PureText
        {
            get { return GetValue(PureTextProperty) as string; }
            set { SetValue(PureTextProperty, value); }
        }

        /// <summary>
        /// A new wrapper is built on every read, and Command is looked up only when a link is
        /// clicked, so rebinding Command after rendering still affects links already shown.
        /// </summary>
        DelegateCommand<StatusEntity> hyperlinkCommand
        {
            get
            {
                return new DelegateCommand<StatusEntity>(entity =>
                {
                    // Clicks do nothing while Command is null.
                    if (Command != null) Command.Execute(entity);
                });
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Clears tb's paragraph but link colour and command come from the current instance; every
        /// caller passes the instance itself, so both refer to the same box.
        /// </summary>
        private void BuildRichText(StaticEmotionRichTextBox tb, WeiboStatus weibo, JUser user)
        {
            tb.ParagContent.Inlines.Clear();
            if (tb.IsRetweet)
            {
                if (user != null)
                {
                    // The author link carries a MentionEntity holding only the screen name, so the
                    // command receives the same parameter type as for an inline mention.
                    MentionEntity entity = new MentionEntity();
                    entity.ScreenName = user.ScreenName;

                    Hyperlink link = new Hyperlink();
                    link.TextDecorations = null;
                    link.MouseOverTextDecorations = null;
                    link.MouseOverForeground = link.Foreground = HyperLinkForeground;
                    link.Command = hyperlinkCommand;
                    link.CommandParameter = entity;
                    link.Inlines.Add(new Run { Text = "@" + user.ScreenName + ": " });
                    tb.ParagContent.Inlines.Add(link);
                }

                // In the retweet case the walk runs even without entities; with none it emits the
                // whole text as one run after the author link.
                tb.AnalyzeEntities(weibo);
            }
            else
            {
                if (weibo.Entities == null || weibo.Entities.Count < 1)
                {
                    Run run = new Run { Text = weibo.Text };
                    run.Foreground = tb.TextBlockStyle;
                    tb.ParagContent.Inlines.Add(run);
                }
                else
                {
                    tb.AnalyzeEntities(weibo);
                }
            }
        }

        /// <summary>
        /// Walks the text with startPos as a cursor: an entity starting exactly at startPos is
        /// rendered, removed and skipped over, otherwise the text up to the next remaining entity,
        /// or to the end, becomes a plain run. Displayed entity text comes from the entity's own
        /// fields, not from the source span it covers.
        /// </summary>
        private void AnalyzeEntities(WeiboStatus status)
        {
            // Entities are copied into a working list so rendered ones can be removed without
            // touching the caller's collection.
            var lstentities = new System.Collections.Generic.List<StatusEntity>();
            if (status.Entities != null)
            foreach (StatusEntity en in status.Entities)
            {
                lstentities.Add(en);
            }

            // Example: Text "hi @bob ok" with a mention at StartIndex 3, Length 4 gives run "hi "
            // (cursor 3), link "@bob" (cursor 7), then run " ok" up to length 10.
            int startPos = 0;
            while (startPos < status.Text.Length)
            {
                // Matching is by exact position, not by list order.
                StatusEntity entity = lstentities.FirstOrDefault(p => p.StartIndex == startPos);
                if (entity != null)
                {
                    var urlEntity = entity as UrlEntity;
                    if (urlEntity != null)
                    {
                        Hyperlink link = new Hyperlink();
                        link.TextDecorations = null;
                        link.MouseOverTextDecorations = null;
                        link.MouseOverForeground = link.Foreground = HyperLinkForeground;
                        link.Command = hyperlinkCommand;
                        link.CommandParameter = urlEntity;

                        link.Inlines.Add(new Run { Text = urlEntity.Url });
                        ParagContent.Inlines.Add(link);
                        lstentities.Remove(entity);
                        // The cursor skips the entity's whole source span, whatever the length of
                        // the shown Url text.
                        startPos = entity.StartIndex + entity.Length;
                        continue;
                    }
                    else if (entity is FaceEntity)
                    {
                        FaceEntity faceEntity = entity as FaceEntity;
                        // Face text is resolved to an image source; when none is found the raw
                        // face text is shown as a plain run instead.
                        var path = EmotionFactory.GetEmotionImagePath(faceEntity.Text);
                        if (path != null)
                        {
                            // Emotion images are drawn at a fixed 26 by 26 size whatever the
                            // source image is.
                            Image image = new Image { Width = 26, Height = 26 };
                            image.Source = path;
                            ParagContent.Inlines.Add(new InlineUIContainer { Child = image });
                        }
                        else
                        {
                            Run run = new Run { Text = faceEntity.Text };
                            run.Foreground = TextBlockStyle;
                            ParagContent.Inlines.Add(run);
                        }

                        lstentities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;
                        continue;
                    }
                    else if (entity is TopicEntity)
                    {
                        TopicEntity tpEntity = entity as TopicEntity;

                        Hyperlink link = new Hyperlink();
                        link.TextDecorations = null;
                        link.MouseOverTextDecorations = null;
                        link.MouseOverForeground = link.Foreground = HyperLinkForeground;
                        link.Command = hyperlinkCommand;
                        link.CommandParameter = tpEntity;

                        // Topics are shown wrapped in # on both sides, rebuilt from the Topic
                        // field.
                        link.Inlines.Add(
                            new Run { Text = string.Format("#{0}#", tpEntity.Topic) });
                        ParagContent.Inlines.Add(link);
                        lstentities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;
                        continue;
                    }
                    else if (entity is MentionEntity)
                    {
                        MentionEntity mnEntity = (entity as MentionEntity);
                        Hyperlink link = new Hyperlink();
                        link.TextDecorations = null;
                        link.MouseOverTextDecorations = null;
                        link.MouseOverForeground = link.Foreground = HyperLinkForeground;
                        link.Command = hyperlinkCommand;
                        link.CommandParameter = mnEntity;

                        link.Inlines.Add(new Run { Text = "@" + mnEntity.ScreenName });
                        ParagContent.Inlines.Add(link);
                        lstentities.Remove(entity);
                        // No continue is needed here because this is the last branch of the loop
                        // body.
                        startPos = entity.StartIndex + entity.Length;
                    }
                }
                else
                {
                    if (lstentities.Count > 0)
                    {
                        // The gap ends at the first entity still in the list, so this relies on
                        // entities being listed in ascending StartIndex order.
                        StatusEntity next = lstentities[0];
                        if (startPos < next.StartIndex)
                        {
                            var txt = status.Text.Substring(startPos, next.StartIndex - startPos);
                            Run run = new Run { Text = txt };
                            run.Foreground = TextBlockStyle;
                            ParagContent.Inlines.Add(run);
                            startPos = next.StartIndex;
                        }
                    }
                    else
                    {
                        // With no entities left, the rest of the text is one final run and the
                        // cursor moves to the end, ending the loop.
                        if (startPos < status.Text.Length)
                        {
                            var txt = status.Text.Substring(startPos, status.Text.Length - startPos);
                            Run run = new Run { Text = txt };
                            run.Foreground = TextBlockStyle;
                            ParagContent.Inlines.Add(run);

                            startPos = status.Text.Length;
                        }
                    }
                }
            }
        }

        #region Dependency property
        /// <summary>
        /// Renders only when the new status has non-empty text; setting null or an empty text
        /// leaves the previous content in place rather than clearing it.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(JStatus), typeof(StaticEmotionRichTextBox), new PropertyMetadata(null,
            (obj, e) =>
            {
                var instance = obj as StaticEmotionRichTextBox;
                if (instance != null)
                {
                    var status = e.NewValue as JStatus;

                    if (status != null && !string.IsNullOrEmpty(status.Text))
                    {
                        WeiboStatus weibo = new WeiboStatus() { Text = status.Text };                        
                        weibo.Entities = status.Entities;
                        // The status author is passed so a retweet box can show the author link.
                        instance.BuildRichText(instance, weibo, status.User);
                    }
                }
            }));
        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register("Comment",
            typeof (JComment),
            typeof (StaticEmotionRichTextBox),
            new PropertyMetadata(null,
                (obj, e) =>
                {
                    var instance = obj as StaticEmotionRichTextBox;
                    if (instance != null)
                    {
                        var comment1 = e.NewValue as JComment;
                        // Same guard as Status: a null comment or empty text keeps the current
                        // inlines.
                        if (comment1 != null && !string.IsNullOrEmpty(comment1.Text))
                        {
                            var weibo = new WeiboStatus {Text = comment1.Text, Entities = comment1.Entities};
                            
                            instance.BuildRichText(instance, weibo, comment1.User);
                        }
                    }
                }));
        public static readonly DependencyProperty PureTextProperty = DependencyProperty.Register("PureText",
            typeof(string),
            typeof(StaticEmotionRichTextBox),
            new PropertyMetadata(null,
                (obj, e) =>
                {                 
                    var instance = obj as StaticEmotionRichTextBox;
                    if (instance != null)
                    {
                        // The new value is taken through ToString and rendered with HTML removed
                        // by RichTextHelper; no entities are assigned on this path.
                        if (e.NewValue != null && !string.IsNullOrEmpty(e.NewValue.ToString()))
                        {
                            // Cleared here directly because this path does not go through
                            // BuildRichText, so IsRetweet has no effect on it.
                            instance.ParagContent.Inlines.Clear();
                            WeiboStatus weibo = new WeiboStatus { Text = RichTextHelper.RemoveHTML(e.NewValue.ToString()) };

                            if (weibo.Entities == null || weibo.Entities.Count < 1)
                            {
                                Run run = new Run { Text = weibo.Text };
                                run.Foreground = instance.TextBlockStyle;
                                instance.ParagContent.Inlines.Add(run);
                            }
                            else
                            {
                                instance.AnalyzeEntities(weibo);
                            }

                        }
                    }
                }));
        public static readonly DependencyProperty NoticeProperty = DependencyProperty.Register("Notice",
            typeof(Notice),
            typeof(StaticEmotionRichTextBox),
            new PropertyMetadata(null,
                (obj, e) =>
                {
                    var instance = obj as StaticEmotionRichTextBox;
                    if (instance != null)
                    {
                        var notice = e.NewValue as Notice;
                        if (notice != null && !string.IsNullOrEmpty(notice.Content))
                        {
                            WeiboStatus weibo = new WeiboStatus { Text = notice.Content };                            
                            weibo.Entities = notice.Entities;
                            // Notices pass no user, so even with IsRetweet set no author link is
                            // added, though the entity walk still runs.
                            instance.BuildRichText(instance, weibo, null);
                        }
                    }
                }));
        /// <summary>
        /// Target of every link click; receives the UrlEntity, TopicEntity or MentionEntity of the
        /// clicked link as its parameter.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
            typeof(ICommand),
            typeof(StaticEmotionRichTextBox),
            new PropertyMetadata(null));
        #endregion
    }
}
