/*
 * Code-behind for a direct-message chat page. It wires up the message box, the emoji panel, voice
 * recording and playback of voice files, and a periodic refresh to a DirectMessageViewModel. Its
 * parts share state through flags: OnNavigatedTo sets isNavigating, and the first LayoutUpdated
 * afterwards consumes it to build the application bar. The ScrollToBottom message sets
 * isScrollToBottom, and the next SizeChanged of the item list consumes it. Messenger handlers and
 * the refresh timer are created in OnNavigatedTo and torn down in OnNavigatedFrom, so each visit
 * gets one set of them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.UserControls;
using CyneRel.ViewModel;

namespace CyneRel.View
{
    public partial class DirectMessageView : PhoneApplicationPage
    {
        #region Member

        /// <summary>
        /// Held while the PlayRecord handler disposes the previous playingStream and opens the next
        /// one.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Created on navigation to the page and disposed on navigation away; its callback triggers
        /// the view model's refresh.
        /// </summary>
        private System.Threading.Timer tmRefres;
        private DirectMessageViewModel _Vm;
        /// <summary>
        /// Looked up in Loaded; the IsTalking message starts and stops it.
        /// </summary>
        private Storyboard sbRecordingAnimate;
        /// <summary>
        /// Makes one extra scroll happen after the message list next changes size, so items that
        /// were not yet measured when the scroll was requested are still scrolled into view.
        /// </summary>
        private bool isScrollToBottom = false;
        /// <summary>
        /// Set by OnNavigatedTo so that only the first LayoutUpdated after each navigation does the
        /// page setup work.
        /// </summary>
        private bool isNavigating = false;
        private ApplicationBarIconButton _sendButton;
        private ApplicationBarIconButton _insertPhotoButton;
        private ApplicationBarIconButton _insertVoiceButton;
        private ApplicationBarIconButton _emotionButton;
        private ApplicationBarMenuItem _attachLocationMenu;
        private ApplicationBarMenuItem _attachMentionMenu;

        private WeiboEmotionPanel _emotionPanel;

        /// <summary>
        /// Path of the voice file last requested for playback; a repeated request for the same path
        /// while playing acts as a stop.
        /// </summary>
        private string currentPlayingUrl;
        /// <summary>
        /// Stream handed to mediaPlayer. It must stay open while playing, so it is disposed only
        /// when replaced or when leaving the page.
        /// </summary>
        private IsolatedStorageFileStream playingStream;
        #endregion

        public DirectMessageView()
        {
            InitializeComponent();

            this.OrientationChanged += new EventHandler<OrientationChangedEventArgs>(DirectMessageView_OrientationChanged);
            this.tbxMsg.GotFocus += new RoutedEventHandler(tbxStatus_GotFocus);
            this.tbxMsg.LostFocus += new RoutedEventHandler(tbxMsg_LostFocus);
            this.LayoutUpdated += new EventHandler(DirectMessageView_LayoutUpdated);
            this.Loaded += new RoutedEventHandler(DirectMessageView_Loaded);
            this.mediaPlayer.MediaEnded += new RoutedEventHandler(mediaPlayer_MediaEnded);
            this.mediaPlayer.MediaFailed += new EventHandler<ExceptionRoutedEventArgs>(mediaPlayer_MediaFailed);
            PhoneApplicationService.Current.Deactivated += new EventHandler<DeactivatedEventArgs>(Current_Deactivated);
            this.itemMessage.SizeChanged+=new SizeChangedEventHandler(itemMessage_SizeChanged);
        }
        #region Propery

        /// <summary>
        /// Resolved lazily. Without a DataContext, a new view model is created over the app's root
        /// frame navigation. Otherwise the existing DataContext is cast; if that cast fails, null
        /// is returned and _Vm stays null, so the lookup is retried on the next access.
        /// </summary>
        public DirectMessageViewModel Vm
        {
            get
            {
                if (_Vm == null)
                {
                    if (this.DataContext == null)
                    {
                        this.DataContext = new DirectMessageViewModel(new ApplicationFrameNavigationService((App.Current as App).RootFrame));
                    }
                    _Vm = this.DataContext as DirectMessageViewModel;
                }
                return _Vm;
            }
        }
        #endregion

        #region UI Event
        private void DirectMessageView_Loaded(object sender, RoutedEventArgs e)
        {
            this.sbRecordingAnimate = this.Resources["S_AnimateRecord"] as Storyboard;
        }

        /// <summary>
        /// One-shot: the flag is cleared before scrolling, so later size changes do not keep
        /// forcing the view to the bottom.
        /// </summary>
        private void itemMessage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (isScrollToBottom)
            {
                isScrollToBottom = false;
                ScrollToBottom();
            }
        }

        private void Current_Deactivated(object sender, DeactivatedEventArgs e)
        {
            StopCurrentPlaying();
        }

        private void mediaPlayer_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            StopCurrentPlaying();
        }

        private void mediaPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            StopCurrentPlaying();
        }

        /// <summary>
        /// Only clears the playing flag on the message; the media element itself is stopped
        /// elsewhere (StopPlay, PlayRecord, OnNavigatedFrom).
        /// </summary>
        private void StopCurrentPlaying()
        {
            if (Vm.PlayingMsg != null)
            {
                Vm.PlayingMsg.IsPlaying = false;
            }
        }

        /// <summary>
        /// LayoutUpdated fires on every layout pass. Because of the flag, the recorder background
        /// is reset, the app bar is rebuilt and the view model is told the page is loaded only once
        /// per navigation.
        /// </summary>
        private void DirectMessageView_LayoutUpdated(object sender, EventArgs e)
        {
            // 避免各种原因造成的性能差，耗时。
            if (isNavigating)
            {
                isNavigating = false;
                BitmapImage btmI_Normal = Application.Current.Resources["S_DM_BtnRecord_Normal"] as BitmapImage;
                this.pan_Recorder.Background = new ImageBrush() {
                    ImageSource = btmI_Normal, Stretch = Stretch.None,
                };
                this.InitAppBar();

                this.Vm.IsPageLoaded = true;
            }
        }
  
        /// <summary>
        /// The panel was only faded out (opacity 0) by GotFocus, so it is collapsed once focus
        /// leaves the text box. A panel still showing at full opacity is left alone.
        /// </summary>
        private void tbxMsg_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.EmotionPanelContainer.Opacity == 0)
            {
                this.EmotionPanelContainer.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Hides an open emoji panel by opacity rather than visibility; the emoji button and
        /// LostFocus treat opacity 0 as hidden. This relies on InitAppBar having already created
        /// _emotionButton.
        /// </summary>
        private void tbxStatus_GotFocus(object sender, RoutedEventArgs e)
        {
            if (this.EmotionPanelContainer.Visibility == Visibility.Visible)
            {
                this.EmotionPanelContainer.Opacity = 0.0d;
            }

            this._emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_face.png", UriKind.RelativeOrAbsolute);
            this._emotionButton.Text = Languages.TalnenexLanguages.Emotion;
        }

        /// <summary>
        /// Landscape gives the emoji panel 768 by 220 and portrait gives it 480 by 400. The
        /// microphone panel keeps a width of 432 in both and changes height from 300 to 368.
        /// </summary>
        private void DirectMessageView_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            switch (this.Orientation)
            {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    this.pan_Microphone.Height = 300.0d;
                    this.pan_Microphone.Width = 432.0d;
                    this.EmotionPanelContainer.Width = 768.0d ;
                    this.EmotionPanelContainer.Height = 220.0d;
                    break;
                case PageOrientation.Portrait:
                case PageOrientation.PortraitDown:
                case PageOrientation.PortraitUp:
                    this.pan_Microphone.Height = 368.0d;
                    this.pan_Microphone.Width = 432.0d;
                    this.EmotionPanelContainer.Height = 400.0d;
                    this.EmotionPanelContainer.Width = 480.0d;
                    LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    break;
                default:
                    break;
            }
            
        }
        /// <summary>
        /// Using the content panel's full height as the offset is at or past the maximum scroll
        /// offset, so the viewer lands at the bottom. It does nothing while the list is empty.
        /// </summary>
        private void ScrollToBottom()
        {
            if (this.itemMessage.Items.Count > 0 && this.svMessage != null)
            {
                this.svMessage.ScrollToVerticalOffset(this.panMessage.ActualHeight);
            }
        }
        #endregion

        #region AppBar
        /// <summary>
        /// Clears and rebuilds all buttons and menu items on each call, so repeated navigations to
        /// the page do not add duplicates.
        /// </summary>
        private void InitAppBar()
        {
            if (ApplicationBar == null)
            {
                ApplicationBar = new ApplicationBar() { };
            }
            ApplicationBar appbar = (ApplicationBar)ApplicationBar;
            appbar.Buttons.Clear();
            appbar.MenuItems.Clear();

            this._sendButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.RelativeOrAbsolute))
            {
                Text = Languages.TalnenexLanguages.PrivateMessage
            };
            // In voice mode the send button first switches back to text input instead of sending.
            this._sendButton.Click += (e1, e2)=>
            {
                if (Vm.IsReadyTalking)
                {
                    this.ChangeRecordAppbarState(false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(Vm.SendTxt))
                    {
                        ///触发TextBox.Source双向关联
                        Focus();
                    }
                    // Refocusing afterwards keeps the keyboard up for the next message.
                    Vm.SendCommand.Execute(null);
                    tbxMsg.Focus();
                }
               
            };

            this._insertPhotoButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_TakePhoto.png", UriKind.RelativeOrAbsolute))
            {
                Text = Languages.TalnenexLanguages.InsertPhoto
            };
            this._insertPhotoButton.Click += (e1, e2) =>
            {
                Vm.TakePhotoCommand.Execute(null);
            };

            this._insertVoiceButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_record.png", UriKind.RelativeOrAbsolute))
            {
                Text = Languages.TalnenexLanguages.Voice
            };
            // Toggles voice mode. Entering it closes the emoji panel so the recorder is not
            // covered.
            this._insertVoiceButton.Click += (e1, e2) =>
            {
                if (Vm.IsReadyTalking)
                {
                    this.ChangeRecordAppbarState(false);
                }
                else
                {
                    if (this.EmotionPanelContainer.Visibility == Visibility.Visible)
                    {
                        this.SetEmotionPanelVisible(false);
                    }
                    this.ChangeRecordAppbarState(true);
                }
            };
            // Only syncs the icon and label with the view model's current voice state, for example
            // when the page is shown again while still in voice mode.
            this.SetRecordAppbarState(Vm.IsReadyTalking);

            this._emotionButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_face.png", UriKind.RelativeOrAbsolute))
            {
                Text = Languages.TalnenexLanguages.Emotion
            };
            // Always leaves voice mode first, then toggles the emoji panel. A panel that is
            // visible but faded to opacity 0 counts as hidden and is shown again.
            this._emotionButton.Click += (e1, e2) =>
            {
                this.ChangeRecordAppbarState(false);
                this.InitEmotionPanel();
                if (this.EmotionPanelContainer.Visibility == Visibility.Collapsed || this.EmotionPanelContainer.Opacity == 0)
                {

                    // Focus moves off the text box first, so its LostFocus handler runs before
                    // Visibility and Opacity are set to visible below, and cannot collapse the
                    // panel that is being opened.
                    this.Focus();
                    if (sbEmotionShow != null)
                    {
                        this.sbEmotionShow.Begin();
                    }
                    this.EmotionPanelContainer.Focus();
                    this._emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_keyboard.png", UriKind.RelativeOrAbsolute);
                    this._emotionButton.Text = Languages.TalnenexLanguages.Keyboard;
                    this.EmotionPanelContainer.Visibility = Visibility.Visible;
                    this.EmotionPanelContainer.Opacity = 1;
                }
                else
                {
                    // Hiding puts focus back in the text box so typing can continue.
                    this.EmotionPanelContainer.Visibility = Visibility.Collapsed;
                    if (sbEmotionHide != null)
                    {
                        sbEmotionHide.Begin();
                        sbEmotionHide.Completed += (sendere, o) =>
                        {
                            this.EmotionPanelContainer.Visibility = Visibility.Collapsed;
                        };
                    }
                    this.tbxMsg.Focus();
                }

                // Scrolls again because the panel changes how much space the message list has.
                this.ScrollToBottom();
            };

            this._attachLocationMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.AttachLocation);
            this._attachLocationMenu.Click += (e1, e2) =>
            {
                Vm.ShareLocation.Execute(null);
            };
            this._attachMentionMenu = new ApplicationBarMenuItem(Languages.TalnenexLanguages.At);
            this._attachMentionMenu.Click += (e1, e2) =>
            {
                // Leaves voice mode before mentioning, since the mention is inserted as text.
                if (Vm.IsReadyTalking)
                {
                    this.ChangeRecordAppbarState(false);
                }
                Vm.MetionCommand.Execute(null);
            };

            this.ApplicationBar.Buttons.Add(_sendButton);
            this.ApplicationBar.Buttons.Add(_insertPhotoButton);
            this.ApplicationBar.Buttons.Add(_insertVoiceButton);
            this.ApplicationBar.Buttons.Add(_emotionButton);
            this.ApplicationBar.MenuItems.Add(_attachLocationMenu);
            this.ApplicationBar.MenuItems.Add(_attachMentionMenu);
            appbar.BackgroundColor = ResourceConstants.AppbarColor;
            this.ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        /// <summary>
        /// Unlike SetRecordAppbarState, this also writes IsReadyTalking to the view model. Use it
        /// when the user changes mode, and SetRecordAppbarState when only reflecting existing
        /// state.
        /// </summary>
        private void ChangeRecordAppbarState(bool isRecording)
        {
            if (!isRecording)
            {
                Vm.IsReadyTalking = false;
                this._insertVoiceButton.Text = Languages.TalnenexLanguages.Voice;
                this._insertVoiceButton.IconUri = new Uri("/Skins/Image/Common/appbar_record.png", UriKind.RelativeOrAbsolute);
                
            }
            else
            {
                Vm.IsReadyTalking = true;
                this._insertVoiceButton.Text = Languages.TalnenexLanguages.Text;
                this._insertVoiceButton.IconUri = new Uri("/Skins/Image/Common/appbar_DM_Text.png", UriKind.RelativeOrAbsolute);
            }
        }
        private void SetRecordAppbarState(bool isRecording)
        {
            if (!isRecording)
            {
                this._insertVoiceButton.Text = Languages.TalnenexLanguages.Voice;
                this._insertVoiceButton.IconUri = new Uri("/Skins/Image/Common/appbar_record.png", UriKind.RelativeOrAbsolute);

            }
            else
            {
                this._insertVoiceButton.Text = Languages.TalnenexLanguages.Text;
                this._insertVoiceButton.IconUri = new Uri("/Skins/Image/Common/appbar_DM_Text.png", UriKind.RelativeOrAbsolute);
            }
        }

        #endregion

        #region EmotionPanel Visibility

        /// <summary>
        /// Runs only while no panel exists. DoWork just queues construction of the panel onto the
        /// UI dispatcher, and RunWorkerCompleted later queues placing it into the container.
        /// Because construction is queued first, the panel already exists when it is assigned.
        /// </summary>
        private void InitEmotionPanel()
        {

            if (this._emotionPanel == null)
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                worker.RunWorkerAsync();
            }

        }
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    this.EmotionPanelContainer.Content = null;
                    this.EmotionPanelContainer.Content = this._emotionPanel;
                }
                );
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    this._emotionPanel = new WeiboEmotionPanel();
                    this._emotionPanel.Margin = new Thickness(8, 0, 0, 0);
                    this._emotionPanel.SelectEvent += new EventHandler(SelectEmotion);
                }
                );

        }
        /// <summary>
        /// The emoji panel passes the selected emoji's text as the sender.
        /// </summary>
        private void SelectEmotion(object sender, EventArgs e)
        {
            this.InsertTextToStatus((string)sender);
        }
        /// <summary>
        /// Replaces the current selection with the text and puts the caret after it. For example,
        /// with "hello", SelectionStart 2 and SelectionLength 1, inserting "[x]" gives "he[x]lo"
        /// with the caret at 5. SendTxt is set directly so the view model sees the change without
        /// waiting for the binding.
        /// </summary>
        private void InsertTextToStatus(string text)
        {
            int offset = this.tbxMsg.SelectionStart;
            int len = this.tbxMsg.SelectionLength;
   
            this.tbxMsg.Text = this.tbxMsg.Text.Substring(0, offset) + text + this.tbxMsg.Text.Substring(offset + len);
            this.tbxMsg.SelectionStart = offset + text.Length;
            Vm.SendTxt = this.tbxMsg.Text;
        }
        #endregion

        #region Interface
        /// <summary>
        /// Each registration is keyed by this page and a token string; UnregisterMessage removes
        /// the same four pairs.
        /// </summary>
        private void RegisterMessage()
        {
            // The payload is an isolated-storage path. Asking again for the path that is currently
            // playing stops playback; any other path stops the current clip and starts the new
            // one. If the file is missing, the message's playing flag is cleared instead.
            Messenger.Default.Register<string>(this, "PlayRecord", (p) =>
                {
                 
                    if (!string.IsNullOrEmpty(currentPlayingUrl)
                        && currentPlayingUrl.Equals(p)
                        && this.mediaPlayer.CurrentState == MediaElementState.Playing)
                    {
                        this.mediaPlayer.Stop();
                        this.mediaPlayer.Source = null;
                        return;
                    }
                    currentPlayingUrl = p;
                    
                    this.mediaPlayer.Stop();
                    this.mediaPlayer.Source = null;
                    // Disposing the old stream and opening the new one happen under the lock, so
                    // there is never more than one open playback stream.
                    lock (lockObj)
                    {
                        using (IsolatedStorageFile isfile = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (isfile.FileExists(p))
                            {
                                if (playingStream != null)
                                {
                                    playingStream.Dispose();
                                }
                                playingStream = new IsolatedStorageFileStream(p, System.IO.FileMode.Open, isfile);
                                this.mediaPlayer.SetSource(playingStream);
                                this.mediaPlayer.Play();
                            }
                            else if (Vm.PlayingMsg != null)
                            {
                                Vm.PlayingMsg.IsPlaying = false;
                            }

                        }
                    }
                });

            // Drives the recording animation; this needs Loaded to have already fetched the
            // storyboard.
            Messenger.Default.Register<bool>(this, "IsTalking", (p) =>
                {
                    if (p)
                    {
                        this.sbRecordingAnimate.Begin();
                    }
                    else
                    {
                        this.sbRecordingAnimate.Stop();
                    }
                });
            // The bool payload is ignored. Clearing Source also releases the media element's hold
            // on the stream.
            Messenger.Default.Register<bool>(this, "StopPlay", (p) =>
            {
                if (this.mediaPlayer.CurrentState == MediaElementState.Playing)
                {
                    this.mediaPlayer.Stop();
                }
                this.mediaPlayer.Source = null;
            });

            // On true, scrolls now and also arms the one-shot scroll for the next size change,
            // since freshly added items may not be laid out yet.
            Messenger.Default.Register<bool>(this, "ScrollToBottom", (p) =>
                {
                    if (p)
                    {
                        isScrollToBottom = true;
                        this.ScrollToBottom();
                    }
                    else
                    {
                        isScrollToBottom = false;
                    }
                });
        }        
        /// <summary>
        /// Sets isNavigating for the first LayoutUpdated, re-registers messages, applies a pending
        /// mention and starts the refresh timer.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.isNavigating = true;
            this.RegisterMessage();

            // A pending mention is inserted once at the caret and cleared, so a later navigation
            // back to the page does not insert it again.
            if (!string.IsNullOrEmpty(Vm.SelectAtUser))
            {
                this.InsertTextToStatus(Vm.SelectAtUser);
                Vm.SelectAtUser = "";
                Vm.SendTxt = this.tbxMsg.Text;
                this.tbxMsg.Focus();
            }

            if (this.tmRefres == null)
            {
                // The callback runs on a thread-pool thread. The first refresh comes after 2000 ms
                // and then every 15000 ms. The timer is created only when none exists, so repeat
                // navigations do not stack timers.
                this.tmRefres = new System.Threading.Timer((obj) =>
                {
                    Vm.RefreshCommand.Execute(null);
                }, null, 2000, 15000);
            }

            base.OnNavigatedTo(e);
        }
        private void UnregisterMessage()
        {
            Messenger.Default.Unregister<bool>(this, "IsTalking");
            Messenger.Default.Unregister<string>(this, "PlayRecord");
            Messenger.Default.Unregister<bool>(this, "StopPlay");
            Messenger.Default.Unregister<bool>(this, "ScrollToBottom");
        }

        /// <summary>
        /// Releases playback, the file stream and the timer, and unregisters all messages; the next
        /// OnNavigatedTo recreates them.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.StopCurrentPlaying();
            this.mediaPlayer.Source = null;
            if (playingStream != null)
            {
                playingStream.Dispose();
                playingStream = null;
            }

            if (this.tmRefres != null)
            {
                this.tmRefres.Dispose();
                this.tmRefres = null;
            }
            
            Utils.Logger.Info(string.Format("From {0} To {1}",this.ToString() , e.Uri.ToString()));

            this.UnregisterMessage();

            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Only the hide direction does anything; passing true has no effect.
        /// </summary>
        private void SetEmotionPanelVisible(bool isVisible)
        {
            if (!isVisible && this.EmotionPanelContainer.Visibility == Visibility.Visible)
            {
                this.EmotionPanelContainer.Visibility = Visibility.Collapsed;
                this._emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_face.png", UriKind.RelativeOrAbsolute);
                this._emotionButton.Text = Languages.TalnenexLanguages.Emotion;
            }
        }
        /// <summary>
        /// Back first closes an open emoji panel. If messages are still sending, the user must
        /// confirm; Cancel, or an exception from MessageBox.Show (result stays Cancel), keeps the
        /// page open. A confirmed quit cancels all sending.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (this.EmotionPanelContainer.Visibility == Visibility.Visible)
            {
                this.SetEmotionPanelVisible(false);
                e.Cancel = true;
                return;
            }
            if (Vm.messageAdapter != null && Vm.messageAdapter.IsHasSending)
            {

                MessageBoxResult result = MessageBoxResult.Cancel;
                try
                {
                    result = MessageBox.Show(Languages.TalnenexLanguages.SureToQuitChat, "",
                       MessageBoxButton.OKCancel);
                }
                catch
                {
                }
                if (result == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                Vm.CancelAllSending();
            }

            // The default back navigation is always cancelled here, and the view model's Back
            // performs the navigation instead.
            e.Cancel = true;
            Vm.Back();
            PhoneApplicationService.Current.Deactivated -= new EventHandler<DeactivatedEventArgs>(Current_Deactivated);

            base.OnBackKeyPress(e);
        }
        #endregion



        /// <summary>
        /// Pressing the recorder shows the pressed image and starts recording;
        /// ManipulationCompleted restores the image and stops recording, so the two handlers form a
        /// pair.
        /// </summary>
        private void Canvas_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            BitmapImage btmI_Pressed = Application.Current.Resources["S_DM_BtnRecord_Pressed"] as BitmapImage;
            this.pan_Recorder.Background = new ImageBrush() 
            {
                ImageSource = btmI_Pressed,
                Stretch = Stretch.None,
            };
          
            Vm.StartRecord();
        }

        private void Canvas_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            BitmapImage btmI_Normal = Application.Current.Resources["S_DM_BtnRecord_Normal"] as BitmapImage;
            this.pan_Recorder.Background = new ImageBrush() 
            {
                ImageSource = btmI_Normal,
                Stretch = Stretch.None,
            };


            Vm.StopRecord();
        }

        /// <summary>
        /// Pushes the text to the bound source on every change, instead of only when the text box
        /// loses focus.
        /// </summary>
        private void tbxMsg_TextChanged(object sender, TextChangedEventArgs e)
        {

            BindingExpression bindingExo = this.tbxMsg.GetBindingExpression(TextBox.TextProperty);
            if (bindingExo != null)
            {
                bindingExo.UpdateSource();
            }
        }

    }
}
