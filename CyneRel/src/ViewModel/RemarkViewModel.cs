using System;
using Microsoft.Phone.Tasks;
using JalvabexUI.Command;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Service;
using Utils;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// The prompt to review the app, opened by MainUserViewModel once the activation count passes
    /// Constants.MaxLoginCount. Reviewing now or never stores a negative maximum, which turns the
    /// prompt off; "next time" starts the count again.
    /// </summary>
    public class RemarkViewModel : DialogViewModelBase
    {
        DelegateCommand _remarkNowCommand;
        DelegateCommand _remarkNextCommand;
        DelegateCommand _remarkNeverCommand;

        public RemarkViewModel()
        {
        }

        /// <summary>
        /// Opens the app's store page, where it can be reviewed.
        /// </summary>
        public DelegateCommand RemarkNowCommand
        {
            get
            {
                return _remarkNowCommand ?? (_remarkNowCommand = new DelegateCommand(() =>
                {
                    PersistData.AddOrUpdateValueNeedMenuSave(Constants.MaxLoginCount, -1);
                    Close();
                    new MarketplaceDetailTask
                    {
                        ContentType = MarketplaceContentType.Applications,
                        ContentIdentifier = CommonRequest.weiboProductID
                    }.Show();
                }));
            }
        }

        public DelegateCommand RemarkNextCommand
        {
            get
            {
                return _remarkNextCommand ?? (_remarkNextCommand = new DelegateCommand(() =>
                {
                    PersistData.AddOrUpdateValueNeedMenuSave(Constants.CurrentLoginCount, 0);
                    Close();
                }));
            }
        }

        public DelegateCommand RemarkNeverCommand
        {
            get
            {
                return _remarkNeverCommand ?? (_remarkNeverCommand = new DelegateCommand(() =>
                {
                    PersistData.AddOrUpdateValueNeedMenuSave(Constants.MaxLoginCount, -1);
                    Close();
                }));
            }
        }
    }
}
