using System.ComponentModel;
using System.Threading.Tasks;
using Common.Gatt;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;

namespace DeviceHub.App.TreasureTag.ViewModels
{
    /// <summary>
    /// The state of the tag's page: the tag, whether it is ringing, whether a connect is under way
    /// and whether it can be muted by hand.
    /// </summary>
    public sealed class TreasureTagPageViewModel : global::Utils.NotifyPropertyChanged
    {
        private bool _isTagAlertActive;
        private bool _isManualMuteUnMuteEnabled;

        public TreasureTagPageViewModel(TreasureTagDevice treasureTagDevice)
        {
            TreasureTagDevice = treasureTagDevice;
            TreasureTagDevice.Settings.PropertyChanged += OnSettingsPropertyChanged;
            UpdateManualMuteUnMuteEnabled();
        }

        public TreasureTagDevice TreasureTagDevice { get; private set; }

        /// <summary>
        /// The tag is busy while a connect and the setup after it run.
        /// </summary>
        public bool IsConnecting
        {
            get { return TreasureTagDevice.IsBusy; }
        }

        /// <summary>
        /// Setting it rings the tag (Immediate Alert, high) or stops the ringing.
        /// </summary>
        public bool IsTagAlertActive
        {
            get { return _isTagAlertActive; }
            set
            {
                if (_isTagAlertActive == value) return;
                _isTagAlertActive = value;
                OnPropertyChanged("IsTagAlertActive");
                PlayTagAlert(value);
            }
        }

        public bool IsMuted
        {
            get { return TreasureTagDevice.IsMuted; }
        }

        public bool IsManualMuteUnMuteEnabled
        {
            get { return _isManualMuteUnMuteEnabled; }
            private set
            {
                _isManualMuteUnMuteEnabled = value;
                OnPropertyChanged("IsManualMuteUnMuteEnabled");
            }
        }

        public void Connect()
        {
            TreasureTagDevice.Connect();
        }

        public void Disconnect()
        {
            TreasureTagDevice.Disconnect();
        }

        /// <summary>
        /// Flips the manual mute setting and writes the tag's link-loss alert level to match.
        /// </summary>
        public async Task OnMuteTapped()
        {
            var settings = SettingsFactory.ForDevice(TreasureTagDevice.BluetoothAddress);
            settings.IsMutedManually = !settings.IsMutedManually;

            var connection = Connection.ForAddress(TreasureTagDevice.BluetoothAddress);
            await connection.Connect();
            if (connection.Device != null)
            {
                await TagAlertHelper.SetTagAlert(connection.Device, TreasureTagDevice.AccessoryId);
            }

            OnPropertyChanged("IsMuted");
        }

        /// <summary>
        /// Muting by hand is offered only for a tag with a link-loss alert that the app has
        /// connected itself (the kept connection state), as the alert write needs.
        /// </summary>
        public void UpdateManualMuteUnMuteEnabled()
        {
            IsManualMuteUnMuteEnabled = TreasureTagDevice.Settings.ConnectionState == ConnectionState.Connected && TagAlertHelper.IsTagAlertSupported(TreasureTagDevice.AccessoryId);
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AccessorySettings.ConnectionStateKey)
            {
                UpdateManualMuteUnMuteEnabled();
            }
        }

        private async void PlayTagAlert(bool isOn)
        {
            var connection = Connection.ForAddress(TreasureTagDevice.BluetoothAddress);
            await connection.Connect();
            if (connection.Device != null)
            {
                TagAlertHelper.PlayTagAlert(connection.Device, isOn, AlertLevel.High);
            }
        }
    }
}
