/*
 * Binds one recommended trend with its TrendId, RequestId and follow state for display. Each of
 * those setters raises a change notification even when the value is unchanged, while Trend itself
 * raises none.
 */
using JalvabexUI.ViewModel;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Model
{
    public class RecommendTrend :  ViewModelBase
    {
        private string _trendId;
        private string _requestId;
        
        public Trend Trend { get; set; }
        private bool _isFollowed;
        private bool _isFollowEnabled;

        public RecommendTrend() : base(null)
        {
        }

        public string TrendId
        {
            get { return _trendId; }
            set
            {
                _trendId = value;
                RaisePropertyChanged(() => TrendId);
            }
        }

        public string RequestId
        {
            get { return _requestId; }
            set 
            {
                _requestId = value;
                RaisePropertyChanged(() => RequestId);
            }
        }

        public bool IsFollowed
        {
            get { return _isFollowed; }
            set
            {
                _isFollowed = value;
                RaisePropertyChanged(() => IsFollowed);
            }
        }

        /// <summary>
        /// Kept apart from IsFollowed, so the follow control's enabled state can change without
        /// changing whether the trend is followed.
        /// </summary>
        public bool IsFollowEnabled
        {
            get { return _isFollowEnabled; }
            set
            {
                _isFollowEnabled = value;
                RaisePropertyChanged(() => IsFollowEnabled);
            }
        }
    }
}
