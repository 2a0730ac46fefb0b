/*
 * View model for one entry in the cydetra list. It exposes image paths, a tooltip and the
 * visibility of the hint, add and trash icons. Each setter uses Set, which raises PropertyChanged
 * only when the value actually changes.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace CydeTra.Models
{
    public class ViewListCydeTra : ViewModelBase
    {
        private string _imageHintPath;
        /// <summary>
        /// No initializer, so this starts at Visibility.Visible, the enum's zero value.
        /// </summary>
        private Visibility _imageHintVisible;
        private string _imagePath;
        private string _imageTooltip;
        private Visibility _addIconVisible;
        private Visibility _trashIconVisible;

        public string ImageHintPath
        {
            get => _imageHintPath;
            set => Set(ref _imageHintPath, value);
        }
        public Visibility ImageHintVisible
        {
            get => _imageHintVisible;
            set => Set(ref _imageHintVisible, value);
        }
        public string ImagePath
        {
            get => _imagePath;
            set => Set(ref _imagePath, value);
        }
        public string ImageTooltip
        {
            get => _imageTooltip;
            set => Set(ref _imageTooltip, value);
        }
        public Visibility AddIconVisible
        {
            get => _addIconVisible;
            set => Set(ref _addIconVisible, value);
        }
        public Visibility TrashIconVisible
        {
            get => _trashIconVisible;
            set => Set(ref _trashIconVisible, value);
        }

        /// <summary>
        /// New entries show the add icon. The trash icon is Hidden rather than Collapsed, so it
        /// keeps its layout space.
        /// </summary>
        public ViewListCydeTra()
        {
            AddIconVisible = Visibility.Visible;
            TrashIconVisible = Visibility.Hidden;
        }
        
    }
}
