/*
 * Dialog view model that shows a status's middle-size picture and tracks its download. Assigning
 * SelectStatus resets the loading state and picks the GIF or bitmap path from the ".gif" suffix.
 * Opened raises both image properties, and the getter of the matching one queues the download
 * through ImageDLoader when it is read while the dialog is open. Download callbacks are ignored
 * after cancellation or once another status has been selected. Images are held only through weak
 * references, and Closed calls Clear to cancel, stop pending work and drop them.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageTools.IO;
using ImageTools.IO.Gif;
using Microsoft.Phone.Controls;
using JalvabexUI.Command;
using JalvabexUI.ViewModel;
using TalbeVo.Model.JObjectDefine;
using GarraRio;
using JalvabexUI.PromptControl;
using Languages;
using JalvabexUI.Messaging;
using System.Windows.Media.Animation;

using ImageTools;
using JalvabexUI.Sevices;

namespace CyneRel.ViewModel
{
    public class MiddleImageViewModel : DialogViewModelBase
    {
        bool _isLoading;
        bool _isBusy;
        bool _isGif;
        JStatus _selectStatus;
        bool _isSaving;

        public MiddleImageViewModel(INavigationService service) : base(service)
        {
            // Registers the ImageTools GIF decoder so GIF data can be decoded into an
            // ExtendedImage; this runs again for every new instance.
            Decoders.AddDecoder<GifDecoder>();
            IsAnimate = true;
        }

        /// <summary>
        /// Plain flag without change notification; ViewBigImageCommand turns it off only for the
        /// duration of its Close call.
        /// </summary>
        public bool IsAnimate { get; set; }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        public double OriginWidth { get; set; }
        public double OriginHeight { get; set; }
        /// <summary>
        /// Null when no origin is known: Open(stu) leaves it unchanged and Clear resets it to null.
        /// </summary>
        public Point? OriginPosition { get; set; }

        public void Open(JStatus stu, Point point)
        {
            SelectStatus = stu;
            OriginPosition = point;
            base.Open();
        }

        public void Open(JStatus stu)
        {
            SelectStatus = stu;
            base.Open();
        }

        /// <summary>
        /// Raising both notifications makes bindings read the getters again, and those getters
        /// start the download, so this only has an effect once IsOpen is true.
        /// </summary>
        public override void Opened()
        {
            RaisePropertyChanged(() => ImageSource);
            RaisePropertyChanged(() => GifImageSource);
        }

        public override void Closed()
        {
            Clear();
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        public bool IsGif
        {
            get { return _isGif; }
            set
            {
                _isGif = value;
                RaisePropertyChanged("IsGif");
            }
        }

        /// <summary>
        /// A null value is ignored and the previous status is kept. Otherwise the progress restarts
        /// at "0" (shown as "0%") and isCanceled is lifted so callbacks for this status are
        /// accepted. The suffix test ignores case, so "a.GIF" also takes the GIF path.
        /// </summary>
        public JStatus SelectStatus
        {
            get { return _selectStatus; }
            set
            {
                if (value != null)
                {
                    IsLoading = true;
                    DownloadedImageRate = "0";
                    _selectStatus = value;
                    isCanceled = false;
                    if (_selectStatus.BmiddlePic.EndsWith(".gif", StringComparison.CurrentCultureIgnoreCase))
                    {
                        IsGif = true;
                    }
                    else
                    {
                        IsGif = false;
                    }
                }
            }
        }

        public bool IsSaving
        {
            get { return _isSaving; }
            set
            {
                _isSaving = value;
                RaisePropertyChanged("IsSaving");
            }
        }

        DelegateCommand _viewBigImageCommand;
        public DelegateCommand ViewBigImageCommand
        {
            get
            {
                // The dialog is closed with IsAnimate off, and the flag is restored at once. A
                // true value is then sent under the "FullScreen" token before navigating, and the
                // big image page gets a new view model for the same status.
                return _viewBigImageCommand = new DelegateCommand(() =>
                  {
                      IsAnimate = false;
                      this.Close();
                      IsAnimate = true;
                      Messenger.Default.Send<bool>(true, "FullScreen");
                      this.NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative),
                          () => new BigImageViewModel(NavigationService) {SelectStatus = SelectStatus});
                  });
            }
        }





        private DelegateCommand _CloseCommand;
        public DelegateCommand CloseCommand
        {
            get
            {
                return _CloseCommand ?? (_CloseCommand = new DelegateCommand(() =>
                    {
                        this.Close();
                    }));
            }
        }


        private DelegateCommand _refreshCommand;
        public DelegateCommand RefreshCommand
        {
            get
            {
                return _refreshCommand ?? (_refreshCommand = new DelegateCommand(() =>
                        {
                            // A finished image is not fetched again. Otherwise the bitmap weak
                            // reference is dropped so the getter builds a new one, and the
                            // notification makes it read again, which queues a new download only
                            // when IsBusy is false.
                            if (IsImageDownloaded)
                            {
                                return;
                            }
                            bitmapImage = null;
                            RaisePropertyChanged(() => ImageSource);
                        }));
            }
        }

        /// <summary>
        /// Weak reference, so the decoded GIF can be collected; the getter then returns null even
        /// after a successful download.
        /// </summary>
        private WeakReference<ExtendedImage> gifImage;
        public ExtendedImage GifImageSource
        {
            get
            {
                // Reading this property has side effects. The first read while open, not
                // downloaded and not busy queues the download, and IsBusy stops later reads from
                // queuing it again. The value is null until the callback stores the image and
                // raises the change.
                if (_isGif && IsOpen)
                {
                    if (gifImage == null)
                    {
                        gifImage=new WeakReference<ExtendedImage>(null);
                    }
                    if (!IsImageDownloaded && !IsBusy)
                    {
                        IsBusy = true;
                        var url = SelectStatus.BmiddlePic;
                        var task = new GarraRio.ImageDLoader.ImageTask
                        {
                            id = SelectStatus.Id,
                            url = url,
                            type = ImageDefine.DImageType.IMG_STATUS_BIG,
                            loadCompleted = (id, imageUrl, image, stream) =>
                                {
                                    // A result is taken only for the current status and only
                                    // before cancellation. A failed download shows a toast, and in
                                    // both cases the loading and busy flags are reset.
                                    if (!isCanceled && SelectStatus != null &&  SelectStatus.Id.Equals(id))
                                    {
                                        if (image != null)
                                        {
                                            gifImage.Target = image as ExtendedImage;
                                            IsImageDownloaded = true;
                                            RaisePropertyChanged(() => GifImageSource);
                                        }
                                        else
                                        {
                                            ToastPrompt.Show(TalnenexLanguages.DownloadImageFailed);
                                        }
                                        IsLoading = false;
                                        IsBusy = false;
                                    }

                                },
                            DloadProgressNotify = (id, imageUrl, receivedSize, totalSize) =>
                            {
                                if (!isCanceled && SelectStatus != null && SelectStatus.Id.Equals(id))
                                {
                                    // Progress is rounded to a whole percent, e.g. 30720 of 102400
                                    // bytes gives 0.3 × 100, which becomes "30" and is shown as
                                    // "30%".
                                    DownloadedImageRate = (Convert.ToInt32((receivedSize/(double)totalSize)*100)).ToString();
                                }
                            }
                        };
                        GarraRio.ImageDLoader.InserToPool(task);

                    }

                    if (gifImage.Target != null && gifImage.IsAlive)
                    {
                        return gifImage.Target;
                    }
                }
                
                return null;
            }
        }

        private string _DownloadedImageRate;
        public string DownloadedImageRate
        {
            // A non-empty value gets a "%" suffix, and an empty value stays empty so no percentage
            // is shown.
            get
            {
                if (!string.IsNullOrEmpty(_DownloadedImageRate))
                {
                    return _DownloadedImageRate + "%";
                }
                return _DownloadedImageRate;
            }
            set
            {
                _DownloadedImageRate = value;
                // The change is raised on the dispatcher because the download progress callbacks
                // call this setter.
                Deployment.Current.Dispatcher.BeginInvoke(()=>RaisePropertyChanged(()=>DownloadedImageRate));
            }
        }

        private bool _IsImageDownloaded;
        public bool IsImageDownloaded
        {
            get { return _IsImageDownloaded; }
            private set
            {
                _IsImageDownloaded = value;
                // Only true clears the progress text; setting false in Clear leaves the last
                // percentage in place.
                if (_IsImageDownloaded)
                {
                    DownloadedImageRate = "";
                }
            }
        }

        private WeakReference<BitmapImage> bitmapImage;
        public ImageSource ImageSource
        {
            get
            {

                // Works like the GIF getter but for the bitmap path, and a finished download also
                // sets the status's IsBigImageDownloaded.
                if (!IsGif && IsOpen)
                {
                    if (bitmapImage == null)
                    {
                        bitmapImage=new WeakReference<BitmapImage>(null);
                    }
                    if (!IsImageDownloaded && !IsBusy)
                    {
                        IsBusy = true;
                        var url = SelectStatus.BmiddlePic;
                        var task = new GarraRio.ImageDLoader.ImageTask
                        {
                            id = SelectStatus.Id,
                            url = url,
                            type = ImageDefine.DImageType.IMG_STATUS_BIG,
                            loadCompleted = (id, imageUrl, image, stream) =>
                            {
                                if (!isCanceled && SelectStatus != null && SelectStatus.Id.Equals(id))
                                {
                                    if (image != null)
                                    {
                                        bitmapImage.Target = image as BitmapImage;
                                        IsImageDownloaded = true;
                                        SelectStatus.IsBigImageDownloaded = true;
                                        RaisePropertyChanged(() => ImageSource);
                                    }
                                    else
                                    {
                                        ToastPrompt.Show(TalnenexLanguages.DownloadImageFailed);
                                    }
                                    IsLoading = false;
                                    IsBusy = false;
                                }

                            },
                            DloadProgressNotify = (id, imageUrl, receivedSize, totalSize) =>
                            {
                                if (!isCanceled && SelectStatus != null && SelectStatus.Id.Equals(id))
                                {
                                    DownloadedImageRate = (Convert.ToInt32((receivedSize/(double)totalSize)*100)).ToString();
                                }
                            }
                        };
                        GarraRio.ImageDLoader.InserToPool(task);
                    }

                    if (bitmapImage.Target != null && bitmapImage.IsAlive)
                    {
                        return bitmapImage.Target;
                    }
                
                    // While the downloaded bitmap is missing or has been collected, the status's
                    // own loaded image is shown in its place.
                    if (SelectStatus.IsImageLoaded)
                    {
                        return SelectStatus.ImageSource;
                    }
                }

                
                return null;
            }
        }


        /// <summary>
        /// The stored size is kept across Clear and is only replaced by the next call.
        /// </summary>
        public void SetOriginSize(double originWidth ,double orginHeight)
        {
            OriginWidth = originWidth;
            OriginHeight = orginHeight;
        }

        public void Clear()
        {
            // ImageDLoader.StopAndClear is a static call, so it acts on the shared loader and not
            // only on this dialog's task. It is skipped when the download has already finished.
            if (!IsImageDownloaded)
            {
                ImageDLoader.StopAndClear();
            }
            IsLoading = false;
            IsBusy = false;
            // Setting the cancel flag blocks callbacks that arrive after closing. The next
            // SelectStatus assignment lifts it again.
            isCanceled = true;

            
            IsImageDownloaded = false;
            if (bitmapImage != null)
            {
                bitmapImage.Target = null;
            }
            if (gifImage != null)
            {
                gifImage.Target = null;
            }
            OriginPosition = null;
        }

        /// <summary>
        /// Shared by both download paths' callbacks; only Clear sets it and only SelectStatus
        /// resets it.
        /// </summary>
        private bool isCanceled = false;

    }
}
