/*
 * Applies a chosen photo filter to a picked image and hands the result to a chat or to a post
 * being composed. ApplyEffectCommand calls Progress, which focuses the chosen filter and either
 * reuses a bitmap cached per filter type or starts a BackgroundWorker whose filtering is
 * dispatched to the UI thread. ApplyEffect stores each result in the cache and in HandledImage,
 * and IsProgressing blocks new choices until "Applied_Effect" is sent. SendPicutre navigates back,
 * encodes the image to JPEG and passes it to DirectMessageVM when IsChatImage is set, or to the
 * SendWeiBoViewModel otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;
using System.Windows.Media.Imaging;
using CyneRel.Common;
using Languages;
using System.Collections.ObjectModel;
using TalbeVo.Model;
using System.Windows;
using System.Threading;
using Microsoft.Xna.Framework.Media;
using JalvabexUI.ViewModel;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.Sevices;
namespace CyneRel.ViewModel
{
    public class PhotoEffectsViewModel : ViewModelBase
    {
        public WriteableBitmap SelectedImage { get; set; }
        /// <summary>
        /// Null until a filter has been applied, in which case SendPicutre falls back to
        /// SelectedImage; choosing the original filter sets it to SelectedImage itself.
        /// </summary>
        public WriteableBitmap HandledImage { get; set; }
        public string ImageFileName { get; set; }

        /// <summary>
        /// Filter of the latest Progress call. ApplyEffect uses it as the cache key, and
        /// SendPicutre copies the photo to the media library only when it is not FilterType.Orign.
        /// </summary>
        private FilterType _currentType;
        //依赖字典
        private Dictionary<FilterType, WriteableBitmap> CacheDic = new Dictionary<FilterType, WriteableBitmap>();

        public DirectMessageViewModel DirectMessageVM { get; set; }

        /// <summary>
        /// Chooses the destination in SendPicutre and is reset to false after a chat send, so it
        /// has to be set again before each chat send.
        /// </summary>
        public bool IsChatImage { get; set; }

        public PhotoEffectsViewModel(INavigationService nav)
            : base(nav)
        {
            //当照片特效界面加载时加载图片特效
            InitEffects();
        }

        private bool _isProgressing = false;
        /// <summary>
        /// Set by Progress and cleared either by ReadFromDic on a cache hit or in
        /// backgroundWorker_RunWorkerCompleted; while it is true, Progress ignores new filter
        /// choices.
        /// </summary>
        public bool IsProgressing
        {
            get
            {
                return _isProgressing;
            }
            set
            {
                _isProgressing = value;
                RaisePropertyChanged(() => IsProgressing);
            }
        }
        //过滤器数据
        private ObservableCollection<FilterInfo> _filterCollection;
        public ObservableCollection<FilterInfo> FilterCollection
        {
            get
            {
                return _filterCollection;
            }
            set
            {
                _filterCollection = value;
                RaisePropertyChanged(() => FilterCollection);
            }
        }



        /// <summary>
        /// 选择特效的命令
        /// </summary>
        private DelegateCommand<FilterInfo> _applyEffectCommand;
        public DelegateCommand<FilterInfo> ApplyEffectCommand
        {
            get
            {
                // Created once; passes the tapped FilterInfo straight to Progress.
                return _applyEffectCommand ?? (_applyEffectCommand = new DelegateCommand<FilterInfo>((FilterInfo p) =>
                {
                    Progress(p);
                }));
            }
        }

        /// <summary>
        /// 发送照片到微博编辑界面
        /// </summary>
        public void SendPicutre(int angle)
        {
            // Navigation back happens first, on the UI thread. The JPEG encoding is then queued to
            // the thread pool, and the work that touches other view models and the media library
            // is marshalled back to the UI thread.
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }


                ThreadPool.QueueUserWorkItem((o) =>
                {
                    // HandledImage wins whenever any filter, including the original one, has been
                    // applied.
                    WriteableBitmap bit = SelectedImage;
                    if (HandledImage != null)
                        bit = HandledImage;

                    try
                    {
                        Stream stream = new MemoryStream();
                        // Encodes at the bitmap's full pixel size with orientation 0 and quality
                        // 100, which leaves the stream positioned at its end.
                        bit.SaveJpeg(stream, bit.PixelWidth, bit.PixelHeight, 0, 100);

                        Deployment.Current.Dispatcher.BeginInvoke(delegate()
                        {

                            // Only positive angles rotate, and the stream returned by
                            // FileHelper.RotateStream is the one used from here on.
                            if (angle > 0)
                            {
                                stream = FileHelper.RotateStream(stream, angle);
                            }
                            if (IsChatImage)
                            {
                                //聊天界面发送图片
                                string path = FileHelper.SavePicture(stream, DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg");
                                // A filtered photo is also copied to the phone's media library,
                                // named by the current file time.
                                if (_currentType != FilterType.Orign)
                                {
                                    using (MediaLibrary library = new MediaLibrary())
                                    {
                                        // Each reader starts at the stream's current position, so
                                        // it is rewound to 0 before the library copy and again
                                        // before the chat send.
                                        stream.Position = 0;
                                        library.SavePicture(string.Format("{0}.jpg", DateTime.Now.ToFileTime()), stream);
                                    }
                                    
                                }
                                stream.Position = 0;
                                // The chat receives the saved path, the original file name without
                                // its directory, and the stream, which is left open here.
                                DirectMessageVM.SendPicture(path, Path.GetFileName(ImageFileName), stream);
                                IsChatImage = false;
                            }
                            else
                            {
                                //正常地微博界面发送图片

                                string ImagePath = ""; // imagePath 是用于参数传递的返回值
                                // ReduceQuality hands back the path of the file to upload through
                                // ImagePath; the stream is then rewound so the compose box shows
                                // the same image.
                                TalbeVo.WeiboTool.ReduceQuality(stream, ImageFileName, out ImagePath);
                                stream.Position = 0;
                                ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg = new BitmapImage();
                                ViewModelLocator.Instance.SendWeiBoViewModel.ChoseImg.SetSource(stream);//将编辑框的图像设为所选择的图像
                                ViewModelLocator.Instance.SendWeiBoViewModel.UploadImagePath = ImagePath;//设置编辑框待上传图片的URI
                                if (_currentType != FilterType.Orign)
                                {
                                    using (MediaLibrary library = new MediaLibrary())
                                    {
                                        stream.Position = 0;
                                        library.SavePicture(string.Format("{0}.jpg", DateTime.Now.ToFileTime()), stream);
                                    }

                                }
                                // Closed only after every reader above has finished with it.
                                stream.Close();
                                stream.Dispose();

                                // The compose view model's optional callback runs last, once its
                                // image and upload path are set.
                                if (ViewModelLocator.Instance.SendWeiBoViewModel.PhotoHandledAction != null)
                                    ViewModelLocator.Instance.SendWeiBoViewModel.PhotoHandledAction.Invoke();


                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        // The catch covers the encoding and the queuing of the UI work; exceptions
                        // thrown inside the queued delegate happen later on the UI thread, outside
                        // this handler.
                        Utils.Logger.Info("照片处理界面出错");
                        Utils.Logger.LogException(ex);
                    }
                });
            });
        }

        /// <summary>
        /// 加载图片特效
        /// </summary>
        public void InitEffects()
        {
            // Builds the list only once, with eleven entries; the original filter starts focused,
            // matching the state before any filter is chosen.
            if (FilterCollection == null || FilterCollection.Count == 0)
            {
                FilterCollection = new ObservableCollection<FilterInfo>();
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Original,
                    Type = FilterType.Orign,
                    ImgUrl = "/Skins/Image/Common/Orign.png",
                    IsFocused = Visibility.Visible
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Film,
                    Type = FilterType.Film,
                    ImgUrl = "/Skins/Image/Common/Film.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Indigo,
                    Type = FilterType.Indigo,
                    ImgUrl = "/Skins/Image/Common/Indigo.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Lomo,
                    Type = FilterType.Lomo,
                    ImgUrl = "/Skins/Image/Common/Lomo.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Autumn,
                    Type = FilterType.Autumn,
                    ImgUrl = "/Skins/Image/Common/Autumn.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Sharpen,
                    Type = FilterType.Sharpen,
                    ImgUrl = "/Skins/Image/Common/Sharpen.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_OldPhoto,
                    Type = FilterType.OldPhoto,
                    ImgUrl = "/Skins/Image/Common/OldPhoto.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_Fog,
                    Type = FilterType.Fog,
                    ImgUrl = "/Skins/Image/Common/Fog.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_TiltShift,
                    Type = FilterType.TiltShift,
                    ImgUrl = "/Skins/Image/Common/TiltShift.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_ReversalFilm,
                    Type = FilterType.ReversalFilm,
                    ImgUrl = "/Skins/Image/Common/ReversalFilm.png"
                });
                FilterCollection.Add(new FilterInfo()
                {
                    Name = Languages.TalnenexLanguages.FL_BlackWhite,
                    Type = FilterType.BlackWhite,
                    ImgUrl = "/Skins/Image/Common/BlackWhite.png"
                });
            }
        }


        /// <summary>
        /// 处理选择的特效
        /// </summary>
        /// <param name="current">Current effect to be applied.</param>
        public void Progress(FilterInfo current)
        {
            // A second choice made while a filter runs is dropped, not queued.
            if (IsProgressing)
            {
                return;
            }

            IsProgressing = true;
            // Stored before any work starts because ApplyEffect reads it as the cache key, for
            // cached and freshly built bitmaps alike.
            _currentType = current.Type;
            // Leaves exactly one entry focused: every entry is collapsed first, then the chosen
            // one is made visible.
            ResetFocus();
            current.IsFocused = Visibility.Visible;

            // On a cache hit ReadFromDic has already applied the bitmap, sent the message and
            // cleared IsProgressing, so no worker is started.
            if (ReadFromDic(_currentType))
            {
                //如果是read from dic那么这里就直接返回了
                return;
            }

            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            // The filter type travels as the worker argument and comes back as e.Argument in
            // backgroundWorker_DoWork.
            backgroundWorker.RunWorkerAsync(current.Type);


        }

        /// <summary>
        /// Resets the focus.
        /// </summary>
        private void ResetFocus()
        {
            foreach (FilterInfo eff in FilterCollection)
            {
                if (eff.IsFocused == Visibility.Visible)
                {
                    eff.IsFocused = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Backgrounds the worker_ run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The RunWorkerCompletedEventArgs instance containing the event data.</param>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                // Runs on the UI thread and sends the same message as the cache-hit path in
                // ReadFromDic, then lets Progress accept the next choice.
                Messenger.Default.Send(true, "Applied_Effect");
                IsProgressing = false;
            });
        }

        /// <summary>
        /// Backgrounds the worker_ do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The DoWorkEventArgs instance containing the event data.</param>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(delegate()
            {
                //这个地方没有放入子线程中 而是
                //直接放在了当前线程
                //因为如果放到其它的线程那么在绑定的时候就出错 不知道为什么
                CyneRel.Filter.Bitmap bt = new CyneRel.Filter.Bitmap(SelectedImage);
                // A Bitmap wrapper is built from SelectedImage for every choice, and each filter's
                // output is turned back into a WriteableBitmap for ApplyEffect; a type with no
                // case here applies nothing and leaves HandledImage as it was.
                switch ((FilterType)e.Argument)
                {
                    case FilterType.Orign:
                        // The original choice reuses SelectedImage itself, so HandledImage and
                        // SelectedImage become the same object.
                        ApplyEffect((SelectedImage));
                        break;
                    case FilterType.BlackWhite:
                        ApplyEffect((CyneRel.Filter.Filters.BlackWhiteFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.ReversalFilm:
                        ApplyEffect((CyneRel.Filter.Filters.ReversalFilmFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.TiltShift:
                        ApplyEffect((CyneRel.Filter.Filters.TiltShiftFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Fog:
                        ApplyEffect((CyneRel.Filter.Filters.FogFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.OldPhoto:
                        ApplyEffect((CyneRel.Filter.Filters.OldPhotoFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Sharpen:
                        ApplyEffect((CyneRel.Filter.Filters.SharpenFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Autumn:
                        ApplyEffect((CyneRel.Filter.Filters.AutumnFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Lomo:
                        ApplyEffect((CyneRel.Filter.Filters.LomoFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Indigo:
                        ApplyEffect((CyneRel.Filter.Filters.IndigoFilter(bt).ToWriteableBitmap()));
                        break;
                    case FilterType.Film:
                        ApplyEffect((CyneRel.Filter.Filters.FilmFilter(bt).ToWriteableBitmap()));
                        break;
                }
            });
        }


        /// <summary>
        /// Applies the effect.
        /// </summary>
        /// <param name="bit">The bit.</param>
        private void ApplyEffect(WriteableBitmap bit)
        {
            // Caches before assigning; a type already in the cache keeps its first bitmap, so
            // replaying a cached result stores nothing new.
            SaveIntoDic(_currentType, bit);
            HandledImage = bit;
        }



        //使用字典减少前端绑定的时间 
        //直接从字典中读取特效
        private bool ReadFromDic(FilterType type)
        {
            // Recreates the cache if it is null, so the lookup below never runs on a null
            // dictionary.
            if (CacheDic == null)
            {
                CacheDic = new System.Collections.Generic.Dictionary<FilterType, WriteableBitmap>();
            }

            // A hit repeats the end-of-run steps of backgroundWorker_RunWorkerCompleted inline, on
            // the caller's thread, instead of through the dispatcher.
            if (CacheDic.ContainsKey(type))
            {
                ApplyEffect((CacheDic[type]));
                Messenger.Default.Send(true, "Applied_Effect");
                IsProgressing = false;
                return true;
            }
            return false;
        }

        //保存特效到字典
        private void SaveIntoDic(FilterType type, WriteableBitmap bit)
        {
            if (CacheDic == null)
            {
                CacheDic = new System.Collections.Generic.Dictionary<FilterType, WriteableBitmap>();
            }

            // The key is the filter type alone, not the image it was made from, and later bitmaps
            // for a type already stored are ignored.
            if (!CacheDic.ContainsKey(type))
            {
                CacheDic.Add(type, bit);
            }
        }

        //清楚字典
        private void ClearDic()
        {
            // Empties the per-filter cache, so the next Progress call for any type builds its
            // bitmap again.
            if (CacheDic != null && CacheDic.Count > 0)
            {
                CacheDic.Clear();
            }
        }
    }

    /// <summary>
    /// One entry in the filter list: display name, thumbnail path, the FilterType handed to
    /// Progress and a focus marker. IsFocused holds a Visibility that the view can bind directly,
    /// and it raises PropertyChanged on every set, so the changes made by ResetFocus and Progress
    /// show at once.
    /// </summary>
    public class FilterInfo : ObservableObject
    {

        /// <summary>
		/// Gets or sets the index.
		/// </summary>
		public int Index
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        public string ImgUrl { get; set; }


        public string Name { get; set; }

        public FilterType Type { get; set; }

        private Visibility _isFocused;

        public Visibility IsFocused
        {
            get { return _isFocused; }
            set { _isFocused = value; RaisePropertyChanged("IsFocused"); }
        }

        public FilterInfo()
        {
            // Every entry starts collapsed; InitEffects makes only the original filter visible.
            IsFocused = Visibility.Collapsed;
        }
    }
}
