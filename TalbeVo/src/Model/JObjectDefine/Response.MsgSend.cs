/*
 * Holds an outgoing direct message: its text, recipient id, optional attached file name and path,
 * and upload progress. curDate, UpState, TotalSize and SendedSize are marked JsonIgnore, so
 * Json.NET leaves them out. The progress properties notify bindings; the content and file fields
 * do not. JMsg reads content and curDate from it when its own server fields are empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NetDefine;
namespace TalbeVo.Model.JObjectDefine
{
    public class MsgSend :ObservableObject
    {
        /// <summary>
        /// Decides by extension only, ignoring case: "a.JPG" and "b.png" give true, while "c.gif"
        /// and the empty default give false.
        /// </summary>
        public bool IsAttachmentIsImage
        {
            get {
                if (fileName.EndsWith(".jpg",StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                return true;
                return false;
            }
        }
        
       
        private string _content = "";
        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
        private string _ToUserId = "";
        public string ToUserId
        {
            get
            {
                return _ToUserId;
            }
            set
            {
                _ToUserId = value;
            }
        }
        private string _fileName = "";
        public string fileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        private string _filePath = "";
        public string filePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }
        /// <summary>
        /// Records the local clock when the object is created, unless it is set later.
        /// </summary>
        private DateTime _curDate = DateTime.Now;
        [Newtonsoft.Json.JsonIgnore]
        public DateTime curDate
        {
            get
            {
                return _curDate;
            }
            set
            {
                _curDate = value;
            }
        }
        private UploadState _upState;
        [Newtonsoft.Json.JsonIgnore]
        public UploadState UpState
        {
            get { return _upState; }
            set
            {
                _upState = value;
                // A failure resets the sent amount to zero before UpState is raised, so SendedSize
                // raises its own change first and progress bindings drop to zero.
                if (_upState == UploadState.Failed)
                    SendedSize = 0;
                RaisePropertyChanged("UpState");
            }
        }

        private double _totalSize;
        [Newtonsoft.Json.JsonIgnore]
        public double TotalSize
        {
            get { return _totalSize; }
            set
            {
                _totalSize = value;
                RaisePropertyChanged("TotalSize");
            }
        }

        private double _SendedSize;
        [Newtonsoft.Json.JsonIgnore]
        public double SendedSize
        {
            get { return _SendedSize; }
            set
            {
                _SendedSize = value;
                RaisePropertyChanged("SendedSize");
            }
        }
    }
}
