/*
 * Binds a recommended HotUser with follow state, a more flag and a profile image held through a
 * WeakReference wrapper. ImageSource returns the stored bitmap while Target is non-null and
 * IsAlive is true, and otherwise falls back to the S_DefaultProfile resource.
 * SetProfileImageSource stores a new bitmap and raises ImageSource so bound views read it again.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CyneRel.Common;
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Model
{
    public class RecommendUser : TalbeVo.Model.ObservableObject
    {
        private bool _isFollowed;
        private bool _isFollowEnabled;
        private bool _isMore;

        public HotUser User { get; set; }

        public bool IsFollowed
        {
            get { return _isFollowed; }
            set
            {
                _isFollowed = value;
                RaisePropertyChanged(() => IsFollowed);
            }
        }

        public bool IsFollowEnabled
        {
            get { return _isFollowEnabled; }
            set
            {
                _isFollowEnabled = value;
                RaisePropertyChanged(() => IsFollowEnabled);
            }
        }

        public bool IsMore
        {
            get { return _isMore; }
            // Unlike the other setters, this one names the property by string, so renaming IsMore
            // means changing the string too.
            set { _isMore = value;RaisePropertyChanged("IsMore"); }
        }

 

        private WeakReference<BitmapImage> bitmapImage;

        public ImageSource ImageSource
        {
            get
            {
                if (bitmapImage == null)
                {
                    // The wrapper is created lazily with no target, so a read before any image is
                    // set falls through to the default picture.
                    bitmapImage = new WeakReference<BitmapImage>(null);
                }

                if (bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return bitmapImage.Target;
                }

                return (BitmapImage)Application.Current.Resources["S_DefaultProfile"];
            }
        }

        public bool IsImageLoaded
        {
            get
            {
                // Uses the same test as ImageSource, so this is true exactly when ImageSource
                // would return the stored bitmap.
                if (bitmapImage != null && bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return true;
                }
                return false;
            }
        }

        public void SetProfileImageSource(BitmapImage img)
        {
            if (bitmapImage == null)
            {
                bitmapImage = new WeakReference<BitmapImage>(null);
            }

            // Passing null clears the stored image, and ImageSource then returns the default
            // picture again.
            bitmapImage.Target = img ;
            RaisePropertyChanged("ImageSource");
        }
    }
}
