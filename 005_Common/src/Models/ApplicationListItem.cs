/*
 * Selectable list entry whose icon is built lazily on the first read of ApplicationIcon. The
 * source is chosen in order: the cached image, then ApplicationIconPath, then
 * ApplicationIconRetrieveFunction's result, then a packaged StoreLogo asset. Setting
 * ApplicationIconPath discards the cached image and notifies both properties, so bindings re-read
 * the getter and rebuild from the new path. Of the other properties, only IsSelected raises change
 * notification.
 */
using Common.Utils;
using System;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Utils;

namespace Common.Models
{
    public class ApplicationListItem : NotifyPropertyChanged
    {
        public ApplicationListItem(string id, string name, bool isSelected = false, bool isMultiSelect = false)
        {
            this.Id = id;
            this.Name = name;
            this.IsSelected = isSelected;
            this.IsMultiSelect = isMultiSelect;
        }

        public bool IsMultiSelect { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Id { get; set; }

        public string Name { get; set; }

        private ImageSource _applicationIcon;
        public ImageSource ApplicationIcon
        {
            get
            {
                if (_applicationIcon != null) return _applicationIcon;
                // If the function returns null or empty, the fallback asset path below is stored
                // instead, so the function is not called again until ApplicationIconPath is reset.
                if (string.IsNullOrEmpty(_applicationIconPath) && ApplicationIconRetrieveFunction != null)
                {
                    _applicationIconPath = ApplicationIconRetrieveFunction();
                }
                if (string.IsNullOrEmpty(_applicationIconPath))
                {
                    _applicationIconPath = "ms-appx:///Assets/StoreLogo.scale-240.png";
                }
                // The path must be an absolute URI string, because the Uri constructor throws
                // UriFormatException on a relative one.
                _applicationIcon = new BitmapImage(new Uri(_applicationIconPath));
                return _applicationIcon;
            }
        }

        string _applicationIconPath;
        public string ApplicationIconPath
        {
            get { return _applicationIconPath; }
            set
            {
                _applicationIconPath = value;
                _applicationIcon = null;
                OnPropertyChanged("ApplicationIconPath");
                OnPropertyChanged("ApplicationIcon");
            }
        }

        public Func<string> ApplicationIconRetrieveFunction { get; set; }

        public Brush BackgroundColor { get; set; }
    }
}
