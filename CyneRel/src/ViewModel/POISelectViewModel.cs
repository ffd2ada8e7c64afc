using System.Collections.ObjectModel;
using System.Windows;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using NetDefine;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// The places near the post's position. Picking one gives it to the post being written and
    /// goes back to it.
    /// </summary>
    public class POISelectViewModel : ViewModelBase
    {
        private bool _isBusy;
        DelegateCommand<POIInfo> _selectPOIInfoCommand;

        public POISelectViewModel(INavigationService service)
            : base(service)
        {
            POIs = new ObservableCollection<POIInfo>();
        }

        public ObservableCollection<POIInfo> POIs { get; private set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged(() => IsBusy);
            }
        }

        /// <summary>
        /// Asks the server for the places around the position; they replace the list shown.
        /// </summary>
        public void ShowPOIs(string latitude, string longitude)
        {
            IsBusy = true;
            NetEngine engine = new NetEngine();
            engine.insideCallBack = (type, isSuccess, response, state) =>
            {
                // The network callback may arrive off the UI thread, and IsBusy and POIs are bound
                // to the page, so both change only on the dispatcher.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    IsBusy = false;
                    POILists list = response as POILists;
                    // A failed reply leaves the current list as it is. So does a successful reply
                    // without a POILists or its POIInfos.
                    if (!isSuccess)
                    {
                        ErrorHandler.DisplayError(response, type);
                    }
                    else if (list != null && list.POIInfos != null)
                    {
                        // The old places are cleared only once a usable list has arrived, so the
                        // page never shows an empty list between two good answers.
                        POIs.Clear();
                        foreach (POIInfo poi in list.POIInfos)
                        {
                            POIs.Add(poi);
                        }
                    }
                    // This is reached on failure as well as success.
                    InformCallbackCompleted();
                });
            };
            engine.NetRequest(ServiceType.GETPOIBYGEO, new SearchPOIArg { lat = latitude, lon = longitude }, DataType.JSON);
        }

        public DelegateCommand<POIInfo> SelectPOIInfoCommand
        {
            get
            {
                return _selectPOIInfoCommand ?? (_selectPOIInfoCommand = new DelegateCommand<POIInfo>((poi) =>
                {
                    ViewModelLocator.Instance.SendWeiBoViewModel.SelectPOI = poi;
                    // The choice is handed over before navigating. When there is no page to go
                    // back to, it is still stored and this page stays.
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                }));
            }
        }
    }
}
