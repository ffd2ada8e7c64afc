using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CyneRel.Common
{
    /// <summary>
    /// The active skin's brushes, colours, styles and images, read from
    /// Application.Current.Resources under the key of the member's own name and kept until Reset.
    /// An image entry may be a BitmapImage or the path of the image; a colour may be a Color or a
    /// SolidColorBrush.
    /// </summary>
    public static class ResourceConstants
    {
        private static readonly Dictionary<string, object> cache = new Dictionary<string, object>();
        private static SolidColorBrush _oldColor;
        private static SolidColorBrush _newColor;

        /// <summary>
        /// Drops every cached value, so the next read comes from the skin merged since.
        /// </summary>
        public static void Reset()
        {
            lock (cache)
            {
                cache.Clear();
            }
            _oldColor = null;
            _newColor = null;
        }

        private static object Read(string key)
        {
            object value;
            lock (cache)
            {
                if (cache.TryGetValue(key, out value))
                    return value;
            }
            if (Application.Current == null || !Application.Current.Resources.TryGetValue(key, out value))
                return null;
            if (value is string || value is Uri)
                value = new BitmapImage(value as Uri ?? new Uri((string)value, UriKind.RelativeOrAbsolute));
            lock (cache)
            {
                cache[key] = value;
            }
            return value;
        }

        private static SolidColorBrush SolidBrush(string key)
        {
            return Read(key) as SolidColorBrush;
        }

        private static Brush Brush(string key)
        {
            return Read(key) as Brush;
        }

        private static Style Style(string key)
        {
            return Read(key) as Style;
        }

        private static BitmapImage Image(string key)
        {
            return Read(key) as BitmapImage;
        }

        private static Color Color(string key)
        {
            object value = Read(key);
            if (value is Color)
                return (Color)value;
            SolidColorBrush brush = value as SolidColorBrush;
            return brush != null ? brush.Color : Colors.Transparent;
        }

        /// <summary>Time of an item already read (the skin's S_OldTime).</summary>
        public static SolidColorBrush oldColor
        {
            get { return _oldColor ?? (_oldColor = SolidBrush("S_OldTime")); }
            set { _oldColor = value; }
        }

        /// <summary>Time of a new item (the skin's S_NewTime).</summary>
        public static SolidColorBrush newColor
        {
            get { return _newColor ?? (_newColor = SolidBrush("S_NewTime")); }
            set { _newColor = value; }
        }

        public static Color AppbarColor { get { return Color("AppbarColor"); } }
        public static Color AppbarForeground { get { return Color("AppbarForeground"); } }

        public static Brush Background_Portrait { get { return Brush("Background_Portrait"); } }
        public static Brush Background_Landscape { get { return Brush("Background_Landscape"); } }
        public static SolidColorBrush DisplayNameForeground { get { return SolidBrush("DisplayNameForeground"); } }
        public static Brush FromForeground { get { return Brush("FromForeground"); } }
        public static Brush BtnMoreForeground { get { return Brush("BtnMoreForeground"); } }
        public static Brush S_ForwordColor { get { return Brush("S_ForwordColor"); } }
        public static Brush S_Retweet_Border { get { return Brush("S_Retweet_Border"); } }
        public static Brush S_retweetBG { get { return Brush("S_retweetBG"); } }
        public static SolidColorBrush S_RichForeground { get { return SolidBrush("S_RichForeground"); } }
        public static SolidColorBrush S_DMForeground { get { return SolidBrush("S_DMForeground"); } }
        public static SolidColorBrush S_ScreenNameForeground { get { return SolidBrush("S_ScreenNameForeground"); } }

        public static Style GeneralButtonStyle { get { return Style("GeneralButtonStyle"); } }
        public static Style S_tbkForRepost { get { return Style("S_tbkForRepost"); } }
        public static Style S_tbkRichText { get { return Style("S_tbkRichText"); } }
        public static Style S_tbkPOIName { get { return Style("S_tbkPOIName"); } }
        public static Style S_tbkPOIAddress { get { return Style("S_tbkPOIAddress"); } }
        public static Style S_tbkPOINum { get { return Style("S_tbkPOINum"); } }

        public static BitmapImage VipImage { get { return Image("VipImage"); } }
        public static BitmapImage DaRenImage { get { return Image("DaRenImage"); } }
        public static BitmapImage EnterpriseVipImage { get { return Image("EnterpriseVipImage"); } }
        public static BitmapImage S_MusicPlay { get { return Image("S_MusicPlay"); } }
        public static BitmapImage S_MusicPause { get { return Image("S_MusicPause"); } }
        public static BitmapImage S_POI2012 { get { return Image("S_POI2012"); } }
        public static BitmapImage S_POIBuilding { get { return Image("S_POIBuilding"); } }
        public static BitmapImage S_POICompany { get { return Image("S_POICompany"); } }
        public static BitmapImage S_POIEntertainment { get { return Image("S_POIEntertainment"); } }
        public static BitmapImage S_POIFood { get { return Image("S_POIFood"); } }
        public static BitmapImage S_POIHotel { get { return Image("S_POIHotel"); } }
        public static BitmapImage S_POILocation { get { return Image("S_POILocation"); } }
        public static BitmapImage S_POIPark { get { return Image("S_POIPark"); } }
        public static BitmapImage S_POISchool { get { return Image("S_POISchool"); } }
        public static BitmapImage S_POIShopping { get { return Image("S_POIShopping"); } }
        public static BitmapImage DefaultProfile { get { return Image("DefaultProfile"); } }
        public static BitmapImage DefaultBigProfileImage { get { return Image("DefaultBigProfileImage"); } }
        public static BitmapImage SmallDefaultProfileImage { get { return Image("SmallDefaultProfileImage"); } }
        public static BitmapImage CommentIndicatorImage { get { return Image("CommentIndicatorImage"); } }
        public static BitmapImage RepostIndicatorImg { get { return Image("RepostIndicatorImg"); } }
        public static BitmapImage ImgIndicator { get { return Image("ImgIndicator"); } }
        public static BitmapImage ReplyCommentPath { get { return Image("ReplyCommentPath"); } }
        public static BitmapImage BigRepostImgPath { get { return Image("BigRepostImgPath"); } }
        public static BitmapImage S_SmallLocation { get { return Image("S_SmallLocation"); } }
        public static BitmapImage S_POINumber { get { return Image("S_POINumber"); } }
        public static BitmapImage S_POISelected { get { return Image("S_POISelected"); } }
        public static BitmapImage S_ProfileBG { get { return Image("S_ProfileBG"); } }

        /// <summary>The new-message sound, a content file path (the skin's NewMsgMusic string).</summary>
        public static string NewMsgMusic
        {
            get
            {
                object value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue("NewMsgMusic", out value))
                    return value as string;
                return null;
            }
        }

        /// <summary>The Start tile that opens the post editor alone.</summary>
        public static readonly Uri SendWeiboPinUrl = new Uri("/View/SendWeiboView.xaml?IsSendWeiboOnly=true", UriKind.Relative);
    }
}
