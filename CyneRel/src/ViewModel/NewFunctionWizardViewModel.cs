/*
 * Runs a three-page image wizard. The constructor records in persisted settings that the app is no
 * longer on its first start, then loads the wizard images. The view moves SelectIndex, and IsStart
 * turns true on the last page. The start command navigates to the main user view and, when
 * IsShareToWeibo is set, sends a share request through NetEngine.
 */
using System;
using CyneRel.Common;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Utils;
using TalbeVo;

namespace CyneRel.ViewModel
{
    public class NewFunctionWizardViewModel : ViewModelBase
    {
        public List<BitmapImage> Wizards { get; set; }

        /// <summary>
        /// Starts on the first image; IsStart compares this index against the last index of
        /// Wizards.
        /// </summary>
        private int _selectIndex = 0;
        private bool _isShareToWeibo = true;

        public NewFunctionWizardViewModel(INavigationService service)
            : base(service)
        {
            // 不是第一次启动
            PersistData.AddOrUpdateValue(Constants.IsFirstTimeStartUp, false);
            // MaxCount and IsStart both depend on this list's length, so adding an image moves
            // which index counts as the last page.
            Wizards = new List<BitmapImage>{
                   new BitmapImage{ UriSource = new Uri("/Skins/Image/UserWizard/Wizard_1.jpg", UriKind.Relative)},
                   new BitmapImage {UriSource = new Uri("/Skins/Image/UserWizard/Wizard_2.jpg", UriKind.Relative)},
                   new BitmapImage{UriSource = new Uri("/Skins/Image/UserWizard/Wizard_3.jpg",UriKind.Relative)}
            };
        }

        public bool IsStart
        {
            get
            {
                // With three images the last index is 2, so IsStart is true only when SelectIndex
                // is 2.
                if (SelectIndex == MaxCount - 1)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsShareToWeibo
        {
            get { return _isShareToWeibo; }
            set { _isShareToWeibo = value; }
        }

        public int MaxCount
        {
            get { return Wizards.Count; }
        }

        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                RaisePropertyChanged(() => IsStart);
            }
        }

        private void ShareWeibo()
        {
            var net = new NetEngine();
            // A new NetEngine is created on each call, and this method handles no response.
            net.NetRequest(NetDefine.ServiceType.ShareToWeibo, null, NetDefine.DataType.JsonObject, null);
        }

        private DelegateCommand _startWeiboCommand;
        public DelegateCommand StartWeiboCommand
        {
            get
            {
                // The command is built on first read and cached, so later reads return the same
                // instance.
                return _startWeiboCommand ?? (_startWeiboCommand = new DelegateCommand(() =>
                {
                    Uri urlstr = new Uri("/View/MainUserView.xaml", UriKind.Relative);
                    NavigationService.Navigate(urlstr);
                    // The flag is read when the command executes; it starts as true unless the
                    // view changes it.
                    if(IsShareToWeibo)
                    {
                        ShareWeibo();
                    }
                }));
            }
        }
    }
}
