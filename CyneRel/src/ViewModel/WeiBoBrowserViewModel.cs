using System;
using System.Collections.Generic;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// The in-app browser page. The phone's browser control keeps no history of its own here, so
    /// the view model records each page it showed (NewUir) and the back and forward commands
    /// navigate the control along that record.
    /// </summary>
    public class WeiBoBrowserViewModel : ViewModelBase
    {
        private readonly List<string> history = new List<string>();
        private int current = -1;
        // Set while the control goes to a page of the record, so NewUir moves along it instead of
        // cutting off the pages ahead.
        private string historyTarget;
        private bool _isLoading;

        DelegateCommand<WebBrowser> _refleshCommad;
        DelegateCommand<WebBrowser> _backCommad;
        DelegateCommand<WebBrowser> _forwardCommad;
        DelegateCommand _openIECommad;

        public WeiBoBrowserViewModel(INavigationService service)
            : base(service)
        {
        }

        /// <summary>
        /// Set when the page was opened from the sign-in page to register.
        /// </summary>
        public LoginViewModel LoginVM { get; set; }

        public bool IsRegister { get; set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }

        public DelegateCommand<WebBrowser> RefleshCommad
        {
            get
            {
                return _refleshCommad ?? (_refleshCommad = new DelegateCommand<WebBrowser>((browser) =>
                {
                    if (current >= 0)
                    {
                        GoTo(browser, current);
                    }
                }));
            }
        }

        public DelegateCommand<WebBrowser> BackCommad
        {
            get
            {
                return _backCommad ?? (_backCommad = new DelegateCommand<WebBrowser>((browser) =>
                {
                    if (current > 0)
                    {
                        GoTo(browser, current - 1);
                    }
                }));
            }
        }

        public DelegateCommand<WebBrowser> ForwardCommad
        {
            get
            {
                return _forwardCommad ?? (_forwardCommad = new DelegateCommand<WebBrowser>((browser) =>
                {
                    if (current >= 0 && current < history.Count - 1)
                    {
                        GoTo(browser, current + 1);
                    }
                }));
            }
        }

        /// <summary>
        /// Opens the page shown in the system browser.
        /// </summary>
        public DelegateCommand OpenIECommad
        {
            get
            {
                return _openIECommad ?? (_openIECommad = new DelegateCommand(() =>
                {
                    if (current >= 0)
                    {
                        new WebBrowserTask { Uri = new Uri(history[current], UriKind.Absolute) }.Show();
                    }
                }));
            }
        }

        /// <summary>
        /// Called when the control has gone to url: a new page drops the pages ahead of the
        /// current one and becomes the last.
        /// </summary>
        public void NewUir(string url)
        {
            if (historyTarget != null && historyTarget == url)
            {
                historyTarget = null;
            }
            else
            {
                historyTarget = null;
                if (current < 0 || history[current] != url)
                {
                    history.RemoveRange(current + 1, history.Count - current - 1);
                    history.Add(url);
                    current = history.Count - 1;
                }
            }
        }

        /// <summary>
        /// Forgets the pages shown, before a new address is loaded.
        /// </summary>
        public void ClearData()
        {
            history.Clear();
            current = -1;
            historyTarget = null;
            IsLoading = false;
        }

        /// <summary>
        /// Called as the page is left: nothing is loading any more.
        /// </summary>
        public void ClearValue()
        {
            IsLoading = false;
        }

        private void GoTo(WebBrowser browser, int index)
        {
            current = index;
            historyTarget = history[index];
            browser.Navigate(new Uri(history[index], UriKind.Absolute));
        }
    }
}
