/*
 * Describes an application for data binding: a Guid, a Name, an icon and a background brush. The
 * two-argument constructor assigns Guid and Name, then starts Initialize without awaiting it, so
 * ApplicationIcon stays null until the stream is decoded and its change notification fires. The
 * parameterless constructor sets nothing and loads no icon.
 */
using System;
using System.Threading.Tasks;
using Common.Utils;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Utils;

namespace Common.Models
{
    public class ApplicationItem : NotifyPropertyChanged
    {
        public string Guid { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public Uri ApplicationUri { get; set; }

        private ImageSource _applicationIcon;

        public ImageSource ApplicationIcon
        {
            get
            {
                return _applicationIcon;
            }
            set
            {
                _applicationIcon = value;
                OnPropertyChanged("ApplicationIcon");
            }
        }

        public Brush BackgroundColor { get; set; }

        public ApplicationItem()
        {
        }

        public ApplicationItem(string guid, string name)
        {
            Guid = guid;
            Name = name;
            Initialize();
        }

        /// <summary>
        /// Reads the icon stream for Guid, then decodes it inside the callback given to
        /// Execute.OnUiThread; decoding at 100 by 100 pixels keeps the bitmap small regardless of
        /// the stored image size.
        /// </summary>
        private async Task Initialize()
        {
            IRandomAccessStream stream = await NotificationApps.GetBitmapStream(Guid);

            Execute.OnUiThread(async () =>
            {
                var bitmapImage = new BitmapImage
                {
                    DecodePixelHeight = 100,
                    DecodePixelWidth = 100,
                };
                await bitmapImage.SetSourceAsync(stream);

                ApplicationIcon = bitmapImage;
            });
        }
    }
}
