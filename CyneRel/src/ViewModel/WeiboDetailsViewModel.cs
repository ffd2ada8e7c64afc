/*
 * Drives the detail page for one status. It holds the selected JStatus and saves it across
 * tombstoning under a key built from the page URI. From it, it exposes the author badge, the still
 * or GIF picture, a map snapshot, audio and video attachments, and four paged lists: comments and
 * reposts of the status, and comments and reposts of the status it retweets. Assigning
 * SelectStatus resets the list adapters and image flags. Setting IsPageLoaded to true then starts
 * the media, avatar and count requests, and the image getters queue their downloads on first read.
 * Changing SelectIndex fills a tab from cache and then from the network, with a per-list in-flight
 * flag that AdapterCallBack clears. Commands send favorite, delete and share requests through
 * network callbacks that post UI changes via the dispatcher.
 */
using Microsoft.Phone.BackgroundAudio;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Nokia.Maps;
using GarraRio;
using JalvabexUI;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.PromptControl;
using JalvabexUI.Sevices;
using JalvabexUI.ViewModel;
using CyneRel.Common;
using CyneRel.Service;
using CyneRel.UIAdapter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TalbeVo;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;
using ImageTools;
using ImageTools.IO;
using ImageTools.IO.Gif;
using System.Net.NetworkInformation;

namespace CyneRel.ViewModel
{
    /// <summary>
    /// The view model has to be built with the page URI because that URI is the only part of the
    /// tombstoning key. Two detail pages with the same URI therefore read and write the same saved
    /// status.
    /// </summary>
    public class WeiboDetailsViewModel : ViewModelBase
    {
        #region Construct

        /// <summary>
        /// Suffix of the tombstoning key "WeiboDetailStatus_{0}". IsBeingActivated and
        /// IsBeingDeactivated both build the key from this value, so it must stay the same for the
        /// life of the page.
        /// </summary>
        private string currentPageUri;
        /// <summary>
        /// Fills Comments with NS_COMMENT_UITOP pages. The SelectStatus setter rebinds it to the
        /// selected status id through ResetList.
        /// </summary>
        private UIListAdapter<JComment, JCommentsList> commentAdapter;
        /// <summary>
        /// Fills RetweetComments with NS_RETWEETED_COMMENT_UITOP pages. It is rebound only when the
        /// selected status has a RetweetedStatus, and then to that status's id.
        /// </summary>
        private UIListAdapter<JComment, JCommentsList> orginCommentAdapter;
        /// <summary>
        /// Fills Reposts with NS_REPOST pages for the selected status id.
        /// </summary>
        private UIListAdapter<JStatus, JRepostStatusList> repostAdapter;
        /// <summary>
        /// Fills OriginReposts with NS_RETWEETED_REPOST pages. Like orginCommentAdapter, it is
        /// rebound only when a retweeted status exists.
        /// </summary>
        private UIListAdapter<JStatus, JRepostStatusList> orginRepostAdapter;

        /// <summary>
        /// The collections and adapters are created before IsBeingActivated runs. A restored status
        /// is assigned through SelectStatus, whose setter calls ResetList on every adapter, so they
        /// must already exist at that point. The GIF decoder is registered so that ExtendedImage
        /// values used by GifImageSource can be decoded.
        /// </summary>
        public WeiboDetailsViewModel(INavigationService service, string currentUri)
            : base(service)
        {
            Utils.Logger.Info("WeiboDetails Construct");

            Comments = new ObservableCollection<JComment>();
            // All four adapters report to the same AdapterCallBack, which tells them apart by the
            // service type of the finished request.
            commentAdapter = new UIListAdapter<JComment, JCommentsList>(Comments, AdapterCallBack, "");

            RetweetComments = new ObservableCollection<JComment>();
            orginCommentAdapter = new UIListAdapter<JComment, JCommentsList>(RetweetComments, AdapterCallBack, "");            

            Reposts = new ObservableCollection<JStatus>();
            repostAdapter = new UIListAdapter<JStatus, JRepostStatusList>(Reposts, AdapterCallBack, "");

            OriginReposts = new ObservableCollection<JStatus>();
            orginRepostAdapter = new UIListAdapter<JStatus, JRepostStatusList>(OriginReposts, AdapterCallBack, "");
            // Assigned before IsBeingActivated because that method builds the restore key from
            // this value.
            currentPageUri = currentUri;
            IsBeingActivated();           
            Decoders.AddDecoder<GifDecoder>();
        }

        /// <summary>
        /// Reads back the status that IsBeingDeactivated saved under the same key. When nothing is
        /// stored the load yields null, and SelectStatus is left as it is.
        /// </summary>
        public override void IsBeingActivated()
        {
            JStatus lastStatus = JalvabexUI.Sevices.Tombstoning.Load<JStatus>(string.Format("WeiboDetailStatus_{0}", currentPageUri), null);
            if (lastStatus!= null)
            {
                // Assigning through the property, not the field, runs the full reset: adapters
                // rebound, SelectIndex set to 0, GIF check and image mode recomputed.
                SelectStatus = lastStatus;
            }
            Utils.Logger.Info("WeiboDetails IsBeingActivated");
        }

        public override void IsBeingDeactivated()
        {            
            base.IsBeingDeactivated();
            // Saves the current SelectStatus, which may be null; a later IsBeingActivated ignores
            // a null result.
            JalvabexUI.Sevices.Tombstoning.Save(string.Format("WeiboDetailStatus_{0}", currentPageUri), SelectStatus);
       }
        #endregion

        #region Property
        /// <summary>
        /// Placeholder that ImageSource returns when no loaded picture is available or the weakly
        /// held bitmap has been collected.
        /// </summary>
        BitmapImage defaultImage = new BitmapImage() { UriSource = new Uri("/Skins/Image/Common/WeiboDetailDefaultImage.png", UriKind.Relative) };
        /// <summary>
        /// Badge for the author. It is returned only for identity-verified users, and the checks
        /// run as personal, then enterprise, then DaRen, so the first match wins. A verified user
        /// matching none of the three gets null, as does a missing status. The getter assumes User
        /// is set whenever SelectStatus is.
        /// </summary>
        public BitmapImage VerifiedImg
        {
            get
            {
                if (SelectStatus != null && SelectStatus.User.IsIdentityVerified)
                {
                    if (SelectStatus.User.IsPersonnalVerified)
                    {
                        return ResourceConstants.VipImage;
                    }
                    else if (SelectStatus.User.IsEnterpriseVerified)
                    {
                        return ResourceConstants.EnterpriseVipImage;
                    }
                    else if (SelectStatus.User.IsDaRen)
                    {
                        return ResourceConstants.DaRenImage;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// True only when the status's own middle picture URL ends with ".gif" in any letter case,
        /// so "x.GIF" counts. Retweeted pictures are covered by IsRetweetGifImgVisible.
        /// </summary>
        public bool IsGifImgVisible
        {
            get
            {
                if (SelectStatus != null
                    && !string.IsNullOrEmpty(SelectStatus.BmiddlePic)
                    && SelectStatus.BmiddlePic.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as IsGifImgVisible, applied to the retweeted status's middle picture; it is
        /// false when there is no retweet.
        /// </summary>
        public bool IsRetweetGifImgVisible
        {
            get
            {
                if (SelectStatus != null
                    && SelectStatus.RetweetedStatus != null
                    && !string.IsNullOrEmpty(SelectStatus.RetweetedStatus.BmiddlePic)
                    && SelectStatus.RetweetedStatus.BmiddlePic.EndsWith(".gif", StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Chooses which picture pipeline runs. When true, GifImageSource loads and shows the
        /// picture and ImageSource steps aside once it is downloaded; when false, only ImageSource
        /// downloads. JudgeGifFormatImg sets it whenever the selection changes.
        /// </summary>
        public bool IsGif { get; private set; }

        #region Public Property
        /// <summary>
        /// Stays false until the page reports it has loaded; all image getters return null while it
        /// is false.
        /// </summary>
        private bool _isPageLoaded = false;
        public bool IsPageLoaded
        {
            get { return _isPageLoaded; }
            // Writes are ignored while no status is selected. Setting true is the trigger for the
            // page's loads: media links, avatar, picture getters, map, and repost and comment
            // counts. Setting false only stores the flag. Repeated true writes rerun the whole
            // block, so the inner steps rely on their own guards: isRequestMedia, the avatar's
            // IsImageLoaded check, and the download flags inside the getters.
            set
            {
                if (SelectStatus == null)
                {
                    return;
                }
                _isPageLoaded = value;
                if (_isPageLoaded)
                {
                    Utils.Logger.Info("WeiboDetails IsPageLoaded");
                    RequestMediaInfo();
                    if (!SelectStatus.User.IsImageLoaded)
                    {
                        // Avatar download. The completion compares the returned id with the
                        // current author's id, so an avatar that arrives after the selection has
                        // moved to a status by another user is dropped.
                        var t = new ImageDLoader.ImageTask()
                        {
                            id = SelectStatus.User.Id,
                            url = SelectStatus.User.ProfileImageUrl,
                            type = ImageDefine.DImageType.Default,
                            loadCompleted = (id, url, image, stream) =>
                            {
                                if (image != null)
                                {
                                    if (SelectStatus != null && SelectStatus.User != null && SelectStatus.User.Id != null)
                                    {
                                        if (SelectStatus.User.Id.Equals(id))
                                        {
                                            SelectStatus.User.SetProfileImageSource(image as BitmapImage);
                                        }
                                    }
                                }
                            }
                        };
                        ImageDLoader.InserToPool(t);
                    }

                    // Raising these makes the bound view read the getters again, and those reads
                    // are what queue the picture download.
                    if (SelectStatus.IsHavePic)
                    {
                        RaisePropertyChanged("ImageSource");
                        RaisePropertyChanged("GifImageSource");
                    }

                    // When a retweet exists, only the retweet's location counts and the status's
                    // own location is ignored. ImgMapSource applies the same rule before it
                    // downloads anything.
                    if ((SelectStatus.RetweetedStatus == null && SelectStatus.IsHasLocation)
                        ||
                        (SelectStatus.RetweetedStatus != null && SelectStatus.RetweetedStatus.IsHasLocation))
                    {
                        RaisePropertyChanged("ImgMapSource");
                    }

                    // LoadRepostAndCommentCount builds its request from the _selectStatus field
                    // itself, so the argument passed here does not change what is requested.
                    LoadRepostAndCommentCount(_selectStatus);
                    if (_selectStatus != null)
                    {
                        if (_selectStatus.Id != null)
                        {
                            Utils.Logger.Info(string.Format("WeiboID:{0}", _selectStatus.Id));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The thumbnail is shown only for a status that is not a retweet and has a thumbnail URL;
        /// for retweets it is collapsed.
        /// </summary>
        public Visibility IsWeiboImageVisible
        {
            get
            {
                if (SelectStatus != null
                && SelectStatus.RetweetedStatus == null
                && !string.IsNullOrEmpty(SelectStatus.ThumbnailPic))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Set only by the IsBusy setter, to the loading text for the current activity. It is not
        /// cleared when loading ends.
        /// </summary>
        private string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        /// <summary>
        /// The IsHas flags start as true, so the empty-list state does not appear before the first
        /// load. After each successful load, AdapterCallBack sets them from the item counts.
        /// </summary>
        private bool _isHasComments = true;
        public bool IsHasComments
        {
            get { return _isHasComments; }
            private set
            {
                _isHasComments = value;
                RaisePropertyChanged("IsHasComments");
            }
        }

        private bool _isHasRepost = true;
        public bool IsHasRepost
        {
            get { return _isHasRepost; }
            private set
            {
                _isHasRepost = value;
                RaisePropertyChanged("IsHasRepost");
            }
        }

        private bool _isHasOriginRepost = true;
        public bool IsHasOriginRepost
        {
            get { return _isHasOriginRepost; }
            private set
            {
                _isHasOriginRepost = value;
                RaisePropertyChanged("IsHasOriginRepost");
            }
        }

        private bool _isHasRetweetComments = true;
        public bool IsHasRetweetComments
        {
            get { return _isHasRetweetComments; }
            private set
            {
                _isHasRetweetComments = value;
                RaisePropertyChanged("IsHasRetweetComments");
            }
        }


        /// <summary>
        /// Holds the bare percent number as text. The getter appends "%" only when the text is
        /// non-empty, so setting "" or null clears the display.
        /// </summary>
        string _DownloadedImageRate = null;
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
                // The notification is posted through the dispatcher so the setter can be called
                // from download progress callbacks; the stored value changes at once, but the view
                // hears about it on the UI thread.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RaisePropertyChanged("DownloadedImageRate");
                });
            }
        }

        /// <summary>
        /// Backing flag; it changes only inside the dispatched block of the setter.
        /// </summary>
        private bool _isBusy = false;
        public bool IsBusy
        {
            get { return _isBusy; }
            // The whole update is deferred to the dispatcher, so reading IsBusy right after
            // setting it still returns the old value. Titles change only on a real transition:
            // becoming busy sets the loading text, choosing the image-download title only on tab 0
            // while an image download is flagged. Becoming idle resets only CommentLoadMoreTitle.
            // The property change is raised even when the value did not change.
            private set
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (_isBusy!= value)
                    {
                        _isBusy = value;
                        if (_isBusy)
                        {
                            CommentLoadMoreTitle = Constants.Loading;
                            if (SelectIndex== 0 && isDownLoadingImage)
                            {
                                Title = Languages.TalnenexLanguages.DownLoadingImage;
                            }
                            else
                            {
                                Title = Languages.TalnenexLanguages.StatusLoading;
                            }
                        }
                        else
                        {
                            CommentLoadMoreTitle = Constants.LoadMore;
                        }
                    }
                    RaisePropertyChanged("IsBusy");
                });
            }
        }

        private string _commentloadMoreTitle;
        public string CommentLoadMoreTitle
        {
            get { return _commentloadMoreTitle; }
            private set
            {
                _commentloadMoreTitle = value;
                RaisePropertyChanged("CommentLoadMoreTitle");
            }
        }

        /// <summary>
        /// Whether the full-size picture should be shown and fetched. The SelectStatus setter sets
        /// it to true unless the reading mode is NoImage. In NoImage mode a tap through
        /// ViewBigImageCommand sets it, and RefreshCommand recomputes it.
        /// </summary>
        bool isDisplayOriginImage = false;

        /// <summary>
        /// Set once a picture download finishes, whether or not it produced an image.
        /// RefreshCommand clears the field directly, so the property setter's progress reset is
        /// skipped there.
        /// </summary>
        bool isImageDownloaded = false;
        public bool IsImageDownloaded
        {
            get 
            {
                return isImageDownloaded; 
            }
            private set
            {
                isImageDownloaded = value;
                // A finished download clears the progress text, so the percent label disappears.
                if (isImageDownloaded)
                {
                    DownloadedImageRate = "";
                }
            }
        }

        /// <summary>
        /// Shared by the still picture, GIF and map downloads. While it is true, neither picture
        /// getter queues another download, and the IsBusy setter picks the image-download title.
        /// </summary>
        bool isDownLoadingImage = false;
        public bool IsDownLoadingImage
        {
            get { return isDownLoadingImage; }
            set 
            { 
                isDownLoadingImage = value;
                RaisePropertyChanged("IsDownLoadingImage");
            }
        }

        /// <summary>
        /// Prefers the status's own middle picture and falls back to the retweeted one; null when
        /// neither has one. SelectStatus is read without a null check, so callers must already know
        /// it is set.
        /// </summary>
        public string PicturePath
        {
            get
            {
                if (!string.IsNullOrEmpty(SelectStatus.BmiddlePic))
                {
                    return SelectStatus.BmiddlePic;
                }
                else if (SelectStatus.RetweetedStatus != null
                    && !string.IsNullOrEmpty(SelectStatus.RetweetedStatus.BmiddlePic))
                {
                    return SelectStatus.RetweetedStatus.BmiddlePic;
                }
                return null;
            }
        }

        /// <summary>
        /// Download task id for the picture that PicturePath selects. It uses the same precedence,
        /// so the task id and the URL always come from the same status.
        /// </summary>
        public string TaskID
        {
            get
            {
                if (SelectStatus == null)
                {
                    return null;
                }
                else if (!string.IsNullOrEmpty(SelectStatus.BmiddlePic))
                {
                    return SelectStatus.Id;
                }
                else if (SelectStatus.RetweetedStatus != null
                    && !string.IsNullOrEmpty(SelectStatus.RetweetedStatus.BmiddlePic))
                {
                    return SelectStatus.RetweetedStatus.Id;
                }
                return null;
            }
        }

        /// <summary>
        /// Weak reference, so the decoded bitmap can be collected. When that happens, the getter
        /// falls back to defaultImage.
        /// </summary>
        WeakReference<ImageSource> bitmapImage = new WeakReference<ImageSource>(null);
        /// <summary>
        /// Reading this property has side effects. It returns null before the page loads, when
        /// there is no picture, or once a GIF is downloaded, because GifImageSource shows GIFs.
        /// Until the full picture is downloaded, or while NoImage mode hides it, it offers the
        /// status's already-loaded thumbnail, then the retweet's, then the placeholder. When the
        /// full picture is wanted and no download is running, it queues one.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                if (!IsPageLoaded)
                {
                    return null;
                }

                if (this.SelectStatus == null || !this.SelectStatus.IsHavePic
                    || (IsGif && isImageDownloaded))
                {
                    return null;
                }

                // Example: in NoImage mode before any tap, isDisplayOriginImage is false, so this
                // branch shows only the thumbnail or the placeholder. After ViewBigImageCommand
                // sets the flag and clears the target, the next read skips the thumbnail and
                // queues the full picture below.
                if ((ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage && !isDisplayOriginImage)
                    || !isImageDownloaded)
                {
                    if (this.SelectStatus.IsImageLoaded)
                    {
                        bitmapImage.Target = this.SelectStatus.ImageSource;
                    }
                    else if (this.SelectStatus.RetweetedStatus != null && this.SelectStatus.RetweetedStatus.IsImageLoaded)
                    {
                        bitmapImage.Target = this.SelectStatus.RetweetedStatus.ImageSource;
                    }
                    else
                    {
                        bitmapImage.Target = defaultImage;
                    }
                }
                // Because the binding may read this getter many times, the IsDownLoadingImage
                // check keeps a second task from being queued while one is running. A GIF is left
                // to GifImageSource.
                if (isDisplayOriginImage && !IsImageDownloaded
                    && !IsDownLoadingImage && !IsGif
                    )
                {
                    // Set before the task is queued, so any read of the getter from now on sees a
                    // download in progress.
                    IsDownLoadingImage = true;
                    Utils.Logger.Info("imagesource begin");
                    var t = new ImageDLoader.ImageTask()
                    {
                        id = TaskID,
                        url = this.PicturePath,
                        type = ImageDefine.DImageType.Image,
                        loadCompleted = (id, url, image, stream) =>
                        {
                            Utils.Logger.Info("imagesource end");
                            // TaskID is evaluated again when the download completes. If the
                            // selection changed meanwhile, the ids differ and the result is
                            // dropped without touching the flags.
                            if (!string.IsNullOrEmpty(TaskID) && TaskID.Equals(id))
                            {
                                // The picture is marked as downloaded even when image is null, so the
                                // getter does not queue it again. RefreshCommand clears the mark
                                // to allow a new attempt.
                                IsImageDownloaded = true;
                                IsDownLoadingImage = false;
                                if (image== null)
                                {
                                    ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
                                    return;
                                }
                                // With isImageDownloaded now true, the re-raised getter skips the
                                // thumbnail branch and returns this bitmap, unless NoImage mode is
                                // still hiding the picture.
                                bitmapImage.Target = image as BitmapImage;
                                RaisePropertyChanged("ImageSource");
                            }
                        },
                        DloadProgressNotify = (id, url, receivedSize, totalSize) =>
                        {
                            if (!string.IsNullOrEmpty(TaskID) && TaskID.Equals(id))
                            {
                                // receivedSize of totalSize bytes as a whole percent. For example,
                                // receivedSize = 512 and totalSize = 2048 gives 25, shown as "25%".
                                DownloadedImageRate = Convert.ToInt32(((double)receivedSize / totalSize) * 100).ToString();
                            }
                        }
                    };
                    ImageDLoader.InserToPool(t);
                }
                // Both checks are needed because the target can be null for two reasons: it was
                // never set, or the collector has already freed it.
                if (bitmapImage.Target!= null && bitmapImage.IsAlive)
                {
                    return bitmapImage.Target;
                }
                return defaultImage;
            }
        }

        /// <summary>
        /// Download task id for the map. It prefers the status's own location and falls back to the
        /// retweet's. An empty string means neither has a location, and then no completion can
        /// match.
        /// </summary>
        public string MapTaskID
        {
            get
            {
                if (SelectStatus != null && SelectStatus.GeoInfo != null
                   && SelectStatus.GeoInfo != null && !string.IsNullOrEmpty(SelectStatus.GeoInfo.ToString()))
                {
                    return SelectStatus.Id;
                }
                else if (SelectStatus != null && SelectStatus.RetweetedStatus != null
                   && SelectStatus.RetweetedStatus.GeoInfo != null
                   && !string.IsNullOrEmpty(SelectStatus.RetweetedStatus.GeoInfo.ToString()))
                {
                    return SelectStatus.RetweetedStatus.Id;
                }
                return string.Empty;
            }
        } 

        /// <summary>
        /// Together these keep the map getter from queueing twice. Downloading is true while a
        /// request runs. Downloaded is true only after success, so a failed map is requested again
        /// on the next read.
        /// </summary>
        bool IsMapDownloading = false;
        bool IsMapDownloaded = false;
        /// <summary>
        /// Weakly held map bitmap. If it is collected after a successful download, IsMapDownloaded
        /// stays true, so the getter returns null and does not fetch again.
        /// </summary>
        WeakReference<BitmapImage> _imgMap = new WeakReference<BitmapImage>(null);
        /// <summary>
        /// Returns null until the page loads, and when the relevant status has no location; the
        /// retweet decides whenever one exists. It returns the cached bitmap when one is alive.
        /// Otherwise the first read queues a single download and returns null, and the completion
        /// raises ImgMapSource again.
        /// </summary>
        public ImageSource ImgMapSource
        {
            get
            {
                if (!IsPageLoaded)
                {
                    return null;
                }
                if ((SelectStatus.RetweetedStatus == null && !_selectStatus.IsHasLocation)
                        ||
                        (SelectStatus.RetweetedStatus != null && !SelectStatus.RetweetedStatus.IsHasLocation))
                {
                    return null;
                }
                // Defensive re-creation, so the checks below never dereference a null reference.
                if (_imgMap == null)
                {
                    _imgMap = new WeakReference<BitmapImage>(null);
                }
                if (_imgMap.Target!=null && _imgMap.IsAlive)
                {
                    return _imgMap.Target;
                }
                else if (!IsMapDownloading && !IsMapDownloaded)
                {
                    IsMapDownloading = true;
                    IsDownLoadingImage = true;
                    string localStr = "";
                    if (SelectStatus.GeoInfo != null && !string.IsNullOrEmpty(SelectStatus.GeoInfo.ToString()))
                    {
                        localStr = SelectStatus.GeoInfo.ToString();
                    }
                    else if (SelectStatus.RetweetedStatus != null && SelectStatus.RetweetedStatus.GeoInfo != null
                        && !string.IsNullOrEmpty(SelectStatus.RetweetedStatus.GeoInfo.ToString()))
                    {
                        localStr = SelectStatus.RetweetedStatus.GeoInfo.ToString();
                    }
                    // The location text fills the {0} slot of the MapUrl format taken from
                    // PublishVer. When no location string is found, the slot is filled with an
                    // empty string.
                    var url = string.Format(ViewModelLocator.Instance.PublishVer.MapUrl, localStr);
                    var t = new ImageDLoader.ImageTask()
                    {
                        id = MapTaskID,
                        url = url,
                        type = ImageDefine.DImageType.Image,
                        loadCompleted = (id, mapUrl, image, stream) =>
                        {
                            // Matched against MapTaskID read at completion time, so a map for a
                            // previously selected status is ignored.
                            if (!string.IsNullOrEmpty(MapTaskID) && MapTaskID.Equals(id))
                            {
                                IsMapDownloading = false;
                                IsDownLoadingImage = false;
                                if (image == null)
                                {
                                    ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
                                    // Left false so that a later read of ImgMapSource, for example
                                    // the one RefreshCommand raises, queues the map again.
                                    IsMapDownloaded = false;
                                    return;
                                }
                                IsMapDownloaded = true;
                                _imgMap.Target = image as BitmapImage;
                                RaisePropertyChanged("ImgMapSource");
                            }
                        }
                    };
                    ImageDLoader.InserToPool(t);
                }
                return null;
            }
        }

        /// <summary>
        /// GIF placeholder, created lazily once and then reused by every later read.
        /// </summary>
        ExtendedImage defaultGifImage;
        WeakReference<ExtendedImage> gifbitmapImage = new WeakReference<ExtendedImage>(null);
        /// <summary>
        /// Counterpart of ImageSource for GIF pictures. It returns null unless IsGif is set and the
        /// status has a picture, so at most one of the two properties shows content. Until the
        /// download finishes, or while NoImage mode hides it, it shows the placeholder. It shares
        /// TaskID, PicturePath and the download flags with ImageSource; IsGif makes sure only one
        /// of them queues.
        /// </summary>
        public ExtendedImage GifImageSource
        {
            get
            {
                if (!IsPageLoaded)
                {
                    return null;
                }

                if (!IsGif || !this.SelectStatus.IsHavePic)
                {
                    return null;
                }

                if ((ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage && !isDisplayOriginImage)
                    ||
                    !isImageDownloaded)
                {
                    if (defaultGifImage == null)
                        defaultGifImage = new ExtendedImage() { UriSource = new Uri("/Skins/Image/Common/DetailGifDefaultImg.gif", UriKind.Relative) };
                    gifbitmapImage.Target = defaultGifImage;
                }
                // Same one-at-a-time guard as in ImageSource; IsDownLoadingImage also blocks this
                // while a map download is in progress.
                if (isDisplayOriginImage
                    && !IsImageDownloaded
                    && !IsDownLoadingImage
                    && IsGif)
                {
                    IsDownLoadingImage = true;
                    var t = new ImageDLoader.ImageTask()
                    {
                        id = TaskID,
                        url = this.PicturePath,
                        type = ImageDefine.DImageType.Image,
                        loadCompleted = (id, url, image, stream) =>
                        {
                            if (!string.IsNullOrEmpty(TaskID) && TaskID.Equals(id))
                            {
                                // As with the still picture, the download is marked finished even
                                // when it fails, so this getter does not queue it again until
                                // RefreshCommand clears the mark.
                                IsImageDownloaded = true;
                                IsDownLoadingImage = false;
                                if (image== null)
                                {
                                    ToastPrompt.Show(Languages.TalnenexLanguages.DownloadImageFailed);
                                    return;
                                }
                                gifbitmapImage.Target = image as ExtendedImage;
                                RaisePropertyChanged("GifImageSource");
                            }
                        },
                        DloadProgressNotify = (id, url, receivedSize, totalSize) =>
                        {
                            if (!string.IsNullOrEmpty(TaskID) && TaskID.Equals(id))
                            {
                                // Uses the same whole-percent calculation as the still-picture
                                // progress and writes to the same DownloadedImageRate.
                                DownloadedImageRate = Convert.ToInt32(((double)receivedSize / totalSize) * 100).ToString();
                            }
                        }
                    };
                    ImageDLoader.InserToPool(t);
                }
                if (this.gifbitmapImage.Target!= null && this.gifbitmapImage.IsAlive)
                {
                    return gifbitmapImage.Target;
                }
                if (defaultGifImage == null)
                    defaultGifImage = new ExtendedImage() { UriSource = new Uri("/Skins/Image/Common/DetailGifDefaultImg.gif", UriKind.Relative) };
                return defaultGifImage;
            }
        }
        #endregion
        #endregion

        #region DateTemplate

        /// <summary>
        /// Set to true by RequestAudioInfo once at least one audio link resolves; nothing in this
        /// class sets it back to false.
        /// </summary>
        private bool _hasSong = false;
        public bool HasSong
        {
            get { return _hasSong; }
            set { _hasSong = value; RaisePropertyChanged(() => HasSong); }
        }

        /// <summary>
        /// Set to true by RequestMediaInfo when a link resolves to a video with an MP4 address.
        /// </summary>
        private bool _hasVideo = false;
        public bool HasVideo
        {
            get { return _hasVideo; }
            set { _hasVideo = value; RaisePropertyChanged(()=>HasVideo); }
        }

        /// <summary>
        /// Switches between the play and pause icons. Instance_PlayStateChanged,
        /// UpdateCurrentAudio, RequestAudioInfo and SetAudioState all change it.
        /// </summary>
        private BitmapImage _playButtonContent = ResourceConstants.S_MusicPlay;
        public BitmapImage PlayButtonContent
        {
            get { return _playButtonContent; }
            set { _playButtonContent = value; RaisePropertyChanged(() => PlayButtonContent); }
        }

        /// <summary>
        /// Items are appended in the order their audio lookups answer, and the setter raises no
        /// change. AudioCount has to be updated after every change to the list, as RequestAudioInfo
        /// does.
        /// </summary>
        private List<AudioInfo> _audioList;
        public List<AudioInfo> AudioList
        {
            get { return _audioList; }
            set { _audioList = value; }
        }

        private AudioInfo _currentAudio;
        public AudioInfo CurrentAudio
        {
            get { return _currentAudio; }
            set { _currentAudio = value; RaisePropertyChanged(() => CurrentAudio); }
        }

        /// <summary>
        /// Change notification fires only when the text actually differs.
        /// </summary>
        private string _nextAudio;
        public string NextAudio
        {
            get { return _nextAudio; }
            set
            {
                if (_nextAudio != value)
                {
                    _nextAudio = value;
                    RaisePropertyChanged(() => NextAudio);
                }

            }
        }

        /// <summary>
        /// The setter recomputes NextAudio before notifying, so the list must already contain the
        /// items being counted.
        /// </summary>
        private int _audioCount = 0;
        public int AudioCount
        {
            get { return _audioCount; }
            set { _audioCount = value; UpdateNextAudio(); RaisePropertyChanged(() => AudioCount); }
        }

        /// <summary>
        /// Index in AudioList of the track now known to the background player. UpdateCurrentAudio
        /// sets it, and UpdateNextAudio reads it.
        /// </summary>
        private int audioIndex = 0;

        /// <summary>
        /// Created on the first video found by RequestMediaInfo and appended to on the UI thread.
        /// </summary>
        private ObservableCollection<VideoInfo> _videoList;
        public ObservableCollection<VideoInfo> VideoList
        {
            get { return _videoList; }
            set { _videoList = value; RaisePropertyChanged(() => VideoList); }
        }

        #endregion

        #region Data Property
        /// <summary>
        /// Logs each read that finds no status; the getter itself never creates one.
        /// </summary>
        private JStatus _selectStatus;
        public JStatus SelectStatus
        {
            get
            {
                if (_selectStatus == null)
                {
                    Utils.Logger.Info("current status is null");
                }
                return _selectStatus;
            }
            // Assigning the same instance again does nothing. A new value first moves SelectIndex
            // to 0, which starts no loading, then rebinds the adapters to the new ids and
            // recomputes IsGif. It also sets IsPageLoaded to false, so the page must set it to
            // true again to start the loads. A null value skips the adapters, and because the
            // IsPageLoaded setter ignores writes without a status, the old loaded flag is kept.
            set
            {
                if (value != null && !string.IsNullOrEmpty(value.Id) && value.User != null)
                {
                    Utils.Logger.Info(string.Format("WeiboID:{0},UID:{1}", value.Id, value.User.Id));
                }
                if (this._selectStatus != value)
                {
                    this.SelectIndex = 0;
                    this._selectStatus = value;
                    if (value != null)
                    {
                        commentAdapter.ResetList(this._selectStatus.Id);
                        repostAdapter.ResetList(this._selectStatus.Id);
                        if (_selectStatus.RetweetedStatus != null)
                        {
                            orginCommentAdapter.ResetList(this.SelectStatus.RetweetedStatus.Id);
                            orginRepostAdapter.ResetList(this.SelectStatus.RetweetedStatus.Id);
                        }
                    }
                    IsGif = false;
                    // Runs after _selectStatus is set, so the IsPageLoaded setter sees the new
                    // status.
                    this.IsPageLoaded = false;
                    JudgeGifFormatImg();
                    // Example: in NoImage mode the flag becomes false, so only thumbnails show
                    // until the user taps. In any other mode it becomes true, and the first read
                    // of ImageSource or GifImageSource fetches the full picture.
                    if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage)
                    {
                        this.isDisplayOriginImage = false;
                    }
                    else
                    {
                        this.isDisplayOriginImage = true;
                    }
                }
            }
        }

        private JComment _selectComment;
        /// <summary>
        /// Stores the value only; nothing in this class reads it back.
        /// </summary>
        public JComment SelectComment
        {
            get { return _selectComment; }
            set
            {
                _selectComment = value;
            }
        }

        private int _selectIndex = 0;
        /// <summary>
        /// Tab index. 1 is Comments, 2 is Reposts, 3 is RetweetComments and 4 is OriginReposts. 0
        /// has no list; on tab 0, RefreshCommand reloads the images and counts. Entering a tab
        /// whose collection is empty first fills it from the adapter cache. Only if it is still
        /// empty after that does it start a refresh from the network. A tab that already has items
        /// does nothing, and any other index is ignored.
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                _selectIndex = value;
                if (_selectIndex == 1)
                {
                    if (Comments.Count == 0)
                    {
                        // The count is checked again inside the callback, because the cache fill
                        // may already have supplied items; the network load runs only when it did
                        // not.
                        commentAdapter.FillListCache(NetDefine.ServiceType.NS_COMMENT_UITOP, (args, result) =>
                        {
                            if (Comments.Count == 0)
                            {
                                LoadComment(true);
                            }
                        });
                    }
                }
                else if (_selectIndex == 2)
                {
                    if (Reposts.Count == 0)
                    {
                        repostAdapter.FillListCache(NetDefine.ServiceType.NS_REPOST, (args, result) =>
                        {
                            if (Reposts.Count == 0)
                            {
                                LoadRepost(true);
                            }
                        });
                    }
                }
                else if (_selectIndex == 3)
                {
                    if (RetweetComments.Count == 0)
                    {
                        orginCommentAdapter.FillListCache(NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP, (args, result) =>
                        {
                            if (RetweetComments.Count == 0)
                            {
                                LoadOriginComment(true);
                            }
                        });
                    }
                }
                else if (_selectIndex == 4)
                {
                    if (OriginReposts.Count == 0)
                    {
                        orginRepostAdapter.FillListCache(NetDefine.ServiceType.NS_RETWEETED_REPOST, (args, result) =>
                        {
                        if (OriginReposts.Count == 0)
                        {
                            LoadOriginRepost(true);
                        }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The adapters hold the collection instances created in the constructor. A collection
        /// assigned through these setters later would not be filled by them.
        /// </summary>
        public ObservableCollection<JComment> Comments { get; set; }
        public ObservableCollection<JComment> RetweetComments { get; set; }
        public ObservableCollection<JStatus> Reposts { get; set; }
        public ObservableCollection<JStatus> OriginReposts { get; set; }
        #endregion

        #region Command
        //RepostToDirectMessageCommand
        private DelegateCommand _RepostToDirectMessageCommand;
        /// <summary>
        /// Looks up the short mid for the status id (query type "1"). On the UI thread, it then
        /// opens the chat-user picker with a recommendation text made from the author, the status
        /// text and a link built from the user id and the mid. A result that is not a JResMid does
        /// nothing. Errors go to ErrorHandler.
        /// </summary>
        public DelegateCommand RepostToDirectMessageCommand
        {
            get
            {
                if (_RepostToDirectMessageCommand == null)
                    _RepostToDirectMessageCommand = new DelegateCommand(() =>
                    {
                        NetDefine.QueryMid data = new NetDefine.QueryMid()
                        {
                            _ids = new string[] { this.SelectStatus.Id },
                            _type = "1"
                        };
                        CommonRequest.QueryMid(data, (obj) =>
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                if (obj is JResMid)
                                {
                                    var res = obj as JResMid;
                                    NavigationService.Navigate(new Uri("/View/SelectChatUserView.xaml", UriKind.Relative), () =>
                                    {
                                        string weiboUrl = string.Format("http://weibo.cn/{0}/{1}", SelectStatus.User.Id, res.MidValue);
                                        string repostContent = string.Format(Languages.TalnenexLanguages.RepostTalnenexRecommend, SelectStatus.User.ScreenName + ":" + SelectStatus.Text, weiboUrl);
                                        return new SelectChatUserViewModel(ViewModelLocator.Instance.MainUserPageVM.NavigationService) { RepostContent = repostContent };
                                    });
                                }
                            });
                        }, (error, type) =>
                        {
                            ErrorHandler.DisplayError(error, type);
                        }, null);
                    });
                return _RepostToDirectMessageCommand;
            }
        }

        //ViewMapCommand
        DelegateCommand _viewMapCommand;
        /// <summary>
        /// Uses the status's own location and falls back to the retweet's. The first element of
        /// _value is read as latitude and the second as longitude. When PublishVer enables it, the
        /// in-app map page opens, with Chinese as the primary map language for zh-CN and zh-TW;
        /// otherwise the platform map task opens at zoom level 15.
        /// </summary>
        public DelegateCommand ViewMapCommand
        {
            get
            {
                if (_viewMapCommand == null)
                    _viewMapCommand = new DelegateCommand(() =>
                    {
                        TalbeVo.Model.JObjectDefine.JGeo jgeo = null;
                        if (this.SelectStatus.GeoInfo != null && !string.IsNullOrEmpty(this.SelectStatus.GeoInfo.ToString()))
                        {
                            jgeo = this.SelectStatus.GeoInfo;
                        }
                        else if (this.SelectStatus.RetweetedStatus != null && this.SelectStatus.RetweetedStatus.GeoInfo != null
                            && !string.IsNullOrEmpty(this.SelectStatus.RetweetedStatus.GeoInfo.ToString()))
                        {
                            jgeo = this.SelectStatus.RetweetedStatus.GeoInfo;
                        }
                        var latitude = Convert.ToDouble(jgeo._value[0]);
                        var longitude = Convert.ToDouble(jgeo._value[1]);

                        if (ViewModelLocator.Instance.PublishVer.IsShowNokiaMap)
                        {
                            Nokia.Maps.Services.Configuration.ApplicationId = "YOUR_NOKIA_APP_ID";
                            Nokia.Maps.Services.Configuration.AuthenticationToken = "YOUR_NOKIA_AUTH_TOKEN";
                            var lang = ViewModelLocator.Instance.SettingVM.SelectLang;
                            if (lang.Value == "zh-CN" || ViewModelLocator.Instance.SettingVM.SelectLang.Value == "zh-TW")
                                Nokia.Maps.Services.Configuration.PrimaryLanguage = "zh";
                            NavigationService.Navigate(new Uri("/View/NokiaMapView.xaml", UriKind.Relative), () =>
                            {
                                // The map view model receives longitude first and latitude second.
                                return new NokiaMapViewModel(longitude, latitude);
                            });
                        }
                        else
                        {
                            try
                            {
                                BingMapsTask bingMapsTask = new BingMapsTask
                                {
                                    Center = new System.Device.Location.GeoCoordinate()
                                    {
                                        Latitude = latitude,
                                        Longitude = longitude,
                                    },
                                    ZoomLevel = 15
                                };
                                bingMapsTask.Show();
                            }
                            catch (Exception e)
                            {
                                // Failures of the platform map task are logged as warnings and
                                // otherwise ignored.
                                Utils.Logger.Warn(e.Message);
                            }
                        }

                    });
                return _viewMapCommand;
            }
        }

        DelegateCommand _viewBigImageCommand;
        /// <summary>
        /// Acts on the status's own picture only. Outside NoImage mode, it opens the big-image page
        /// whenever there is a middle picture. In NoImage mode the first tap reveals the picture in
        /// place, and a second tap opens the big-image page.
        /// </summary>
        public DelegateCommand ViewBigImageCommand
        {
            get
            {
                if (_viewBigImageCommand == null)
                    _viewBigImageCommand = new DelegateCommand(() =>
                    {
                        if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value != ReadingMode.NoImage)
                        {
                            if (!string.IsNullOrEmpty(SelectStatus.BmiddlePic))
                            {
                                NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative), () =>
                                {
                                    return new BigImageViewModel(NavigationService) { SelectStatus = SelectStatus };
                                });
                            }
                        }
                        else
                        {
                            if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage)
                            {
                                if (this.isDisplayOriginImage == false)
                                {
                                    this.isDisplayOriginImage = true;
                                    if (IsGif)
                                    {
                                        RaisePropertyChanged("GifImageSource");
                                    }
                                    // Clearing the cached bitmap before raising the change makes
                                    // the getter skip the stale thumbnail. Now that
                                    // isDisplayOriginImage is true, the getter queues the full
                                    // download.
                                    this.bitmapImage.Target = null;
                                    RaisePropertyChanged("ImageSource");
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(SelectStatus.BmiddlePic))
                                    {
                                        NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative), () =>
                                        {
                                            return new BigImageViewModel(NavigationService) { SelectStatus = SelectStatus };
                                        });
                                    }
                                }
                            }
                        }
                    });
                return _viewBigImageCommand;
            }
        }

        DelegateCommand _viewBigImageRetweetedCommand;
        /// <summary>
        /// Retweet version of ViewBigImageCommand: it passes RetweetedStatus to the big-image page.
        /// In NoImage mode, the reveal tap raises only ImageSource, not GifImageSource. This getter
        /// builds a new command on every read.
        /// </summary>
        public DelegateCommand ViewBigImageRetweetedCommand
        {
            get
            {
                return _viewBigImageRetweetedCommand = new DelegateCommand(() =>
                {
                    if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value != ReadingMode.NoImage)
                    {
                        NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative), () =>
                        {
                            return new BigImageViewModel(NavigationService) { SelectStatus = SelectStatus.RetweetedStatus };
                        });
                    }
                    else
                    {
                        if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value == ReadingMode.NoImage)
                        {
                            if (this.isDisplayOriginImage == false)
                            {
                                this.isDisplayOriginImage = true;
                                RaisePropertyChanged("ImageSource");
                            }
                            else
                            {
                                NavigationService.Navigate(new Uri("/View/BigImageView.xaml", UriKind.Relative), () =>
                                {
                                    return new BigImageViewModel(NavigationService) { SelectStatus = SelectStatus.RetweetedStatus };
                                });
                            }
                        }
                    }
                });
            }
        }

        DelegateCommand _getMoreCommentCommand;
        /// <summary>
        /// Loads the next page (LIST_DOWN) of the list on the active tab; on tab 0 it does nothing.
        /// </summary>
        public DelegateCommand GetMoreCommentCommand
        {
            get
            {
                if (_getMoreCommentCommand == null)
                    _getMoreCommentCommand = new DelegateCommand(() =>
                    {
                        if (SelectIndex == 1)
                        {
                            this.LoadComment(false);
                        }
                        else if (SelectIndex == 2)
                        {
                            this.LoadRepost(false);
                        }
                        else if (SelectIndex == 3)
                        {
                            this.LoadOriginComment(false);
                        }
                        else if (SelectIndex == 4)
                        {
                            this.LoadOriginRepost(false);
                        }
                    });
                return _getMoreCommentCommand;
            }
        }

        DelegateCommand _refreshCommand;
        /// <summary>
        /// Does nothing without a status. On tab 0 it resets the picture pipeline: clears the
        /// download mark and both cached bitmaps, recomputes isDisplayOriginImage from the reading
        /// mode, and raises all three image properties so their getters queue fresh downloads. It
        /// also reloads the counts. The map is fetched again only if the last attempt failed or its
        /// bitmap was collected. On tabs 1 to 4 it reloads the first page of that tab's list with
        /// LIST_UP.
        /// </summary>
        public DelegateCommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                    _refreshCommand = new DelegateCommand(() =>
                    {
                        if (_selectStatus == null)
                        {
                            return;
                        }
                        if (SelectIndex == 0)
                        {
                            isDisplayOriginImage = false;
                            isImageDownloaded = false;
                            bitmapImage.Target = null;
                            gifbitmapImage.Target = null;
                            if (ViewModelLocator.Instance.SettingVM.SelectReadMode.Value != ReadingMode.NoImage)
                            {
                                isDisplayOriginImage = true;
                            }
                            RaisePropertyChanged("ImageSource");
                            RaisePropertyChanged("GifImageSource");
                            RaisePropertyChanged("ImgMapSource");
                            LoadRepostAndCommentCount(_selectStatus);
                        }
                        else if (SelectIndex == 1)
                        {
                            LoadComment(true);
                        }
                        else if (SelectIndex == 2)
                        {
                            this.LoadRepost(true);
                        }
                        else if (SelectIndex == 3)
                        {
                            this.LoadOriginComment(true);
                        }
                        else if (SelectIndex == 4)
                        {
                            this.LoadOriginRepost(true);
                        }

                    });
                return _refreshCommand;
            }
        }

        DelegateCommand<JComment> _commentItemCommand;
        public DelegateCommand<JComment> CommentItemCommand
        {
            get
            {
                // Fills the shared send view model before navigating, because the send page reads
                // the comment id, status id and Comment mode from that shared instance rather than
                // from navigation arguments.
                return _commentItemCommand ?? (_commentItemCommand = new DelegateCommand<JComment>((p) =>
                {
                    ViewModelLocator.Instance.SendWeiBoViewModel.CommentID = p.Id;
                    ViewModelLocator.Instance.SendWeiBoViewModel.BlogId = this.SelectStatus.Id;
                    ViewModelLocator.Instance.SendWeiBoViewModel.CurrentType = SendWeiboType.Comment;
                    this.NavigationService.Navigate(new Uri("/View/SendWeiboView.xaml", UriKind.Relative));
                }));
            }
        }

        DelegateCommand _favoriteCommand;
        /// <summary>
        /// Toggles the favorite state of the selected status. isFavoriteRequesting ignores further
        /// taps until the request's final callback clears it. On success the Favorited value flips
        /// and is broadcast under "Favorite". On failure the unchanged value is broadcast again so
        /// the view can go back to it. The final callback sends "WeiboDetail_IsFavoriteEnabled" and
        /// clears IsBusy.
        /// </summary>
        public DelegateCommand FavoriteCommand
        {
            get
            {
                return _favoriteCommand ?? (_favoriteCommand = new DelegateCommand(() =>
                {
                    if (isFavoriteRequesting == false && this.SelectStatus != null)
                    {
                        isFavoriteRequesting = true;
                        if (this.SelectStatus.Favorited)
                        {
                            FavoriteService.CancelFavorite(_selectStatus, (obj) =>
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    SelectStatus.Favorited = false;
                                    Messenger.Default.Send<bool>(SelectStatus.Favorited, "Favorite");
                                    ToastPrompt.Show(Languages.TalnenexLanguages.CancelCollectSuccess);
                                });
                            }, (error, type) =>
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    Messenger.Default.Send<bool>(SelectStatus.Favorited, "Favorite");
                                });
                            }, () =>
                            {
                                isFavoriteRequesting = false;
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    Messenger.Default.Send<bool>(true, "WeiboDetail_IsFavoriteEnabled");
                                    IsBusy = false;
                                });
                            });
                        }
                        else
                        {
                            FavoriteService.AddFavorite(_selectStatus, (obj) =>
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    SelectStatus.Favorited = true;
                                    Messenger.Default.Send<bool>(SelectStatus.Favorited, "Favorite");
                                    ToastPrompt.Show(Languages.TalnenexLanguages.CollectDone);
                                });
                            }, (error, type) =>
                            {
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    Messenger.Default.Send<bool>(SelectStatus.Favorited, "Favorite");
                                });
                            }, () =>
                            {
                                isFavoriteRequesting = false;
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    Messenger.Default.Send<bool>(true, "WeiboDetail_IsFavoriteEnabled");
                                    IsBusy = false;
                                });
                            });
                        }
                    }
                }));
            }
        }

        //删除评论
        DelegateCommand<JComment> _deleteCommentCommand;
        /// <summary>
        /// Asks for confirmation, then sends DELETE_COMMENT with the comment id in the BlogID
        /// field. NetCallback removes the comment from the lists and the cache when the server
        /// returns it.
        /// </summary>
        public DelegateCommand<JComment> DeleteCommentCommand
        {
            get
            {
                return _deleteCommentCommand ?? (_deleteCommentCommand = new DelegateCommand<JComment>((p) =>
                {
                    var answer = MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel);
                    if (answer != MessageBoxResult.OK)
                    {
                        return;

                    }
                    OperateByServiceType(NetDefine.ServiceType.DELETE_COMMENT, p.Id);
                }));
            }
        }

        //删除转发
        DelegateCommand<JStatus> _deleteRepostCommand;
        /// <summary>
        /// Sends DELETE_STATUS for a repost from one of the repost lists. Its id differs from the
        /// selected status, so NetCallback goes to DeleteRepost instead of navigating back.
        /// </summary>
        public DelegateCommand<JStatus> DeleteRepostCommand
        {
            get
            {
                return _deleteRepostCommand ?? (_deleteRepostCommand = new DelegateCommand<JStatus>((p) =>
                {
                    var answer = MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel);
                    if (answer != MessageBoxResult.OK)
                    {
                        return;
                    }
                    OperateByServiceType(NetDefine.ServiceType.DELETE_STATUS, p);
                }));
            }
        }

        DelegateCommand _deleteCommand;
        /// <summary>
        /// Deletes the selected status itself. When the server confirms, NetCallback sees the
        /// matching id and navigates back from the page.
        /// </summary>
        public DelegateCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new DelegateCommand(() =>
                {
                    var dr = MessageBox.Show(Languages.TalnenexLanguages.DeleteConfirmMsg, Languages.TalnenexLanguages.DeleteConfirm, MessageBoxButton.OKCancel);
                    if (dr != MessageBoxResult.OK)
                    {
                        return;
                    }
                    OperateByServiceType(NetDefine.ServiceType.DELETE_STATUS, SelectStatus);
                }));
            }
        }

        DelegateCommand _shareEmailCommand;
        /// <summary>
        /// Resolves the status id to its mid, then composes the email with it. If the result is not
        /// a JResMid, nothing happens. Errors go to ErrorHandler.
        /// </summary>
        public DelegateCommand ShareEmailCommand
        {
            get
            {
                return _shareEmailCommand ?? (_shareEmailCommand = new DelegateCommand(() =>
                {
                    if (SelectStatus != null)
                    {
                        NetDefine.QueryMid data = new NetDefine.QueryMid()
                        {
                            _ids = new string[] { this.SelectStatus.Id },
                            _type = "1"
                        };
                        CommonRequest.QueryMid(data, (obj) =>
                        {
                            var res = obj as JResMid;
                            if (res != null)
                            {
                                EmailToShareWeibo(res.MidValue);
                            }
                        }, (error, type) =>
                        {
                            ErrorHandler.DisplayError(error, type);
                        }, null);
                    }
                }));
            }
        }

        DelegateCommand _SMSShareCommand;
        public DelegateCommand SMSShareCommand
        {
            get
            {
                return _SMSShareCommand ?? (_SMSShareCommand = new DelegateCommand(() =>
                {
                    if (this.SelectStatus == null)
                    {
                        Utils.Logger.Fatal("SMS share bug");
                        return;
                    }
                    var smsComposeTask = new SmsComposeTask();
                    var body = Languages.TalnenexLanguages.ShareBySMS;
                    if (this.SelectStatus.RetweetedStatus == null)
                    {
                        body += "@" + this.SelectStatus.User.ScreenName + ":" + this.SelectStatus.Text;
                    }
                    else
                    {
                        body +=
                        "@" + this.SelectStatus.User.ScreenName + "：" + this.SelectStatus.Text +
                         Languages.TalnenexLanguages.TalnenexOriginalContent +
                        "@" + this.SelectStatus.RetweetedStatus.User.ScreenName + ":" + this.SelectStatus.RetweetedStatus.Text;
                    }
                    smsComposeTask.Body = body;
                    smsComposeTask.Show();

                }));
            }
        }

        DelegateCommand _copyStatusCommand;
        public DelegateCommand CopyStatusCommnad
        {
            get
            {
                return _copyStatusCommand ?? (_copyStatusCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        string str = "";
                        if (this.SelectStatus != null)
                        {
                            str = "@" + this.SelectStatus.User.ScreenName + ":" + this.SelectStatus.Text;
                            if (this.SelectStatus.RetweetedStatus != null)
                            {
                                str += "\n微博原文：@" + this.SelectStatus.RetweetedStatus.User.ScreenName + ":";
                                str += this.SelectStatus.RetweetedStatus.Text;
                            }
                        }
                        Clipboard.SetText(str);
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            ToastPrompt.Show(Languages.TalnenexLanguages.CopySuccess);
                        });
                    }
                    catch (Exception ex)
                    {
                        Utils.Logger.Fatal("set status copy exception:" + ex.Message);
                        throw;
                    }
                }));
            }
        }

        DelegateCommand _playMusicCommand;
        /// <summary>
        /// If the background player already holds this audio, the command toggles it instead of
        /// replacing it. Sources are compared without their query strings, and titles must match;
        /// Playing pauses, Unknown reloads the track, and any other state plays. Otherwise the new
        /// track is started. If the XNA media player is playing music, the user is asked first and
        /// it is stopped on OK. When neither player is active, a first-use tip is shown once,
        /// tracked by a persisted flag.
        /// </summary>
        public DelegateCommand PlayMusicCommand
        {
            get
            {
                return _playMusicCommand ?? (_playMusicCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        var newTrack = new AudioTrack(CurrentAudio.Source, CurrentAudio.Title, CurrentAudio.Artist, CurrentAudio.Album, CurrentAudio.AlbumPhoto, "", EnabledPlayerControls.Pause);
                        if (bapi.Track != null)
                        {
                            // Only the part before the first "?" is compared, so a source ending
                            // in "song.mp3?t=1" matches one ending in "song.mp3?t=2".
                            var trackUri = bapi.Track.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0];
                            if (trackUri == CurrentAudio.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0]
                                    && bapi.Track.Title == CurrentAudio.Title)
                            {
                                switch (bapi.PlayerState)
                                {
                                    case PlayState.Unknown:
                                        bapi.Track = newTrack;
                                        break;
                                    case PlayState.Playing:
                                        bapi.Pause();
                                        break;
                                    default:
                                        bapi.Play();
                                        break;
                                }
                                return;
                            }
                        }

                        if (CurrentAudio != null)
                        {
                            if (MediaPlayer.State == MediaState.Playing)
                            {
                                var dr = MessageBox.Show(Languages.TalnenexLanguages.AudioPlayingTip, Languages.TalnenexLanguages.Tip, MessageBoxButton.OKCancel);
                                if (MessageBoxResult.OK != dr)
                                {
                                    return;
                                }
                                else
                                {
                                    // The XNA dispatcher must be pumped before MediaPlayer calls
                                    // in this kind of application, so it is updated before Stop
                                    // and again before starting the track.
                                    FrameworkDispatcher.Update();
                                    MediaPlayer.Stop();
                                }
                            }
                            else
                            {
                                switch (bapi.PlayerState)
                                {
                                    case PlayState.Paused:
                                    case PlayState.Playing:
                                        break;
                                    default:
                                    if (Utils.PersistData.GetValueOrDefault<bool>("IsFirstPlayMusic", true))
                                    {
                                        MessageBox.Show(Languages.TalnenexLanguages.IsFirstPlayAudioTip);
                                        Utils.PersistData.AddOrUpdateValue("IsFirstPlayMusic", false);
                                    }
                                        break;
                                }                               
                            }
                            FrameworkDispatcher.Update();
                            bapi.Track = newTrack;
                            bapi.Play();
                        }                        
                    }
                    catch (Exception e)
                    {
                        // Only an exception whose inner message equals this exact text closes the
                        // background player; all other exceptions are swallowed.
                        if (e.InnerException != null && e.InnerException.Message == "0x803a00d1")
                        {
                            bapi.Close();                            
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Blocks a second launch of the media player while one Show call is in progress.
        /// </summary>
        bool isLauncherOpenning = false;
        DelegateCommand<string> _playVideoCommand;
        public DelegateCommand<string> PlayVideoCommand
        {
            get
            {
                return _playVideoCommand ?? (_playVideoCommand = new DelegateCommand<string>((mp4Url) =>
                {
                    if (!string.IsNullOrEmpty(mp4Url) && !isLauncherOpenning)
                    {
                        try
                        {
                            isLauncherOpenning = true;
                            // Background audio is closed before the video player launches, so both
                            // do not play at the same time.
                            bapi.Close();
                            var task = new Microsoft.Phone.Tasks.MediaPlayerLauncher()
                            {
                                Controls = MediaPlaybackControls.All,
                                Media = new Uri(mp4Url, UriKind.Absolute)
                            };
                            task.Show();
                            isLauncherOpenning = false;
                        }
                        catch { }
                    }
                }));
            }
        }
        #endregion

        #region Audio Player
        /// <summary>
        /// Removing before adding leaves exactly one subscription however often this is called.
        /// Cleanup removes it again.
        /// </summary>
        public void SetPlayStateChangedDelegate()
        {
            bapi.PlayStateChanged -= Instance_PlayStateChanged;
            bapi.PlayStateChanged += Instance_PlayStateChanged;
        }
        /// <summary>
        /// Reacts only when the background track belongs to this page's AudioList. Playing shows
        /// the pause icon, broadcasts "PlayMusic", and syncs the current audio. Paused or Stopped
        /// at a non-zero position shows the play icon. At position zero the track has ended or been
        /// replaced, so UpdateCurrentAudio decides. Any exception is swallowed, so events that
        /// arrive before AudioList exists do nothing.
        /// </summary>
        private void Instance_PlayStateChanged(object sender, EventArgs e)
        {
            try
            {
                switch (bapi.PlayerState)
                {
                    case PlayState.Playing:
                        if (InCurrentPage())
                        {
                            PlayButtonContent = ResourceConstants.S_MusicPause;
                            Messenger.Default.Send<bool>(true, "PlayMusic");
                            UpdateCurrentAudio(true);
                        }
                        break;
                    case PlayState.Stopped:
                    case PlayState.Paused:
                        if (InCurrentPage())
                        {
                            if (bapi.Position != TimeSpan.FromMilliseconds(0))
                            {
                                PlayButtonContent = ResourceConstants.S_MusicPlay;
                            }
                            else
                            {
                                UpdateCurrentAudio(false);
                            }
                            break;
                        };
                        break;
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// In-flight flags, one per list. The Load methods set them, and AdapterCallBack clears the
        /// one matching the finished service type. isFavoriteRequesting belongs to FavoriteCommand;
        /// NetCallback also clears it on a failed favorite request.
        /// </summary>
        bool isRepostRequesting;
        bool isOriginRepostRequesting;
        bool isCommentRequesting;
        bool isOriginCommentRequesting;
        bool isFavoriteRequesting;

        /// <summary>
        /// Refreshing asks for LIST_UP and paging asks for LIST_DOWN. While a repost request is in
        /// flight, further calls are ignored, so repeated taps send only one request.
        /// </summary>
        private void LoadRepost(bool isRefresh)
        {
            if (!this.isRepostRequesting)
            {
                IsBusy = true;
                this.isRepostRequesting = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                repostAdapter.ListAction(NetDefine.ServiceType.NS_REPOST, act);
            }
        }

        /// <summary>
        /// Same pattern as LoadRepost, for reposts of the retweeted status.
        /// </summary>
        private void LoadOriginRepost(bool isRefresh)
        {
            if (!this.isOriginRepostRequesting)
            {
                IsBusy = true;
                this.isOriginRepostRequesting = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                orginRepostAdapter.ListAction(NetDefine.ServiceType.NS_RETWEETED_REPOST, act);
            }
        }
        

        /// <summary>
        /// Same pattern as LoadRepost, for comments on the selected status.
        /// </summary>
        private void LoadComment(bool isRefresh)
        {
            if (!this.isCommentRequesting)
            {
                IsBusy = true;
                this.isCommentRequesting = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                commentAdapter.ListAction(NetDefine.ServiceType.NS_COMMENT_UITOP, act);
            }
        }

        /// <summary>
        /// Same pattern, for comments on the retweeted status. Here the flag is set before IsBusy,
        /// which has no effect on the outcome, because IsBusy applies later through the dispatcher.
        /// </summary>
        private void LoadOriginComment(bool isRefresh)
        {
            if (!this.isOriginCommentRequesting)
            {
                this.isOriginCommentRequesting = true;
                IsBusy = true;
                ListAct act = ListAct.LIST_UP;
                if (!isRefresh)
                {
                    act = ListAct.LIST_DOWN;
                }
                orginCommentAdapter.ListAction(NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP, act);
            }
        }

        /// <summary>
        /// Clears the in-flight flag first, even when no status is selected, so later loads are
        /// never blocked by a finished request. On success it updates the matching empty-state flag
        /// on the UI thread and tells the base class the callback completed. On failure it shows
        /// the error. Busy is cleared in both cases.
        /// </summary>
        private void AdapterCallBack(NetDefine.ServiceType type, bool success, AdapterState state, object errObject)
        {
            if (type == NetDefine.ServiceType.NS_COMMENT_UITOP)
            {
                this.isCommentRequesting = false;
            }
            else if (type == NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP)
            {
                this.isOriginCommentRequesting = false;
            }
            else if (type == NetDefine.ServiceType.NS_REPOST)
            {
                this.isRepostRequesting = false;
            }
            else if (type == NetDefine.ServiceType.NS_RETWEETED_REPOST)
            {
                this.isOriginRepostRequesting = false;
            }
            if (this._selectStatus == null)
            {
                return;
            }
            if (success)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (type == NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP)
                    {
                        // Example: a successful load that leaves RetweetComments with 0 items sets
                        // IsHasRetweetComments to false, and the view shows its empty state.
                        IsHasRetweetComments = this.RetweetComments.Count == 0 ? false : true;
                    }
                    else if (type == NetDefine.ServiceType.NS_COMMENT_UITOP)
                    {
                        IsHasComments = this.Comments.Count == 0 ? false : true;                        
                    }
                    else if (type == NetDefine.ServiceType.NS_REPOST)
                    {
                        IsHasRepost = this.Reposts.Count == 0 ? false : true;                        
                    }
                    else if (type == NetDefine.ServiceType.NS_RETWEETED_REPOST)
                    {
                        IsHasOriginRepost= this.OriginReposts.Count == 0 ? false : true;                        
                    }
                });
                base.InformCallbackCompleted();
            }
            else
            {
                ErrorHandler.DisplayError(errObject, type);
            }
            IsBusy = false;
        }

        /// <summary>
        /// A non-null own picture URL alone decides the result. Only when it is null is the
        /// retweet's picture consulted. When neither applies, IsGif keeps the false value the
        /// SelectStatus setter assigned just before.
        /// </summary>
        private void JudgeGifFormatImg()
        {
            if (this.SelectStatus != null)
            {
                if (SelectStatus.BmiddlePic != null)
                {
                    if (SelectStatus.BmiddlePic.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        IsGif = true;
                    }
                    else
                    {
                        IsGif = false;
                    }
                }
                else if (SelectStatus.RetweetedStatus != null)
                {
                    if (!string.IsNullOrEmpty(SelectStatus.RetweetedStatus.BmiddlePic))
                    {
                        if (SelectStatus.RetweetedStatus.BmiddlePic.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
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
        }

        /// <summary>
        /// Requires _selectStatus to be set. It collects the status and, if present, its retweet,
        /// plus an id array in the same order; for a retweet that is two entries, with id[0] the
        /// status and id[1] the retweet. Both go to the counts service.
        /// </summary>
        public void LoadRepostAndCommentCount(JStatus stu)
        {
            List<JStatus> statuses = new List<JStatus>();
            statuses.Add(_selectStatus);
            if (_selectStatus.RetweetedStatus != null)
            {
                statuses.Add(_selectStatus.RetweetedStatus);
            }
            string[] id = new string[statuses.Count];
            int i = 0;
            for (i = 0; i < statuses.Count; i++)
            {
                id[i] = statuses[i].Id;
            }
            StatusFowardCommentsService.LoadFowardAndCommentCount(statuses, id);
        }

        /// <summary>
        /// Keeps the engine in curNet so StopNetRequest can cancel it. The NS_SHOW_USER_CARD reply
        /// reaches NetCallback, which opens the user's profile.
        /// </summary>
        private void GetUserByScreenName(string name)
        {
            TalbeVo.NetEngine engine = new TalbeVo.NetEngine();
            this.curNet = engine;
            NetDefine.CmdBase data = new NetDefine.FriendShip()
            {
                _screenName = name
            };
            engine.insideCallBack += this.NetCallback;
            engine.NetRequest(NetDefine.ServiceType.NS_SHOW_USER_CARD, data, NetDefine.DataType.DJSON_OBJECT, null);
        }

        /// <summary>
        /// Sends the status id in a BlogID command and lets NetCallback handle the reply. This
        /// engine is not kept in curNet, so StopNetRequest does not reach it.
        /// </summary>
        private void OperateByServiceType(NetDefine.ServiceType type, JStatus stu)
        {
            IsBusy = true;
            TalbeVo.NetEngine engine = new TalbeVo.NetEngine();
            NetDefine.BlogID data = new NetDefine.BlogID()
            {
                _blogID = stu.Id
            };
            engine.insideCallBack += this.NetCallback;
            engine.NetRequest(type, data, NetDefine.DataType.DJSON_PACK, null);
        }

        /// <summary>
        /// Same request shape as the JStatus overload, but it carries a comment id in the same
        /// _blogID field for DELETE_COMMENT.
        /// </summary>
        private void OperateByServiceType(NetDefine.ServiceType type, string commentId)
        {
            IsBusy = true;
            TalbeVo.NetEngine engine = new TalbeVo.NetEngine();
            NetDefine.BlogID data = new NetDefine.BlogID()
            {
                _blogID = commentId
            };
            engine.insideCallBack += this.NetCallback;
            engine.NetRequest(type, data, NetDefine.DataType.DJSON_PACK, null);
        }

        /// <summary>
        /// Cancels only the engine last stored in curNet and clears the busy state whether or not
        /// one was running.
        /// </summary>
        public void StopNetRequest()
        {
            if (this.curNet != null)
            {
                this.curNet.NetStopRequest();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Removes the repost from both repost lists on the UI thread. It also deletes it from the
        /// cache of both repost service types, passing the repost id for both id arguments.
        /// </summary>
        private void DeleteRepost(JStatus stu)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var temp = Reposts.FirstOrDefault(p => p.Id.Equals(stu.Id));
                if (temp != null)
                {
                    Reposts.Remove(temp);
                }
                temp = OriginReposts.FirstOrDefault(p => p.Id.Equals(stu.Id));
                if (temp != null)
                {
                    OriginReposts.Remove(temp);
                }
            });
            TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.NS_REPOST, stu.Id, stu.Id);
            TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.NS_RETWEETED_REPOST, stu.Id, stu.Id);
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ToastPrompt.Show(Languages.TalnenexLanguages.DeleteSuccess);
            });
        }

        /// <summary>
        /// Shared reply handler for deletes, the user card and image requests started with
        /// NetEngine. Replies that arrive while no status is selected are dropped before busy is
        /// cleared. A successful DELETE_STATUS first removes the status from the main page's
        /// caches. It then leaves the page if the deleted status is the one shown, or removes it as
        /// a repost otherwise. Failures also release the favorite guard for favorite request types.
        /// </summary>
        private void NetCallback(NetDefine.ServiceType type, bool isSucess, object response, ResState state)
        {
            Utils.Logger.Info(type.ToString());
            if (this._selectStatus == null)
            {
                return;
            }
            if (isSucess)
            {
                if (type == NetDefine.ServiceType.DELETE_STATUS)
                {
                    var temp = response as JStatus;
                    if (temp == null)
                    {
                        Utils.Logger.Warn("Response returned but it isn't status");
                        return;
                    }
                    //删除缓存的UI
                    ViewModelLocator.Instance.MainUserPageVM.DeleteStatusInCacheAndUI(temp);
                    // Telling the two delete paths apart by id is what makes DeleteCommand leave
                    // the page and DeleteRepostCommand stay.
                    if (temp.Id.Equals(this.SelectStatus.Id))
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            if (NavigationService.CanGoBack)
                            {
                                NavigationService.GoBack();
                            }
                        });
                    }
                    else
                    {
                        DeleteRepost(temp);
                    }
                }
                else if (type == NetDefine.ServiceType.NS_SHOW_USER_CARD)
                {
                    var user = response as JUser;
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        ViewModelLocator.Instance.MainUserPageVM.ViewProfileCommand.Execute(user);
                    });
                }
                else if (type == NetDefine.ServiceType.DELETE_COMMENT)
                {
                    if (!(response is JComment))
                    {
                        Utils.Logger.Warn("response returned but is not comment");
                        return;
                    }
                    DeleteCommentInCacheAndUI(response as JComment);
                }
            }
            else
            {
                if (type == NetDefine.ServiceType.NS_FAVORITE_A_BLOG || type == NetDefine.ServiceType.NS_CANCEL_FAVORITE)
                {
                    this.isFavoriteRequesting = false;
                }
                ErrorHandler.DisplayError(response, type);
            }
            IsBusy = false;
        }

        /// <summary>
        /// Looks for the comment in Comments first and then in RetweetComments. The lookup runs on
        /// the calling thread, and the removal is posted to the UI thread. The cache entry is
        /// deleted under the service type of the list where the comment was found, keyed by the
        /// comment's own status id. If it is not in Comments, the retweet cache is cleaned even
        /// when RetweetComments does not hold it either. The success toast is shown in every case.
        /// </summary>
        private void DeleteCommentInCacheAndUI(JComment cmt)
        {
            var cmtInnoww = Comments.FirstOrDefault(p => p.Id == cmt.Id);
            if (cmtInnoww != null)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    Comments.Remove(cmtInnoww);
                });

                TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.NS_COMMENT_UITOP, cmt.Id, cmt.Status.Id);
            }
            else
            {
                cmtInnoww = RetweetComments.FirstOrDefault(p => p.Id == cmt.Id);
                if (cmtInnoww != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        RetweetComments.Remove(cmtInnoww);
                    });
                }
                TalbeVo.DataMgr.Instance.DeleteSpecificDataIDFormJsonCache(NetDefine.ServiceType.NS_RETWEETED_COMMENT_UITOP, cmt.Id, cmt.Status.Id);
            }
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                ToastPrompt.Show(Languages.TalnenexLanguages.DeleteSuccess);
            });
        }

        /// <summary>
        /// Sends NS_DOWNLOAD_IMAGE through NetCallback. That handler has no success branch for this
        /// type, so a successful reply only clears busy.
        /// </summary>
        private void DownLoadMapImage(NetDefine.CmdBase data)
        {
            TalbeVo.NetEngine engine = new TalbeVo.NetEngine();
            engine.insideCallBack += this.NetCallback;
            engine.NetRequest(NetDefine.ServiceType.NS_DOWNLOAD_IMAGE, data, NetDefine.DataType.DJSON_OBJECT, null);
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// The body is the localized greeting, the status text (for a retweet, both authors and
        /// texts as in the SMS share), and a footer link made from the author's id and the mid.
        /// With the default empty mid, the link ends in a slash.
        /// </summary>
        private void EmailToShareWeibo(string weiboMid="")
        {
            EmailComposeTask task = new EmailComposeTask();
            task.Subject = Languages.TalnenexLanguages.ShareEmailSubject;
            task.Body = Languages.TalnenexLanguages.ShareEmailBeginning + "\n\r";
            if (this.SelectStatus.RetweetedStatus == null)
            {
                task.Body += this.SelectStatus.Text;
            }
            else
            {
                //转发的微博
                task.Body +=
                "@" + this.SelectStatus.User.ScreenName + "：" + this.SelectStatus.Text +
                Languages.TalnenexLanguages.TalnenexOriginalContent +
                "@" + this.SelectStatus.RetweetedStatus.User.ScreenName + ":" + this.SelectStatus.RetweetedStatus.Text;
            }
            task.Body += "\n\r" + Languages.TalnenexLanguages.TalnenexAddress + "http://weibo.com/" + SelectStatus.User.Id + "/" + weiboMid;
            task.Show();
        }
        #endregion

        #region Extension

        /// <summary>
        /// Set only by GetUserByScreenName and read only by StopNetRequest.
        /// </summary>
        private NetEngine curNet;

        /// <summary>
        /// Keeps RequestMediaInfo from sending a second lookup while one is pending, since
        /// IsPageLoaded can be set to true more than once.
        /// </summary>
        private bool isRequestMedia = false;

        /// <summary>
        /// Finds the URLs in the status text and sends them in one short-URL lookup as a
        /// comma-separated list. On the UI thread, type 1 results whose first annotation has an MP4
        /// address become VideoList entries, with the poster image created in the background. Type
        /// 2 results each start their own RequestAudioInfo. Exceptions are swallowed.
        /// </summary>
        private void RequestMediaInfo()
        {
            try
            {
                if (isRequestMedia)
                {
                    return;
                }
                isRequestMedia = true;
                var matches = ParseTextHelper.GetUrlMatches(SelectStatus.Text);
                if (matches.Count == 0)
                {
                    isRequestMedia = false;
                    return;
                }
                var urlStr = "";
                for (var i = 0; i < matches.Count; i++)
                {
                    // Substring(0, Length) keeps the whole match, so two links u1 and u2 give
                    // "u1,u2," with a trailing comma.
                    urlStr += matches[i].Value.Substring(0, matches[i].Length) + ",";
                }
                var engine = new NetEngine();
                engine.insideCallBack = (type, success, response, state) =>
                {
                    if (success)
                    {
                        var info = response as ShortURLInfo[];
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                       {
                           for (int i = 0; i < info.Length; i++)
                           {
                               if (info[i].Type == 1)
                               {
                                   if (info[i].Annotations != null && info[i].Annotations.Count() > 0)
                                   {
                                       if (!string.IsNullOrEmpty(info[i].Annotations[0].Mp4Url))
                                       {
                                           HasVideo = true;
                                           if (VideoList == null)
                                           {
                                               VideoList = new ObservableCollection<VideoInfo>();
                                           }

                                           VideoList.Add(new VideoInfo()
                                           {
                                               VideoImage = new BitmapImage(new Uri(info[i].Annotations[0].PicUrl))
                                               {
                                                   CreateOptions = BitmapCreateOptions.BackgroundCreation | BitmapCreateOptions.DelayCreation
                                               },
                                               Mp4URL = info[i].Annotations[0].Mp4Url
                                           });
                                       }
                                   }
                               }
                               else if (info[i].Type == 2)
                               {
                                   RequestAudioInfo(info[i].ShortUrl);
                               }
                           }
                           isRequestMedia = false;
                       });
                    }
                    // Runs on the callback thread, for success and failure alike. isRequestMedia
                    // is reset separately, inside the dispatched block.
                    IsBusy = false;
                };
                IsBusy = true;
                engine.NetRequest(NetDefine.ServiceType.NS_SHORTURLINFO,
                    new NetDefine.WidgetCmd()
                    {
                        url_short = urlStr
                    }, NetDefine.DataType.DJSON_PACK, null);
            }
            catch { }
        }

        /// <summary>
        /// One lookup per audio short URL, so several can run at once, and each one sets and clears
        /// IsBusy on its own. A successful widget is appended to AudioList and AudioCount is
        /// updated. The list is then saved as JSON under "AudioInfoList", and the first item
        /// becomes the current audio. If the background player is already playing that audio, the
        /// page shows the pause state at once.
        /// </summary>
        private void RequestAudioInfo(string url)
        {
            try
            {
                var engine = new NetEngine();
                IsBusy = true;
                engine.insideCallBack = (type, success, response, state) =>
                {
                    if (success)
                    {
                        JWidget widget = response as JWidget;
                        if (widget != null)
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() =>
                            {
                                // Busy is cleared again once the widget is applied.
                                IsBusy = false;
                                HasSong = true;
                                if (AudioList == null)
                                {
                                    AudioList = new List<AudioInfo>();
                                }
                                Uri Provider_Logo = null;
                                if (!string.IsNullOrEmpty(widget.Provider_Logo))
                                {
                                    Provider_Logo = new Uri(widget.Provider_Logo);
                                }
                                // The AudioInfo is built from the widget's song URL, artist, song,
                                // provider URL and the provider logo URI, which is null when the
                                // widget has no logo.
                                AudioList.Add(new AudioInfo(new Uri(widget.SongUrl.ToString()), widget.Artist, widget.Song, widget.Provider_Url, Provider_Logo));
                                AudioCount = AudioList.Count;
                                TalbeVo.WeiboTool.SaveJson(AudioList, "AudioInfoList");
                                if (CurrentAudio == null)
                                {
                                    CurrentAudio = AudioList[0];
                                }
                                try
                                {
                                    if (bapi != null && bapi.PlayerState == PlayState.Playing)                                            
                                    {
                                        var trackUri = bapi.Track.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0];
                                        if (trackUri== CurrentAudio.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0]
                                            && bapi.Track.Title == CurrentAudio.Title)
                                        {
                                            PlayButtonContent = ResourceConstants.S_MusicPause;
                                            Messenger.Default.Send<bool>(true,"PlayMusic");
                                        }
                                    }
                                }
                                catch(Exception e)
                                {
                                    // The same exact inner-message check as in PlayMusicCommand
                                    // decides whether to close the background player.
                                    if (e.InnerException != null && e.InnerException.Message == "0x803a00d1")
                                    {
                                        bapi.Close();
                                    }
                                }
                            });
                        }
                    }
                    IsBusy = false;
                };
                engine.NetRequest(NetDefine.ServiceType.NS_SHORTURLMUSICINFO,
                     new NetDefine.WidgetCmd()
                     {
                         url_short = url
                     }, NetDefine.DataType.DJSON_PACK, null);
            }
            catch
            { }
        }

        /// <summary>
        /// The platform's single background audio player. Its events and track may come from other
        /// pages, so handlers check InCurrentPage before acting.
        /// </summary>
        Microsoft.Phone.BackgroundAudio.BackgroundAudioPlayer bapi = BackgroundAudioPlayer.Instance;
        /// <summary>
        /// Removes the play-state handler added by SetPlayStateChangedDelegate, so a page that has
        /// been cleaned up no longer reacts to player events.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            bapi.PlayStateChanged -= Instance_PlayStateChanged;
        }

        /// <summary>
        /// Example: with 3 items and audioIndex 0, it shows the localized next-song label and item
        /// 1's title. With audioIndex 2, nothing comes after it, so the text is empty.
        /// </summary>
        private void UpdateNextAudio()
        {
            if (_audioCount > 0 && audioIndex < (_audioCount - 1))
            {
                NextAudio = Languages.TalnenexLanguages.NextSong + " " + AudioList[audioIndex + 1].Title;
            }
            else
            {
                NextAudio = "";
            }
        }

        /// <summary>
        /// Finds the entry matching the background track by title and by source without its query
        /// string. It then updates audioIndex, CurrentAudio and NextAudio. From a play event it
        /// stops there. From a stop at position zero it shows the play icon and broadcasts false,
        /// except when the list has several items and the match is not the first. Example: with 2
        /// items, a stop on item 0 resets the button, while a stop on item 1 leaves it unchanged.
        /// </summary>
        private void UpdateCurrentAudio(bool fromPlay)
        {
            for (int i = 0; i < AudioList.Count; i++)
            {
                if (AudioList[i].Title == bapi.Track.Title)
                {
                    var trackUri = bapi.Track.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    if (trackUri == AudioList[i].Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0])
                    {
                        audioIndex = i;
                        CurrentAudio = AudioList[audioIndex];
                        UpdateNextAudio();
                        if (fromPlay)
                        {
                            break;
                        }
                        else
                        {
                            if (AudioList.Count > 1 && i > 0)
                                return;

                            PlayButtonContent = ResourceConstants.S_MusicPlay;
                            Messenger.Default.Send<bool>(false, "PlayMusic");
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when any AudioList entry has the track's title and the same source before the "?".
        /// It reads AudioList and bapi.Track directly, so both must be set.
        /// </summary>
        private bool InCurrentPage()
        {
            if (AudioList.Where(a =>
            {
                if (a.Title == bapi.Track.Title)
                {
                    var trackUri = bapi.Track.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0];
                    return trackUri == a.Source.AbsoluteUri.Split(new string[] { "?" }, StringSplitOptions.RemoveEmptyEntries)[0];
                }
                return false;
            }).Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the background player has no track but this page still holds a current audio, it
        /// closes the player and shows the stopped state. Exceptions are logged with their stack
        /// trace.
        /// </summary>
        public void SetAudioState()
        {
            try
            {
                if (bapi.Track == null && CurrentAudio!= null)
                {
                    bapi.Close();
                    PlayButtonContent = ResourceConstants.S_MusicPlay;
                    Messenger.Default.Send<bool>(false, "PlayMusic");
                }
            }
            catch (Exception ex)
            {
                Utils.Logger.Fatal(ex.Message);
                Utils.Logger.Fatal(ex.StackTrace);
            }
        }
        #endregion

        #region Report Spam
        /// <summary>
        /// Opens the report page with spam type 1. The report carries a link built from the
        /// author's id and the status id, and uses the status id as Rid.
        /// </summary>
        public void ReportSpam()
        {
            NavigationService.Navigate(new Uri("/View/ReportSpamView.xaml", UriKind.Relative), () =>
            {
                return new ReportSpamViewModel(NavigationService)
                {
                    SpamData = new NetDefine.SpamArg()
                    {
                        Type = 1,
                        Url = string.Format("http://weibo.com/{0}/{1}", SelectStatus.User.Id, SelectStatus.Id),
                        Rid = SelectStatus.Id
                    }
                };
            });
        }
        #endregion
    }
}
