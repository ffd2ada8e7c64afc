/*
 * Stores one outgoing request in the local LINQ to SQL queue table and exposes it to bound UI.
 * Each mapped property raises PropertyChanging before storing its field and PropertyChanged after,
 * so the data context sees the old value for change tracking. The Binary version column gives
 * update conflict detection. Content returns a width-limited preview of the stored text. The
 * unmapped members hold upload progress text and the NetEngine used for sending.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Text.RegularExpressions;
using System.Windows;
using Hammock;
using Languages;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using TalbeVo;

namespace CyneRel.DataBase
{
    [Table]
    public class QueueItem : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private int _Id;

        /// <summary>
        /// The database assigns the key on insert, and AutoSync.OnInsert copies it back into Id
        /// after submitting, so a new item's Id is 0 until then.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false,
                AutoSync = AutoSync.OnInsert)]
        public int Id
        {
            get { return _Id; }
            set
            {
                NotifyPropertyChanging("Id");
                _Id = value;
                NotifyPropertyChanged("Id");
            }
        }

        private string _UserName;

        [Column]
        public string UserName
        {
            get { return _UserName; }
            set
            {
                NotifyPropertyChanging("UserName");
                _UserName = value;
                NotifyPropertyChanged("UserName");
            }
        }

        private string _Prefix;

        [Column]
        public string Prefix
        {
            get { return _Prefix; }
            set
            {
                NotifyPropertyChanging("Prefix");
                _Prefix = value;
                NotifyPropertyChanged("Prefix");
            }
        }

        private string _DataContent;

        [Column]
        public string DataContent
        {
            get { return _DataContent; }
            set
            {
                NotifyPropertyChanging("DataContent");
                _DataContent = value;
                NotifyPropertyChanged("DataContent");
            }
        }

        private string _Content;

        /// <summary>
        /// Storage makes LINQ to SQL read and write _Content directly. The full text is therefore
        /// persisted, and the truncating getter below only affects code and bindings that read the
        /// property.
        /// </summary>
        [Column(Storage = "_Content")]
        public string Content
        {
            get
            {
                if (string.IsNullOrEmpty(_Content))
                {
                    return "";
                }
                // Weighs each character: those in this CJK range, uppercase letters, 'm' and 'w'
                // count 2, and all others count 1. index keeps the last position where the running
                // total reached 29 or 30.
                Regex rm_cn_regex = new Regex("[\u4e00-\u9fa5]", RegexOptions.IgnoreCase);

                int rm_length = 0;
                int index = 0;

                for (int i = 0; i < _Content.Length; i++)
                {
                    if (rm_cn_regex.IsMatch(_Content[i].ToString()))
                        rm_length += 2;
                    else if (char.IsUpper(_Content[i]) || _Content[i] == 'm' || _Content[i] == 'w')
                        rm_length += 2;
                    else
                        rm_length += 1;

                    if (rm_length == 29 || rm_length == 30)
                        index = i;
                }
                // A total of exactly 30 can only be reached by the last character, so the whole
                // text is returned. With 31 lowercase letters the total hits 29 at i=28 and 30 at
                // i=29, so index=29 and the result is the first 29 letters plus "...". A total of
                // 28 or less returns the text unchanged.
                if (rm_length == 30)
                {
                    return _Content.Substring(0, index + 1);
                }
                else if (rm_length > 28)
                {
                    return _Content.Substring(0, index) + "...";
                }
                else
                {
                    return _Content;
                }
            }
            set
            {
                NotifyPropertyChanging("Content");
                _Content = value;
                NotifyPropertyChanged("Content");
            }
        }

        private NetDefine.ServiceType _cmdType;

        /// <summary>
        /// Stored as the enum's int value; State is stored the same way.
        /// </summary>
        [Column(DbType = "int")]
        public NetDefine.ServiceType CmdType
        {
            get { return _cmdType; }
            set
            {
                NotifyPropertyChanging("CmdType");
                _cmdType = value;
                NotifyPropertyChanged("CmdType");
            }
        }

        private DateTime _date;

        [Column(DbType = "DATETIME")]
        public DateTime Date
        {
            get { return _date; }
            set
            {
                NotifyPropertyChanging("Date");
                _date = value;
                NotifyPropertyChanged("Date");
            }
        }

        private NetDefine.SendState _state;

        [Column(DbType = "int")]
        public NetDefine.SendState State
        {
            get { return _state; }
            set
            {
                NotifyPropertyChanging("State");
                _state = value;
                NotifyPropertyChanged("State");
            }
        }

        /// <summary>
        /// LINQ to SQL compares this version value on update to detect conflicting changes; no
        /// property exposes it.
        /// </summary>
        [Column(IsVersion = true)] private Binary _version;

        /// <summary>
        /// Formats Date with the current culture's default date and time pattern.
        /// </summary>
        public string DateString
        {
            get
            {
                return _date.ToString();
            }
        }

        private string _ProgessString;

        /// <summary>
        /// Not mapped to a column, so only PropertyChanged is raised, for bindings that show upload
        /// progress.
        /// </summary>
        public string ProgessString
        {
            get { return _ProgessString; }
            set
            {
                _ProgessString = value;
                NotifyPropertyChanged("ProgessString");
            }
        }

        private NetEngine _net;

        public NetEngine net
        {
            get { return _net; }
            set { _net = value; }
        }

        //正在上传
        public void FileProgressNotify(object sender, FileProgressEventArgs e)
        {
            // Runs on the UI dispatcher because ProgessString feeds bound UI.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // Float division, then truncation: 1500 of 4000 bytes gives 0.375, shown as
                    // "37%".
                    var per = (float) e.BytesWritten/e.TotalBytes;
                    int percent = (int) (per*100);
                    ProgessString = string.Format("{0}%", percent);
                    Utils.Logger.Warn(String.Format("!!!Writen:{0},Total:{1}.", e.BytesWritten.ToString(),
                                                    e.TotalBytes.ToString()));
                    Utils.Logger.Warn(String.Format("!!!Writen percent:{0}", ProgessString));
                });
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            // Copies the delegate to a local, so a handler removed between the null check and the
            // call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyPropertyChanging Members

        public event PropertyChangingEventHandler PropertyChanging;

        private void NotifyPropertyChanging(String propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (null != handler)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #endregion
    }
}
