/*
 * A candidate user for an @ suggestion, read from the JSON keys uid, nickname and remark, with an
 * avatar attached later. The image members follow the same pattern as the user model: a lazily
 * created wrapper, the S_DefaultProfile resource until SetProfileImageSource supplies an image,
 * and an ImageSource notification when it does. Remark turns the raw remark into a bracketed
 * display string.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using Newtonsoft.Json;
using Utils;
namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// @推荐候选用户
    /// </summary>
    public class Suggestion : ObservableObject
    {
        /// <summary>
        /// 推荐用户的UID
        /// </summary>
        [JsonProperty("uid")]        
        public string uid { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [JsonProperty("nickname")]        
        public string nickname { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [JsonProperty("remark")]        
        public string _remark { get; set; }

        public string ProfileImage { get; set; } 
                
        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool isSelected ;

        /// <summary>
        /// Raises no change notification, unlike the image members below.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected ;
            }
            set
            {
                isSelected = value ;
            }
        }

        #region Image

        Utils.WeakReference<BitmapImage> bitmapImage;
        public ImageSource ImageSource
        {
            get
            {
                if (bitmapImage == null)
                {
                    bitmapImage = new WeakReference<BitmapImage>(null);
                }
                // Returns the held image only when the wrapper has one and reports it alive;
                // otherwise it returns the default profile resource.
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
                bitmapImage = new Utils.WeakReference<BitmapImage>(null);
            }
            bitmapImage.Target = img;
            RaisePropertyChanged("ImageSource");
        }
        #endregion

        public string Remark
        {
            get
            {
                // A null or empty remark gives an empty string. Otherwise the remark is passed to
                // ChineseWordHelper.GetString with 10 and the result is wrapped in parentheses, so
                // a result R becomes "(R)".
                if (string.IsNullOrEmpty(_remark))
                {
                    return "";
                }
                return "(" + ChineseWordHelper.GetString(_remark, 10) + ")" ;
            }
        }
    }
 
}
