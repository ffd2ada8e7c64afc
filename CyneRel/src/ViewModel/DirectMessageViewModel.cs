/*
 * Drives a one-to-one direct-message conversation page. It keeps the Messages collection, sends
 * text, location, voice and picture messages, plays voice messages and records new ones. Loading
 * goes through MessageListAdapter: setting IsPageLoaded to true starts LoadDMFirsttime, which
 * fills the list from the adapter's cache and then asks for newer messages. The refresh and
 * load-more commands reuse LoadDirectMessage, and MessageCallBack receives the adapter's results.
 * The isRequesting and isCacheLoaded flags keep a new load from starting while one is pending or
 * before the cache is in. Work runs on pool threads, UI changes are queued to the dispatcher, and
 * the view hears about scrolling, recording and playback through Messenger tokens.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.BackgroundAudio;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.UserData;
using Microsoft.Phone;
using Microsoft.Xna.Framework.Media;
using Newtonsoft.Json;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Helper;
using CyneRel.Model;
using CyneRel.Recorder;
using CyneRel.DataBase;
using CyneRel.Service;
using CyneRel.UIAdapter;
using Utils;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    public class DirectMessageViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the constructor over Messages, so the adapter adds and removes items in the
        /// same collection the view binds to, and it reports results through MessageCallBack.
        /// </summary>
        public MessageListAdapter messageAdapter;
        /// <summary>
        /// Gap, in minutes, that starts a new time group in GroupByCreatedTime, because
        /// ConvertDatetimeStringToDouble turns timestamps into minutes.
        /// </summary>
        readonly double groupInterval = 10;
        /// <summary>
        /// Upper limit used by SendCommand: text whose rounded-up StringHelper length exceeds this
        /// is rejected.
        /// </summary>
        private const int totalMessageCount = 300;

        private string _refreshLoadingTitle =  Languages.TalnenexLanguages.loading;
        private string _ElapsedTime;

        public DirectMessageViewModel(INavigationService nav)
            : base(nav)
        {
            // Messages must exist before the adapter is built, since the adapter is handed this
            // collection.
            Messages = new ObservableCollection<MessageItem>();
            messageAdapter = new MessageListAdapter(Messages, null, MessageCallBack);
            // Restores the selected user saved by IsBeingDeactivated; a null result is ignored by
            // the SelectUser setter.
            IsBeingActivated();
        }

        public string ElapsedTime
        {
            get { return _ElapsedTime; }
            set
            {
                _ElapsedTime = value;
                // The recording timer in StartRecord sets this to text such as 05"/60".
                RaisePropertyChanged(() => ElapsedTime);
            }
        }

        /// <summary>
        /// The message whose voice record was last started; PlayRecordCommand, DownloadRecordOnline
        /// and StartRecord use it to turn off the playing and downloading flags of the previous
        /// message.
        /// </summary>
        public MessageItem PlayingMsg { get; set; }

        private RecorderWrapper _recordWrapper;

        public RecorderWrapper RecordWrapper
        {
            get
            {
                // Created on first use and then reused for every recording.
                return _recordWrapper ?? (_recordWrapper = new RecorderWrapper());
            }
        }

        private bool _isPageLoaded;
        public bool IsPageLoaded
        {
            get { return _isPageLoaded; }
            // Raises no change notification; its only effect is starting the first load when set
            // to true, and Back sets it to false so the next true reloads.
            set
            {
                _isPageLoaded = value;
                if (value == true)
                {
                    LoadDMFirsttime();
                }
            }
        }

        private string _RecordStateTitle;

        public string RecordStateTitle
        {
            get { return _RecordStateTitle; }
            set
            {
                _RecordStateTitle = value;
                RaisePropertyChanged(() => RecordStateTitle);
            }
        }

        private string _sendTxt;
        public string SendTxt
        {
            get { return _sendTxt; }
            set
            {
                _sendTxt = value;
                RaisePropertyChanged(() => SendTxt);

            }
        }

        private bool _isTalking;

        public bool IsTalking
        {
            get { return _isTalking; }
            set
            {
                // Besides updating the state and button texts, the new value is broadcast under
                // the "IsTalking" token for the view.
                _isTalking = value;
                if (_isTalking)
                {
                    RecordStateTitle = Languages.TalnenexLanguages.PleaseTalk;
                    RecordButtonContent = Languages.TalnenexLanguages.ReleaseAndSend;
                }
                else
                {
                    RecordStateTitle = Languages.TalnenexLanguages.StopRecord;
                    RecordButtonContent = Languages.TalnenexLanguages.PressAndTalk;
                }
                Messenger.Default.Send(_isTalking, "IsTalking");
                RaisePropertyChanged(() => IsTalking);
            }
        }

        private bool _isReadyTalking;
        public bool IsReadyTalking
        {
            get { return _isReadyTalking; }
            set
            {
                // Set to true by ChangeToRecordCommand and back to false by Back.
                _isReadyTalking = value;
                RaisePropertyChanged(() => IsReadyTalking);
            }
        }

 

        public string RefreshLoadingTitle
        {
            get { return _refreshLoadingTitle; }
            private set
            {
                _refreshLoadingTitle = value;
               RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        public Visibility IsHasDm
        {
            // Computed, so it is never raised on its own; OnCacheFilled, MessageCallBack and
            // SendData raise it after the list changes.
            get
            {
                // Visible only when the page has loaded and the list is empty, which shows the
                // empty-conversation state.
                return IsPageLoaded && Messages.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private bool _isMore = false;
        public bool IsMore
        {
            get { return _isMore; }
            private set
            {
                _isMore = value;
                RaisePropertyChanged("IsMore");
            }
        }

        private string _loadMoreTitle;

        public string LoadMoreTitle
        {
            get { return _loadMoreTitle; }
            private set
            {
                _loadMoreTitle = value;
                RaisePropertyChanged("LoadMoreTitle");
            }
        }

        /// <summary>
        /// Empty while no user is selected; otherwise the upper-cased localized format string is
        /// filled with the user's screen name, and the SelectUser setter raises this property too.
        /// </summary>
        public string Title{
            get{
                return SelectUser == null ? "" : string.Format(Languages.TalnenexLanguages.DirectMessageTitle.ToUpper(),SelectUser.ScreenName);
            }
        }

        private bool _isBusy = false;
        public bool IsBusy
        {
            // The setter acts only on a real change, and LoadMoreTitle follows it: the loading
            // text while busy, the "more" text when idle.
            get { return _isBusy; }
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    if (_isBusy)
                    {
                        LoadMoreTitle = Languages.TalnenexLanguages.loading;
                    }
                    else
                    {
                        LoadMoreTitle = Languages.TalnenexLanguages.More;
                    }
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        public Uri MyProfileImage
        {
            // In the no-image reading mode a bundled default picture is returned instead of the
            // current user's online profile image.
            get
            {
                if ((ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage))
                {
                    return new Uri("/CyneRel;component/Skins/Image/Light/SmallDefaultProfile.png", UriKind.Relative);
                }
                else
                {
                    return new Uri(UserAccount.CurrentUser.User.ProfileImageUrl, UriKind.Absolute);
                }
            }
        }

        public Uri SelectUserProfileImage
        {
            // Same rule as MyProfileImage, applied to the selected user's image; this needs
            // SelectUser to be set when images are shown.
            get
            {
                if ((ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage))
                {
                    return new Uri("/CyneRel;component/Skins/Image/Light/SmallDefaultProfile.png", UriKind.Relative);
                }
                else
                {
                    return new Uri(SelectUser.ProfileImageUrl, UriKind.Absolute);
                }
            }
        }
        private JUser _selectUser;

        public JUser SelectUser
        {
            get { return _selectUser; }
            // Null is ignored, so the old user and list stay when nothing is restored; a new user
            // resets the adapter's list to that user's id and refreshes Title.
            set
            {
                if (value != null)
                {
                    _selectUser = value;
                    messageAdapter.ResetList(_selectUser.Id);
                    RaisePropertyChanged(() => SelectUser);
                    RaisePropertyChanged(() => Title);
                }
            }
        }
        public string SelectAtUser { get; set; }

        public ObservableCollection<MessageItem> Messages { get; private set; }

        #region Commands
        #region ResendCommand
        private DelegateCommand<MessageItem> _resendCommand;
        public DelegateCommand<MessageItem> ResendCommand
        {
            get
            {
                // Only items that carry an outgoing MsgToSend whose upload state is FAILED are
                // resent, and the same item is given to the adapter again, not a copy.
                return _resendCommand ?? (_resendCommand = new DelegateCommand<MessageItem>((p) =>
                {
                    if (p.MsgToSend != null && p.MsgToSend.UpState == NetDefine.UploadState.FAILED)
                        messageAdapter.NewMessage(p);
                }
                ));
            }
        }
        #endregion

        #region ViewBigImgCommand
        private DelegateCommand<MessageItem> _viewBigImgCommand;
        public DelegateCommand<MessageItem> ViewBigImgCommand
        {
            get
            {
                return _viewBigImgCommand ?? (_viewBigImgCommand = new DelegateCommand<MessageItem>((p) =>
                {
                    // The page's view model is supplied by a factory so the big-image view gets
                    // the tapped message.
                    NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative)
                            , () => new BigImageViewModel(NavigationService)
                            {
                                SelectMessage = p
                            });
                }
                ));
            }
        }
        #endregion

        #region MetionCommand
        private DelegateCommand _metionCommand;
        public DelegateCommand MetionCommand
        {
            get
            {
                return _metionCommand ?? (_metionCommand = new DelegateCommand(() =>
                {
                    // Passes this view model and the source view type, so the contact search page
                    // knows it was opened from the direct-message view.
                    NavigationService.Navigate(new Uri("/View/SearchContactView.xaml", UriKind.Relative)
                                , () => new SearchContactViewModel(NavigationService)
                                {
                                    DirectMessageVM = this,
                                    FromViewTp = FromViewType.DirectMessageView,
                                }
                                );
                }
                ));
            }
        }
        #endregion

        #region SendCommand
        private DelegateCommand _SendCommand;
        public DelegateCommand SendCommand
        {
            get
            {
                return _SendCommand ?? (_SendCommand = new DelegateCommand(() =>
                {
                    // Checked before the empty check: the StringHelper length is rounded up and
                    // compared with 300, so a length of 300.5 gives 300 - 301 = -1 and a toast
                    // rejects the text.
                    if (totalMessageCount - Convert.ToInt32(Math.Ceiling(StringHelper.GetStringLength(SendTxt))) < 0)
                    {
                        ToastPrompt.Show(Languages.TalnenexLanguages.RetweetReasonOutOfLimit);
                        return;
                    }
                    if (string.IsNullOrEmpty(SendTxt))
                    {
                        // The message box call is wrapped so a failure in showing it does not
                        // escape the command.
                        try
                        {
                            MessageBox.Show(Languages.TalnenexLanguages.NullContentTip);
                        }
                        catch { }
                        return;
                    }
                    SendDirectMsg(SendTxt);
                    // The box is cleared only after the text has been handed to SendDirectMsg.
                    SendTxt = "";
                }
                ));
            }
        }
        #endregion

        #region Take Photo

        private bool isTakingPhoto;
        private DelegateCommand _takePhotoCommand;
        public DelegateCommand TakePhotoCommand
        {
            get
            {
                return _takePhotoCommand ?? (_takePhotoCommand = new DelegateCommand(() =>
                {
                    // The chooser opens only while isTakingPhoto is false; the completion handler
                    // sets it back to false.
                    if (isTakingPhoto == false)
                    {
                        try
                        {
                            PhotoChooserTask task = new PhotoChooserTask();
                            // The handler is attached before Show and removed again in
                            // OnChoosePhotoTaskCompleted, so each chooser instance reports once.
                            task.Completed += OnChoosePhotoTaskCompleted;
                            task.ShowCamera = true;
                            task.Show();
                        }
                        catch (Exception exception)
                        {
                            Logger.Fatal(exception.Message);
                        }
                    }
                }
                ));
            }
        }

        void OnChoosePhotoTaskCompleted(object sender, PhotoResult e)
        {
            // Runs for every result, including cancel, so the flag and handler are reset even when
            // no photo was chosen.
            isTakingPhoto = false;
            var proTask = sender as PhotoChooserTask;
            proTask.Completed -= OnChoosePhotoTaskCompleted;
            if (TaskResult.OK == e.TaskResult)
            {
                // Navigation is queued to the dispatcher; the chosen JPEG is decoded there and
                // passed with its file name to the effects page, together with this view model and
                // the chat-image flag.
                Deployment.Current.Dispatcher.BeginInvoke(delegate()
                {
                    NavigationService.Navigate(new Uri("/View/PhotoEffectsView.xaml", UriKind.Relative)
                        , () => new PhotoEffectsViewModel(NavigationService)
                        {
                            DirectMessageVM = this,
                            SelectedImage = PictureDecoder.DecodeJpeg(e.ChosenPhoto),
                            ImageFileName = e.OriginalFileName,
                            IsChatImage = true,
                        });
                });
            }
        }

        #endregion Take Photo

        #region PlayRecordCommand

        private DelegateCommand<MessageItem> _PlayRecordCommand;
        public DelegateCommand<MessageItem> PlayRecordCommand
        {
            get
            {
                return _PlayRecordCommand ?? (_PlayRecordCommand = new DelegateCommand<MessageItem>((p) =>
                {
                    try
                    {
                        // Items without a voice record are ignored.
                        if (p.IsHasRecord)
                        {
                            // An own voice message that has an outgoing MsgToSend cannot play
                            // until its upload state is SUCCESS.
                            if (p.MsgToSend != null &&
                                p.MsgToSend.UpState != NetDefine.UploadState.SUCCESS)
                            {
                                return;
                            }
                            // Tapping a different message clears the previous one's downloading
                            // indicator first.
                            if (PlayingMsg != null && PlayingMsg != p && PlayingMsg.IsDownloading)
                            {
                                PlayingMsg.IsDownloading = false;
                            }
                            var localpath = AttachDLoader.IfExist(p.AttachFid);
                            if (!string.IsNullOrEmpty(localpath)) //如果已下载，需要把原来的下载标志关掉
                            {
                                // When the tapped record is already stored locally, no download is
                                // needed, so any downloading flag still set in the list is
                                // cleared.
                                var comMsg = Messages.FirstOrDefault(x => x.IsDownloading == true);
                                if (comMsg != null)
                                {
                                    comMsg.IsDownloading = false;
                                }
                            }
                            // The spinner shows only when no local copy was found.
                            p.IsDownloading = string.IsNullOrEmpty(localpath);

                            // A second tap on the message that is playing stops it and returns; a
                            // tap on another message stops the current one and goes on to play the
                            // new one.
                            if (PlayingMsg != null && PlayingMsg.IsPlaying)//如果当前有录音正在播放，则停掉
                            {
                                PlayingMsg.IsPlaying = false;
                                Messenger.Default.Send(true, "StopPlay");
                                if (PlayingMsg == p)//正在播放停掉
                                    return;
                            }

                            PlayingMsg = p;
                            string audioPath = string.Empty;
                            // An own message plays straight from its local file path; a received
                            // one goes through DownloadRecordOnline, which sends "PlayRecord" once
                            // the file is ready.
                            if (p.MsgToSend != null)
                            {
                                audioPath = p.MsgToSend.filePath;
                                p.IsPlaying = true;
                                Messenger.Default.Send(audioPath, "PlayRecord");
                            }
                            else
                            {
                                DownloadRecordOnline(p);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while starting playback is logged and not rethrown.
                        Utils.Logger.Fatal("exception when play msgsound,message:" + ex.Message);
                    }
                }
            ));
            }
        }

        private AttachDLoader.AttachTask currentTask;
        /// <summary>
        /// Keeps at most one voice download in this view model: the previous task is aborted before
        /// a new one is started.
        /// </summary>
        private void DownloadRecordOnline(MessageItem msg)
        {
            var fid = msg.AttachFid;
            if (!msg.IsHasRecord)
                return;
            if (currentTask != null)
            {
                currentTask.Abort();
            }
            currentTask = new AttachDLoader.AttachTask()
            {
                type = DAttachType.AUIDO,
                Fid = fid,
                loadCompleted = (aid, obj, localPath) =>
                {
                    // The completion compares the id the loader returns with the fid captured
                    // here; on a match PlayingMsg switches from downloading to playing and its
                    // local path is sent for playback, otherwise PlayingMsg's flags are cleared.
                    if (fid.Equals(aid))
                    {
                        string path = localPath;
                        // PlayingMsg is read when the download completes, so it is whichever
                        // message was tapped last, not necessarily msg.
                        if (PlayingMsg != null)
                        {
                            PlayingMsg.IsDownloading = false;
                            PlayingMsg.IsPlaying = true;
                        }
                        Messenger.Default.Send(path, "PlayRecord");
                    }
                    else
                    {
                        if (PlayingMsg != null)
                        {
                            PlayingMsg.IsPlaying = false;
                            PlayingMsg.IsDownloading = false;
                        }
                    }
                },
                DloadProgress = (id, receivedSize, totalSize) =>
                {

                }
            };
            AttachDLoader.ExcuteAttachTask(currentTask);
        }

        #endregion

        #region ChangeToRecordCommand
        private DelegateCommand _changeToRecordCommand;
        public DelegateCommand ChangeToRecordCommand
        {
            get
            {
                return _changeToRecordCommand ?? (_changeToRecordCommand = new DelegateCommand(() =>
                {
                    // Switches the input area to voice mode; recording itself starts in
                    // StartRecord.
                    IsReadyTalking = true;
                }
                ));
            }
        }
        #endregion

        #region RefreshCommand
        private bool isCacheLoaded=false;
        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                {
                    // The load runs on a pool thread; LoadDirectMessage ignores the call while a
                    // request is pending or before the cache is loaded.
                    ThreadPool.QueueUserWorkItem((p)=>{
                        LoadDirectMessage(true);
                    });
                }
                ));
            }
        }
        #endregion
        #region ShareLocation

        private Service.LocationService locationService;
        private string longitude;
        private string latitude;

        /// <summary>
        /// Format string filled with latitude first and longitude second.
        /// </summary>
        private const string locationURL = "http://maps.google.com/maps?q={0},{1}";
        
        private DelegateCommand _shareLocation;
        public DelegateCommand ShareLocation
        {
            get
            {
                return _shareLocation = new DelegateCommand(() =>
                {
                    // Stops unless location access is allowed, asked through SettingHelper with
                    // the localized prompt.
                    if (!SettingHelper.IsAllowAccessLocation(Languages.TalnenexLanguages.UseLocation + " ?"))
                    {
                        return;
                    }
                    // The location service is created on first use and kept for later shares.
                    if (locationService == null)
                    {
                        locationService = new Service.LocationService();
                    }
                    IsBusy = true;
                    // On success the coordinates are kept in the fields and sent as a normal text
                    // message, the localized prefix followed by the map URL; both callbacks clear
                    // IsBusy.
                    locationService.Start((la, lo) =>
                    {
                        latitude = la;
                        longitude = lo;
                        var message = Languages.TalnenexLanguages.ShareLocation + string.Format(locationURL, latitude, longitude);
                        SendDirectMsg(message);
                        IsBusy = false;
                    },
                    () =>
                    {
                        IsBusy = false;
                    });
                }
                );
            }
        }

        #endregion

        #region LoadMoreCommand
        private DelegateCommand _loadMoreCommand;
        public DelegateCommand LoadMoreCommand
        {
            get
            {
                return _loadMoreCommand ?? (_loadMoreCommand = new DelegateCommand(() =>
                {
                    // Same gate as RefreshCommand, but loads older messages through LIST_DOWN.
                    ThreadPool.QueueUserWorkItem((p) =>
                        {
                            LoadDirectMessage(false);
                        });
                }
                ));
            }
        }
        #endregion

        #region DeleteDMCommand

        private DelegateCommand<MessageItem> _deleteDMCommand;
        public DelegateCommand<MessageItem> DeleteDMCommand
        {
            get
            {
                return _deleteDMCommand = new DelegateCommand<MessageItem>((p) =>
                    {
                        // Deletion needs an explicit OK; Cancel or closing the box leaves the
                        // message alone.
                        if (MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel) !=
                            MessageBoxResult.OK)
                        {
                            return;
                        }
                        messageAdapter.DeleteMessage(p);
                    });
            }
        }

        #endregion

        #region CopyDMCommand

        private DelegateCommand<MessageItem> _copyDMCommand;
        public DelegateCommand<MessageItem> CopyDMCommand
        {
            get
            {
                return _copyDMCommand = new DelegateCommand<MessageItem>(p =>
                {
                    try
                    {
                        // Null items and items without display text are ignored without a toast.
                        if (p == null || string.IsNullOrEmpty(p.DisplayContent))
                        {
                            return;
                        }
                        string str = p.DisplayContent;
                        Clipboard.SetText(str);
                        ToastPrompt.Show(Languages.TalnenexLanguages.CopySuccess);
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and then rethrown to the caller.
                        Logger.Fatal("set status copy exception:" + ex.Message);
                        throw;
                    }
                });
            }
        }

        #endregion CopyDMCommand


        #endregion Commands

        private string _RecordButtonContent = Languages.TalnenexLanguages.PressAndTalk;

        public string RecordButtonContent
        {
            get { return _RecordButtonContent; }
            set
            {
                _RecordButtonContent = value;
                RaisePropertyChanged(() => RecordButtonContent);
            }
        }

        private void LoadDMFirsttime()
        {
            // Runs only while no request is pending and the list is empty, so a reload happens
            // after Back has cleared it.
            if (!isRequesting && Messages.Count == 0)
            {
                isRequesting = true;
                IsBusy = true;
                ThreadPool.QueueUserWorkItem((p) =>
                    {
                        // The adapter first fills Messages from its cache; the callback then marks
                        // the cache loaded and clears isRequesting in that order, because
                        // LoadDirectMessage needs both before it will ask for newer messages with
                        // a refresh.
                        messageAdapter.FillListCache((NetDefine.ServiceType type, bool isSucceed) =>
                        {
                            isCacheLoaded = true;
                            isRequesting = false;
                            // Scrolling and IsMore are set only when the cache produced messages.
                            if (Messages.Count > 0)
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(OnCacheFilled);
                            }
                            LoadDirectMessage(true);
                        });
                    });
            }
        }
        void OnCacheFilled()
        {
            // Scrolls to the newest message at the bottom and enables load-more, then updates the
            // empty-state visibility.
            Messenger.Default.Send(true, "ScrollToBottom");
            IsMore = true;
            RaisePropertyChanged(() => IsHasDm);
        }

        private bool isRequesting = false;
        private void LoadDirectMessage(bool isRefresh)
        {
            // Both flags must allow it: no request pending and the cache already loaded; otherwise
            // the call does nothing.
            if (!isRequesting && isCacheLoaded)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        IsBusy = true;
                    });
                // Cleared again in MessageCallBack when the adapter answers.
                isRequesting = true;
                if (isRefresh)
                {
                    // A refresh asks the adapter for newer messages (LIST_UP); load-more first
                    // sends false under "ScrollToBottom" and then asks for older ones (LIST_DOWN).
                    messageAdapter.ListAction(ListAct.LIST_UP);
                }
                else
                {
                    Messenger.Default.Send(false, "ScrollToBottom");
                    messageAdapter.ListAction(ListAct.LIST_DOWN);
                }
            }
        }

        public override void IsBeingActivated()
        {
            // Reads the user stored under "DMSelectUser" by IsBeingDeactivated.
            SelectUser = Tombstoning.Load<JUser>("DMSelectUser",null);
        }

        public void Back()
        {
            // Navigates back first, then resets this instance's state so the next visit starts
            // with an empty list and loads its cache again.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            // Stops any voice download still running for this page.
            if (currentTask != null)
            {
                currentTask.Abort();
            }
            IsMore = false;
            Messages.Clear();
            SendTxt = "";
            IsReadyTalking = false;
            // Setting false here does not trigger a load; only a later true does.
            IsPageLoaded = false;
            isRequesting = false;
            isCacheLoaded = false;
        }

        /// <summary>
        /// One-second timer that drives ElapsedTime while recording; it is created in StartRecord
        /// and disposed and set to null in StopRecord.
        /// </summary>
        System.Threading.Timer tm;
        int elapsedSeconds = 0;
        DateTime startTime;

        public void StartRecord()
        {
            try
            {
                // Background audio is paused before recording; if reading its state throws, the
                // player is closed.
                if (BackgroundAudioPlayer.Instance.PlayerState == Microsoft.Phone.BackgroundAudio.PlayState.Playing)
                {
                    BackgroundAudioPlayer.Instance.Pause();
                }
            }
            catch
            {
                BackgroundAudioPlayer.Instance.Close();
            }

            elapsedSeconds = 0;
            ElapsedTime = string.Format("00\"/60\"");
            // A timer is created only when none is running, so repeated starts do not stack
            // timers.
            if (tm == null)
                tm = new System.Threading.Timer((obj) =>
                {
                    // The first tick fires at once (due time 0), so the counter shows 01 right
                    // away; the string gets a leading zero below 10, and at 61 ticks, about 60
                    // seconds, recording stops on its own.
                    elapsedSeconds++;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        var se = elapsedSeconds < 10 ? "0" + elapsedSeconds : elapsedSeconds + "";
                        ElapsedTime = string.Format("{0}\"/60\"", se);

                        if (elapsedSeconds == 61)
                        {
                            StopRecord();
                        }
                    });

                }, null, 0, 1000);
            try
            {
                // Music playing through the XNA MediaPlayer is paused too; failures are only
                // logged as warnings.
                if (MediaPlayer.State == MediaState.Playing)
                {
                    MediaPlayer.Pause();
                }
            }
            catch (Exception exception)
            {
                Logger.Warn(exception.Message);
            }
            // Start time used by StopRecord to reject recordings shorter than one second.
            startTime = DateTime.Now;
            IsTalking = true;
            // Any voice message that is playing or downloading is marked stopped, and "StopPlay"
            // is sent before the recorder starts.
            if (PlayingMsg != null && PlayingMsg.IsPlaying)
            {
                PlayingMsg.IsPlaying = false;
            }
            if (PlayingMsg != null && PlayingMsg.IsDownloading)
            {
                PlayingMsg.IsDownloading = false;
            }
            Messenger.Default.Send(true, "StopPlay");
            RecordWrapper.StartRecord();
        }

        public void StopRecord()
        {
            // The timer is disposed and set to null so the next StartRecord creates a fresh one.
            if (tm != null)
            {
                tm.Dispose();
                tm = null;
            }
            IsTalking = false;
            TimeSpan time = DateTime.Now - startTime;
            // Under one second the recording is cancelled with a toast and nothing is sent.
            if (time.TotalSeconds < 1)
            {
                ToastPrompt.Show(Languages.TalnenexLanguages.RecordTimeShortTip);
                RecordWrapper.CancelRecord();
                return;
            }
            // The completion callback is set before EndRecord, so the finished file's path and
            // name go to SendRecord.
            RecordWrapper.RecordCompleted = (filePath, fileName) =>
            {
                SendRecord(filePath, fileName);
            };
            RecordWrapper.EndRecord();
        }

        /// <summary>
        /// Runs on a pool thread and only reads a snapshot of Messages there. Every visibility
        /// change is queued to the dispatcher, which runs the queued actions in order. An item's
        /// collapse is always queued before any later "visible" for it, so the final state is
        /// correct.
        /// </summary>
        private void GroupByCreatedTime()
        {
            // The snapshot is taken on the UI thread, after the list changes already queued there.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
            var snapshot = Messages.ToList();
            ThreadPool.QueueUserWorkItem((p) =>
                {
                    // Nothing to group in an empty list.
                    if (snapshot.Count == 0)
                    {
                        return;
                    }
                    // The walk goes from the newest item at the end back to the oldest; datetimeb
                    // holds the time of the earliest item in the later group found so far.
                    double datetimeb = ConvertDatetimeStringToDouble(snapshot[snapshot.Count - 1].Time);
                    // The last item is not touched by the loop, so its own visibility stays as it
                    // was.
                    for (int i = snapshot.Count - 2; i >= 0; i--)
                    {
                        var item = snapshot[i];
                        if (item.IsTimeVisible == System.Windows.Visibility.Visible)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    item.IsTimeVisible = System.Windows.Visibility.Collapsed;
                                });
                        }
                        var time = ConvertDatetimeStringToDouble(item.Time);
                        // For times 0, 5, 30, 35 minutes: datetimeb starts at 35, item 30 is
                        // within 10, item 5 is 30 away so the item at 30 is shown and datetimeb
                        // becomes 5, and item 0 stays hidden until the first item is shown below.
                        if ((datetimeb - time) >= groupInterval)
                        {
                            // The header goes on the item after the gap, the first message of the
                            // later group.
                            var beforeItem = snapshot[i + 1];
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                beforeItem.IsTimeVisible = System.Windows.Visibility.Visible;
                                beforeItem.RefreshDisplayTime();
                            });
                            // Later gaps are measured from this item, so a slow chain such as 0,
                            // 8, 16 still opens a new group at 8 because 16 - 0 is at least 10.
                            datetimeb = time;
                        }
                    }
                    // The oldest message always gets its time shown.
                    var firstMsg = snapshot.FirstOrDefault();
                    if (firstMsg != null)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            firstMsg.IsTimeVisible = System.Windows.Visibility.Visible;
                            firstMsg.RefreshDisplayTime();
                        });

                    }
                });
            });
        }

        /// <summary>
        /// Turns a timestamp in the "ddd MMM dd HH:mm:ss zzzz yyyy" format written by SendData into
        /// minutes counted from DateTime ticks; if parsing fails, the string is read as a plain
        /// number, and if that fails too the result is 0.
        /// </summary>
        private double ConvertDatetimeStringToDouble(string date)
        {
            double datetime;
            try
            {
                CultureInfo provider = CultureInfo.InvariantCulture;
                DateTime parsed = DateTime.ParseExact(date, "ddd MMM dd HH':'mm':'ss zzzz yyyy", provider);
                datetime = TimeSpan.FromTicks(parsed.Ticks).TotalMinutes;
            }
            catch
            {
                double.TryParse(date, out datetime);
            }

            return datetime;

        }

        private void MessageCallBack(bool success,AdapterState state,object errObject)
        {
            // With no selected user the callback returns at once, leaving isRequesting and IsBusy
            // as they are.
            if (this._selectUser == null)
            {
                return;
            }
            isRequesting = false;
            if (success)
            {
                // Time groups are rebuilt only when the list has items.
                if (Messages.Count > 0)
                {
                    GroupByCreatedTime();
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Scrolls to the bottom only when a refresh (LIST_UP) brought new messages;
                    // loading older ones keeps the position.
                    if (state.newCount > 0 && state.act == ListAct.LIST_UP)
                    {
                        Messenger.Default.Send(true, "ScrollToBottom");
                    }
                    IsMore = state.ifHasMore;
                    RaisePropertyChanged(() => IsHasDm);
                });
            }

            else
            {
                // On failure only an InnErrorRes error is logged; other error objects are ignored.
                var innerError = errObject as NetDefine.InnErrorRes;
                if (innerError != null)
                {
                    Logger.Warn(innerError.ErrMsg);
                }
            }


            // IsBusy is cleared on the dispatcher after success and failure alike.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                IsBusy = false;
            });
        }
        
        public void SendRecord(string filePath, string fileName)
        {
            // The outgoing part carries the recorded file and a localized voice placeholder as its
            // content, while the list item's own Content stays empty.
            MsgSend msgSend = new MsgSend()
            {
                fileName = fileName,
                filePath = filePath,
                ToUserId = SelectUser.Id,
                content= Languages.TalnenexLanguages.ShareVoice
            };
            var ms = GetMsg(string.Empty);
            ms.MsgToSend = msgSend;
            SendData(ms);
        }
        
        /// <summary>
        /// Plain text uses the same string as the list item's Content and as the content sent.
        /// </summary>
        private void SendDirectMsg(string msg)
        {
            MsgSend msgSend = new MsgSend()
            {
                ToUserId = SelectUser.Id,
                content = msg
            };
            var ms = GetMsg(msg);
            ms.MsgToSend = msgSend;
            SendData(ms);
        }
        
        public void SendPicture(string filePath, string fileName, Stream stream)
        {
            MsgSend msgSend = new MsgSend()
            {
                fileName = fileName,
                filePath = filePath,
                ToUserId = SelectUser.Id,
                content= Languages.TalnenexLanguages.ShareImage
            };
            // The list item gets a preview bitmap from the stream, which is rewound to its start
            // first; the stream is closed here, so the caller must not use it afterwards.
            var ms = GetMsg(string.Empty);
            var bitmap = new BitmapImage();
            stream.Seek(0, SeekOrigin.Begin);
            bitmap.SetSource(stream);
            ms.PictureSource = bitmap;
            stream.Close();
            ms.MsgToSend = msgSend;
            SendData(ms);
        }

        public override void IsBeingDeactivated()
        {
            // Saved under the same key IsBeingActivated reads.
            Tombstoning.Save("DMSelectUser",SelectUser);
        }

        public void CancelAllSending()
        {
            // Asks the adapter to stop all of its pending sends.
            if (messageAdapter != null)
            {
                messageAdapter.StopAllSend();
            }
        }
        private MessageItem GetMsg(string content)
        {
            // The list item is built from the current account as sender and the selected user as
            // recipient; this needs SelectUser to be set.
            MessageItem ms = new MessageItem()
            {
                SenderUid = UserAccount.CurrentUser.User.Id,
                RecipientScreenName = SelectUser.ScreenName,
                RecipientUid = SelectUser.Id,
                Portrait = SelectUser.ProfileImageUrl,
                Content = content,
            };
            return ms;
        }
        private void SendData(MessageItem ms)
        {
            JMsg jmsg = new JMsg()
                {
                    Time = ms.Time,
                    Content = ms.Content,
                    MsgToSend = ms.MsgToSend,
                    IsMore = ms.IsMore,
                    Recipient = SelectUser
                };
            // The item is stamped with the current UTC time in the same format
            // ConvertDatetimeStringToDouble parses, so GroupByCreatedTime can place it.
            jmsg.Time = ms.Time = DateTime.UtcNow.ToString("ddd MMM dd HH':'mm':'ss zzzz yyyy", CultureInfo.InvariantCulture);
            // Links in the content are analysed so the item can show them.
            ms.Entities = RichTextHelper.AnalysisLink(ms.Content);
            // The item is shown in the list before the adapter sends it; IsHasDm is raised because
            // the list is no longer empty.
            Messages.Add(ms);
            RaisePropertyChanged(() => IsHasDm);
            messageAdapter.NewMessage(ms);
            // Groups are rebuilt and the view scrolls to the bottom to show the new message.
            GroupByCreatedTime();
            Messenger.Default.Send(true, "ScrollToBottom");
        }
    }
}
