/*
 * Drives a captcha prompt dialog. Show fills in the title, question text and picture from a
 * captcha object and opens the dialog. ChangeImageCommand fetches a fresh captcha over the
 * network, and SubmitCommand hands the typed answer to the OKClick callback. Visable marks a
 * pending operation: a fetch or a submit sets it true, and the fetch callback clears it through
 * the UI dispatcher. Callers assign OKClick and ClosedEvent before showing the dialog. Reset
 * detaches both and closes, while Closed raises ClosedEvent and then clears the text fields
 * without raising change notifications.
 */
using JalvabexUI.Command;
using JalvabexUI.PromptControl;
using JalvabexUI.ViewModel;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using TalbeVo;
namespace CyneRel.ViewModel
{
    public class AccountAbnormalViewModel : DialogViewModelBase
    {

        /// <summary>
        /// Receives the answer text. When it is null, SubmitCommand does nothing at all, not even
        /// setting Visable.
        /// </summary>
        public Action<string> OKClick;
        public Action ClosedEvent;
        private string _title;
        private string _inputTip;
        public string _errorMessage;
        private bool _errorMessageVisable;
        private string _keywords;
        private BitmapImage _imageSource;
        private bool _visable = false;

        private DelegateCommand _changeImageCommand;
        public DelegateCommand ChangeImageCommand
        {
            get
            {
                // Created on the first get and reused on later gets.
                return _changeImageCommand
                    ?? (_changeImageCommand = new DelegateCommand(() => { GetCaptureImage(); }));
            }
        }

        private DelegateCommand _submitCommand;
        public DelegateCommand SubmitCommand
        {
            get
            {
                return _submitCommand
                    ?? (_submitCommand = new DelegateCommand(() =>
                    {
                        if (OKClick != null)
                        {
                            Visable = true;
                            // A null Keywords is passed on as an empty string, so the callback
                            // never receives null.
                            OKClick(string.IsNullOrEmpty(Keywords) ? "" : Keywords);
                        }
                    }));
            }
        }

        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new DelegateCommand(() =>
                    {
                        base.Close();
                    }));
            }
        }

        private void GetCaptureImage()
        {
            Visable = true;
            // The callback runs off the UI thread, so each property change goes through the
            // dispatcher. Visable is cleared in a separate post even when the response is not a
            // captcha, so the busy state also ends when the fetch fails.
            NetEngine engine = new NetEngine() { insideCallBack = (t, s, r, sta) =>
            {
                TalbeVo.Model.JObjectDefine.JCaptcha captcha = r as TalbeVo.Model.JObjectDefine.JCaptcha;

                if (captcha != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        // Only a well-formed absolute URL replaces the picture; otherwise the
                        // previous image stays while the question still updates. The text "&p=png"
                        // is appended to the URL exactly as written.
                        if (Uri.IsWellFormedUriString(captcha.Pic, UriKind.Absolute))
                        {
                            ImageSource = new BitmapImage(new Uri(captcha.Pic + "&p=png", UriKind.Absolute));
                        }
                        InputTip = captcha.Question;
                        Keywords = "";
                        ErrorMessageVisable = false;
                    });
                }
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Visable = false;
                });
            } };
            // No argument object is sent, and the result arrives only through insideCallBack
            // above.
            engine.NetRequest(NetDefine.ServiceType.GetCaptcha, null, NetDefine.DataType.JSON, null);
        }


        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string InputTip
        {
            get
            {
                return _inputTip;
            }
            set
            {
                _inputTip = value;
                RaisePropertyChanged(() => InputTip);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set { _errorMessage = value; }
        }

        public bool ErrorMessageVisable
        {
            get
            {
                return _errorMessageVisable;
            }
            set
            {
                _errorMessageVisable = value;
                RaisePropertyChanged(() => ErrorMessageVisable);
            }
        }

        public string Keywords
        {
            get
            {
                return _keywords;
            }
            set
            {
                // A value ending in "\r" is treated as a submit and is not stored. SubmitCommand
                // runs with the previously stored Keywords, so the trailing return never reaches
                // the bound text.
                if (!string.IsNullOrEmpty(value) && value.EndsWith("\r"))
                {
                    SubmitCommand.Execute(null);
                }
                else
                {
                    _keywords = value;
                    RaisePropertyChanged(() => Keywords);
                }
            }
        }

        public BitmapImage ImageSource
        {
            get
            {
                return _imageSource;
            }
            set
            {
                _imageSource = value;
                RaisePropertyChanged(() => ImageSource);
            }
        }

        public bool Visable
        {
            get
            {
                return _visable;
            }
            set
            {
                _visable = value;
                RaisePropertyChanged(() => Visable);
            }
        }

        private void SetProperty(TalbeVo.Model.JObjectDefine.JCaptcha captcha, string title, bool showError)
        {
            // This reads Title before the next line replaces it. The error line therefore shows
            // only when a non-empty title from an earlier call is still held; Closed resets that
            // title to empty.
            ErrorMessageVisable = !string.IsNullOrEmpty(Title);
            Title = title;
            InputTip = captcha.Question;
            if (Uri.IsWellFormedUriString(captcha.Pic, UriKind.Absolute))
            {
                ImageSource = new BitmapImage(new Uri(captcha.Pic + "&p=png", UriKind.Absolute));
            }
            // Goes through the setter, so the input box is cleared and the change is notified.
            Keywords = "";
        }

        /// <summary>
        /// Visable is cleared first, so a busy state left from an earlier submit is hidden when the
        /// dialog reopens.
        /// </summary>
        public void Show(TalbeVo.Model.JObjectDefine.JCaptcha captcha, string title, bool showError)
        {
            Visable = false;
            SetProperty(captcha, title, showError);
            Open();
        }

        /// <summary>
        /// ClosedEvent runs before the fields are reset, so its handler still sees the old Keywords
        /// and Title. The backing fields are written directly, so bound controls are not notified
        /// of the cleared values.
        /// </summary>
        public override void Closed()
        {
            if (ClosedEvent != null)
            {
                ClosedEvent();
            }
            _keywords = "";
            _title = "";
            _inputTip = "";
            base.Closed();
        }

        /// <summary>
        /// The callbacks are cleared before base.Close, so a later submit or close no longer
        /// reaches the previous owner.
        /// </summary>
        public void Reset()
        {
            OKClick = null;
            ClosedEvent = null;
            base.Close();
        }
    }
}
