/*
 * Holds the list of groups for a group-picker dialog: six built-in entries created in the
 * constructor, followed by groups that GroupService.GetAllGroup adds to the same collection.
 * Opening the dialog starts a download in two cases: when IsNeedRefresh is set, after Reset trims
 * the list back to the first six, or when no download has succeeded yet and exactly six entries
 * are present. Picking a group through SelectGroupCommand stores it, passes it to the Selected
 * callback and closes the dialog.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using JalvabexUI.ViewModel;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using Languages;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using CyneRel.Service;

namespace CyneRel.ViewModel
{
    public class WeiboGroupViewModel : DialogViewModelBase
    {
        private bool _isBusy;
        /// <summary>
        /// Must be assigned by the caller; while it is null, SelectGroupCommand ignores every pick.
        /// </summary>
        public Action<JGroup> Selected;
        /// <summary>
        /// Holds the result the download callback reports, so a false result makes the next Opened
        /// try again.
        /// </summary>
        private bool isDownloaded;

        public WeiboGroupViewModel(INavigationService service)
            : base(service)
        {
            Groups = new ObservableCollection<JGroup>();
            // The first entry keeps the default Id, unlike the other five with fixed negative ids,
            // and starts out as the selection.
            Groups.Add(new JGroup() { Name = TalnenexLanguages.AllGroup });
            Groups.Add(new JGroup() { Name = TalnenexLanguages.MyTalnenex, Id = "-2" });
            Groups.Add(new JGroup() { Name = TalnenexLanguages.Talnenex_Orign, Id = "-3" });
            Groups.Add(new JGroup() { Name = TalnenexLanguages.Talnenex_Pic, Id = "-4" });
            Groups.Add(new JGroup() { Name = TalnenexLanguages.Talnenex_Video, Id = "-5" });
            Groups.Add(new JGroup() { Name = TalnenexLanguages.Talnenex_Music, Id = "-6" });


            _selectGroup = Groups[0];

        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                this.RaisePropertyChanged(() => IsBusy);
            }

        }

        public ObservableCollection<JGroup> Groups { get; set; }

        private JGroup _selectGroup;
        public JGroup SelectGroup
        {
            get
            {
                // A null selection reads as the first entry as long as the list is not empty.
                if (_selectGroup == null && Groups.Count > 0)
                {
                    return Groups[0];
                }
                return _selectGroup;
            }

            set
            {
                _selectGroup = value;
                this.RaisePropertyChanged(() => SelectGroup);
            }
        }

        private DelegateCommand<JGroup> _selectGroupCommand;
        public DelegateCommand<JGroup> SelectGroupCommand
        {
            get
            {
                return _selectGroupCommand ?? (_selectGroupCommand = new DelegateCommand<JGroup>(p =>
                {
                    // Without a callback the selection is not stored and the dialog stays open.
                    if (Selected != null)
                    {
                        SelectGroup = p;
                        Selected(p);
                        Close();
                    }
                }));
            }
        }

        public void Reset()
        {
            // Keeps the first six entries and drops the rest, so 6 built-ins plus 10 downloaded
            // groups become 6. With fewer than six entries nothing happens,
            // GroupService.ResetGroup included.
            if (Groups.Count >= 6)
            {
                var g1 = Groups[0];
                var g2 = Groups[1];
                var g3 = Groups[2];
                var g4 = Groups[3];
                var g5 = Groups[4];
                var g6 = Groups[5];


                Groups.Clear();
                Groups.Add(g1);
                Groups.Add(g2);
                Groups.Add(g3);
                Groups.Add(g4);
                Groups.Add(g5);
                Groups.Add(g6);


                isDownloaded = false;
                GroupService.ResetGroup();

            }
        }

        public override void Opened()
        {
            //download group
            if (IsNeedRefresh)
            {
                // Cleared before the download starts, so a refresh request is used up by one
                // Opened call.
                IsNeedRefresh = false;

                IsBusy = true;
                Reset();
                GroupService.GetAllGroup(Groups, p =>
                {
                    IsBusy = false;
                    isDownloaded = p;
                }, true);
            }
            else if (!isDownloaded && Groups.Count == 6)
            {
                // The count check skips the download when the list holds anything other than the
                // six built-ins.
                IsBusy = true;

                GroupService.GetAllGroup(Groups, p =>
                {
                    IsBusy = false;
                    isDownloaded = p;
                }, true);
            }
        }

        public bool IsNeedRefresh { get; set; }
    }
}
