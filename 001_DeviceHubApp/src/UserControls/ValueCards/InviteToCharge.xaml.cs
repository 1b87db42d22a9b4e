/*
 * Shows a phone's battery level, charging state and remaining time. The PhoneBattery and
 * BatteryLevel dependency properties share one change callback. That callback subscribes the
 * control to the PhoneBattery.Instance singleton and refreshes it at once. On each battery
 * notification the control copies values from its PhoneBattery property into plain notifying
 * properties for binding. The remaining-time text switches between charge and discharge time
 * according to IsCharging.
 */
using Common.Models;
using Common.Utils;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace DeviceHub.App.UserControls.ValueCards
{
    public sealed partial class InviteToCharge : UserControl, INotifyPropertyChanged
    {
        private bool _isCharging = false;
        private string _batteryLevelString = string.Empty;
        private string _chargingStatus = string.Empty ;
        private string _timeRemainingRemainingString;
        private string _timeRemainingHelpText;
        

        public double BatteryLevel
        {
            get { return (double)GetValue(BatteryLevelProperty); }
            set { SetValue(BatteryLevelProperty, value); }
        }

        /// <summary>
        /// Runs when either PhoneBattery or BatteryLevel changes value. It re-reads everything
        /// through OnPhoneBatteryPropertyChanged instead of using e.NewValue.
        /// </summary>
        public static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as InviteToCharge;
            var battery = PhoneBattery.Instance;
            // Removing before adding keeps a single subscription per control, however many times
            // the two properties change.
            battery.PropertyChanged -= view.OnPhoneBatteryPropertyChanged;
            battery.PropertyChanged += view.OnPhoneBatteryPropertyChanged;
            // Forces an immediate refresh so the view does not wait for the singleton's next
            // notification.
            view.OnPhoneBatteryPropertyChanged(view, new PropertyChangedEventArgs("BatteryLevel"));
        }

        public static readonly DependencyProperty PhoneBatteryProperty = DependencyProperty.Register(
            "PhoneBattery",
            typeof(PhoneBattery),
            typeof(InviteToCharge),
            new PropertyMetadata(null, PropertyChangedCallback));

        public static readonly DependencyProperty BatteryLevelProperty = DependencyProperty.Register(
            "BatteryLevel",
            typeof(double),
            typeof(InviteToCharge),
            new PropertyMetadata(0.0, PropertyChangedCallback));

        public PhoneBattery PhoneBattery
        {
            get { return (PhoneBattery)GetValue(PhoneBatteryProperty); }
            set { SetValue(PhoneBatteryProperty, value); }
        }

        public string ChargingStatus
        {
            get { return _chargingStatus; }
            set
            {
                _chargingStatus = value;
                OnPropertyChanged("ChargingStatus");
            }
        }

        /// <summary>
        /// Reads from this control's PhoneBattery property, not from the sender, so sender and
        /// event name are ignored.
        /// </summary>
        private void OnPhoneBatteryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IsCharging = PhoneBattery.IsCharging;
            ChargingStatus = IsCharging
                ? LocalizationManager.GetString("NLNokiaDeviceHubBubblePhoneChargingUseText")
                : LocalizationManager.GetString("NLNokiaDeviceHubBubbleReadyChargingUseText");

            // When the level differs, this SetValue re-enters PropertyChangedCallback. The nested
            // refresh assigns the same level, which raises no further change, so it stops after
            // one extra pass.
            BatteryLevel = PhoneBattery.Level;
            // A level of 57 gives "57%", since the double concatenates without decimals when it is
            // whole.
            BatteryLevelString = BatteryLevel + "%";
            var dt = PhoneBattery.DischargeTimeString;
            var ct = PhoneBattery.ChargeTimeString;
            var message = string.Format("Level:{0} DischargeTime:{1} chargeTime:{2}", BatteryLevel, dt, ct);
            Tracer.Trace(message);
            // Not charging shows the discharge time; charging shows the time to full. In both
            // cases, an empty or null time string also blanks the help text, so no label appears
            // without a value.
            if (!IsCharging)
            {
                TimeRemainingString = dt;
                TimeRemainingHelpText = !string.IsNullOrEmpty(TimeRemainingString)
                    ? LocalizationManager.GetString("NLNokiaDeviceHubBatteryRemainingText")
                    : string.Empty;
            }
            else
            {
                TimeRemainingString = ct;
                TimeRemainingHelpText = !string.IsNullOrEmpty(TimeRemainingString)
                    ? LocalizationManager.GetString("NLNokiaDeviceHubUntilFullyChargedText")
                    : string.Empty;
            }
        }

        public bool IsCharging
        {
            get { return _isCharging; }
            set
            {
                _isCharging = value;
                OnPropertyChanged("IsCharging");
            }
        }

        public string BatteryLevelString
        {
            get { return _batteryLevelString; }
            set
            {
                _batteryLevelString = value;
                OnPropertyChanged("BatteryLevelString");
            }
        }

        public string TimeRemainingString
        {
            get { return _timeRemainingRemainingString; }
            set
            {
                _timeRemainingRemainingString = value;
                OnPropertyChanged("TimeRemainingString");
            }
        }

        public string TimeRemainingHelpText
        {
            get { return _timeRemainingHelpText; }
            set
            {
                _timeRemainingHelpText = value;
                OnPropertyChanged("TimeRemainingHelpText");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the name only when it is omitted; every setter here passes its
        /// name explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
