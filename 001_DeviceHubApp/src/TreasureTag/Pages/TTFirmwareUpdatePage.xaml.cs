using System.Collections.Generic;
using System.ComponentModel;
using Common.TreasureTag;
using Common.Utils;
using DeviceHub.App.Common;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.TreasureTag.Pages
{
    /// <summary>
    /// The tag's firmware: its version and whether the image packaged with the app is newer than
    /// the one on the tag. The tag checks that when it connects (TreasureTagDevice reads the tag's
    /// image header over GATT and compares it with the packaged image); the page shows the result
    /// and follows it while the check runs. The parameter is a dictionary holding the tag under
    /// "device".
    /// </summary>
    public sealed partial class TTFirmwareUpdatePage : Page
    {
        private readonly NavigationHelper _navigationHelper;
        private readonly ObservableDictionary _defaultViewModel = new ObservableDictionary();

        public TTFirmwareUpdatePage()
        {
            InitializeComponent();

            _navigationHelper = new NavigationHelper(this);
        }

        public TreasureTagDevice TreasureTagDevice { get; set; }

        public NavigationHelper NavigationHelper
        {
            get { return _navigationHelper; }
        }

        public ObservableDictionary DefaultViewModel
        {
            get { return _defaultViewModel; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            _navigationHelper.OnNavigatedTo(e);

            var param = e.Parameter as Dictionary<string, object>;
            TreasureTagDevice = param["device"] as TreasureTagDevice;
            // The test page passes no tag while none is paired: there is nothing to show then.
            if (TreasureTagDevice == null)
            {
                Tracer.Trace("No treasure tag device as a parameter.");
                return;
            }

            TreasureTagDevice.PropertyChanged -= OnTreasureTagDevicePropertyChanged;
            TreasureTagDevice.PropertyChanged += OnTreasureTagDevicePropertyChanged;
            ShowStatus();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (TreasureTagDevice != null)
            {
                TreasureTagDevice.PropertyChanged -= OnTreasureTagDevicePropertyChanged;
            }

            _navigationHelper.OnNavigatedFrom(e);
        }

        private void OnTreasureTagDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsFirmwareUpdateAvailabilityChecked" || e.PropertyName == "IsFirmwareUpdateAvailable"
                || e.PropertyName == "TagFirmwareVersion" || e.PropertyName == "IsConnected")
            {
                ShowStatus();
            }
        }

        /// <summary>
        /// Until the check has finished for the connected tag the page says it is working on it.
        /// </summary>
        private void ShowStatus()
        {
            VersionText.Text = TreasureTagDevice.TagFirmwareVersion;

            if (!TreasureTagDevice.IsFirmwareUpdateAvailabilityChecked)
            {
                StatusText.Text = LocalizationManager.GetString("NLNokiaDeviceHubUpdateWorkingOnItStatusText");
            }
            else if (TreasureTagDevice.IsFirmwareUpdateAvailable)
            {
                StatusText.Text = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateAvailableText");
            }
            else
            {
                StatusText.Text = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateNotAvailableText");
            }
        }
    }
}
