/*
 * Runs the page for writing a new post, feedback, comment, reply or retweet, all against the one
 * shared SendWeiboViewModel. The constructor builds the application bar from the view model's
 * CurrentType, so that type must be set before the page is created. OnNavigatedTo then adjusts the
 * photo button and merges text picked on other pages. Loaded places the caret. The caret position
 * is mirrored into VM.SelectionStart and into the tombstoning store, so it survives deactivation
 * and navigation. Two messenger handlers let other code flip the location menu label or move the
 * caret. OnBackKeyPress closes open panels, offers a draft or abandon prompt, and then navigates
 * back itself.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
using CyneRel.Common;
using CyneRel.UserControls;
using CyneRel.ViewModel;
using Languages;
using CyneRel.Model;

#endregion

namespace CyneRel.View {
    public partial class SendWeiboView {
        /// <summary>
        /// Lets GetLocationInBackground run on the first Loaded only, even if the page is loaded
        /// again later.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Set only by the SendWeibo_Location message. The location menu click reads it to choose
        /// between the attach and remove commands.
        /// </summary>
        private bool isAttachedLocation;

        private ApplicationBarIconButton _publishButton;
        private ApplicationBarIconButton _insertPhotoButton;
        private ApplicationBarIconButton _metionButton;
        private ApplicationBarIconButton _emotionButton;
        private ApplicationBarMenuItem _clearImageMenu;
        private ApplicationBarMenuItem _attachLocationMenu;
        private ApplicationBarMenuItem _insertTopicMenu;
        private ApplicationBarMenuItem _pinToStart;
        /// <summary>
        /// Stays null until the first emotion button click starts InitEmotionPanel. The panel is
        /// then built on the UI thread.
        /// </summary>
        private WeiboEmotionPanel _emotionPanel;

        /// <summary>
        /// InitAppBar must run before any handler that touches _emotionButton or the menu items.
        /// RegisterMsg subscribes with this page as the recipient, and OnBackKeyPress removes both
        /// subscriptions with the same keys.
        /// </summary>
        public SendWeiboView() {
            InitializeComponent();
            InitAppBar();
            RegisterMsg();

            Loaded += SendWeiboView_Loaded;
            Unloaded += SendWeiboView_Unloaded;
            tbxStatus.GotFocus += tbxStatus_GotFocus;
            tbxStatus.SelectionChanged += tbxStatus_SelectionChanged;
            OrientationChanged += SendWeiboView_OrientationChanged;
        }

        /// <summary>
        /// Keeps the view model's caret copy current as the user moves the cursor.
        /// tbxStatus_TextChanged does the same after edits.
        /// </summary>
        void tbxStatus_SelectionChanged(object sender, RoutedEventArgs e) {
            VM.SelectionStart = tbxStatus.SelectionStart;
        }

        /// <summary>
        /// Removes the Deactivated handler that SendWeiboView_Loaded adds, so repeated loads do not
        /// stack handlers.
        /// </summary>
        void SendWeiboView_Unloaded(object sender, RoutedEventArgs e) {
            PhoneApplicationService.Current.Deactivated -= Current_Deactivated;
        }

        private void RegisterMsg() {
            // The boolean says whether a location is now attached. The handler updates
            // isAttachedLocation and swaps the menu label between delete and attach, then puts the
            // caret at the end of the text.
            Messenger.Default.Register<bool>(this, "SendWeibo_Location", p => {
                // The location item exists only for the NewWeibo type, and that type always adds at
                // least three menu items. A count above 2 therefore means index 1 is the
                // attach-location item, as InitAppBar orders it (topic, location, clear image,
                // pin).
                if (ApplicationBar.MenuItems.Count > 2) {
                    var menuItem = ApplicationBar.MenuItems[1] as ApplicationBarMenuItem;
                    if (p) {
                        isAttachedLocation = true;
                        menuItem.Text = TalnenexLanguages.DeleteLocation;

                    }
                    else {
                        isAttachedLocation = false;
                        menuItem.Text = TalnenexLanguages.AttachLocation;
                    }
                    SetFocus();
                }
            });

            // Lets other code place the caret, for example after it has changed the status text.
            Messenger.Default.Register<int>(this, "SendWeiboTextSelection", p => {
                tbxStatus.SelectionStart = p;
            });
        }

        /// <summary>
        /// For text "abc" the caret goes to 3, after the last character, before focus is given to
        /// the box.
        /// </summary>
        private void SetFocus() {
            tbxStatus.SelectionStart = tbxStatus.Text.Length;
            tbxStatus.Focus();
        }

        /// <summary>
        /// Switches on the page's Orientation property. In landscape the text scroller is 690 by
        /// 145 and the emotion container 768 by 320. In portrait they are 460 by 212 and 480 by
        /// 400. The checkbox and icon rows move to sit under the scroller (top margin 130 or 140
        /// against 200 or 210). The view model's IsLandscapeView flag is set to match.
        /// </summary>
        private void SendWeiboView_OrientationChanged(object sender, OrientationChangedEventArgs e) {
            switch (Orientation) {
                case PageOrientation.Landscape:
                case PageOrientation.LandscapeLeft:
                case PageOrientation.LandscapeRight:
                    sv.Width = 690;
                    sv.Height = 145;
                    EmotionPanelContainer.Width = 768;
                    EmotionPanelContainer.Height = 320;
                    stackPanelCheckBox.Margin = new Thickness(10, 130, 100, 0);
                    chkTransmitSimultaneously.Margin = new Thickness(10, 130, 0, 0);
                    stackPanelIco.Margin = new Thickness(0, 140, 9, 0);
                    LayoutRoot.Background = ResourceConstants.Background_Landscape;
                    ViewModelLocator.Instance.SendWeiBoViewModel.IsLandscapeView = true;
                    break;
                
                case PageOrientation.Portrait:
                case PageOrientation.PortraitUp:
                case PageOrientation.PortraitDown:
                    sv.Width = 460;
                    sv.Height = 212;
                    EmotionPanelContainer.Height = 400;
                    EmotionPanelContainer.Width = 480;
                    stackPanelCheckBox.Margin = new Thickness(10, 200, 100, 0);
                    chkTransmitSimultaneously.Margin = new Thickness(10, 200, 0, 0);
                    stackPanelIco.Margin = new Thickness(0, 210, 9, 0);
                    LayoutRoot.Background = ResourceConstants.Background_Portrait;
                    ViewModelLocator.Instance.SendWeiBoViewModel.IsLandscapeView = false;
                    break;
            }
        }

        /// <summary>
        /// Stores the caret when the app is deactivated. SendWeiboView_Loaded reads the same key
        /// back when the page loads again.
        /// </summary>
        void Current_Deactivated(object sender, DeactivatedEventArgs e) {
            Tombstoning.Save("SendWeiboSelectionStart", tbxStatus.SelectionStart);
        }

        /// <summary>
        /// Focusing the text box hides the emotion panel. The emotion button goes back to the face
        /// icon and label that _emotionButton_Click swapped for the keyboard ones.
        /// </summary>
        private void tbxStatus_GotFocus(object sender, RoutedEventArgs e) {
            if (EmotionPanelContainer.Visibility == Visibility.Visible) {
                EmotionPanelContainer.Visibility = Visibility.Collapsed;
            }
            _emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_face.png", UriKind.Relative);
            _emotionButton.Text = TalnenexLanguages.Emotion;
            this.DisplayClearButtonOrNot();
        }

        /// <summary>
        /// The clear button shows only while there is text. Both null and empty text hide it.
        /// </summary>
        private void DisplayClearButtonOrNot() {
            if (!string.IsNullOrEmpty(tbxStatus.Text)) {
                this.btnClearUserName.Visibility = Visibility.Visible;
                return;
            }
            this.btnClearUserName.Visibility = Visibility.Collapsed;
        }


        /// <summary>
        /// Each caret rule below can overwrite the one before, so the last matching rule wins. The
        /// saved value is used only if the caret is at 0. Types other than Retweet and
        /// RetweetRetweet then move it to the end. A "metion" or "feedback" query sets it to one
        /// past the text length. A draft puts it at 0 for Comment and ReplyComment, and at the end
        /// for other types. For example, a five-character ReplyComment draft ends with the caret at
        /// 0.
        /// </summary>
        private void SendWeiboView_Loaded(object sender, RoutedEventArgs e) {
            PhoneApplicationService.Current.Deactivated += Current_Deactivated;
            tbxStatus.Focus();
            var selectStart = Tombstoning.Load<int>("SendWeiboSelectionStart", 0);
            // A nonzero caret, for instance one set by the SendWeiboTextSelection message, is kept
            // rather than replaced by the stored value.
            tbxStatus.SelectionStart = tbxStatus.SelectionStart == 0 ? selectStart : tbxStatus.SelectionStart;
            if (ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType != SendWeiboType.RetweetRetweet && ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType != SendWeiboType.Retweet) {
                tbxStatus.SelectionStart = tbxStatus.Text.Length;
            }
            if (NavigationContext.QueryString.Count > 0 && NavigationContext.QueryString.ContainsKey("type")) {
                if (NavigationContext.QueryString["type"].ToString() == "metion") {
                    tbxStatus.SelectionStart = tbxStatus.Text.Length + 1;
                }
                else if (NavigationContext.QueryString["type"].ToString() == "feedback") {
                    tbxStatus.SelectionStart = tbxStatus.Text.Length + 1;
                }
            }

            var viewmodel = DataContext as SendWeiboViewModel;
            // DraftQueueId is non-empty when the text was loaded from a draft. OnBackKeyPress
            // clears it when the user declines to save.
            if (viewmodel != null && !string.IsNullOrEmpty(viewmodel.DraftQueueId)) {
                if (viewmodel.CurrentType == SendWeiboType.ReplyComment || viewmodel.CurrentType == SendWeiboType.Comment) {
                    tbxStatus.SelectionStart = 0;
                }
                else {
                    tbxStatus.SelectionStart = tbxStatus.Text.Length;
                }
            }

            // The location lookup starts once per page instance. It uses the DataContext view
            // model, so the DataContext must already be set.
            if (!isLoad) {
                isLoad = true;
                viewmodel.GetLocationInBackground();
            }
        }



        /// <summary>
        /// Buttons are always added in this order: publish, photo, mention, emotion. The menu
        /// always has insert topic. NewWeibo adds attach location and clear image, plus pin when
        /// the page is not already pinned. That gives one menu item for other types and three or
        /// four for NewWeibo, which the index check in RegisterMsg relies on.
        /// </summary>
        private void InitAppBar() {
            ApplicationBar = new ApplicationBar();
            var vm = ViewModelLocator.Instance.SendWeiBoViewModel;

            // Comment and ReplyComment get a separate publish icon. The label is the same Publish
            // text for every type.
            if (vm.CurrentType == SendWeiboType.Comment || vm.CurrentType == SendWeiboType.ReplyComment) {
                _publishButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish_comment.png", UriKind.Relative));
            }
            else {
                _publishButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_publish.png", UriKind.Relative));
            }

            _publishButton.Text = TalnenexLanguages.Publish;
            _publishButton.Click += _publishButton_Click;


            _insertPhotoButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_TakePhoto.png", UriKind.Relative));
            _insertPhotoButton.Text = TalnenexLanguages.InsertPhoto;
            _insertPhotoButton.Click += _insertPhotoButton_Click;

            _metionButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_mention.png", UriKind.Relative));
            _metionButton.Text = TalnenexLanguages.At;
            _metionButton.Click += _metionButton_Click;

            _emotionButton = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_face.png", UriKind.Relative));
            _emotionButton.Text = TalnenexLanguages.Emotion;
            _emotionButton.Click += _emotionButton_Click;


            _insertTopicMenu = new ApplicationBarMenuItem(TalnenexLanguages.InsertTopic);
            _insertTopicMenu.Click += _insertTopicMenu_Click;
            // The photo button is added here for every type. OnNavigatedTo removes it for types
            // other than NewWeibo.
            ApplicationBar.Buttons.Add(_publishButton);
            ApplicationBar.Buttons.Add(_insertPhotoButton);
            ApplicationBar.Buttons.Add(_metionButton);
            ApplicationBar.Buttons.Add(_emotionButton);

            ApplicationBar.MenuItems.Add(_insertTopicMenu);
            if (ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.NewWeibo) {
                _attachLocationMenu = new ApplicationBarMenuItem(TalnenexLanguages.AttachLocation);
                _attachLocationMenu.Click += _attachLocationMenu_Click;
                ApplicationBar.MenuItems.Add(_attachLocationMenu);
            }
            if (ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.NewWeibo) {
                _clearImageMenu = new ApplicationBarMenuItem(TalnenexLanguages.ClearImage);
                _clearImageMenu.Click += _clearImageMenu_Click;
                ApplicationBar.MenuItems.Add(_clearImageMenu);
            }
            
            // The pin item is offered only for the NewWeibo type, and only while that page is not
            // already pinned.
            if (!ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboPined && ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.NewWeibo) {
                _pinToStart = new ApplicationBarMenuItem(TalnenexLanguages.PinToStart);
                _pinToStart.Click += _pinToStart_Click;
                ApplicationBar.MenuItems.Add(_pinToStart);
            }
            ApplicationBar.BackgroundColor = ResourceConstants.AppbarColor;
            ApplicationBar.ForegroundColor = ResourceConstants.AppbarForeground;
        }

        void _pinToStart_Click(object sender, EventArgs e) {
            ViewModelLocator.Instance.SendWeiBoViewModel.PinToStartCommand.Execute(null);
        }

        /// <summary>
        /// Hides the photo commands first, so the two panels never show together. A second click
        /// closes the emotion panel and refocuses the text box. tbxStatus_GotFocus then restores
        /// the face icon and label.
        /// </summary>
        void _emotionButton_Click(object sender, EventArgs e) {
            if (spPhotoCommands.Visibility == Visibility.Visible) {
                spPhotoCommands.Visibility = Visibility.Collapsed;
            }

            // On the first click the panel is built asynchronously. The container may be shown
            // before its content has been set.
            this.InitEmotionPanel();
            if (EmotionPanelContainer.Visibility == Visibility.Collapsed) {
                EmotionPanelContainer.Visibility = Visibility.Visible;
                // Focus moves off the text box while the panel is open. The icon and label switch
                // to the keyboard ones to show that the next click goes back to typing.
                EmotionPanelContainer.Focus();
                _emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_keyboard.png", UriKind.Relative);
                _emotionButton.Text = TalnenexLanguages.Keyboard;

            }
            else {
                EmotionPanelContainer.Visibility = Visibility.Collapsed;
                tbxStatus.Focus();
            }
        }

        void _metionButton_Click(object sender, EventArgs e) {
            ViewModelLocator.Instance.SendWeiBoViewModel.MetionCommand.Execute(null);
        }

        void _insertTopicMenu_Click(object sender, EventArgs e) {
            ViewModelLocator.Instance.SendWeiBoViewModel.InsertTopicCommand.Execute(null);
        }

        /// <summary>
        /// The click itself does not change isAttachedLocation. The flag and the label change only
        /// when the SendWeibo_Location message reports the result.
        /// </summary>
        private void _attachLocationMenu_Click(object sender, EventArgs e) {
            if (!isAttachedLocation) {
                ViewModelLocator.Instance.SendWeiBoViewModel.AttachLocationCommand.Execute(null);
            }
            else {
                ViewModelLocator.Instance.SendWeiBoViewModel.RemoveLocationCommand.Execute(null);
            }
        }

        void _clearImageMenu_Click(object sender, EventArgs e) {
            ViewModelLocator.Instance.SendWeiBoViewModel.ClearImageCommand.Execute(null);
        }

        /// <summary>
        /// Takes focus from the text box, closes the emotion panel, and toggles the photo commands
        /// panel.
        /// </summary>
        void _insertPhotoButton_Click(object sender, EventArgs e) {
            this.Focus();
            if (EmotionPanelContainer.Visibility == Visibility.Visible) {
                EmotionPanelContainer.Visibility = Visibility.Collapsed;
            }
            if (spPhotoCommands.Visibility == Visibility.Collapsed) {
                spPhotoCommands.Visibility = Visibility.Visible;
            }
            else {
                spPhotoCommands.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Focus leaves the text box before sending. If the DataContext is not a
        /// SendWeiboViewModel, the click is only logged and nothing is sent.
        /// </summary>
        private void _publishButton_Click(object sender, EventArgs e) {
            this.Focus();
            var vm = DataContext as SendWeiboViewModel;
            if (vm == null) {
                Utils.Logger.Info("send weibo ...publish button click but DataContext is null");
                return;
            }
            vm.SendCommand.Execute(null);
        }

        /// <summary>
        /// Back presses are handled in a fixed order. An open photo panel is closed first, then an
        /// open emotion panel, and each of these uses up the press. Then come the unsent-content
        /// prompts. Last comes the page's own navigation back.
        /// </summary>
        protected override void OnBackKeyPress(CancelEventArgs e) {

            if (spPhotoCommands.Visibility == Visibility.Visible) {
                spPhotoCommands.Visibility = Visibility.Collapsed;
                e.Cancel = true;
                return;
            }
            if (EmotionPanelContainer.Visibility == Visibility.Visible) {
                EmotionPanelContainer.Visibility = Visibility.Collapsed;
                _emotionButton.IconUri = new Uri("/Skins/Image/Common/appbar_face.png", UriKind.Relative);
                _emotionButton.Text = TalnenexLanguages.Emotion;
                e.Cancel = true;
                return;
            }

            // The prompt appears only when there is text or a chosen image. An empty page with no
            // image goes straight on.
            if (tbxStatus.Text.Length > 0 || ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg != null) {
                try {
                    if (ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.NewWeibo
                        || ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.FeedBack) {
                        // For NewWeibo and FeedBack, OK saves a draft and Cancel drops the draft
                        // id. Either way the page still leaves.
                        if (MessageBox.Show(TalnenexLanguages.SaveDraft, "", MessageBoxButton.OKCancel) == MessageBoxResult.OK) {
                            ViewModelLocator.Instance.SendWeiBoViewModel.SaveInDraftCommand.Execute(null);
                        }
                        else {
                            ViewModelLocator.Instance.SendWeiBoViewModel.DraftQueueId = "";
                        }
                    }
                    else {
                        // For comment, reply and retweet types no draft is offered. Cancel keeps
                        // the page open and OK lets the back continue with the text discarded.
                        if (MessageBox.Show(TalnenexLanguages.AbandonSend, "", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel) {
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                catch (Exception ex) {
                    // Errors from the prompt or the commands are logged and the back handling goes
                    // on.
                    Utils.Logger.LogException(ex);
                }
            }

            // In IsSendWeiboOnly mode the view model is not reset, and the default back behaviour
            // is left to run.
            if (ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboOnly) {
                return;
            }

            var vm = DataContext as SendWeiboViewModel;
            if (vm != null) {
                // The shared view model is reset and RequestBreak is set, and the default back is
                // cancelled. If there is no page to go back to, the press is consumed and the page
                // stays.
                vm.ResetProperty();
                vm.RequestBreak = true;
                e.Cancel = true;
                if (NavigationService.CanGoBack) {
                    // Both messenger subscriptions are dropped before leaving, so those messages
                    // no longer reach this page.
                    Messenger.Default.Unregister<bool>(this, "SendWeibo_Location");
                    Messenger.Default.Unregister<int>(this, "SendWeiboTextSelection");
                    NavigationService.GoBack();
                }
            }
        }

        /// <summary>
        /// Returns null when the DataContext is not a SendWeiboViewModel. Callers in this class
        /// dereference it directly.
        /// </summary>
        public SendWeiboViewModel VM {
            get { return DataContext as SendWeiboViewModel; }
        }

        /// <summary>
        /// This runs on every arrival, including returns from the mention and topic pickers. A user
        /// or topic chosen there is inserted at the caret and then cleared, so it is inserted once.
        /// IsSendWeiboOnly is only ever set to true here, never reset.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
            if (UserAccount.CurrentUser == null) {
                UserAccount.GetCurrentUser();
            }
            if (NavigationContext.QueryString.Keys.Contains("IsSendWeiboOnly")) {
                ViewModelLocator.Instance.SendWeiBoViewModel.IsSendWeiboOnly = true;
            }
            // The photo button is shown only for the NewWeibo type. It is added or removed on every
            // arrival because the type can differ from the one seen at construction.
            if (ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType != SendWeiboType.NewWeibo &&
                ApplicationBar.Buttons.Contains(_insertPhotoButton)) {
                    ApplicationBar.Buttons.Remove(_insertPhotoButton);
            }
            else if (!ApplicationBar.Buttons.Contains(_insertPhotoButton) && ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType == SendWeiboType.NewWeibo) {
                ApplicationBar.Buttons.Add(_insertPhotoButton);
            }

            // The picked user text goes in at the caret, replacing any selection. Status is then
            // copied from the box so the view model matches.
            if (!string.IsNullOrEmpty(ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser)) {
                
                this.InsertTextToStatus(ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser);
                ViewModelLocator.Instance.SendWeiBoViewModel.SelectAtUser = "";
                ViewModelLocator.Instance.SendWeiBoViewModel.Status = tbxStatus.Text;
                tbxStatus.Focus();
            }

            if (!string.IsNullOrEmpty(VM.SelectTopic)) {
                InsertTextToStatus(VM.SelectTopic);
                VM.SelectTopic = null;
                VM.Status = tbxStatus.Text;
                tbxStatus.Focus();
            }

            var callerParams = this.NavigationContext.QueryString;
            // The page State keeps the last shared FileId. Coming back with the same id does not
            // share the image a second time.
            if (callerParams.ContainsKey("FileId")) {
                if (!State.ContainsKey("hasFileId")
                   || callerParams["FileId"].ToString() != State["hasFileId"].ToString()) {
                    try {
                        var fileId = callerParams["FileId"];
                        State.Add("hasFileId", fileId);
                        VM.ShareImage(fileId);
                    }
                    catch (Exception ex) {
                        Utils.Logger.LogException(ex);
                        throw;
                    }
                }

            }
            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// Saves the caret under the same key used by Loaded and Current_Deactivated. Any open
        /// photo panel is closed before the page is left.
        /// </summary>
        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e) {
            Tombstoning.Save("SendWeiboSelectionStart", tbxStatus.SelectionStart);
            if (spPhotoCommands.Visibility == Visibility.Visible) {
                spPhotoCommands.Visibility = Visibility.Collapsed;
            }
            Utils.Logger.Info("From " + this.ToString() + " To " + e.Uri.ToString());
            base.OnNavigatedFrom(e);
        }

        /// <summary>
        /// The worker's DoWork only posts the panel's construction to the UI dispatcher, because
        /// controls must be created on that thread. The completion handler posts its own work after
        /// that. With the dispatcher running posts in order, the panel exists by the time it is
        /// placed in the container.
        /// </summary>
        private void InitEmotionPanel() {
            if (_emotionPanel == null) {
                var worker = new BackgroundWorker();
                worker.DoWork += worker_DoWork;
                worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                worker.RunWorkerAsync();
            }
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                          {
                                                              EmotionPanelContainer.Content = null;
                                                              EmotionPanelContainer.Content = _emotionPanel;
                                                          });
        }

        void worker_DoWork(object sender, DoWorkEventArgs e) {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                                                          {
                                                              _emotionPanel = new WeiboEmotionPanel();
                                                              _emotionPanel.Margin = new Thickness(8, 0, 0, 0);
                                                              _emotionPanel.SelectEvent += SelectEmotion;
                                                          });
        }

        /// <summary>
        /// The emotion panel passes the chosen emotion text as the sender, which is inserted like
        /// typed text.
        /// </summary>
        private void SelectEmotion(object sender, EventArgs e) {
            this.InsertTextToStatus((string)sender);
        }

        /// <summary>
        /// 插入文字到光标位置
        /// </summary>
        /// <param name="text"></param>
        private void InsertTextToStatus(string text) {
            // The selection is replaced by the text. For example, with "hello world", start 6,
            // length 5 and text "[smile]", the result is "hello [smile]" with the caret at 13.
            // Status and the stored caret are updated so they match the box.
            int start = tbxStatus.SelectionStart;
            int selectionLength = tbxStatus.SelectionLength;
            tbxStatus.Text = tbxStatus.Text.Substring(0, start) + text + tbxStatus.Text.Substring(start + selectionLength);
            tbxStatus.SelectionStart = start + text.Length;
            ViewModelLocator.Instance.SendWeiBoViewModel.Status = tbxStatus.Text;
            Tombstoning.Save("SendWeiboSelectionStart", tbxStatus.SelectionStart);

        }

        /// <summary>
        /// When the caret is past half the text length and the scroller can move, it scrolls to the
        /// bottom. For 100 characters with the caret at 60, it scrolls.
        /// </summary>
        private void tbxStatus_TextChanged(object sender, TextChangedEventArgs e) {

            var index = tbxStatus.SelectionStart;
            if (index > tbxStatus.Text.Length / 2 && sv.ScrollableHeight > 0) {
                sv.ScrollToVerticalOffset(sv.ScrollableHeight);
            }
            // Pushes the text into the bound view model on every change, rather than waiting for
            // the binding's own update trigger.
            var exp = tbxStatus.GetBindingExpression(TextBox.TextProperty);
            if (exp != null) {
                exp.UpdateSource();
            }
            this.DisplayClearButtonOrNot();
            VM.SelectionStart = index;
            
            
        }

        /// <summary>
        /// Keeps the clear button visible while it has focus, even if the text box handlers would
        /// hide it.
        /// </summary>
        private void btnClearUserName_GotFocus(object sender, RoutedEventArgs e) {
            this.btnClearUserName.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Clearing goes through the view model command, and focus returns to the text box for new
        /// input.
        /// </summary>
        private void btnClearUserName_Click(object sender, RoutedEventArgs e) {
            ViewModelLocator.Instance.SendWeiBoViewModel.ClearTextCommand.Execute(null);
            this.tbxStatus.Focus();
        }
        
    }
}
