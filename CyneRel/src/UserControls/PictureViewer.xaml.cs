/*
 * Declares the picture viewer's scroll-completed handler delegate, a left or right snapping
 * direction, and its two viewing modes, each described below.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using ImageTools;
using ImageTools.Controls;
using ImageTools.IO.Gif;
using Microsoft.Phone.Shell;
using CyneRel.Model;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Windows.Resources;
using ExifLib;
using Microsoft.Xna.Framework.Media;

namespace CyneRel.UserControls
{
    /// <summary>
    /// Being internal, this delegate type can only be used within this assembly.
    /// </summary>
    internal delegate void ScrollCompletedEventHandler(object sender, ScrollCompletedEventArgs e);

    public enum Snapping
    {
        SnapLeft,
        SnapRight
    }

    public enum ViewMode
    {
        /// <summary>
        /// 用户导引模式。不出现左右控制按钮，图片可移动
        /// </summary>
        UserGuide,

        /// <summary>
        /// 图片列表显示模式。出现左右控制按钮，不可移动
        /// </summary>
        PictureListViewer
    }
}
