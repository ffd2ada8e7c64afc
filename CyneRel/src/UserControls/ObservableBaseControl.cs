using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using CyneRel.Common;
using TalbeVo.Model;
#if WP8
#endif

namespace CyneRel.UserControls
{
    public abstract class ObservableBaseControl<T> : BaseWithImageContent where T : ObservableObject
    {
        #region props & evts

        public static readonly DependencyProperty DataProperty =
                DependencyProperty.Register("Data", typeof(T), typeof(ObservableBaseControl<T>),
                new PropertyMetadata(null, OnDataChanged));

        public T Data
        {
            get { return (T)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var me = (ObservableBaseControl<T>)d;
            if (e.NewValue == null) return;
            if (e.OldValue != null)
            {
                me.UpdateData(e.OldValue as T, e.NewValue as T);
                return;
            }
            me.BuildUI();
            me.UpdateData(e.OldValue as T, e.NewValue as T);
        }

        protected abstract void BuildBody(Canvas header);

        #endregion

        #region storyboards

        private Storyboard profileImgStoryboard;
        public Storyboard ProfileImgStoryboard
        {
            get
            {
                if (profileImgStoryboard == null)
                    profileImgStoryboard = CommonListItemHelper.CreateImageFadeStoryboard(ProfileImage);
                return profileImgStoryboard;
            }
        }

        protected void SetProfileImage(ImageSource img)
        {
            ProfileImage.Source = img;
            ProfileImgStoryboard.Begin();
        }
        #endregion

        

        #region UI

        private void BuildUI()
        {
            var header = BuildHeader();

            BuildBody(header);
        }

        protected virtual Canvas BuildHeader()
        {
            if (IsNoImage)
                return null;

            return CreateHeaderPanel();
        }

        public Canvas CreateHeaderPanel()
        {
            var header = new Canvas()
            {
                Width = 53,
                Height = 53,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(0, 0, 10, 0),
                CacheMode = new BitmapCache(),

            };
            header.VerticalAlignment = VerticalAlignment.Top;

            // profile image default back ground

            var imgBitmap = ResourceConstants.S_ProfileBG;

            header.Background = new ImageBrush()
            {
                Stretch = Stretch.Fill,
                ImageSource = imgBitmap
            };

            ProfileImage = new Image
            {
                Margin = new Thickness(0, 0, 3, 3),
                Height = 50,
                Width = 50,
                Stretch = Stretch.None,
                CacheMode = new BitmapCache(),
            };

            header.Children.Add(ProfileImage);

            return header;
        }

        #endregion


        protected virtual void UpdateData(T oldValue, T newValue)
        { }


        #region productive

        public string LoadMoreContent
        {
            get { return (string)GetValue(LoadMoreContentProperty); }
            set { SetValue(LoadMoreContentProperty, value); }
        }

        public static readonly DependencyProperty LoadMoreContentProperty =
            DependencyProperty.Register("LoadMoreContent", typeof(string), typeof(ObservableBaseControl<T>)
            , new PropertyMetadata(Languages.TalnenexLanguages.More));


        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        public static readonly DependencyProperty LoadMoreCommandProperty =
            DependencyProperty.Register("LoadMoreCommand", typeof(ICommand), typeof(ObservableBaseControl<T>), null);

        #endregion

        public ObservableBaseControl()
            : base()
        {
            Unloaded += JItemBaseControl_Unloaded;
            Loaded += JItemBaseControl_Loaded;
        }

        public virtual void JItemBaseControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public virtual void JItemBaseControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
