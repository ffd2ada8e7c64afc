/*
 * Keeps the list of photos chosen for a puzzle and passes finished puzzle images on to other
 * pages. Across tombstoning, the selection is stored as a list of picture names and rebuilt on
 * activation by matching those names against the phone's media library. PuzzleCompleted opens the
 * photo effects page with a new bitmap built from the result. SendFlowImage encodes the result as
 * JPEG, hands it to the shared send view model and returns to the previous page.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ImageTools.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using JalvabexUI.Command;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Helper;
using CyneRel.Model;
using ImageTools;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using System.IO;
using JalvabexUI.Messaging;
using Microsoft.Xna.Framework.Media;
using Image = System.Windows.Controls.Image;
using WriteableBitmap = System.Windows.Media.Imaging.WriteableBitmap;

namespace CyneRel.ViewModel
{
    public class PuzzleViewModel : JalvabexUI.ViewModel.ViewModelBase 
    {

        /// <summary>
        /// 已选择图片
        /// </summary>
        public List<ImageItem> SelectedImages { get; set; }

        /// <summary>
        /// The list is created before IsBeingActivated runs, because that method adds restored
        /// pictures to it straight away.
        /// </summary>
        public PuzzleViewModel(JalvabexUI.Sevices.INavigationService nav)
            : base(nav)
        {
            SelectedImages = new List<ImageItem>();
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // Gets null when nothing was saved under this key, and then the restore is skipped.
            var lastSelectImages = Tombstoning.Load<List<string>>("PuzzleSelectedImages", null);
            if (lastSelectImages!=null&&lastSelectImages.Count>0)
            {
                try
                {
                    var pictureLibrary = new MediaLibrary();
                    // For each saved name, scans the whole picture library and adds the first
                    // picture with an equal Name, keeping the saved order. A name with no match is
                    // skipped, and the break stops a second picture with the same name from being
                    // added.
                    for (int i = 0; i < lastSelectImages.Count; i++)
                    {
                        var fileName = lastSelectImages[i];
                        if (pictureLibrary.Pictures != null && pictureLibrary.Pictures.Count > 0)
                        {
                            foreach (Picture img in pictureLibrary.Pictures)
                            {
                                if (img.Name==fileName)
                                {
                                    SelectedImages.Add(ImageItem.FromPicture(img));
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {

                    throw;
                }
                
            }
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            // Only names are written, and only when at least one image is selected; activation
            // matches these names back to library pictures.
            if (SelectedImages!=null&&SelectedImages.Count>0)
            {
                List<string> nameList=new List<string>();

                foreach (var image in SelectedImages)
                {
                    nameList.Add(image.Name);
                }

                Tombstoning.Save("PuzzleSelectedImages", nameList);
            }
            base.IsBeingDeactivated();
        }


        public void PuzzleCompleted(WriteableBitmap bit)
        {
            // The target page's view model is built by this delegate. ImageFileName is the current
            // time as a Windows file time number, so each result gets a fresh numeric name.
            NavigationService.Navigate(new Uri("/View/PhotoEffectsView.xaml", UriKind.Relative), delegate
            {
                return new PhotoEffectsViewModel(NavigationService)
                       {
                           SelectedImage = new WriteableBitmap(bit),
                           ImageFileName = DateTime.Now.ToFileTime().ToString()
                       };
            });
        }

        /// <summary>
        ///     发送酷拍图片
        /// </summary>
        /// <param name="bitmap"></param>
        public void SendFlowImage(WriteableBitmap bitmap)
        {
            try
            {
                // Encodes the bitmap at full size with orientation 0 and quality 100, then lets
                // WeiboTool.ReduceQuality produce the upload file and report its name through
                // fileName.
                Stream s = new MemoryStream();
                bitmap.SaveJpeg(s, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                string fileName="";
                WeiboTool.ReduceQuality(s, DateTime.Now.ToFileTime().ToString(), out fileName);
                // The stream is rewound so SetSource reads the JPEG from its first byte rather
                // than from wherever the encode and reduce steps left it.
                s.Position = 0;

                // The send view model gets both a preview image and the path of the reduced file
                // to upload.
                ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg = new BitmapImage();
                ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg.SetSource(s);
                ViewModelLocator.Instance.SendWeiBoViewModel.UploadImagePath = fileName;

                s.Close();
                s.Dispose();
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
            }
            catch (Exception e)
            {
               throw;
            }
        }

       
    }
}
