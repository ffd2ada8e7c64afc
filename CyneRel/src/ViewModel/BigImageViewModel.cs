/*
 * Drives a full-screen picture viewer. Setting either SelectStatus or SelectMessage starts a
 * download of that item's picture, taking a GIF path or a still-image path depending on whether
 * the file name ends in .gif. Status pictures are fetched through GarraRio.ImageDLoader and
 * message attachments through AttachDLoader. Their completion callbacks either keep the decoded
 * image in a weak reference exposed by ImageSource or GifImageSource, or, when a side exceeds
 * maxSide, record the stored file path and send an HTML page for it under the "ViewBigImage"
 * message key. Progress callbacks write DownloadedImageRate, and the shared isCanceled flag, set
 * by Clear and reset by each new selection, makes later status completions and progress updates
 * return early. SaveCommand re-encodes the shown still image, or the big stored file, as a JPEG
 * into the phone's media library.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using JalvabexUI.ViewModel;
using TalbeVo.Model.JObjectDefine;
using CyneRel.Service;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using JalvabexUI.Sevices;
using JalvabexUI.Command;
using JalvabexUI.PromptControl;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ImageTools;
using ImageTools.IO;
using ImageTools.IO.Gif;
namespace CyneRel.ViewModel
{
    public class BigImageViewModel : ViewModelBase
    {
        /// <summary>
        /// Largest width or height, in pixels, that is shown as an in-memory image; larger pictures
        /// go to the HTML view instead. Every check uses strict greater-than, so 2048x2048 stays in
        /// memory while 2049x100 does not.
        /// </summary>
        private const Int32 maxSide = 2048;
        private bool _isLoading;

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged("IsLoading");
            }
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private bool _isGif;

        public bool IsGif
        {
            get { return _isGif; }
            set
            {
                _isGif = value;
                RaisePropertyChanged("IsGif");
            }
        }

        private JStatus _selectStatus;

        /// <summary>
        /// Null is ignored, so an activation with nothing saved leaves the current state alone. A
        /// non-null value resets progress and the cancel flag before the download starts, so stale
        /// callbacks from an earlier item are filtered only by their Id checks. The GIF test looks
        /// at BmiddlePic, case-insensitively, but both download methods fetch OriginalPic.
        /// </summary>
        public JStatus SelectStatus
        {
            get { return _selectStatus; }
            set
            {
                if (value != null)
                {
                    IsLoading = true;
                    // Shown as "0%" by the getter until the first progress callback arrives.
                    DownloadedImageRate = "0";
                    _selectStatus = value;
                    isCanceled = false;
                    if (_selectStatus.BmiddlePic.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        IsGif = true;
                        DownloadGifImage();
                    }
                    else
                    {
                        IsGif = false;
                        DownloadJpgImage();
                    }
                }
            }
        }

        private DataBase.MessageItem _selectMessage;

        /// <summary>
        /// Expects a non-null value, because IsHasPic is read without a check. The GIF test prefers
        /// AttachName and falls back to MsgToSend.fileName. A message without a picture still
        /// raises IsLoading and clears the progress, but no download starts.
        /// </summary>
        public DataBase.MessageItem SelectMessage
        {
            get { return _selectMessage; }
            set
            {
                _selectMessage = value;
                // A status the constructor restored from tombstoning is dropped, so its download
                // cannot fill or name this message's picture.
                _selectStatus = null;
                IsLoading = true;
                DownloadedImageRate = "0";
                isCanceled = false;
                if (value.IsHasPic)
                {
                    string filename = "";
                    if (!string.IsNullOrEmpty(value.AttachName))
                    {
                        filename = value.AttachName;
                    }
                    else
                    {
                        filename = value.MsgToSend.fileName;
                    }
                    if (filename.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase))
                    {
                        IsGif = true;
                        DownloadGifForMessage();
                    }
                    else
                    {
                        IsGif = false;
                        DownloadMessagePicture();
                    }
                }
            }
        }

        private bool _isSaving;

        public bool IsSaving
        {
            get
            {
                return this._isSaving;
            }
            set
            {
                this._isSaving = value;
                base.RaisePropertyChanged("IsSaving");
            }
        }
        /// <summary>
        /// The still image is held weakly, so it can be collected once the bound view lets it go;
        /// after that ImageSource returns null and SaveCommand only proceeds if bigJpgImagePath is
        /// set.
        /// </summary>
        private WeakReference<BitmapImage> bitmapImage = new WeakReference<BitmapImage>(null);

        private DelegateCommand _saveCommand;

        public DelegateCommand SaveCommand
        {
            get
            {
                // GIFs are refused with an alert. Otherwise, when a still image or a big-image
                // path is available, IsSaving is raised and SaveImage runs on a pool thread.
                return this._saveCommand ?? (this._saveCommand = new DelegateCommand(delegate
                {
                    if (this.IsGif)
                    {
                        MessageBox.Show(Languages.TalnenexLanguages.SaveGifAlert);
                    }
                    else
                    {
                        // On an Ethernet network type the command shows the connected-to-PC alert
                        // and saves nothing.
                        if (Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType == Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceType.Ethernet)
                        {
                            MessageBox.Show(Languages.TalnenexLanguages.FunctionUselessConnectPc);
                            return;
                        }

                        if (this.bitmapImage.Target != null || !string.IsNullOrEmpty(this.bigJpgImagePath))
                        {
                            this.IsSaving = true;
                            ThreadPool.QueueUserWorkItem(delegate(object p)
                            {
                                this.SaveImage();

                                // SaveImage queues its own work on the dispatcher before this
                                // reset is queued, so IsSaving clears after the save attempt has
                                // run.
                                Deployment.Current.Dispatcher.BeginInvoke(() => 
                                    { this.IsSaving = false; }
                                );
                            }, null);
                        }
                    }
                }));
            }
        }

        private DelegateCommand _refreshCommand;

        public DelegateCommand RefreshCommand
        {
            get
            {
                // Repeats the setters' routing without resetting DownloadedImageRate or
                // isCanceled. A status takes precedence over a message. After Clear both
                // selections are null, so the command does nothing.
                return this._refreshCommand ?? (this._refreshCommand = new DelegateCommand(delegate
                {
                    if (this.SelectStatus != null)
                    {
                        if (this._selectStatus.BmiddlePic.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                        {
                            this.IsGif = true;
                            this.DownloadGifImage();
                        }
                        else
                        {
                            this.IsGif = false;
                            this.DownloadJpgImage();
                        }
                    }
                    else if (this.SelectMessage != null)
                    {
                        string filename = "";
                        if (!string.IsNullOrEmpty(this.SelectMessage.AttachName))
                        {
                            filename = this.SelectMessage.AttachName;
                        }
                        else
                        {
                            filename = this.SelectMessage.MsgToSend.fileName;
                        }
                        if (filename.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.IsGif = true;
                            this.DownloadGifForMessage();
                        }
                        else
                        {
                            this.IsGif = false;
                            this.DownloadMessagePicture();
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Registers the ImageTools GIF decoder so ExtendedImage can read GIFs, then restores any
        /// saved status, which starts its download at once.
        /// </summary>
        public BigImageViewModel(INavigationService service)
            : base(service)
        {
            ImageTools.IO.Decoders.AddDecoder<GifDecoder>();
            IsBeingActivated();
        }

        /// <summary>
        /// Restores the status saved under "BigImageSelectStatus". A null result passes through the
        /// SelectStatus setter with no effect.
        /// </summary>
        public override void IsBeingActivated()
        {
            base.IsBeingActivated();
            SelectStatus = Tombstoning.Load<JStatus>("BigImageSelectStatus", null);
        }

        /// <summary>
        /// Only the status is saved; a selected message is not restored on the next activation.
        /// </summary>
        public override void IsBeingDeactivated()
        {
            Tombstoning.Save("BigImageSelectStatus", SelectStatus);
        }

        private WeakReference<ExtendedImage> gifImage;
        /// <summary>
        /// Returns the GIF only while IsGif is set and its weak target is still alive. The getter
        /// also creates the empty weak reference on first read. The GIF completion code assigns
        /// gifImage.Target directly, so the reference must exist by then.
        /// </summary>
        public ExtendedImage GifImageSource
        {
            get
            {
                if (_isGif)
                {
                    if (gifImage == null)
                        gifImage = new WeakReference<ExtendedImage>(null);
                    if (gifImage.Target != null && gifImage.IsAlive)
                    {
                        return gifImage.Target;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Runs only when the message has an AttachFid; without one, IsLoading and IsBusy stay
        /// true. The task is kept in currentTask so Clear can abort it.
        /// </summary>
        private void DownloadGifForMessage()
        {
            IsLoading = true;
            IsBusy = true;
            if (!string.IsNullOrEmpty(SelectMessage.AttachFid))
            {
                var id = SelectMessage.AttachFid;
                currentTask = new AttachDLoader.AttachTask()
                {
                    type = CyneRel.Service.DAttachType.IMAGE,
                    Fid = id,
                    loadCompleted = (string fid, object image, string fileName) =>
                    {
                        // The fid is compared with the captured id, so a completion for another
                        // attachment is ignored.
                        if (id.Equals(fid))
                        {
                            this.ImageDownloaded(image as ExtendedImage, fileName);
                        }
                    },
                    DloadProgress = (string fid, long receivedSize, long totalSize) =>
                    {
                        if (!isCanceled && SelectMessage != null && id.Equals(fid))
                        {
                            // For example, 512 of 2048 bytes gives 0.25 * 100 = 25, which is
                            // stored as "25" and read back as "25%".
                            DownloadedImageRate = Convert.ToInt32((receivedSize * 1.0) / (totalSize * 1.0) * 100).ToString();
                        }
                    }
                };
                AttachDLoader.ExcuteAttachTask(currentTask);
            }
        }

        private AttachDLoader.AttachTask currentTask;

        private string _DownloadedImageRate;

        /// <summary>
        /// Stores the bare number, and the getter appends "%" unless the value is empty. The empty
        /// string that IsImageDownloaded writes therefore hides the text. The change is raised
        /// through the dispatcher so this setter can be called from any thread.
        /// </summary>
        public string DownloadedImageRate
        {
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
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RaisePropertyChanged(() => DownloadedImageRate);
                });
            }
        }
        private bool _IsImageDownloaded;

        /// <summary>
        /// Raises no change notification of its own. Setting it to true clears the progress text,
        /// and Clear sets it back to false.
        /// </summary>
        public bool IsImageDownloaded
        {
            get { return _IsImageDownloaded; }
            private set
            {
                _IsImageDownloaded = value;
                if (_IsImageDownloaded)
                {
                    DownloadedImageRate = "";
                }
            }
        }
        private bool _isSmallJpgImage;

        public bool IsSmallJpgImage
        {
            get { return _isSmallJpgImage; }
            set
            {
                _isSmallJpgImage = value;
                RaisePropertyChanged(() => IsSmallJpgImage);
            }
        }
        private bool _isSmallGifImage;

        public bool IsSmallGifImage
        {
            get { return _isSmallGifImage; }
            set
            {
                _isSmallGifImage = value;
                RaisePropertyChanged(() => IsSmallGifImage);
            }
        }

        /// <summary>
        /// Isolated-storage path of the last picture too large to show in memory. When it is set,
        /// SaveImage reads from this file instead of the weak bitmap.
        /// </summary>
        private String bigJpgImagePath;
        private bool _isBigJpgImage;

        public bool IsBigImage
        {
            get { return _isBigJpgImage; }
            set
            {
                _isBigJpgImage = value;
                RaisePropertyChanged(() => IsBigImage);
            }
        }

        /// <summary>
        /// Returns null while IsGif is set or once the weakly held bitmap has been collected.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (!IsGif)
                {
                    if (bitmapImage.Target != null && bitmapImage.IsAlive)
                    {
                        return bitmapImage.Target;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// When the message has MsgToSend, the picture is read from its local filePath and no
        /// attachment download starts. Otherwise an AttachFid is required; with neither, the busy
        /// flags stay set.
        /// </summary>
        private void DownloadMessagePicture()
        {
            IsLoading = true;
            IsBusy = true;
            if (SelectMessage.MsgToSend != null && SelectMessage.IsHasPic)
            {
                string loacalFilePath = SelectMessage.MsgToSend.filePath;

                GarraRio.ImageDLoader.ReadLocalImage(loacalFilePath, (p) =>
                {
                    ImageDownloaded(p);
                });
                return;
            }
            if (!string.IsNullOrEmpty(SelectMessage.AttachFid))
            {
                var id = SelectMessage.AttachFid;
                currentTask = new AttachDLoader.AttachTask()
                {
                    type = CyneRel.Service.DAttachType.IMAGE,
                    Fid = id,
                    loadCompleted = (string fid, object image, string fileName) =>
                    {
                        // Attachment stills skip the size check. A result that is not a
                        // BitmapImage becomes null through "as" and shows the failure toast.
                        if (id.Equals(fid))
                            this.ImageDownloaded(image as BitmapImage);
                    },
                    DloadProgress = (string fid, long receivedSize, long totalSize) =>
                    {
                        if (!isCanceled && SelectMessage != null && id.Equals(fid))
                        {
                            DownloadedImageRate = Convert.ToInt32((receivedSize * 1.0) / (totalSize * 1.0) * 100).ToString();
                        }
                    }
                };
                AttachDLoader.ExcuteAttachTask(currentTask);
            }
        }

        /// <summary>
        /// Finishes a GIF attachment. If either side exceeds maxSide, it records the file path and
        /// sends the HTML wrapper; otherwise it stores the image for GifImageSource. A null image
        /// shows the failure toast. The loading flags clear in every case.
        /// </summary>
        private void ImageDownloaded(ExtendedImage img, String path)
        {
            if (img != null)
            {
                if (img.PixelHeight > maxSide || img.PixelWidth > maxSide)
                {
                    IsBigImage = true;
                    this.bigJpgImagePath = path;
                    // File URL of the isolated-store root. The download's relative path is
                    // appended with its backslashes turned into slashes, so a path such as
                    // "\cache\a.gif" becomes ".../IsolatedStore/cache/a.gif".
                    string baseUrl = string.Format("file:///Applications/Data/{0}/Data/IsolatedStore", "57bfcb96-d1d0-4659-b42c-af6868807fd5");
                    string html = this.AddHtmlTheme(baseUrl + path.Replace("\\", "/"));
                    JalvabexUI.Messaging.Messenger.Default.Send<string>(html, "ViewBigImage");
                }
                else
                {
                    IsSmallGifImage = true;
                    gifImage.Target = img;
                    RaisePropertyChanged(()=>GifImageSource);
                }
                // Only set on success, so Clear still stops the shared loader after a failed
                // download.
                IsImageDownloaded = true;
            }
            else
            {
                ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
            }
            IsLoading = false;
            IsBusy = false;
        }

        /// <summary>
        /// Has no size check: any bitmap is held weakly and shown through ImageSource.
        /// </summary>
        private void ImageDownloaded(BitmapImage img)
        {
            if (img != null)
            {
                IsSmallJpgImage = true;
                bitmapImage.Target = img;
                IsImageDownloaded = true;
                RaisePropertyChanged(() => ImageSource);
            }
            else
            {
                ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
            }
            IsLoading = false;
            IsBusy = false;
        }

        /// <summary>
        /// Names the saved picture after the status's ReplyStatusId when that is set, else its Id,
        /// else the message's Msgid. With no selection the name is just ".jpg".
        /// </summary>
        private void SaveImage()
        {
            string tempJPEG = "";
            if (this._selectStatus != null)
            {
                if (string.IsNullOrEmpty(this._selectStatus.ReplyStatusId))
                {
                    tempJPEG = this._selectStatus.Id;
                }
                else
                {
                    tempJPEG = this._selectStatus.ReplyStatusId;
                }
            }
            else if (this.SelectMessage != null)
            {
                tempJPEG = this.SelectMessage.Msgid;
            }

            // The imaging work is queued on the dispatcher because BitmapImage and WriteableBitmap
            // must be created on the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                string message = "";
                try
                {
                    BitmapImage bi = new BitmapImage();
                    // A recorded big-image path wins over the in-memory bitmap. If the file is
                    // missing, bi stays a new, empty BitmapImage.
                    if (!string.IsNullOrEmpty(bigJpgImagePath))
                    {
                        using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (isf.FileExists(bigJpgImagePath))
                            {
                                using (IsolatedStorageFileStream isfs = isf.OpenFile(bigJpgImagePath, FileMode.Open))
                                {
                                    bi.SetSource(isfs);
                                }
                            }
                        }
                    }
                    else
                    {
                        bi = bitmapImage.Target;
                    }
                    // Both this conversion and the JPEG encoding run inside the try, so any
                    // failure ends in the SaveFailed toast.
                    var bitmap = new WriteableBitmap(bi);
                    byte[] data;
                    using (var samplePicStream = new MemoryStream())
                    {
                        // Re-encodes at the bitmap's own pixel size with orientation 0 and quality
                        // 100.
                        bitmap.SaveJpeg(samplePicStream, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                        data = samplePicStream.ToArray();
                    }
                    using (var library = new Microsoft.Xna.Framework.Media.MediaLibrary())
                    {
                        library.SavePicture(string.Format("{0}.jpg", tempJPEG), data);
                    }
                    message = Languages.TalnenexLanguages.SavedSuccessfully;
                }
                catch (Exception ex)
                {
                    message = Languages.TalnenexLanguages.SaveFailed;
                    Utils.Logger.Fatal(string.Format("Save Image Faild: {0}", ex.Message));

                }
                finally
                {
                    // Shows either the success or the failure text, whichever the try or the catch
                    // left in message.
                    ToastPrompt.Show(message);
                }
            });
        }
        /// <summary>
        /// Stops the shared image loader only while the current picture is unfinished, then aborts
        /// any attachment task. Both selections are dropped through their fields, so no setter
        /// starts a new download. isCanceled makes pending status callbacks return early, and both
        /// weak targets are released. IsGif, the size flags and bigJpgImagePath keep their values.
        /// </summary>
        public void Clear()
        {
            if (!IsImageDownloaded)
                GarraRio.ImageDLoader.StopAndClear();
            if (currentTask != null)
                currentTask.Abort();
            // Written to the fields directly, because the SelectMessage setter would start a
            // download.
            _selectStatus = null;
            _selectMessage = null;
            IsLoading = false;
            IsBusy = false;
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
        }

        /// <summary>
        /// Queues the status's OriginalPic in the shared pool, keyed by the status Id. With no
        /// status it falls back to the message download.
        /// </summary>
        private void DownloadGifImage()
        {
            IsBusy = true;
            if (this._selectStatus != null)
            {
                GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask
                {
                    id = this._selectStatus.Id,
                    url = this._selectStatus.OriginalPic,
                    type = ImageDefine.DImageType.MIDDLE_IMAGE_TYPE,

                    loadCompleted = delegate(string statusId, string path, object image, Stream stream)
                    {
                        // The cancel flag and the Id comparison keep a completion for a cleared or
                        // earlier selection from replacing the current image.
                        if (this.isCanceled) return;
                        if (this.SelectStatus != null && this._selectStatus.Id.Equals(statusId))
                        {
                            if (image != null)
                            {
                                ExtendedImage img = image as ExtendedImage;
                                // Size is judged from the decoded ExtendedImage, which is assumed
                                // to be non-null once image is non-null.
                                if (img.PixelHeight > maxSide || img.PixelWidth > maxSide)
                                {
                                    IsBigImage = true;
                                    this.bigJpgImagePath = path;
                                    string baseUrl = string.Format("file:///Applications/Data/{0}/Data/IsolatedStore", "57bfcb96-d1d0-4659-b42c-af6868807fd5");
                                    string html = this.AddHtmlTheme(baseUrl + path.Replace("\\", "/"));
                                    JalvabexUI.Messaging.Messenger.Default.Send<string>(html, "ViewBigImage");
                                }
                                else
                                {
                                    IsSmallGifImage = true;
                                    gifImage.Target = image as ExtendedImage;
                                    RaisePropertyChanged(() => GifImageSource);
                                    // Only the in-memory case marks the status with
                                    // IsBigImageDownloaded.
                                    this.SelectStatus.IsBigImageDownloaded = true;
                                }
                                IsImageDownloaded = true;
                            }
                            else
                            {
                                ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
                            }
                            IsLoading = false;
                            IsBusy = false;
                            // GifImageSource is raised again after the flags change, on success
                            // and on failure alike.
                            RaisePropertyChanged("GifImageSource");
                        }
                    },
                    DloadProgressNotify = (string statusId, string url, long downloaded, long total) =>
                    {
                        if (!this.isCanceled)
                        {
                            if (_selectStatus != null && this._selectStatus.Id.Equals(statusId))
                            {
                                DownloadedImageRate = Convert.ToInt32(downloaded * 1.0 / (total * 1.0) * 100).ToString();
                            }
                        }
                    }
                }
                                        );
            }
            else if (this.SelectMessage != null)
            {
                this.DownloadGifForMessage();
            }
        }

        /// <summary>
        /// Unlike the GIF path, size is judged from the raw stream. A null stream counts as
        /// failure, even when a decoded image was supplied.
        /// </summary>
        private void DownloadJpgImage()
        {
            if (this._selectStatus != null)
            {
                IsBusy = true;

                GarraRio.ImageDLoader.InserToPool(new GarraRio.ImageDLoader.ImageTask
                {
                    id = this._selectStatus.Id,
                    url = this._selectStatus.OriginalPic,
                    type = ImageDefine.DImageType.MIDDLE_IMAGE_TYPE,

                    loadCompleted = delegate(string statusId, string path, object image, Stream stream)
                    {
                        if (this.isCanceled) return;
                        if (this._selectStatus != null && this._selectStatus.Id.Equals(statusId))
                        {
                            if (stream != null)
                            {
                                // Rewinds the stream before the size check; IsSmallImage rewinds
                                // again whenever the stream can seek.
                                stream.Seek(0, SeekOrigin.Begin);
                                if (IsSmallImage(stream))
                                {
                                    IsSmallJpgImage = true;
                                    bitmapImage.Target = image as BitmapImage;
                                    RaisePropertyChanged(() => ImageSource);
                                    this.IsImageDownloaded = true;
                                    IsLoading = false;
                                    IsBusy = false;
                                }
                                else
                                {
                                    // Large pictures are handed to the HTML view after a
                                    // one-second pause on a pool thread. All state updates then
                                    // happen together on the dispatcher, and isCanceled is not
                                    // checked again after the pause.
                                    ThreadPool.QueueUserWorkItem((p)=>
                                        {
                                            Thread.Sleep(1000);
                                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                                            {
                                                this.bigJpgImagePath = path;
                                                string baseUrl = string.Format("file:///Applications/Data/{0}/Data/IsolatedStore", "57bfcb96-d1d0-4659-b42c-af6868807fd5");
                                                string html = this.AddHtmlTheme(baseUrl + path.Replace("\\", "/"));
                                                JalvabexUI.Messaging.Messenger.Default.Send<string>(html, "ViewBigImage");
                                                this.IsBigImage = true;
                                                this.IsImageDownloaded = true;
                                                IsLoading = false;
                                                IsBusy = false;
                                            });
                                        }
                                       );

                                }
                            }
                            else
                            {
                                ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
                                IsLoading = false;
                                IsBusy = false;
                            }


                        }
                    },
                    DloadProgressNotify = (string statusId, string url, long downloaded, long total) =>
                    {
                        if (!this.isCanceled)
                        {
                            if (_selectStatus != null && this._selectStatus.Id.Equals(statusId))
                            {
                                DownloadedImageRate = Convert.ToInt32(downloaded * 1.0 / (total * 1.0) * 100).ToString();
                            }
                        }
                    }
                }
                                        );
            }
            else if (this.SelectMessage != null)
            {
                this.DownloadMessagePicture();
            }
        }

        /// <summary>
        /// Decodes the whole JPEG with PictureDecoder only to read its size. It returns false only
        /// when a side exceeds maxSide, so 2048x1536 counts as small and 2049x100 does not. A null
        /// or undecodable stream is logged as a warning and counted as small, which sends it down
        /// the in-memory BitmapImage path.
        /// </summary>
        private Boolean IsSmallImage(Stream sm)
        {
            try
            {
                if ((sm != null) && (sm.CanSeek))
                {
                    sm.Seek(0, System.IO.SeekOrigin.Begin);

                }
                var imageSource = Microsoft.Phone.PictureDecoder.DecodeJpeg(sm);
                int imageWidth = imageSource.PixelWidth;
                int imageHeight = imageSource.PixelHeight;
                if (imageWidth > maxSide || imageHeight > maxSide)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.Warn(ex.Message);

            }
            return true;
        }

        /// <summary>
        /// Set by Clear and cleared by each new selection. Status completion handlers and all
        /// progress handlers check it; message completion handlers rely only on the fid match.
        /// </summary>
        private Boolean isCanceled;

        /// <summary>
        /// Wraps the URL in a black-background page with one image stretched to full width. This
        /// string is the payload of the "ViewBigImage" message.
        /// </summary>
        public string AddHtmlTheme(String path)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<html>");
            sb.Append("<body bgcolor='black'>");
            sb.Append("<img src='" + path + "' width='100%' style='vertical-align:middle;' />");
            sb.Append("</body>");
            sb.Append("</html>");
            return sb.ToString();
        }
    }

}
