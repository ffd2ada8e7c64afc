/*
 * Backs the compose page used for new posts, feedback, reposts, comments and comment replies. The
 * CurrentType setter sets the title, which options are visible and any prefilled text, while the
 * Status setter recounts the remaining characters and starts URL shortening when a long link is
 * inserted. Location commands fill in coordinates and reverse-geocode them into an address tag
 * that is kept inside the text. SendCommand builds a request for the current type, and SendWeibo
 * either sends it at once (send-only mode) or goes back and hands it to RequestQueue. Drafts and
 * queued items are rebuilt through RestoreStatus, and page state is saved and reloaded under
 * matching tombstoning keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CyneRel.Common;
using Microsoft.Phone.Controls;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using JalvabexUI.ViewModel;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using JalvabexUI.Sevices;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Languages;
using System.Text.RegularExpressions;
using CyneRel.Helper;
using CyneRel.Model;
using ImageTools;
using ImageTools.IO.Gif;
using CyneRel.Service;
using JalvabexUI.PromptControl;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using Microsoft.Phone.Shell;
using NetDefine;
using Utils;

namespace CyneRel.ViewModel
{
    public class SendWeiboViewModel : ViewModelBase
    {
        /// <summary>
        /// Inserted text longer than this many characters is checked for a link to shorten. Only
        /// matched URLs longer than this are sent to the shortening service.
        /// </summary>
        private const int shortUrlMaxLenght = 18;
        /// <summary>
        /// The length limit. RemainCount is this minus the rounded-up measured length of Status, so
        /// it goes negative once the text is too long.
        /// </summary>
        private const int totalCount = 140;
        private const int totalMessageCount = 300;

        public Action SendSuccessfully;
        /// <summary>
        /// Set by PostNewWeibo when a preview image exists but no upload path does yet. The upload
        /// is built only when this action is invoked.
        /// </summary>
        public Action PhotoHandledAction;

        private bool _isLandscapeView;
        private TalbeVo.Model.JObjectDefine.POIInfo _selectPOI;
        private GEOAddress _defaultPOI;
        private bool _isBusy;
        private bool _isSendWeiboOnly;
        private bool _hasLocation;
        private SendWeiboType _currentType;
        private bool _isRetweetVisible;
        private bool _isCommentVisible;
        private bool _isCommentToOriginVisible;
        private bool _isRetweet;
        private bool _isComment;
        private bool _isCommentToOriginUser;
        private SolidColorBrush _remainCountColor;
        private string _status;
        private bool _isGif;
        private DelegateCommand _clearTextCommand;
        private DelegateCommand _pinToStartCommand;
        private DelegateCommand<CmdBase> _restoreQueueCommand;
        private DelegateCommand<CmdBase> _restoreDraftCommand;
        private DelegateCommand _saveInDraftCommand;
        private DelegateCommand _sendCommand;
        /// <summary>
        /// Guards the camera and photo chooser commands against opening a second task. It is
        /// cleared in each task's completion handler.
        /// </summary>
        private bool isTakingPhoto;
        private DelegateCommand _takePhotoCommand;
        private DelegateCommand _choosePhotoCommand;
        private DelegateCommand _puzzleCommand;
        /// <summary>
        /// Created lazily by AttachLocationCommand for a location the user asks for. Stopped by
        /// ResetProperty.
        /// </summary>
        private LocationService locationService;
        private DelegateCommand _attachLocationCommand;
        private DelegateCommand _removeLocationCommand;
        private DelegateCommand _metionCommand;
        private DelegateCommand _insertTopicCommand;
        private DelegateCommand _clearImageCommand;
        private bool _requestBreak;
        private string _address;
        private DelegateCommand _selectPOICommand;
        private BitmapImage _closeImg;
        /// <summary>
        /// Created lazily by GetLocationInBackground. It fills only b_latitude and b_longitude and
        /// is stopped by ResetProperty.
        /// </summary>
        private LocationService backgroundlocationService;

        /// <summary>
        /// Coordinates of the location attached to the post. An empty string means no location, and
        /// PostNewWeibo, SaveInDraftCommand and SaveIntoSendingQueue test for that.
        /// </summary>
        private string latitude = "";
        private string longitude = "";
        /// <summary>
        /// A second coordinate pair, filled both by the background fix and by an explicit attach.
        /// SendWeibo writes it into the picture file as GPS data even when no location is attached
        /// to the post.
        /// </summary>
        private string b_latitude = "";
        private string b_longitude = "";
        /// <summary>
        /// Path of the image file to upload, read from isolated storage by RestoreStatus. An empty
        /// string means no image file.
        /// </summary>
        public string UploadImagePath = "";
        /// <summary>
        /// Id of the draft being edited. An empty string means the text did not come from a draft,
        /// so saving creates a new GUID and sending deletes no draft.
        /// </summary>
        public string DraftQueueId = "";
        /// <summary>
        /// Id of the sending-queue entry being edited, or -1. While it is not -1, the CurrentType
        /// setter leaves the restored text alone instead of prefilling it.
        /// </summary>
        public int SendingQueueId = -1;
        private string _refreshLoadingTitle = TalnenexLanguages.SendingTalnenex;
        private int _cursorPosition = -1;
        private string _title = TalnenexLanguages.NewTalnenex;
        private int _remainCount = totalCount;

        /// <summary>
        /// Registers the GIF decoder with ImageTools before any image work starts, then reloads
        /// tombstoned state at once, so a freshly built instance already shows the last saved
        /// compose state.
        /// </summary>
        public SendWeiboViewModel(INavigationService service)
            : base(service)
        {
            ImageTools.IO.Decoders.AddDecoder<GifDecoder>();
            IsBeingActivated();
        }

        /// <summary>
        /// Switching orientation changes which user name the two "comment simultaneously" captions
        /// use. Both are raised here because they are computed properties with no setter of their
        /// own.
        /// </summary>
        public bool IsLandscapeView
        {
            get { return _isLandscapeView; }
            set
            {
                _isLandscapeView = value;
                RaisePropertyChanged(() => CommentTitle);
                RaisePropertyChanged(() => CommentToOriginTitle);
            }
        }

        /// <summary>
        /// The load order matters. CommentForReplyCommentUser is read before CurrentType because
        /// the ReplyComment branch builds the title and prefix from it. Status is read after
        /// CurrentType, so saved text replaces any prefix that setter wrote. IsRetweet and the
        /// comment flags are restored last.
        /// </summary>
        public override void IsBeingActivated()
        {
            CommentForReplyCommentUser = Tombstoning.Load<string>("CommentForReplyCommentUser", null);
            SendUser = Tombstoning.Load<JUser>("SendWeiboSendUser", null);
            CurrentType = Tombstoning.Load<SendWeiboType>("SendWeiboType", SendWeiboType.NewWeibo);
            Logger.Info("Send WeiboViewModel---IsBeingActivated----CurrentType:" + CurrentType);
            CommentID = Tombstoning.Load<string>("SendWeiboCommentID", null);
            CommentForReplyCommentText = Tombstoning.Load<string>("CommentForReplyCommentText", null);
            CommentStatusText = Tombstoning.Load<string>("SendWeiboCommentStatus", null);
            // Logs the state before the saved status is loaded over it.
            if (null == RetweetStatus)
            {
                Logger.Info("Send WeiboViewModel---IsBeingActivated----RetweetStatus is null");
            }
            RetweetStatus = Tombstoning.Load<JStatus>("SendWeiboRetweetStatus", null);
            BlogId = Tombstoning.Load<string>("SendWeiboBlogID", null);
            Status = Tombstoning.Load<string>("SendWeiboText", null);
            IsComment = Tombstoning.Load<bool>("SendWeiboIsComment", false);
            IsCommentToOriginUser = Tombstoning.Load<bool>("SendWeiboIsCommentOrigin", false);
            IsRetweet = Tombstoning.Load<bool>("SendWeiboIsRetweet", false);
            // Makes sure a current user is available, because IsSendWeiboOnly's setter reads
            // UserAccount.CurrentUser.ScreenName.
            if (null == UserAccount.CurrentUser)
            {
                UserAccount.GetCurrentUser();
            }
        }

        /// <summary>
        /// Saves under the same keys IsBeingActivated reads. Image path, coordinates and queue ids
        /// are not part of this set.
        /// </summary>
        public override void IsBeingDeactivated()
        {
            Tombstoning.Save("SendWeiboType", CurrentType);
            Tombstoning.Save("SendWeiboCommentID", CommentID);
            Tombstoning.Save("SendWeiboSendUser", SendUser);
            Tombstoning.Save("SendWeiboCommentStatus", CommentStatusText);
            Tombstoning.Save("SendWeiboRetweetStatus", RetweetStatus);
            Tombstoning.Save("SendWeiboBlogID", BlogId);
            Tombstoning.Save("SendWeiboText", Status);
            Tombstoning.Save("SendWeiboIsComment", IsComment);
            Tombstoning.Save("SendWeiboIsCommentOrigin", IsCommentToOriginUser);
            Tombstoning.Save("SendWeiboIsRetweet", IsRetweet);
            Tombstoning.Save("CommentForReplyCommentText", CommentForReplyCommentText);
            Tombstoning.Save("CommentForReplyCommentUser", CommentForReplyCommentUser);
            base.IsBeingDeactivated();
        }

        public string SelectTopic { get; set; }

        /// <summary>
        /// A non-null POI replaces the address. Through the Address setter this rewrites the
        /// location tag in Status, and the view is then asked to refocus the text box. Setting null
        /// leaves Address and Status unchanged.
        /// </summary>
        public TalbeVo.Model.JObjectDefine.POIInfo SelectPOI
        {
            get { return _selectPOI; }
            set
            {
                _selectPOI = value;
                if (null != _selectPOI)
                {
                    Address = _selectPOI.Title;
                    Messenger.Default.Send(true, "SendWeibo_SetFocus");
                }
            }
        }

        public GEOAddress DefaultGeo
        {
            get { return _defaultPOI; }
            set { _defaultPOI = value; }
        }

        public string SelectAtUser { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        /// <summary>
        /// Asks the shell for the tile on every read, so no notification is raised when the tile
        /// state changes.
        /// </summary>
        public bool IsSendWeiboPined
        {
            get { return ShellTileHelper.IsPinned(ResourceConstants.SendWeiboPinUrl); }
        }

        /// <summary>
        /// Used for the quick "share picture" path set by ShareImage. It also replaces the title
        /// with the current user's screen name, so a current user must be loaded before it is set.
        /// </summary>
        public bool IsSendWeiboOnly
        {
            get { return _isSendWeiboOnly; }
            set
            {
                _isSendWeiboOnly = value;
                Title = UserAccount.CurrentUser.ScreenName;
            }
        }

        public int CursorPostion
        {
            get { return _cursorPosition; }
            set { _cursorPosition = value; }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        public bool HasLocation
        {
            get { return _hasLocation; }
            set
            {
                _hasLocation = value;
                RaisePropertyChanged("HasLocation");
            }
        }

        public bool IsSendMessage { get; set; }

        public JUser SendUser { get; set; }

        public string BlogId { get; set; }

        public JStatus RetweetStatus { get; set; }

        public string CommentID { get; set; }

        /// <summary>
        /// Sets option visibility and title for each compose type. Feedback and new posts hide
        /// every option. Comment and ReplyComment offer "also repost", while Retweet and
        /// RetweetRetweet offer "also comment", and the second also offers "comment to original
        /// author". Any other value only stores the type and logs it.
        /// </summary>
        public SendWeiboType CurrentType
        {
            get { return _currentType; }
            set
            {
                _currentType = value;
                Logger.Info("CurrentType:" + _currentType);
                switch (_currentType)
                {
                    case SendWeiboType.FeedBack:
                        IsRetweetVisible = false;
                        IsCommentVisible = false;
                        Title = TalnenexLanguages.UserFeedBack.ToUpper();
                        IsCommentToOriginVisible = false;
                        break;
                    case SendWeiboType.NewWeibo:
                        IsRetweetVisible = false;
                        IsCommentVisible = false;
                        Title = TalnenexLanguages.NewTalnenex.ToUpper();
                        IsCommentToOriginVisible = false;
                        break;
                    case SendWeiboType.Comment:
                        IsRetweetVisible = true;
                        IsCommentVisible = false;
                        IsCommentToOriginVisible = false;
                        Title = TalnenexLanguages.CommentTalnenex.ToUpper();
                        // When commenting on a repost, the reposted text is quoted after " //@" if
                        // the repost option is on. This is skipped for items reopened from the
                        // sending queue, whose text already holds the final content. The flag is
                        // then cleared so a second assignment does not append the quote again.
                        if (IsCommentRetweetStatus && SendingQueueId == -1)
                        {
                            Status = IsRetweet ? Status + " //@" + CommentStatusText : Status;
                        }
                        IsCommentRetweetStatus = false;
                        break;
                    case SendWeiboType.Retweet:
                        Title = TalnenexLanguages.RepostTalnenex.ToUpper();
                        IsRetweetVisible = false;
                        IsCommentVisible = true;
                        IsCommentToOriginVisible = false;
                        break;
                    case SendWeiboType.RetweetRetweet:
                        Title = TalnenexLanguages.RepostTalnenex.ToUpper();
                        IsRetweetVisible = false;
                        IsCommentVisible = true;
                        IsCommentToOriginVisible = true;
                        break;
                    case SendWeiboType.ReplyComment:
                        IsRetweetVisible = true;
                        IsCommentVisible = false;
                        IsCommentToOriginVisible = false;
                        Title = TalnenexLanguages.ReplyComment.ToUpper() + " " + TalnenexLanguages.To.ToUpper() + " " + CommentForReplyCommentUser;
                        // Prefills the reply prefix only for fresh replies. CommentAndReplyComment
                        // later rejects text that still equals this exact prefix.
                        if (SendingQueueId == -1)
                        {
                            Status = TalnenexLanguages.Reply + "@" + CommentForReplyCommentUser + ":";
                        }
                        break;
                }
            }
        }

        public bool IsRetweetVisible
        {
            get { return _isRetweetVisible; }
            set
            {
                _isRetweetVisible = value;
                RaisePropertyChanged("IsRetweetVisible");
            }
        }

        /// <summary>
        /// Portrait uses the user's DisplayName and landscape uses ScreenName. Returns an empty
        /// string when no status is being reposted.
        /// </summary>
        public string CommentTitle
        {
            get
            {
                if (null != RetweetStatus)
                {
                    if (!IsLandscapeView)
                    {
                        return string.Format(TalnenexLanguages.CommentSimultaneously, RetweetStatus.User.DisplayName);
                    }
                    return string.Format(TalnenexLanguages.CommentSimultaneously, RetweetStatus.User.ScreenName);
                }
                return "";
            }
        }

        /// <summary>
        /// Only has text when the reposted status is itself a repost, because it names the author
        /// of the inner, original status.
        /// </summary>
        public string CommentToOriginTitle
        {
            get
            {
                if (null != RetweetStatus && null != RetweetStatus.RetweetedStatus)
                {
                    if (!IsLandscapeView)
                    {
                        return string.Format(TalnenexLanguages.CommentToOriginSimultaneously, RetweetStatus.RetweetedStatus.User.DisplayName);
                    }
                    return string.Format(TalnenexLanguages.CommentToOriginSimultaneously, RetweetStatus.RetweetedStatus.User.ScreenName);
                }
                return "";
            }
        }

        public bool IsCommentVisible
        {
            get { return _isCommentVisible; }
            private set
            {
                _isCommentVisible = value;
                RaisePropertyChanged("IsCommentVisible");
            }
        }

        public bool IsCommentToOriginVisible
        {
            get { return _isCommentToOriginVisible; }
            private set
            {
                _isCommentToOriginVisible = value;
                RaisePropertyChanged("IsCommentToOriginVisible");
            }
        }

        public bool IsRetweet
        {
            get { return _isRetweet; }
            set
            {
                _isRetweet = value;
                RaisePropertyChanged("IsRetweet");
            }
        }

        public bool IsComment
        {
            get { return _isComment; }
            set
            {
                _isComment = value;
                RaisePropertyChanged("IsComment");
            }
        }

        public bool IsCommentToOriginUser
        {
            get { return _isCommentToOriginUser; }
            set
            {
                _isCommentToOriginUser = value;
                RaisePropertyChanged("IsCommentToOriginUser");
            }
        }

        /// <summary>
        /// Raising DisplayRemainCount before RemainCountColor matters, because the
        /// DisplayRemainCount getter is what updates the brush field that RemainCountColor returns.
        /// </summary>
        public int RemainCount
        {
            get { return _remainCount; }
            private set
            {
                _remainCount = value;
                RaisePropertyChanged("RemainCount");
                RaisePropertyChanged("DisplayRemainCount");
                RaisePropertyChanged("RemainCountColor");
            }
        }

        public SolidColorBrush RemainCountColor
        {
            get { return _remainCountColor; }
            set
            {
                _remainCountColor = value;
                RaisePropertyChanged("RemainCountColor");
            }
        }

        /// <summary>
        /// Besides formatting the number, this getter writes the brush field directly: red when
        /// over the limit, otherwise the app resource "S_SendWeiboRemainCountColor". No change
        /// notification is raised from here.
        /// </summary>
        public string DisplayRemainCount
        {
            get
            {
                if (_remainCount < 0)
                {
                    _remainCountColor = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    _remainCountColor = Application.Current.Resources["S_SendWeiboRemainCountColor"] as SolidColorBrush;
                }
                return RemainCount.ToString();
            }
        }

        public string CommentStatusText { get; set; }

        /// <summary>
        /// Set from outside when the status being commented on is itself a repost. It is read and
        /// cleared both by the Comment branch of CurrentType and by CommentAndReplyComment.
        /// </summary>
        public bool IsCommentRetweetStatus { get; set; }

        public string CommentForReplyCommentText { get; set; }

        public string CommentForReplyCommentUser { get; set; }

        /// <summary>
        /// Caret position the view must set before assigning Status, so the setter can find where
        /// inserted text starts.
        /// </summary>
        public int SelectionStart { get; set; }

        public string Status
        {
            get { return _status; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    int oldLength = 0;
                    if (!string.IsNullOrEmpty(_status))
                    {
                        oldLength = _status.Length;
                    }
                    // Example: old text "abc" (3) and new text of 30 characters gives 27 added,
                    // which is over 18. With SelectionStart 3, characters 3 to 29 are checked.
                    int addedLength = value.Length - oldLength;
                    if (addedLength > shortUrlMaxLenght)
                    {
                        // SelectionStart must already point at the insertion point. A stale value
                        // left from an earlier, longer text is taken back so the added text fits.
                        string addedText = value.Substring(Math.Min(SelectionStart, value.Length - addedLength), addedLength);
                        if (!string.IsNullOrEmpty(addedText) && addedText.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase))
                        {
                            ConvertUrlToShort(addedText);
                        }
                    }
                }
                _status = value;
                CalculateRemainCount();
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// Measures the text with StringHelper.GetStringLength and rounds up. Example: a measured
        /// 10.5 becomes 11, so RemainCount is 129. A negative result blocks SendCommand.
        /// </summary>
        private void CalculateRemainCount()
        {
            RemainCount = totalCount - Convert.ToInt32(Math.Ceiling(StringHelper.GetStringLength(_status)));
        }

        public bool IsGif
        {
            get { return _isGif; }
            set
            {
                _isGif = value;
                RaisePropertyChanged("IsGif");
            }
        }

        /// <summary>
        /// Assigning an empty string goes through the Status setter, so RemainCount returns to 140
        /// and bindings update.
        /// </summary>
        public DelegateCommand ClearTextCommand
        {
            get
            {
                return _clearTextCommand ?? (_clearTextCommand = new DelegateCommand(() =>
                {
                    Status = "";
                }));
            }
        }

        /// <summary>
        /// Pins a start tile that opens ResourceConstants.SendWeiboPinUrl, but only when no such
        /// tile already exists.
        /// </summary>
        public DelegateCommand PinToStartCommand
        {
            get
            {
                return _pinToStartCommand ?? (_pinToStartCommand = new DelegateCommand(() =>
                {
                    StandardTileData tileData = new StandardTileData
                    {
                        BackgroundImage = new Uri("/Skins/Image/Common/WriteWeiboTileBG.png", UriKind.Relative),
                        Title = TalnenexLanguages.SendTalnenex
                    };
                    if (!ShellTileHelper.IsPinned(ResourceConstants.SendWeiboPinUrl))
                    {
                        ShellTileHelper.Pin(ResourceConstants.SendWeiboPinUrl, tileData);
                    }
                }));
            }
        }

        /// <summary>
        /// Refills the page from a sending-queue entry without marking it as a draft.
        /// SendingQueueId is not set here.
        /// </summary>
        public DelegateCommand<CmdBase> RestoreQueueCommand
        {
            get
            {
                return _restoreQueueCommand ?? (_restoreQueueCommand = new DelegateCommand<CmdBase>(p =>
                {
                    RestoreStatus(p);
                }));
            }
        }

        /// <summary>
        /// Records the draft id first, so a later save overwrites that draft and a later send
        /// deletes it.
        /// </summary>
        public DelegateCommand<CmdBase> RestoreDraftCommand
        {
            get
            {
                return _restoreDraftCommand ?? (_restoreDraftCommand = new DelegateCommand<CmdBase>(p =>
                {
                    DraftQueueId = p._queueId;
                    RestoreStatus(p);
                }));
            }
        }

        /// <summary>
        /// Stores the current content as a draft object of the kind used for the current type.
        /// Saving reuses DraftQueueId or makes a new GUID. An entry opened from the sending queue
        /// is moved to the Draft state. Afterwards both ids are reset on the UI thread and the
        /// queue list is refreshed.
        /// </summary>
        public DelegateCommand SaveInDraftCommand
        {
            get
            {
                return _saveInDraftCommand ?? (_saveInDraftCommand = new DelegateCommand(() =>
                {
                    CmdBase draft = null;
                    switch (CurrentType)
                    {
                        case SendWeiboType.NewWeibo:
                        case SendWeiboType.FeedBack:
                            cmdSendTalnenex newWeibo = new cmdSendTalnenex()
                            {
                                _filePath = UploadImagePath,
                                _lat = latitude,
                                _long = longitude
                            };
                            // With no text, a placeholder stands in when an image or a location
                            // exists. If neither exists, _content is left unset.
                            if (string.IsNullOrEmpty(Status))
                            {
                                if (!string.IsNullOrEmpty(UploadImagePath))
                                {
                                    newWeibo._content = TalnenexLanguages.ShareImage;
                                }
                                else if (!string.IsNullOrEmpty(latitude))
                                {
                                    newWeibo._content = TalnenexLanguages.ShareLocation;
                                }
                            }
                            else
                            {
                                newWeibo._content = Status;
                            }
                            draft = newWeibo;
                            break;
                        case SendWeiboType.Retweet:
                            // "1" asks for a comment along with the repost and "0" does not.
                            // RestoreStatus reads the same codes back.
                            string retweetCmt = "0";
                            if (IsComment)
                            {
                                retweetCmt = "1";
                            }
                            draft = new cmdRepost()
                            {
                                _id = RetweetStatus.Id,
                                _mbloguid = RetweetStatus.User.Id,
                                _cmt = retweetCmt,
                                _content = Status
                            };
                            break;
                        case SendWeiboType.Comment:
                        case SendWeiboType.ReplyComment:
                            // The quoted text is merged into the stored comment, so a restored
                            // draft already holds the full " //@" text and RestoreStatus clears
                            // the separate quote fields.
                            string commentText = "";
                            if (SendWeiboType.Comment == CurrentType)
                            {
                                commentText = IsRetweet ? Status + " //@" + CommentStatusText : Status;
                            }
                            else
                            {
                                commentText = IsRetweet ? Status + " //@" + CommentForReplyCommentText : Status;
                            }
                            draft = new Reply_Comment()
                            {
                                _blogID = BlogId,
                                _cid = CommentID,
                                _commentText = commentText,
                                _ifRepost = IsRetweet
                            };
                            break;
                        case SendWeiboType.RetweetRetweet:
                            // Encodes both comment flags: 0 for none, 1 for a comment on the
                            // reposted status only, 2 for the original author only, and 3 for
                            // both. RestoreStatus maps 0 and 1 back to Retweet, and 2 and 3 to
                            // RetweetRetweet.
                            string repostCmt = "0";
                            if (IsComment && !IsCommentToOriginUser)
                            {
                                repostCmt = "1";
                            }
                            else if (!IsComment && IsCommentToOriginUser)
                            {
                                repostCmt = "2";
                            }
                            else if (IsComment && IsCommentToOriginUser)
                            {
                                repostCmt = "3";
                            }
                            draft = new cmdRepost()
                            {
                                _id = RetweetStatus.Id,
                                _mbloguid = RetweetStatus.User.Id,
                                _cmt = repostCmt,
                                _content = Status
                            };
                            break;
                    }

                    // If CurrentType matches no case above, draft is still null at this point.
                    draft._queueId = DraftQueueId == "" ? Guid.NewGuid().ToString() : DraftQueueId;
                    DataMgr.Instance.SaveInDraft(draft, false);
                    if (SendingQueueId != -1)
                    {
                        RequestQueue.ChangeState(SendingQueueId, SendState.Draft);
                    }

                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ToastPrompt.Show(TalnenexLanguages.SaveDraftSuccess);
                        DraftQueueId = "";
                        SendingQueueId = -1;
                        ViewModelLocator.Instance.SendingQueueVM.RefreshCommand.Execute(null);
                    });
                }));
            }
        }

        public DelegateCommand SendCommand
        {
            get
            {
                return _sendCommand ?? (_sendCommand = new DelegateCommand(() =>
                {
                    // The limit check comes first, so no request or confirmation dialog appears
                    // for text that is too long.
                    if (RemainCount < 0)
                    {
                        ToastPrompt.Show(TalnenexLanguages.RetweetReasonOutOfLimit);
                        return;
                    }

                    switch (CurrentType)
                    {
                        case SendWeiboType.FeedBack:
                            // Marks feedback as sent in the settings view model before the post is
                            // built.
                            ViewModelLocator.Instance.SettingVM.IsSendFeedBackCompleted = true;
                            PostNewWeibo();
                            break;
                        case SendWeiboType.NewWeibo:
                            PostNewWeibo();
                            break;
                        case SendWeiboType.Retweet:
                            string cmt = "0";
                            if (IsComment)
                            {
                                cmt = "1";
                            }
                            RepostMessage repostMessage = new RepostMessage()
                            {
                                _blogID = RetweetStatus.Id,
                                _isComment = cmt,
                                _messageText = Status
                            };
                            // The last argument is the label shown for the queue entry: the word
                            // for repost followed by the original author's screen name.
                            SendWeibo(ServiceType.Repost, repostMessage, TalnenexLanguages.Repost + " " + RetweetStatus.User.ScreenName);
                            break;
                        case SendWeiboType.Comment:
                            CommentAndReplyComment(false);
                            break;
                        case SendWeiboType.ReplyComment:
                            CommentAndReplyComment(true);
                            break;
                        case SendWeiboType.RetweetRetweet:
                            RepostRepostWeibo();
                            break;
                    }
                }));
            }
        }

        /// <summary>
        /// Builds the request for a new post. Content must include text, a preview image or a
        /// coordinate. When IsGif is set (a location lookup is running or was requested), the user
        /// must confirm. A selected POI replaces the raw coordinates. The request is then an image
        /// upload, a deferred image upload or a text post.
        /// </summary>
        private void PostNewWeibo()
        {
            // The image check uses ChoseImg, the preview, rather than UploadImagePath, so a
            // picture that is shown but not yet saved still counts as content.
            if ((string.IsNullOrEmpty(Status) && null == ChoseImg && string.IsNullOrEmpty(latitude) && string.IsNullOrEmpty(longitude)))
            {
                // MessageBox.Show is wrapped because any exception it throws would otherwise
                // escape the command. The method returns either way.
                try
                {
                    MessageBox.Show(TalnenexLanguages.NullContentTip);
                }
                catch { }

                return;
            }

            if (IsGif)
            {
                MessageBoxResult mbr = MessageBoxResult.Cancel;
                try
                {
                    mbr = MessageBox.Show(TalnenexLanguages.UploadingLocation, "", MessageBoxButton.OKCancel);
                }
                catch { }

                if (mbr == MessageBoxResult.Cancel)
                    return;
            }

            // POI coordinates take priority over the device fix. POI id and title are sent only
            // when a POI was chosen.
            string lat = SelectPOI == null ? latitude : SelectPOI.Latitude;
            string lon = SelectPOI == null ? longitude : SelectPOI.Longitude;
            string poiID = SelectPOI != null ? SelectPOI.POIId : null;
            string poiTitle = SelectPOI != null ? SelectPOI.Title : null;

            ServiceType svType = ServiceType.UploadMessageLocation;

            if (!string.IsNullOrEmpty(UploadImagePath) || null != ChoseImg)
            {
                if (!string.IsNullOrEmpty(UploadImagePath))
                {
                    // Empty text is replaced with the localized "share image" caption, so the
                    // upload always carries a message.
                    UploadPic pic = new UploadPic()
                    {
                        _messageText = (null != Status && Status.Length > 0) ? Status : TalnenexLanguages.ShareImage,
                        _picPath = UploadImagePath,
                        _lat = lat,
                        _long = lon,
                        _poiID = poiID,
                        _poiTitle = poiTitle
                    };
                    svType = ServiceType.UploadPicLocation;
                    SendWeibo(svType, pic, TalnenexLanguages.Me);

                }
                else
                {   
                    // No file path exists yet, only a preview. The send is deferred: lat, lon,
                    // poiID and poiTitle are captured now, but Status and UploadImagePath are read
                    // when the action runs, so the path must be set before it is invoked.
                    this.PhotoHandledAction = () =>
                    {
                        UploadPic pic = new UploadPic()
                        {
                            _messageText = (null != Status && Status.Length > 0) ? Status : TalnenexLanguages.ShareImage,
                            _picPath = UploadImagePath,
                            _lat = lat,
                            _long = lon,
                            _poiID = poiID,
                            _poiTitle = poiTitle
                        };
                        svType = ServiceType.UploadPicLocation;
                        SendWeibo(svType, pic, TalnenexLanguages.Me);
                    };
                }
            }
            else
            {
                // Reached when there is no image, so the post carries text or only a location.
                // Empty text becomes the localized "share location" caption.
                UploadMessage msg = new UploadMessage()
                {
                    _status = (null != Status && Status.Length > 0) ? Status : TalnenexLanguages.ShareLocation,
                    _lat = lat,
                    _long = lon,
                    _poiID = poiID,
                    _poiTitle = poiTitle
                };

                SendWeibo(svType, msg, TalnenexLanguages.Me);
            }
        }

        /// <summary>
        /// Validates the text, adds the quoted text when "also repost" is on, and sends either a
        /// comment on the post or a reply to a comment.
        /// </summary>
        void CommentAndReplyComment(bool isReplyComment)
        {
            if (string.IsNullOrEmpty(Status))
            {
                System.Windows.MessageBox.Show(TalnenexLanguages.InputComment);
                return;
            }

            // Rejects a reply whose text is still only the prefix that the CurrentType setter
            // wrote.
            if (isReplyComment && Status == TalnenexLanguages.Reply + "@" + CommentForReplyCommentUser + ":")
            {
                MessageBox.Show(TalnenexLanguages.InputComment);
                return;
            }
            
            // Captured before any change to the text, so the request records the user's repost
            // choice even when the quote is dropped below.
            bool isRepost = IsRetweet;
            string originText = "";
            if (SendWeiboType.Comment == CurrentType)
            {
                if (IsCommentRetweetStatus)
                {
                    originText = IsRetweet ? Status + " //@" + CommentStatusText : Status;
                }
                else
                {
                    originText = Status;
                }
                // Cleared here too, so a later change of CurrentType to Comment does not append
                // the quote a second time.
                IsCommentRetweetStatus = false;
            }
            else
            {
                originText = IsRetweet ? Status + " //@" + CommentForReplyCommentText : Status;
            }

            // If the quote pushes the text past the limit, only the user's own text is sent.
            // Example: own text measuring 100 plus a quote measuring 60 gives 140 - 160 = -20, so
            // the quote is dropped.
            if (totalCount - Convert.ToInt32(Math.Ceiling(StringHelper.GetStringLength(originText))) < 0)
            {
                originText = Status;
            }

            Reply_Comment cmt = new Reply_Comment()
            {
                _blogID = this.BlogId,
                _cid = this.CommentID,
                _commentText = originText,
                _ifRepost = isRepost
            };

            ServiceType svType = ServiceType.CommentOnBlog;

            if (isReplyComment)
            {
                svType = ServiceType.ReplyComment;
            }

            // The queue label uses CommentForReplyCommentUser for both comments and replies.
            SendWeibo(svType, cmt, TalnenexLanguages.Comment + " " + CommentForReplyCommentUser);
        }

        /// <summary>
        /// Sends a repost of a status that is itself a repost, using the same 0 to 3 comment code
        /// as SaveInDraftCommand.
        /// </summary>
        void RepostRepostWeibo()
        {
            string cmt = "0";
            if (IsComment && !IsCommentToOriginUser)
            {
                cmt = "1";
            }
            else if (!IsComment && IsCommentToOriginUser)
            {
                cmt = "2";
            }
            else if (IsComment && IsCommentToOriginUser)
            {
                cmt = "3";
            }

            RepostMessage repostMessage = new RepostMessage()
            {
                _blogID = RetweetStatus.Id,
                _isComment = cmt,
                _messageText = Status
            };
            SendWeibo(ServiceType.Repost, repostMessage, TalnenexLanguages.Repost + " " + RetweetStatus.User.ScreenName);
        }

        /// <summary>
        /// Called by NetCallback when a direct send from send-only mode fails with error code
        /// "005". It rebuilds the post as an image upload or a text post and queues it with a final
        /// argument of true, where SendWeibo passes false. Only new-post content is handled here.
        /// </summary>
        public void SaveIntoSendingQueue()
        {
            Logger.Info("begin save status into sending queue..");
#region save weibo
            CmdBase data = null;
            string preText = TalnenexLanguages.Me;

            // Unlike PostNewWeibo, this checks the saved image path, since the preview alone
            // cannot be queued.
            if (string.IsNullOrEmpty(Status) && string.IsNullOrEmpty(UploadImagePath) && string.IsNullOrEmpty(latitude) && string.IsNullOrEmpty(longitude))
            {
                try
                {
                    MessageBox.Show(TalnenexLanguages.NullContentTip);
                }
                catch { }

                return;
            }

            if (IsGif)
            {
                MessageBoxResult result = MessageBoxResult.Cancel;
                try
                {
                    result = MessageBox.Show(TalnenexLanguages.UploadingLocation, "", MessageBoxButton.OKCancel);
                }
                catch { }

                if (result == MessageBoxResult.Cancel)
                    return;
            }

            string lat = SelectPOI == null ? latitude : SelectPOI.Latitude;
            string lon = SelectPOI == null ? longitude : SelectPOI.Longitude;
            string poiID = SelectPOI != null ? SelectPOI.POIId : null;
            string poiTitle = SelectPOI != null ? SelectPOI.Title : null;

            ServiceType svType = ServiceType.UploadMessageLocation;

            if (!string.IsNullOrEmpty(UploadImagePath))
            {
                data = new UploadPic()
                {
                    _messageText = (null != Status && Status.Length > 0) ? Status : TalnenexLanguages.ShareImage,
                    _picPath = UploadImagePath,
                    _lat = lat,
                    _long = lon,
                    _poiID = poiID,
                    _poiTitle = poiTitle
                };
                svType = ServiceType.UploadPicLocation;
            }
            else
            {
                data = new UploadMessage()
                {
                    _status = (null != Status && Status.Length > 0) ? Status : TalnenexLanguages.ShareLocation,
                    _lat = lat,
                    _long = lon,
                    _poiID = poiID,
                    _poiTitle = poiTitle
                };
            }
            // Reuses SendingQueueId, so an item that came from the queue keeps its id.
            RequestQueue.InserNetRequest(svType, data, preText, this.SendingQueueId, true);
            Logger.Info("end save status into sending queue..");
            #endregion
        }

        /// <summary>
        /// Opens the camera once. The completion handler clears the guard flag and unsubscribes, so
        /// the handler is attached for exactly one result.
        /// </summary>
        public DelegateCommand TakePhotoCommand
        {
            get
            {
                return _takePhotoCommand ?? (_takePhotoCommand = new DelegateCommand(() =>
                {
                    if (!isTakingPhoto)
                    {
                        try
                        {
                            isTakingPhoto = true;
                            CameraCaptureTask captureTask = new CameraCaptureTask();
                            captureTask.Completed += captureTask_Completed;
                            captureTask.Show();
                        }
                        catch (Exception ex)
                        {
                            Logger.Fatal(ex.Message);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Same flow as TakePhotoCommand, using the photo library chooser.
        /// </summary>
        public DelegateCommand ChoosePhotoCommand
        {
            get
            {
                return _choosePhotoCommand ?? (_choosePhotoCommand = new DelegateCommand(() =>
                {
                    if (!isTakingPhoto)
                    {
                        try
                        {
                            isTakingPhoto = true;
                            PhotoChooserTask chooserTask = new PhotoChooserTask();
                            chooserTask.Completed += OnChoosePhotoTaskCompleted;
                            chooserTask.Show();
                        }
                        catch (Exception ex)
                        {
                            Logger.Fatal(ex.Message);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Opens the puzzle chooser page, giving it a new view model that shares this navigation
        /// service.
        /// </summary>
        public DelegateCommand PuzzleCommand
        {
            get
            {
                return _puzzleCommand ?? (_puzzleCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/PuzzleChooserView.xaml", UriKind.Relative), () =>
                    {
                        return new PuzzleChooserViewModel(NavigationService);
                    });
                }));
            }
        }

        /// <summary>
        /// Asks the user for location access, then starts a one-shot fix. IsGif is set to true
        /// while the lookup runs and cleared on failure. A success stores the fix both as the
        /// post's coordinates and as the EXIF pair.
        /// </summary>
        public DelegateCommand AttachLocationCommand
        {
            get
            {
                return _attachLocationCommand ?? (_attachLocationCommand = new DelegateCommand(() =>
                {
                    if (!SettingHelper.IsAllowAccessLocation(TalnenexLanguages.UseLocation + " ?"))
                    {
                        return;
                    }

                    if (null == locationService)
                    {
                        locationService = new LocationService();
                    }

                    IsGif = true;
                    locationService.Start((lat, longit) =>
                    {
                        latitude = lat;
                        longitude = longit;
                        b_latitude = lat;
                        b_longitude = longit;
                        // The fix can arrive after the user has left the compose page. The address
                        // lookup runs only while SendWeiboView is still the frame's current page.
                        Frame rootFrame = Application.Current.RootVisual as Frame;
                        if (!rootFrame.CurrentSource.OriginalString.Contains("/View/SendWeiboView.xaml"))
                        {
                            return;
                        }
                        RequestPOI();
                    },
                    () =>
                    {
                        IsGif = false;
                        HasLocation = false;
                    });
                }));
            }
        }

        /// <summary>
        /// Reverse-geocodes the current coordinates. Nothing happens unless both are set. The
        /// callback runs on the UI thread and exits early when RequestBreak was set while the
        /// request was out. On success the first result becomes the address tag. On failure
        /// HasLocation is still set, because the coordinates are kept.
        /// </summary>
        private void RequestPOI()
        {
            if (string.IsNullOrEmpty(latitude) || string.IsNullOrEmpty(longitude))
            {
                return;
            }

            // Reset before each request, so a cancel flag left from an earlier lookup does not
            // drop this result.
            RequestBreak = false;
            NetEngine netRequest = new NetEngine();
            netRequest.insideCallBack = (type, success, response, state) =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (RequestBreak)
                    {
                        IsGif = false;
                        HasLocation = false;
                        return;
                    }

                    if (success)
                    {
                        GEOAddressList geoList = response as GEOAddressList;
                        // An empty result list still marks the location as attached. Only the
                        // address tag is skipped.
                        if (null != geoList && null != geoList.Geos && geoList.Geos.Length > 0)
                        {
                            GetCurrentPOIInfo(geoList);
                        }
                        Messenger.Default.Send(true, "SendWeibo_Location");
                        HasLocation = true;
                        IsGif = false;
                        return;
                    }

                    IsGif = false;
                    HasLocation = true;
                    ErrorHandler.DisplayError(response, ServiceType.None);
                });
            };

            // The service expects longitude first. Example: longitude "116.4" and latitude "39.9"
            // become "116.4,39.9".
            GeoToAddressArg arg = new GeoToAddressArg()
            {
                Coordinate = string.Format("{0},{1}", longitude, latitude)
            };
            netRequest.NetRequest(ServiceType.GeoToAddress, arg, DataType.LocalOnly, null);
        }

        /// <summary>
        /// Clears coordinates, POI and flags. The tag is removed from the text while Address still
        /// holds the old value, and only then is Address cleared. Reversing these steps would leave
        /// the tag in the text. A false message then tells the view that no location is attached.
        /// </summary>
        public DelegateCommand RemoveLocationCommand
        {
            get
            {
                return _removeLocationCommand ?? (_removeLocationCommand = new DelegateCommand(() =>
                {
                    latitude = "";
                    longitude = "";
                    SelectPOI = null;
                    HasLocation = false;
                    IsGif = false;
                    // The tag format matches the one the Address setter writes: the localized
                    // share-location text, then the address between two "#" signs.
                    string locationText = TalnenexLanguages.ShareLocation + "#" + Address + "#";
                    if (!string.IsNullOrEmpty(Status) && Status.Contains(locationText))
                    {
                        Status = Status.Replace(locationText, "");
                    }
                    Address = "";
                    Messenger.Default.Send(false, "SendWeibo_Location");
                }));
            }
        }

        /// <summary>
        /// Opens contact search, marked as called from the compose view so the chosen user can come
        /// back here.
        /// </summary>
        public DelegateCommand MetionCommand
        {
            get
            {
                return _metionCommand ?? (_metionCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/SearchContactView.xaml", UriKind.Relative), () =>
                    {
                        return new SearchContactViewModel(NavigationService) { FromViewTp = FromViewType.SendWeiboView };
                    });
                }));
            }
        }

        /// <summary>
        /// Gives the topic picker a reference to this view model and the recently used topics, when
        /// there are any.
        /// </summary>
        public DelegateCommand InsertTopicCommand
        {
            get
            {
                return _insertTopicCommand ?? (_insertTopicCommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/InsertTopicView.xaml", UriKind.Relative), () =>
                    {
                        InsertTopicViewModel topicVM = new InsertTopicViewModel(NavigationService);
                        topicVM.SendWeiboVM = this;
                        HotTrends recentTopics = DataMgr.Instance.GetRecentTopics();
                        if (null != recentTopics && null != recentTopics.Trends)
                        {
                            topicVM.AppendRencentTopic(recentTopics);
                        }
                        return topicVM;
                    });
                }));
            }
        }

        /// <summary>
        /// Clears both the preview and the upload path. Location and text are kept.
        /// </summary>
        public DelegateCommand ClearImageCommand
        {
            get
            {
                return _clearImageCommand ?? (_clearImageCommand = new DelegateCommand(() =>
                {
                    ChoseImg = null;
                    UploadImagePath = "";
                }));
            }
        }

        /// <summary>
        /// The camera result is marshaled to the UI thread because bitmaps and navigation need it.
        /// The stream is rewound before it is decoded. The effects page gets a copy rotated by the
        /// orientation angle, while ChoseImg keeps the unrotated bitmap. UploadImagePath is not set
        /// here.
        /// </summary>
        private void captureTask_Completed(object sender, PhotoResult e)
        {
            isTakingPhoto = false;
            CameraCaptureTask captureTask = sender as CameraCaptureTask;
            captureTask.Completed -= captureTask_Completed;
            if (e.TaskResult == TaskResult.OK)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Stream chosenPhoto = e.ChosenPhoto;
                    chosenPhoto.Position = 0L;
                    NavigationService.Navigate(new Uri("/View/PhotoEffectsView.xaml", UriKind.Relative), () =>
                    {
                        PhotoEffectsViewModel effectsVM = new PhotoEffectsViewModel(NavigationService);
                        BitmapImage bitmap = new BitmapImage() { CreateOptions = BitmapCreateOptions.None };
                        bitmap.SetSource(chosenPhoto);
                        WriteableBitmap writeableBitmap = new WriteableBitmap(bitmap);
                        // FileHelper.GetAngle reads the photo stream and file name. A positive
                        // angle means the image is rotated before it is edited.
                        int angle = CyneRel.Common.FileHelper.GetAngle(chosenPhoto, e.OriginalFileName);
                        if (angle > 0)
                        {
                            writeableBitmap = writeableBitmap.Rotate(angle);
                        }
                        effectsVM.SelectedImage = writeableBitmap;
                        effectsVM.ImageFileName = e.OriginalFileName;
                        if (null == ChoseImg)
                        {
                            ChoseImg = new BitmapImage();
                        }
                        ChoseImg = bitmap;
                        return effectsVM;
                    });
                });
            }
        }

        /// <summary>
        /// Same as the camera handler, except that no rotation is applied before the effects page.
        /// </summary>
        private void OnChoosePhotoTaskCompleted(object sender, PhotoResult e)
        {
            isTakingPhoto = false;
            PhotoChooserTask chooserTask = sender as PhotoChooserTask;
            chooserTask.Completed -= OnChoosePhotoTaskCompleted;
            if (TaskResult.OK == e.TaskResult)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    NavigationService.Navigate(new Uri("/View/PhotoEffectsView.xaml", UriKind.Relative), () =>
                    {
                        PhotoEffectsViewModel effectsVM = new PhotoEffectsViewModel(NavigationService);
                        BitmapImage bitmap = new BitmapImage() { CreateOptions = BitmapCreateOptions.None };
                        bitmap.SetSource(e.ChosenPhoto);
                        effectsVM.SelectedImage = new WriteableBitmap(bitmap);
                        effectsVM.ImageFileName = e.OriginalFileName;
                        if (null == ChoseImg)
                        {
                            ChoseImg = new BitmapImage();
                        }
                        ChoseImg = bitmap;
                        return effectsVM;
                    });
                });
            }
        }

        /// <summary>
        /// Set outside this class to cancel an address lookup in progress. RequestPOI resets it
        /// before each request and checks it when the reply arrives.
        /// </summary>
        public bool RequestBreak
        {
            get { return _requestBreak; }
            set { _requestBreak = value; }
        }

        /// <summary>
        /// Keeps exactly one location tag in Status. An empty Status becomes the tag. Otherwise the
        /// tag for the previous address is replaced, or the new tag is appended. Example: Status
        /// "hi" with no previous address and value "Park" makes Status "hi" plus the tag for Park,
        /// and a later value "Lake" replaces that tag. Empty values change only the stored address.
        /// </summary>
        public string Address
        {
            get { return _address; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    string locationText = TalnenexLanguages.ShareLocation + "#" + value + "#";
                    if (string.IsNullOrEmpty(Status))
                    {
                        Status = locationText;
                    }
                    else
                    {
                        // With no previous address, the new value is used to look for an old tag.
                        // This makes the call a no-op when the same tag is already in the text.
                        string oldAddress = string.IsNullOrEmpty(_address) ? value : _address;
                        string oldLocationText = TalnenexLanguages.ShareLocation + "#" + oldAddress + "#";
                        if (Status.Contains(oldLocationText))
                        {
                            Status = Status.Replace(oldLocationText, locationText);
                        }
                        else
                        {
                            Status += locationText;
                        }
                    }
                }
                _address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        /// <summary>
        /// Opens POI selection near the current coordinates. The chosen POI is expected to come
        /// back through SelectPOI.
        /// </summary>
        public DelegateCommand SelectPOICommand
        {
            get
            {
                return _selectPOICommand ?? (_selectPOICommand = new DelegateCommand(() =>
                {
                    NavigationService.Navigate(new Uri("/View/POISelectView.xaml", UriKind.Relative), () =>
                    {
                        POISelectViewModel poiVM = new POISelectViewModel(NavigationService);
                        poiVM.ShowPOIs(latitude, longitude);
                        return poiVM;
                    });
                }));
            }
        }

        public BitmapImage ChoseImg
        {
            get { return _closeImg; }
            set
            {
                _closeImg = value;
                RaisePropertyChanged("ChoseImg");
            }
        }

        /// <summary>
        /// Writes the available EXIF pair into the picture before an image upload. In send-only
        /// mode it sends directly and waits for NetCallback. Otherwise it goes back, queues the
        /// request, resets the page and deletes the draft it came from.
        /// </summary>
        private void SendWeibo(ServiceType type, CmdBase data, string preFix)
        {
            if (type == ServiceType.UploadPicLocation && !string.IsNullOrEmpty(b_longitude) && !string.IsNullOrEmpty(b_latitude) && data is UploadPic)
            {
                ExifHelper.WriteGPS((data as UploadPic)._picPath, b_latitude, b_longitude);
            }

            // Direct path used after ShareImage. IsBusy stays true until NetCallback clears it.
            if (IsSendWeiboOnly)
            {
                IsBusy = true;
                RequestData requestData = new RequestData();
                requestData.RequestDataType = DataType.LocalOnly;
                requestData.RequestType = type;
                requestData.RequestArg = data;
                requestData.CallBack = (returnType, success, response, state) =>
                {
                    NetCallback(returnType, success, response, state);
                };
                VerifyRequestService.Request(requestData);
                return;
            }

            try
            {
                // Going back can throw. The exception is only logged, so queueing still happens.
                NavigationService.GoBack();
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
                Logger.Warn(ex.StackTrace);
            }

            if (SendingQueueId != -1)
            {
                RequestQueue.InserNetRequest(type, data, preFix, SendingQueueId, false);
            }
            else
            {
                RequestQueue.InserNetRequest(type, data, preFix, -1, false);
            }

            GlobalSending.Instance.IsNewWeibo = true;
            // ResetProperty does not touch DraftQueueId, so the check below still sees the id of
            // the draft that was just sent.
            ResetProperty();
            if (DraftQueueId != "")
            {
                ViewModelLocator.Instance.SendingQueueVM.DeleteDraft(DraftQueueId);
            }
            // Counts queued sends for global progress. SendedCount is kept elsewhere.
            GlobalSending.Instance.TotalCount += 1;
            Logger.Info("Action:SendWeibo into Queue---TotalCount:" + GlobalSending.Instance.TotalCount.ToString() + ",SendedCount:" + GlobalSending.Instance.SendedCount.ToString());
        }

        /// <summary>
        /// Finds the first URL in the pasted text longer than 18 characters and asks the service
        /// for its short form. It replaces it in Status on the UI thread, then tells the view to
        /// move the caret to the end. Replacing a long URL with a shorter one makes the text
        /// shrink, so the Status setter does not start another conversion.
        /// </summary>
        void ConvertUrlToShort(string text)
        {
            RefreshLoadingTitle = "";
            IsBusy = true;

            string[] temUrls = null;
            MatchCollection urlM = ParseTextHelper.GetUrlMatches(text);
            if (urlM.Count > 0)
            {
                // At most one URL is sent per call. Later long URLs in the same paste are not
                // converted.
                temUrls = new string[1];
                for (int i = 0; i < urlM.Count; i++)
                {
                    string tem = urlM[i].Value;
                    if (tem.Length > shortUrlMaxLenght)
                    {
                        temUrls[0] = tem;
                        break;
                    }
                }
            }

            NetEngine netRequest = new NetEngine();
            netRequest.insideCallBack = (type, isSucess, response, state) =>
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (isSucess)
                            {
                                List<LToSUrl> urlNew = response as List<LToSUrl>;
                                if (null != urlNew && urlNew.Count > 0 && null != temUrls)
                                {
                                    for (int i = 0; i < temUrls.Length; i++)
                                    {
                                        // Indexes urlNew by the position in temUrls, so results
                                        // are expected in the order the URLs were sent.
                                        Status = this.Status.Replace(urlNew[i].Url_long, urlNew[i].Url_short);
                                        Messenger.Default.Send(Status.Length, "SendWeiboTextSelection");
                                    }
                                }
                            }
                            RefreshLoadingTitle = TalnenexLanguages.SendingTalnenex;
                            IsBusy = false;
                        });
                };

            if (temUrls != null && temUrls.Length > 0)
            {
                UrlConvert uc = new UrlConvert()
                {
                    longUrls = temUrls
                };

                netRequest.NetRequest(ServiceType.UrlShorten, uc, DataType.LocalOnly, null);
            }
            
        }

        /// <summary>
        /// Handles the reply to a direct send-only request. On success it shows a toast and, after
        /// 2 seconds, goes back or quits if there is no back entry. For error code "005" in
        /// send-only mode it warns for 4 seconds, queues the post and quits after 4 seconds. Every
        /// other failure goes to ErrorHandler.
        /// </summary>
        void NetCallback(ServiceType type, bool isSucess, object response, ResState state)
        {
            if (IsSendWeiboOnly)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                });
            }

            if (isSucess)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (IsSendWeiboOnly)
                    {
                        ToastPrompt.Show(TalnenexLanguages.SendTalnenexSuccess);
                        // The timer stops itself on the first tick, so navigation runs once.
                        DispatcherTimer dt = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(2) };
                        dt.Tick += new EventHandler((e1, e2) =>
                        {
                            dt.Stop();
                            if (this.NavigationService.CanGoBack)
                            {
                                this.NavigationService.GoBack();
                            }
                            else
                            {
                                App.Quit();
                            }
                        });
                        dt.Start();
                    }
                });
            }
            else
            {
                ErrorRes error = response as ErrorRes;
                if (null != error && "005" == error.ErrCode)
                {
                    if (IsSendWeiboOnly)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt tp = new ToastPrompt()
                            {
                                Message = TalnenexLanguages.QuickSendFailAlert,
                                MillisecondsUntilHidden = 4000
                            };
                            tp.Show();
                        });
                        // Queued before the quit timer starts, so the post is saved before the app
                        // closes.
                        SaveIntoSendingQueue();

                        //quit weibo.
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                       {
                           DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4) };
                           timer.Tick += new EventHandler((sender, obj) =>
                           {
                               App.Quit();
                           });
                           timer.Start();
                       });
                    }
                }
                else
                    ErrorHandler.DisplayError(response, type);
            }
        }
#region tombstoning

        /// <summary>
        /// Fills the page from a stored request of any supported kind, setting the compose type,
        /// text, coordinates and image path. It reloads the preview from isolated storage and marks
        /// the location as attached when both coordinates exist. Stored coordinates start an
        /// address lookup that keeps the tag already in the text.
        /// </summary>
        void RestoreStatus(CmdBase p)
        {
            if (p is UploadMessage)
            {
                this.CurrentType = SendWeiboType.NewWeibo;
                UploadMessage textStatus = p as UploadMessage;
                this.Status = textStatus._status;
                this.latitude = textStatus._lat;
                this.longitude = textStatus._long;
                if (!string.IsNullOrEmpty(latitude) || !string.IsNullOrEmpty(longitude))
                {
                    // Tells GetCurrentPOIInfo to keep the address already written into the
                    // restored text instead of overwriting it with a fresh lookup.
                    isOldGeo = true;
                    RequestPOI();
                }
            }
            else if (p is UploadPic)
            {
                this.CurrentType = SendWeiboType.NewWeibo;
                UploadPic pic = p as UploadPic;
                this.Status = pic._messageText;
                this.latitude = pic._lat;
                this.longitude = pic._long;
                this.UploadImagePath = pic._picPath;

                if (!string.IsNullOrEmpty(latitude) || !string.IsNullOrEmpty(longitude))
                {
                    isOldGeo = true;
                    RequestPOI();
                }
            }
            else if (p is cmdSendTalnenex)
            {
                this.CurrentType = SendWeiboType.NewWeibo;
                cmdSendTalnenex pic = p as cmdSendTalnenex;
                this.Status = pic._content;
                this.latitude = pic._lat;
                this.longitude = pic._long;
                this.UploadImagePath = pic._filePath;

                if (!string.IsNullOrEmpty(latitude) || !string.IsNullOrEmpty(longitude))
                {
                    isOldGeo = true;
                    RequestPOI();
                }
            }
            else if (p is RepostMessage)
            {
                RepostMessage rm = p as RepostMessage;
                // Only the id of the existing RetweetStatus is updated, so a RetweetStatus object
                // must already exist.
                this.RetweetStatus.Id = rm._blogID;
                if (rm._isComment == "0")
                {
                    this.IsComment = false;
                    this.IsCommentToOriginUser = false;
                    this.CurrentType = SendWeiboType.Retweet;
                }
                else if (rm._isComment == "1")
                {
                    this.IsComment = true;
                    this.IsCommentToOriginUser = false;
                    this.CurrentType = SendWeiboType.Retweet;
                }
                else if (rm._isComment == "2")
                {
                    this.IsComment = false;
                    this.IsCommentToOriginUser = true;
                    this.CurrentType = SendWeiboType.RetweetRetweet;
                }
                else if (rm._isComment == "3")
                {
                    this.IsComment = true;
                    this.IsCommentToOriginUser = true;
                    this.CurrentType = SendWeiboType.RetweetRetweet;
                }
                this.Status = rm._messageText;
            }
            else if (p is cmdRepost)
            {
                cmdRepost cr = p as cmdRepost;
                this.RetweetStatus.Id = cr._id;
                if (cr._cmt == "0")
                {
                    this.IsComment = false;
                    this.IsCommentToOriginUser = false;
                    this.CurrentType = SendWeiboType.Retweet;
                }
                else if (cr._cmt == "1")
                {
                    this.IsComment = true;
                    this.IsCommentToOriginUser = false;
                    this.CurrentType = SendWeiboType.Retweet;
                }
                else if (cr._cmt == "2")
                {
                    this.IsComment = false;
                    this.IsCommentToOriginUser = true;
                    this.CurrentType = SendWeiboType.RetweetRetweet;
                }
                else if (cr._cmt == "3")
                {
                    this.IsComment = true;
                    this.IsCommentToOriginUser = true;
                    this.CurrentType = SendWeiboType.RetweetRetweet;
                }
                this.Status = cr._content;
            }
            else if (p is Reply_Comment)
            {
                Reply_Comment cmt = p as Reply_Comment;
                this.BlogId = cmt._blogID;
                this.CommentID = cmt._cid;
                this.Status = cmt._commentText;
                this.CurrentType = SendWeiboType.Comment;
                // Only comments with "also repost" are told apart. Text that contains the reply
                // prefix becomes a ReplyComment, and the quote fields are cleared because the
                // stored text already holds the quote.
                if (cmt._ifRepost)
                {
                    this.IsRetweet = true;
                    if (cmt._commentText.Contains(TalnenexLanguages.Reply + "@"))
                    {
                        this.CurrentType = SendWeiboType.ReplyComment;
                        this.CommentForReplyCommentText = "";
                    }
                    else
                    {
                        this.CurrentType = SendWeiboType.Comment;
                        this.CommentStatusText = "";
                    }
                }
            }
            // Called directly so the count matches the restored text even where the Status
            // assignment is followed by a type change.
            CalculateRemainCount();

            if (!string.IsNullOrEmpty(UploadImagePath))
            {
                BitmapImage bi = new BitmapImage();
                // The path is relative to the app's isolated storage. A missing file throws out of
                // this method.
                using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                using (IsolatedStorageFileStream fs = myIsolatedStorage.OpenFile(UploadImagePath, FileMode.Open, FileAccess.Read))
                    bi.SetSource(fs);
                ChoseImg = bi;
            }

            if (!string.IsNullOrEmpty(latitude) && !string.IsNullOrEmpty(longitude))
            {
                HasLocation = true;
            }
        }
#endregion

        #region gotoSendWeiboView

        /// <summary>
        /// Returns the page to an empty new post: text, image, flags, coordinates and POI are
        /// cleared, and both location services are stopped. DraftQueueId and CurrentType are left
        /// as they are.
        /// </summary>
        public void ResetProperty()
        {
            UploadImagePath = "";
            if (null != ChoseImg)
                ChoseImg = null;
            Status = "";
            IsRetweet = false;
            IsComment = false;
            IsCommentToOriginUser = false;
            IsCommentToOriginVisible = false;
            CommentID = "";
            longitude = "";
            latitude = "";
            b_latitude = "";
            b_longitude = "";
            IsGif = false;
            HasLocation = false;
            SendingQueueId = -1;
            // Set after Status is cleared. An empty address does not change the text.
            Address = "";
            SelectPOI = null;

            if (null != locationService)
            {
                locationService.Stop();
            }
            if (null != backgroundlocationService)
            {
                backgroundlocationService.Stop();
            }
        }
        #endregion



        #region add location
        /// <summary>
        /// Set by RestoreStatus and cleared by the next GetCurrentPOIInfo call. Only one restored
        /// lookup uses it.
        /// </summary>
        private bool isOldGeo = false;
        /// <summary>
        /// For a restored post, the address already in the text is kept. The first lookup result is
        /// used when its tag is present. Otherwise the text between the share-location marker and
        /// the next "#" is taken. DefaultGeo always ends up as the first result. For a fresh
        /// lookup, the first result's address is written as the tag.
        /// </summary>
        private void GetCurrentPOIInfo(GEOAddressList geoList)
        {
            if (isOldGeo)
            {
                DefaultGeo = null;

                if (Status.Contains(TalnenexLanguages.ShareLocation + "#" + geoList.Geos[0].Address + "#"))
                {
                    DefaultGeo = geoList.Geos[0];
                    Address = geoList.Geos[0].Address;
                }

                if (null == DefaultGeo)
                {
                    // Example: Status "lunch " + marker + "#Cafe#". The index moves past marker +
                    // "#", the next "#" is 4 characters further on, and "Cafe" is taken as the
                    // address.
                    int i = Status.IndexOf(TalnenexLanguages.ShareLocation + "#");
                    if (-1 != i)
                    {
                        i += (TalnenexLanguages.ShareLocation + "#").Length;
                        int j = Status.IndexOf("#", i) - i;
                        if (j >= 0)
                            Address = Status.Substring(i, j);
                    }
                }
                DefaultGeo = geoList.Geos[0];
                isOldGeo = false;
            }
            else
            {
                DefaultGeo = geoList.Geos[0];
                Address = DefaultGeo.Address;
            }
        }

        /// <summary>
        /// Takes a silent fix after the access setting is checked, without prompting. It fills only
        /// the EXIF pair, so the post shows no location. Errors are ignored.
        /// </summary>
        public void GetLocationInBackground()
        {
            if (!SettingHelper.IsAllowAccessLocation())
            {
                return;
            }

            if (null == backgroundlocationService)
            {
                backgroundlocationService = new LocationService();
            }

            backgroundlocationService.Start((lat, longit) =>
             {
                 b_latitude = lat;
                 b_longitude = longit;
             },
              () =>
              {
              });
        }
        #endregion

        #region ShareImage

        /// <summary>
        /// Loads a media-library picture by token and keeps the decoded bitmap as the preview. It
        /// writes a reduced-quality copy, rotated first when GetAngle returns a positive angle,
        /// whose path comes back through the out parameter. The page then switches to send-only
        /// mode. Failures are only logged.
        /// </summary>
        public void ShareImage(string pictureToken)
        {
            try
            {
                using (MediaLibrary library = new MediaLibrary())
                {
                    using (Picture picture = library.GetPictureFromToken(pictureToken))
                    {
                        BitmapImage bm = new BitmapImage();
                        bm.SetSource(picture.GetImage());

                        string uploadPath = "";
                        // GetImage is called again for each use, so every step reads its own
                        // stream.
                        int angle = CyneRel.Common.FileHelper.GetAngle(picture.GetImage(), pictureToken);
                        if (angle > 0d)
                        {
                            var imageStream = CyneRel.Common.FileHelper.RotateStream(picture.GetImage(), angle);
                            TalbeVo.WeiboTool.ReduceQuality(imageStream, pictureToken, out uploadPath);
                        }
                        else
                        {
                            TalbeVo.WeiboTool.ReduceQuality(picture.GetImage(), pictureToken, out uploadPath);
                        }

                        UploadImagePath = uploadPath;
                        ChoseImg = bm;
                        this.IsSendWeiboOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }

        }
        #endregion
    }
}
