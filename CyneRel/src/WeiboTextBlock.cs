/*
 * Renders a status, a comment or a plain string as rich text inside a RichTextBox with one
 * reusable paragraph. A new value for Status, Comment or PureText triggers a change callback. The
 * callback wraps the text in a WeiboStatus and fills its entity list from
 * RichTextHelper.AnalysisLink. AnalyzeEntities then walks the text left to right. Links, topics
 * and mentions become hyperlinks, known emotion phrases become small images, and everything else
 * becomes plain runs. Every hyperlink routes its click through the bindable Command, with the
 * matching entity as the parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TalbeVo.Model.JObjectDefine;
using JalvabexUI.Command;
using ImageTools.Controls;
using GarraRio;
using CyneRel.Helper;

namespace CyneRel
{
    /// <summary>
    /// All generated inlines live in ParagContent, the single paragraph created in the constructor;
    /// each rebuild clears it first.
    /// </summary>
    public class WeiboTextBlock : RichTextBox
    {
        public static readonly DependencyProperty TextBlockStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(SolidColorBrush), typeof(WeiboTextBlock), new PropertyMetadata(null));
        public static readonly DependencyProperty ScreenNameStyleProperty = DependencyProperty.Register("ScreenNameStyle", typeof(SolidColorBrush), typeof(WeiboTextBlock), new PropertyMetadata(null));
        /// <summary>
        /// Static, so it is shared by every instance: it holds the uid/mid query fragment from the
        /// most recent Status or Comment that had a user, and AnalyzeEntities copies it onto each
        /// URL entity.
        /// </summary>
        private static string ids;

        /// <summary>
        /// Plain CLR property read only inside BuildRichText, so it must be set before Status or
        /// Comment; changing it later does not rebuild the text.
        /// </summary>
        public bool IsRetweet { get; set; }

        /// <summary>
        /// The default brush is read from application resources once, when the type's static fields
        /// are first initialized.
        /// </summary>
        public static readonly DependencyProperty HyperLinkForegroundProperty = DependencyProperty.Register(
            "HyperLinkForeground", 
            typeof(SolidColorBrush), 
            typeof(WeiboTextBlock), 
            new PropertyMetadata((SolidColorBrush)Application.Current.Resources["S_HyperLinkForeground"]));

        public WeiboTextBlock()
        {
            Style = (Style)Application.Current.Resources["S_RichTextBox"];
            Margin = new Thickness(0);
            VerticalContentAlignment = VerticalAlignment.Top;
            HorizontalAlignment = HorizontalAlignment.Left;
            TextAlignment = TextAlignment.Left;

            // Created once and added to Blocks; the callbacks only clear and refill its Inlines,
            // never replace the paragraph.
            ParagContent = new Paragraph();
            ParagContent.TextAlignment = TextAlignment.Left;
            Blocks.Add(ParagContent);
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

        public SolidColorBrush HyperLinkForeground
        {
            get { return (SolidColorBrush)GetValue(HyperLinkForegroundProperty); }
            set { SetValue(HyperLinkForegroundProperty, value); }
        }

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

        public string PureText
        {
            get { return GetValue(PureTextProperty) as string; }
            set { SetValue(PureTextProperty, value); }
        }

        /// <summary>
        /// Only a non-null status with non-empty text rebuilds the content; a null or empty value
        /// leaves the previous inlines on screen.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register("Status", typeof(JStatus), typeof(WeiboTextBlock), new PropertyMetadata(null,
            (obj, e) =>
            {
                WeiboTextBlock tb = obj as WeiboTextBlock;
                if (tb != null)
                {
                    JStatus status = e.NewValue as JStatus;
                    if (status != null && !string.IsNullOrEmpty(status.Text))
                    {
                        // A status without a user leaves ids unchanged, so URL entities may
                        // receive the fragment set by an earlier status.
                        if (status.User != null)
                            ids = string.Format("&uid={0}&mid={1}",status.User.Id,status.Id);

                        WeiboStatus weibo = new WeiboStatus { Text = status.Text };
                        // Only the text is copied into a fresh WeiboStatus, so the entity list
                        // that AnalyzeEntities consumes is never shared with the bound model.
                        tb.BuildRichText(tb, weibo, status.User);
                    }
                }
            }));

        /// <summary>
        /// Same flow as StatusProperty, but for a comment; the comment's own Id goes into the mid
        /// part of ids.
        /// </summary>
        public static readonly DependencyProperty CommentProperty =
            DependencyProperty.Register("Comment", typeof(JComment), typeof(WeiboTextBlock), new PropertyMetadata(null,
            (obj, e) =>
            {
                WeiboTextBlock tb = obj as WeiboTextBlock;
                if (tb != null)
                {
                    JComment status = e.NewValue as JComment;
                    if (status != null && !string.IsNullOrEmpty(status.Text))
                    {
                        if (status.User != null)
                            ids = string.Format("&uid={0}&mid={1}", status.User.Id, status.Id);

                        WeiboStatus weibo = new WeiboStatus { Text = status.Text };
                        tb.BuildRichText(tb, weibo, status.User);
                    }
                }
            }));


        /// <summary>
        /// PureText skips the retweet prefix and does not touch ids, and an empty or null string
        /// leaves the old content unchanged.
        /// </summary>
        public static readonly DependencyProperty PureTextProperty =
            DependencyProperty.Register("PureText", typeof(string), typeof(WeiboTextBlock), new PropertyMetadata(null,
            (obj, e) =>
            {
                WeiboTextBlock tb = obj as WeiboTextBlock;
                if (tb != null)
                {
                    string text = e.NewValue as string;
                    if (text != null && !string.IsNullOrEmpty(text))
                    {
                        tb.ParagContent.Inlines.Clear();

                        WeiboStatus weibo = new WeiboStatus { Text = text };
                        weibo.Entities = RichTextHelper.AnalysisLink(weibo.Text);
                        // No entities found means the whole string becomes a single plain run;
                        // otherwise the walk in AnalyzeEntities splits it up.
                        if (weibo.Entities == null || weibo.Entities.Count < 1)
                        {
                            tb.ParagContent.Inlines.Add(new Run { Text = weibo.Text, Foreground = tb.TextBlockStyle });
                        }
                        else
                        {
                            tb.AnalyzeEntities(weibo);
                        }
                    }
                }
            }));

        /// <summary>
        /// A new DelegateCommand is built on every read; it checks Command at click time, so clicks
        /// are ignored while no Command is bound.
        /// </summary>
        private DelegateCommand<StatusEntity> hyperlinkCommand
        {
            get
            {
                return new DelegateCommand<StatusEntity>(entity =>
                    {
                        if (Command != null)
                        {
                            Command.Execute(entity);
                        }
                    });
            }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(WeiboTextBlock), new PropertyMetadata(null));

        /// <summary>
        /// Called from the Status and Comment callbacks with tb being this instance; it clears old
        /// inlines, detects entities, then chooses the retweet or normal layout.
        /// </summary>
        private void BuildRichText(WeiboTextBlock tb, WeiboStatus weibo, JUser user)
        {
            tb.ParagContent.Inlines.Clear();
            weibo.Entities = RichTextHelper.AnalysisLink(weibo.Text);
            if (tb.IsRetweet)
            {
                // For a retweet, a leading "@ScreenName: " link is prepended and carries a new
                // MentionEntity, so clicking it is handled like any other mention.
                if (user != null)
                {
                    MentionEntity me = new MentionEntity();
                    me.ScreenName = user.ScreenName;
                    Hyperlink hyper = new Hyperlink
                    {
                        TextDecorations = null,
                        MouseOverTextDecorations = null,
                        Foreground = HyperLinkForeground,
                        MouseOverForeground = HyperLinkForeground,
                        Command = tb.hyperlinkCommand,
                        CommandParameter = me
                    };
                    hyper.Inlines.Add(new Run { Text = "@" + user.ScreenName + ": " });
                    tb.ParagContent.Inlines.Add(hyper);
                }

                // In the retweet case AnalyzeEntities runs even with an empty entity list; the
                // walk then emits the whole text as one remainder run.
                tb.AnalyzeEntities(weibo);
            }
            else
            {
                if (weibo.Entities == null || weibo.Entities.Count < 1)
                {
                    tb.ParagContent.Inlines.Add(new Run { Text = weibo.Text, Foreground = tb.TextBlockStyle });
                }
                else
                {
                    tb.AnalyzeEntities(weibo);
                }
            }
        }

        private void AnalyzeEntities(WeiboStatus status)
        {
            List<StatusEntity> entities = status.Entities;

            for (int startPos = 0; startPos < status.Text.Length; )
            {
                // Only an entity starting exactly at startPos is rendered here; plain text before
                // it is handled by the branches further down.
                StatusEntity entity = entities.FirstOrDefault(p => p.StartIndex == startPos);
                if (entity != null)
                {
                    if (entity is UrlEntity)
                    {
                        Hyperlink hyper = new Hyperlink
                        {
                            TextDecorations = null,
                            MouseOverTextDecorations = null,
                            Foreground = HyperLinkForeground,
                            MouseOverForeground = HyperLinkForeground,
                            Command = this.hyperlinkCommand
                        };
                        UrlEntity ue = entity as UrlEntity;
                        // Attaches the shared uid/mid fragment so the command handler receives it
                        // with the URL.
                        ue.Ids = ids;
                        hyper.CommandParameter = ue;
                        // The link shows ue.Url rather than the original substring, but startPos
                        // still advances by the entity's Length in the source text.
                        hyper.Inlines.Add(new Run { Text = ue.Url });
                        ParagContent.Inlines.Add(hyper);

                        // 清除
                        entities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;
                    }
                    else if (entity is FaceEntity)
                    {
                        FaceEntity fe = entity as FaceEntity;
                        // A phrase missing from the emotion database stays as plain text so
                        // nothing is lost.
                        if (EmotionsMgr.GetEmotionInDB(fe.Text) == null)
                        {
                            ParagContent.Inlines.Add(new Run { Text = fe.Text, Foreground = TextBlockStyle });
                        }
                        else
                        {
                            // Fixed 26x26 image; BitmapCache lets the rendered frame be cached
                            // instead of redrawn.
                            AnimatedImage image = new AnimatedImage();
                            image.CacheMode = new BitmapCache();
                            image.Width = 26;
                            image.Height = 26;
                            // The image is added to the paragraph right away; its Source is
                            // assigned only when the callback's first argument is true, otherwise
                            // it stays empty.
                            EmotionsMgr.GetEmotionByPhraseInDB(fe.Text, (e1, e2, e3) =>
                            {
                                if (e1)
                                {
                                    image.Source = e3;
                                }
                            });
                            ParagContent.Inlines.Add(new InlineUIContainer { Child = image });
                        }

                        // 清除
                        entities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;

                    }
                    else if (entity is TopicEntity)
                    {
                        TopicEntity te = entity as TopicEntity;
                        Hyperlink hyper = new Hyperlink
                        {
                            TextDecorations = null,
                            MouseOverTextDecorations = null,
                            Foreground = HyperLinkForeground,
                            MouseOverForeground = HyperLinkForeground,
                            Command = hyperlinkCommand,
                            CommandParameter = te
                        };
                        // The topic is re-wrapped in '#' marks for display, while the entity
                        // object itself goes to the command.
                        hyper.Inlines.Add(new Run { Text = string.Format("#{0}#", te.Topic) });
                        ParagContent.Inlines.Add(hyper);

                        // 清除
                        entities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;

                    }
                    else if (entity is MentionEntity)
                    {
                        MentionEntity me = entity as MentionEntity;
                        Hyperlink hyper = new Hyperlink
                        {
                            TextDecorations = null,
                            MouseOverTextDecorations = null,
                            Foreground = HyperLinkForeground,
                            MouseOverForeground = HyperLinkForeground,
                            Command = hyperlinkCommand,
                            CommandParameter = me
                        };
                        hyper.Inlines.Add(new Run { Text = "@" + me.ScreenName });
                        ParagContent.Inlines.Add(hyper);

                        // 清除
                        entities.Remove(entity);
                        startPos = entity.StartIndex + entity.Length;
                    }
                }
                else if (entities.Count > 0)
                {
                    // The plain text before the next entity is cut up to entities[0], so this step
                    // relies on the remaining list being ordered by StartIndex.
                    StatusEntity firstEntity = entities[0];
                    // After this run startPos equals that entity's StartIndex, so the next pass
                    // renders the entity.
                    if (startPos < firstEntity.StartIndex)
                    {
                        string header = status.Text.Substring(startPos, firstEntity.StartIndex - startPos);
                        ParagContent.Inlines.Add(new Run { Text = header, Foreground = TextBlockStyle });
                        startPos = firstEntity.StartIndex;
                    }

                }
                else if (startPos < status.Text.Length)
                {
                    // Reached only when every entity has been consumed: the rest of the text is
                    // emitted as one run and the loop ends.
                    string remainder = status.Text.Substring(startPos, status.Text.Length - startPos);
                    ParagContent.Inlines.Add(new Run { Text = remainder, Foreground = TextBlockStyle });
                    startPos = status.Text.Length;
                }
            }
        }


    }
}
