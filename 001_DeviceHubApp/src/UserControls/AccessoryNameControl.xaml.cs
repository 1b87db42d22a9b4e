/*
 * Links the control to per-device settings: assigning the Bluetooth address through this property
 * stores it as a dependency property value. It also makes the settings object for that address the
 * control's data context.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Common.Utils;

namespace DeviceHub.App.UserControls
{
    public sealed partial class AccessoryNameControl : UserControl
    {
        private const string _bluetoothAddressPropertyKey = "BluetoothAddress";
        private AccessorySettings _settings;

        public static readonly DependencyProperty BluetoothAddressProperty = DependencyProperty.Register(
            "BluetoothAddress", typeof(UInt64), typeof(AccessoryNameControl), null);

        public AccessoryNameControl()
        {
            Tracer.Trace();
            this.InitializeComponent();
        }

        public ulong BluetoothAddress
        {
            get
            {
                return (UInt64)this.GetValue(BluetoothAddressProperty);
            }
            set
            {
                this.SetValue(BluetoothAddressProperty, value);
                // Reads the stored address back and replaces the data context. A value applied by
                // a XAML binding or by SetValue directly does not run this setter, so the context
                // is not refreshed in that case.
                _settings = SettingsFactory.ForDevice(BluetoothAddress);
                this.DataContext = _settings;
            }
        }
    }
}
