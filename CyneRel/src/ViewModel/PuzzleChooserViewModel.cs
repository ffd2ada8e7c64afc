/*
 * Lets the user pick two to four pictures from the phone's media library for a puzzle, browsing
 * them in four tabs chosen by SelectedIndex. Setting SelectedIndex fills that tab's collection the
 * first time through LoadByFolders and LoadPictures, which turn each Picture into an ImageItem
 * holding a thumbnail and a full-size bitmap. The select and unselect commands edit
 * SelectedImages, and DoPuzzle navigates to the puzzle view with a copy of that list. Only the tab
 * index and the selected pictures' names survive tombstoning. Activation rebuilds the selection by
 * matching those names against the library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Threading;
using System.Collections.ObjectModel;
using JalvabexUI.ViewModel;
using JalvabexUI.Sevices;
using JalvabexUI.Command;
using Microsoft.Xna.Framework.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Device.Location;

namespace CyneRel.ViewModel
{
    public class PuzzleChooserViewModel : ViewModelBase
    {
        /// <summary>
        /// These are compared with MediaLibrary album names to decide which collection a folder's
        /// pictures go into.
        /// </summary>
        private const string Sample_Pictures = "Sample Pictures";
        private const string Saved_Pictures = "Saved Pictures";
        private const string Camera_Roll = "Camera Roll";
        private const string Favorite_Pictures = "Favorite Pictures";
        /// <summary>
        /// Tab index: 0 sample pictures, 1 camera roll, 2 saved pictures, 3 all other pictures; any
        /// other value loads nothing.
        /// </summary>
        private int _selectedIndex;
        public ObservableCollection<ImageItem> DefaultImages { get; set; }
        public ObservableCollection<ImageItem> SavedImages { get; set; }
        public ObservableCollection<ImageItem> CameraRollImage { get; set; }
        public ObservableCollection<ImageItem> FavoritedImages { get; set; }
        public ObservableCollection<ImageItem> SelectedImages { get; set; }

        private string _refreshLoadingTitle = Languages.TalnenexLanguages.loading;

        public PuzzleChooserViewModel(INavigationService nav)
            : base(nav)
        {
            DefaultImages = new ObservableCollection<ImageItem>();
            SavedImages = new ObservableCollection<ImageItem>();
            CameraRollImage = new ObservableCollection<ImageItem>();
            FavoritedImages = new ObservableCollection<ImageItem>();
            SelectedImages = new ObservableCollection<ImageItem>();
            IsBeingActivated();
        }

        public override void IsBeingActivated()
        {
            // Assigning through the property rather than the field also loads the restored tab's
            // pictures.
            SelectedIndex = Tombstoning.Load<int>("PuzzleChooserSelectedIndex", 0);
            // For each saved name, the first library picture with that name is added. Names no
            // longer found in the library are skipped, so the rebuilt selection can be shorter.
            List<string> selectedImageNames = Tombstoning.Load<List<string>>("PuzzleChooserSelectedImages", null);
            if (selectedImageNames != null && selectedImageNames.Count > 0)
            {
                try
                {
                    MediaLibrary mediaLibrary = new MediaLibrary();
                    for (int i = 0; i < selectedImageNames.Count; i++)
                    {
                        var name = selectedImageNames[i];
                        if (mediaLibrary.Pictures != null && mediaLibrary.Pictures.Count > 0)
                        {
                            foreach (var picture in mediaLibrary.Pictures)
                            {
                                if (picture.Name == name)
                                {
                                    SelectedImages.Add(ImageItem.FromPicture(picture));
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
            base.IsBeingActivated();
        }

        public override void IsBeingDeactivated()
        {
            Tombstoning.Save("PuzzleChooserSelectedIndex", SelectedIndex);
            // Names are written only when something is selected; an empty selection writes no
            // entry.
            if (SelectedImages != null && SelectedImages.Count > 0)
            {
                List<string> selectedImageNames = new List<string>();
                foreach (var image in SelectedImages)
                {
                    selectedImageNames.Add(image.Name);
                }
                Tombstoning.Save("PuzzleChooserSelectedImages", selectedImageNames);
            }
            base.IsBeingDeactivated();
        }
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;
                // A tab loads only while its collection is empty, so returning to it reuses the
                // loaded images. A folder with no pictures is scanned again every time its tab is
                // chosen.
                if (value == 0 && DefaultImages.Count == 0)
                {
                    LoadByFolders(Sample_Pictures);
                }
                else if (value == 1 && CameraRollImage.Count == 0)
                {
                    LoadByFolders(Camera_Roll);
                }
                else if (value == 2 && SavedImages.Count == 0)
                {
                    LoadByFolders(Saved_Pictures);
                }
                else if (value == 3 && FavoritedImages.Count == 0)
                {
                    LoadByFolders(Favorite_Pictures);
                }
                RaisePropertyChanged(() => SelectedIndex);
            }
        }

        private bool _isBusy = false;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public string RefreshLoadingTitle
        {
            get
            {
                return _refreshLoadingTitle;
            }
            set
            {
                _refreshLoadingTitle = value;
                RaisePropertyChanged("RefreshLoadingTitle");
            }
        }

        private DelegateCommand<ImageItem> _selectImageCommand;
        public DelegateCommand<ImageItem> SelectImageCommand
        {
            get
            {
                return _selectImageCommand ?? (_selectImageCommand = new DelegateCommand<ImageItem>(p =>
                {
                    // Four is the upper limit; a fifth pick shows the tip and is ignored.
                    if (SelectedImages.Count == 4)
                    {
                        System.Windows.MessageBox.Show(Languages.TalnenexLanguages.PuzzleMaxTip);
                        return;
                    }
                    SelectedImages.Add(p);
                }));
            }
        }

        private DelegateCommand<ImageItem> _unSelectImageCommand;
        public DelegateCommand<ImageItem> UnSelectImageCommand
        {
            get
            {
                return _unSelectImageCommand ?? (_unSelectImageCommand = new DelegateCommand<ImageItem>(p =>
                {
                    // Removes one occurrence of the item and does nothing if it is not selected.
                    if (SelectedImages.Contains(p))
                    {
                        SelectedImages.Remove(p);
                    }
                }));
            }
        }


        /// <summary>
        /// Sets IsBusy, then queues thread-pool work that at once posts the whole library scan back
        /// to the UI dispatcher. The ImageItem bitmaps are created and the collections filled
        /// there. Only the first album whose name equals folderName is processed.
        /// </summary>
        private void LoadByFolders(string  folderName)
        {
            IsBusy = true;
            #region 加载默认图片
            ThreadPool.QueueUserWorkItem(o =>
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    MediaLibrary library = new MediaLibrary();
                    if (library.RootPictureAlbum != null && library.RootPictureAlbum.Albums != null)
                    {
                        foreach (var folder in library.RootPictureAlbum.Albums)
                        {
                            if (folder.Name == folderName)
                            {
                                if (folder.Name == Sample_Pictures)
                                {
                                    LoadPictures(DefaultImages, folder.Pictures);
                                    break;
                                }
                                else if (folder.Name == Saved_Pictures)
                                {
                                    LoadPictures(SavedImages, folder.Pictures);
                                    break;
                                }
                                else if (folder.Name == Camera_Roll)
                                {
                                    LoadPictures(CameraRollImage, folder.Pictures);
                                    break;
                                }
                                else
                                {
                                    //加载收藏和共享过来的图片
                                    if (library.Pictures != null && library.Pictures.Count > 0)
                                    {
                                        // Reached only when an album with the favorites name
                                        // exists. Its own contents are not read; instead every
                                        // library picture outside the sample, camera roll and
                                        // saved albums is added, newest first.
                                        List<Picture> items = library.Pictures.OrderByDescending(p => p.Date).ToList();
                                        foreach (var item in items)
                                        {
                                            if (item.Album.Name != Camera_Roll && item.Album.Name != Sample_Pictures && item.Album.Name != Saved_Pictures)
                                            {
                                                FavoritedImages.Add(ImageItem.FromPicture(item));
                                            }
                                        }

                                    }
                                }
                                // Stops the album scan after the first album with a matching name.
                                break;
                            }
                        }

                    }

                    // Cleared in the same posted block, so it also turns off when no album
                    // matched.
                    IsBusy = false;
                });
            }
            );
            #endregion
        }

        private void LoadPictures(ObservableCollection<ImageItem> source, PictureCollection pictures)
        {
            // Pictures are listed newest first by their Date.
            List<Picture> items = pictures.OrderByDescending(p => p.Date).ToList();
            foreach (var item in items)
            {
                source.Add(ImageItem.FromPicture(item));
            }
        }

        public void DoPuzzle()
        {
            // At least two pictures are needed; with fewer, the tip is shown and no navigation
            // happens.
            if (SelectedImages.Count < 2)
            {
                System.Windows.MessageBox.Show(Languages.TalnenexLanguages.PuzzleLessTip);
                return;
            }
            NavigationService.Navigate(new Uri("/View/PuzzleView.xaml", UriKind.Relative), () =>
                {
                    // ToList hands the puzzle its own list, so later changes to SelectedImages do
                    // not alter it.
                    return new PuzzleViewModel(NavigationService) { SelectedImages = SelectedImages.ToList() };
                }
                );

        }
    }

    /// <summary>
    /// Wraps one library picture as a thumbnail for list display (ImageSource) and a full-size
    /// WriteableBitmap (Image) for the puzzle. FlowHeight is not set here.
    /// </summary>
    public class ImageItem
    {
        public string Name { get; set; }
        public WriteableBitmap Image { get; set; }
        public BitmapImage ImageSource { get; set; }
        public int FlowHeight { get; set; }

        /// <summary>
        /// Decodes both the thumbnail and the full-size image for every picture. Both streams are
        /// read into bitmaps before they are closed, and the using block disposes the Picture on
        /// return.
        /// </summary>
        public static ImageItem FromPicture(Picture picture)
        {
            using (picture)
            {
                ImageItem item = new ImageItem();
                item.Name = picture.Name;
                BitmapImage bi = new BitmapImage();
                var stream = picture.GetThumbnail();
                bi.SetSource(stream);
                item.ImageSource = bi;
                BitmapImage bi1 = new BitmapImage();
                var stream1 = picture.GetImage();
                bi1.SetSource(stream1);
                // The WriteableBitmap is built from the decoded full image so that its pixels can
                // be read or changed.
                item.Image = new WriteableBitmap(bi1);
                stream.Close();
                stream.Dispose();
                stream1.Close();
                stream1.Dispose();
                return item;
            }
        }
    }
}
