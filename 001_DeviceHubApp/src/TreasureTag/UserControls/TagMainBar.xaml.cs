/*
 * Shows the reminder icon of a tag's settings and keeps it current. Assigning Settings moves the
 * change subscription from the old object to the new one and redraws. After that, TagIcon change
 * notifications redraw again. A settings object without INotifyPropertyChanged is drawn only once,
 * when it is assigned.
 */
using System;
using System.ComponentModel;
using Common.TreasureTag;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;

namespace DeviceHub.App.TreasureTag.UserControls
{
    /// <summary>
    /// The tag on the Use pivot: its reminder icon, following the tag's settings.
    /// </summary>
    public sealed partial class TagMainBar : UserControl
    {
        private IDeviceSettings _settings;

        public TagMainBar()
        {
            InitializeComponent();
        }

        public IDeviceSettings Settings
        {
            get { return _settings; }
            set
            {
                var old = _settings as INotifyPropertyChanged;
                // Unsubscribing first stops a replaced settings object from still redrawing this
                // control.
                if (old != null) old.PropertyChanged -= OnSettingsPropertyChanged;

                _settings = value;

                var settings = _settings as INotifyPropertyChanged;
                if (settings != null) settings.PropertyChanged += OnSettingsPropertyChanged;
                // Draws at once, because no change event will come for the value that is already
                // there.
                ShowTagIcon();
            }
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name is compared as a string, so other properties are ignored and a renamed
            // property would no longer redraw.
            if (e.PropertyName == "TagIcon")
            {
                ShowTagIcon();
            }
        }

        private void ShowTagIcon()
        {
            // Assigning null leaves the previous image in place.
            if (_settings == null) return;
            // The path has to be an absolute URI, since this Uri constructor throws
            // UriFormatException on a relative one.
            TagIconImage.Source = new BitmapImage(new Uri(TagIconData.GetTagIconPath(_settings.TagIcon, true)));
        }
    }
}
