#pragma warning disable 1591

namespace DeviceHub.App.DeviceHub_App_XamlTypeInfo
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Windows.UI.Xaml.Build.Tasks","4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class XamlTypeInfoProvider
    {
        private string[] _typeNameTable;
        private global::System.Type[] _typeTable;

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByType(global::System.Type type)
        {
            global::Windows.UI.Xaml.Markup.IXamlType result;
            if (_xamlTypeCacheByType.TryGetValue(type, out result))
            {
                return result;
            }

            int typeIndex = LookupTypeIndexByType(type);
            if (typeIndex != -1)
            {
                result = CreateXamlType(typeIndex);
            }

            if (result != null)
            {
                _xamlTypeCacheByName.Add(result.FullName, result);
                _xamlTypeCacheByType.Add(result.UnderlyingType, result);
            }

            return result;
        }

        public global::Windows.UI.Xaml.Markup.IXamlType GetXamlTypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            global::Windows.UI.Xaml.Markup.IXamlType result;
            if (_xamlTypeCacheByName.TryGetValue(typeName, out result))
            {
                return result;
            }

            int typeIndex = LookupTypeIndexByName(typeName);
            if (typeIndex != -1)
            {
                result = CreateXamlType(typeIndex);
            }

            if (result != null)
            {
                _xamlTypeCacheByName.Add(result.FullName, result);
                _xamlTypeCacheByType.Add(result.UnderlyingType, result);
            }

            return result;
        }

        public global::Windows.UI.Xaml.Markup.IXamlMember GetMemberByLongName(string longMemberName)
        {
            if (string.IsNullOrEmpty(longMemberName))
            {
                return null;
            }

            global::Windows.UI.Xaml.Markup.IXamlMember result;
            if (_xamlMembers.TryGetValue(longMemberName, out result))
            {
                return result;
            }

            result = CreateXamlMember(longMemberName);
            if (result != null)
            {
                _xamlMembers.Add(longMemberName, result);
            }

            return result;
        }

        private void InitTypeTables()
        {
            _typeNameTable = new string[164];
            _typeNameTable[0] = "Common.Converters.LocalizationConverter";
            _typeNameTable[1] = "Object";
            _typeNameTable[2] = "Common.Converters.BoolToVisibilityConverter";
            _typeNameTable[3] = "Common.Converters.PropertyToAppBarIconConverter";
            _typeNameTable[4] = "Common.Converters.PropertyToAppBarStringConverter";
            _typeNameTable[5] = "Common.Converters.InverseBooleanConverter";
            _typeNameTable[6] = "Common.Converters.ScaleConverter";
            _typeNameTable[7] = "DeviceHub.App.Converters.ConnectionStatusToOpacityConverter";
            _typeNameTable[8] = "DeviceHub.App.Converters.AccessoryIdToImageConverter";
            _typeNameTable[9] = "DeviceHub.App.Pages.AboutPage";
            _typeNameTable[10] = "Windows.UI.Xaml.Controls.Page";
            _typeNameTable[11] = "Windows.UI.Xaml.Controls.UserControl";
            _typeNameTable[12] = "Common.Models.PhoneBattery";
            _typeNameTable[13] = "Common.Utils.ObservableSettings";
            _typeNameTable[14] = "Utils.NotifyPropertyChanged";
            _typeNameTable[15] = "DeviceHub.App.Common.NavigationHelper";
            _typeNameTable[16] = "Windows.UI.Xaml.DependencyObject";
            _typeNameTable[17] = "DeviceHub.App.Common.ObservableDictionary";
            _typeNameTable[18] = "String";
            _typeNameTable[19] = "Boolean";
            _typeNameTable[20] = "DeviceHub.App.Converters.DeviceToTileImageConverter";
            _typeNameTable[21] = "SegoeFont.SegoeMDL2FontIcon";
            _typeNameTable[22] = "Windows.UI.Xaml.Controls.ContentControl";
            _typeNameTable[23] = "SegoeFont.GlyphContext";
            _typeNameTable[24] = "System.Enum";
            _typeNameTable[25] = "System.ValueType";
            _typeNameTable[26] = "SegoeFont.SegoeMDL2Icon";
            _typeNameTable[27] = "Double";
            _typeNameTable[28] = "DeviceHub.App.Pages.FirmwareUpdatePage";
            _typeNameTable[29] = "Common.Models.UsbDockDevice";
            _typeNameTable[30] = "Common.Models.Device";
            _typeNameTable[31] = "Common.Models.BaseDevice";
            _typeNameTable[32] = "Windows.UI.Xaml.Visibility";
            _typeNameTable[33] = "Int32";
            _typeNameTable[34] = "Windows.UI.Xaml.GridLength";
            _typeNameTable[35] = "Windows.UI.Xaml.Thickness";
            _typeNameTable[36] = "DeviceHub.App.Pages.LegacyThirdPartyFtuPage";
            _typeNameTable[37] = "DeviceHub.App.Pages.LocationSettingPage";
            _typeNameTable[38] = "DeviceHub.App.Converters.AccessoryIdToAppGridVisibilityConverter";
            _typeNameTable[39] = "Common.Converters.ToUpperCaseConverter";
            _typeNameTable[40] = "Common.Converters.PropertyToAppbarButtonEnabledConverter";
            _typeNameTable[41] = "Common.Converters.SettingConverter";
            _typeNameTable[42] = "DeviceHub.App.UserControls.PivotBatteryLow";
            _typeNameTable[43] = "DeviceHub.App.UserControls.BluetoothSettingsControl";
            _typeNameTable[44] = "DeviceHub.App.UserControls.EventsControl";
            _typeNameTable[45] = "DeviceHub.App.UserControls.Bubble";
            _typeNameTable[46] = "Windows.UI.Xaml.Media.Brush";
            _typeNameTable[47] = "DeviceHub.App.UserControls.AccessoryFinderMap";
            _typeNameTable[48] = "Windows.Devices.Geolocation.Geopoint";
            _typeNameTable[49] = "Common.AccessoryId";
            _typeNameTable[50] = "Common.Models.LastSeenInformation";
            _typeNameTable[51] = "Windows.Foundation.Point";
            _typeNameTable[52] = "Common.Models.ClassOfDevice";
            _typeNameTable[53] = "Windows.UI.Xaml.Media.ImageSource";
            _typeNameTable[54] = "Common.TreasureTag.TagIconType";
            _typeNameTable[55] = "DeviceHub.App.UserControls.ApplicationGridControl";
            _typeNameTable[56] = "System.Collections.ObjectModel.ObservableCollection`1<Common.Models.ApplicationListItem>";
            _typeNameTable[57] = "System.Collections.ObjectModel.Collection`1<Common.Models.ApplicationListItem>";
            _typeNameTable[58] = "Common.Models.ApplicationListItem";
            _typeNameTable[59] = "System.Func`1<String>";
            _typeNameTable[60] = "System.MulticastDelegate";
            _typeNameTable[61] = "System.Delegate";
            _typeNameTable[62] = "DeviceHub.App.Pages.LumiaAccessoryPage";
            _typeNameTable[63] = "Common.Converters.TimeSpanConverter";
            _typeNameTable[64] = "DeviceHub.App.Converters.RssiToOpacityConverter";
            _typeNameTable[65] = "DeviceHub.App.Converters.RssiToSignalStrengthIconConverter";
            _typeNameTable[66] = "DeviceHub.App.Converters.RssiToColorConverter";
            _typeNameTable[67] = "DeviceHub.App.Converters.BluetoothStateToStringConverter";
            _typeNameTable[68] = "DeviceHub.App.Pages.AddDevicePage";
            _typeNameTable[69] = "DeviceHub.App.Pages.FtuPage";
            _typeNameTable[70] = "DeviceHub.App.Pages.LvtTestsPage";
            _typeNameTable[71] = "DeviceHub.App.Pages.MapPage";
            _typeNameTable[72] = "DeviceHub.App.Pages.PairingHelpPage";
            _typeNameTable[73] = "DeviceHub.App.Converters.ApplicationCheckBoxWidthConverter";
            _typeNameTable[74] = "DeviceHub.App.Pages.SelectApplicationTemplateSelector";
            _typeNameTable[75] = "Windows.UI.Xaml.Controls.DataTemplateSelector";
            _typeNameTable[76] = "Windows.UI.Xaml.DataTemplate";
            _typeNameTable[77] = "DeviceHub.App.Pages.SelectApplicationPage";
            _typeNameTable[78] = "DeviceHub.App.UserControls.ValueCards.InviteToCharge";
            _typeNameTable[79] = "DeviceHub.App.Pages.ThirdPartyAccessoryPage";
            _typeNameTable[80] = "DeviceHub.App.Converters.ConnectionStatusToColor";
            _typeNameTable[81] = "DeviceHub.App.Converters.VisibilityConverter";
            _typeNameTable[82] = "DeviceHub.App.Converters.PageWidthConverter";
            _typeNameTable[83] = "Common.Converters.ValueCardTypeToColor";
            _typeNameTable[84] = "Common.Converters.CountToVisibilityConverter";
            _typeNameTable[85] = "DeviceHub.App.Converters.StringLengthToVisibilityConverter";
            _typeNameTable[86] = "Common.Converters.LandingTileNameTextScaleConverter";
            _typeNameTable[87] = "DeviceHub.App.UserControls.Mute";
            _typeNameTable[88] = "DeviceHub.App.UserControls.BatteryLow";
            _typeNameTable[89] = "DeviceHub.App.Pages.MainPage";
            _typeNameTable[90] = "System.Collections.ObjectModel.ObservableCollection`1<Common.Models.Device>";
            _typeNameTable[91] = "System.Collections.ObjectModel.Collection`1<Common.Models.Device>";
            _typeNameTable[92] = "System.Collections.Generic.IDictionary`2<String, String>";
            _typeNameTable[93] = "Common.Utils.AccessorySettings";
            _typeNameTable[94] = "Windows.UI.Color";
            _typeNameTable[95] = "Common.Models.ValueCardType";
            _typeNameTable[96] = "Windows.UI.Xaml.Media.Imaging.BitmapImage";
            _typeNameTable[97] = "TimeSpan";
            _typeNameTable[98] = "UInt64";
            _typeNameTable[99] = "BtConnectionManager.BluetoothDeviceState";
            _typeNameTable[100] = "Common.Models.ConnectionState";
            _typeNameTable[101] = "Common.Utils.BluetoothLeUnpairAction";
            _typeNameTable[102] = "DeviceHub.App.Pages.RenamePage";
            _typeNameTable[103] = "DeviceHub.App.Pages.RestartPage";
            _typeNameTable[104] = "DeviceHub.App.Pages.UsbDockPage";
            _typeNameTable[105] = "DeviceHub.App.TreasureTag.Converters.WifiQuietZoneConverter";
            _typeNameTable[106] = "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage";
            _typeNameTable[107] = "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.QuietZone.WifiProfileData>";
            _typeNameTable[108] = "System.Collections.ObjectModel.Collection`1<Common.TreasureTag.QuietZone.WifiProfileData>";
            _typeNameTable[109] = "Common.TreasureTag.QuietZone.WifiProfileData";
            _typeNameTable[110] = "System.Collections.Generic.List`1<String>";
            _typeNameTable[111] = "DeviceHub.App.TreasureTag.Pages.ResetHelpPage";
            _typeNameTable[112] = "DeviceHub.App.TreasureTag.Pages.PairingErrorPage";
            _typeNameTable[113] = "DeviceHub.App.TreasureTag.Pages.QuietZonePage";
            _typeNameTable[114] = "Common.TreasureTag.TreasureTagDevice";
            _typeNameTable[115] = "Common.Models.BluetoothLeDevice";
            _typeNameTable[116] = "DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl";
            _typeNameTable[117] = "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.TagIconData>";
            _typeNameTable[118] = "System.Collections.ObjectModel.Collection`1<Common.TreasureTag.TagIconData>";
            _typeNameTable[119] = "Common.TreasureTag.TagIconData";
            _typeNameTable[120] = "Windows.UI.Xaml.Media.SolidColorBrush";
            _typeNameTable[121] = "DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl";
            _typeNameTable[122] = "DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl";
            _typeNameTable[123] = "DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage";
            _typeNameTable[124] = "DeviceHub.App.TreasureTag.Converters.TagTypeToVisibilityConverter";
            _typeNameTable[125] = "DeviceHub.App.UserControls.ConsentMissingControl";
            _typeNameTable[126] = "DeviceHub.App.TreasureTag.UserControls.TagSettingsBar";
            _typeNameTable[127] = "DeviceHub.App.UserControls.PivotMute";
            _typeNameTable[128] = "DeviceHub.App.UserControls.PlayControl";
            _typeNameTable[129] = "System.Action";
            _typeNameTable[130] = "DeviceHub.App.TreasureTag.UserControls.TagMainBar";
            _typeNameTable[131] = "Common.TreasureTag.IDeviceSettings";
            _typeNameTable[132] = "DeviceHub.App.TreasureTag.Pages.TreasureTagPage";
            _typeNameTable[133] = "DeviceHub.App.TreasureTag.ViewModels.TreasureTagPageViewModel";
            _typeNameTable[134] = "DeviceHub.App.TreasureTag.Converters.FirmwareUpdateConverter";
            _typeNameTable[135] = "DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage";
            _typeNameTable[136] = "DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl";
            _typeNameTable[137] = "System.Collections.Generic.IList`1<Common.Models.ValueCardType>";
            _typeNameTable[138] = "System.Collections.ObjectModel.ObservableCollection`1<DeviceHub.App.UserControls.ValueCards.ValueCardModel>";
            _typeNameTable[139] = "System.Collections.ObjectModel.Collection`1<DeviceHub.App.UserControls.ValueCards.ValueCardModel>";
            _typeNameTable[140] = "DeviceHub.App.UserControls.ValueCards.ValueCardModel";
            _typeNameTable[141] = "DeviceHub.App.UserControls.ValueCards.CardMode";
            _typeNameTable[142] = "DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage";
            _typeNameTable[143] = "DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl";
            _typeNameTable[144] = "DeviceHub.App.TreasureTag.Converters.FtuVisibilityConverter";
            _typeNameTable[145] = "DeviceHub.App.UserControls.AccessoryNameControl";
            _typeNameTable[146] = "DeviceHub.App.UserControls.CircularProgressBar";
            _typeNameTable[147] = "DeviceHub.App.Converters.UserControlLayoutConverter";
            _typeNameTable[148] = "DeviceHub.App.Converters.AccessoryToSettingsVisibilityConverter";
            _typeNameTable[149] = "DeviceHub.App.UserControls.ExpandingCircle";
            _typeNameTable[150] = "DeviceHub.App.UserControls.LastSeenControl";
            _typeNameTable[151] = "DeviceHub.App.UserControls.ValueCards.Find";
            _typeNameTable[152] = "DeviceHub.App.UserControls.ValueCards.Ifttt";
            _typeNameTable[153] = "DeviceHub.App.UserControls.ValueCards.StayInTouchMain";
            _typeNameTable[154] = "DeviceHub.App.UserControls.ValueCards.ValueCard";
            _typeNameTable[155] = "Common.Converters.DoubleConverter";
            _typeNameTable[156] = "DeviceHub.App.WirelessCharger.Converters.TickToLabelConverter";
            _typeNameTable[157] = "DeviceHub.App.WirelessCharger.Converters.BrightnessToSliderValueConverter";
            _typeNameTable[158] = "DeviceHub.App.WirelessCharger.Pages.ChargerPage";
            _typeNameTable[159] = "DeviceHub.App.WirelessCharger.ViewModels.ChargerPageViewModel";
            _typeNameTable[160] = "DeviceHub.App.WirelessCharger.Pages.FtuPage";
            _typeNameTable[161] = "DeviceHub.App.WirelessCharger.Pages.PairingErrorPage";
            _typeNameTable[162] = "DeviceHub.App.WirelessCharger.Pages.ResetHelpPage";
            _typeNameTable[163] = "DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage";
            _typeTable = new global::System.Type[164];
            _typeTable[0] = typeof(global::Common.Converters.LocalizationConverter);
            _typeTable[1] = typeof(global::System.Object);
            _typeTable[2] = typeof(global::Common.Converters.BoolToVisibilityConverter);
            _typeTable[3] = typeof(global::Common.Converters.PropertyToAppBarIconConverter);
            _typeTable[4] = typeof(global::Common.Converters.PropertyToAppBarStringConverter);
            _typeTable[5] = typeof(global::Common.Converters.InverseBooleanConverter);
            _typeTable[6] = typeof(global::Common.Converters.ScaleConverter);
            _typeTable[7] = typeof(global::DeviceHub.App.Converters.ConnectionStatusToOpacityConverter);
            _typeTable[8] = typeof(global::DeviceHub.App.Converters.AccessoryIdToImageConverter);
            _typeTable[9] = typeof(global::DeviceHub.App.Pages.AboutPage);
            _typeTable[10] = typeof(global::Windows.UI.Xaml.Controls.Page);
            _typeTable[11] = typeof(global::Windows.UI.Xaml.Controls.UserControl);
            _typeTable[12] = typeof(global::Common.Models.PhoneBattery);
            _typeTable[13] = typeof(global::Common.Utils.ObservableSettings);
            _typeTable[14] = typeof(global::Utils.NotifyPropertyChanged);
            _typeTable[15] = typeof(global::DeviceHub.App.Common.NavigationHelper);
            _typeTable[16] = typeof(global::Windows.UI.Xaml.DependencyObject);
            _typeTable[17] = typeof(global::DeviceHub.App.Common.ObservableDictionary);
            _typeTable[18] = typeof(global::System.String);
            _typeTable[19] = typeof(global::System.Boolean);
            _typeTable[20] = typeof(global::DeviceHub.App.Converters.DeviceToTileImageConverter);
            _typeTable[21] = typeof(global::SegoeFont.SegoeMDL2FontIcon);
            _typeTable[22] = typeof(global::Windows.UI.Xaml.Controls.ContentControl);
            _typeTable[23] = typeof(global::SegoeFont.GlyphContext);
            _typeTable[24] = typeof(global::System.Enum);
            _typeTable[25] = typeof(global::System.ValueType);
            _typeTable[26] = typeof(global::SegoeFont.SegoeMDL2Icon);
            _typeTable[27] = typeof(global::System.Double);
            _typeTable[28] = typeof(global::DeviceHub.App.Pages.FirmwareUpdatePage);
            _typeTable[29] = typeof(global::Common.Models.UsbDockDevice);
            _typeTable[30] = typeof(global::Common.Models.Device);
            _typeTable[31] = typeof(global::Common.Models.BaseDevice);
            _typeTable[32] = typeof(global::Windows.UI.Xaml.Visibility);
            _typeTable[33] = typeof(global::System.Int32);
            _typeTable[34] = typeof(global::Windows.UI.Xaml.GridLength);
            _typeTable[35] = typeof(global::Windows.UI.Xaml.Thickness);
            _typeTable[36] = typeof(global::DeviceHub.App.Pages.LegacyThirdPartyFtuPage);
            _typeTable[37] = typeof(global::DeviceHub.App.Pages.LocationSettingPage);
            _typeTable[38] = typeof(global::DeviceHub.App.Converters.AccessoryIdToAppGridVisibilityConverter);
            _typeTable[39] = typeof(global::Common.Converters.ToUpperCaseConverter);
            _typeTable[40] = typeof(global::Common.Converters.PropertyToAppbarButtonEnabledConverter);
            _typeTable[41] = typeof(global::Common.Converters.SettingConverter);
            _typeTable[42] = typeof(global::DeviceHub.App.UserControls.PivotBatteryLow);
            _typeTable[43] = typeof(global::DeviceHub.App.UserControls.BluetoothSettingsControl);
            _typeTable[44] = typeof(global::DeviceHub.App.UserControls.EventsControl);
            _typeTable[45] = typeof(global::DeviceHub.App.UserControls.Bubble);
            _typeTable[46] = typeof(global::Windows.UI.Xaml.Media.Brush);
            _typeTable[47] = typeof(global::DeviceHub.App.UserControls.AccessoryFinderMap);
            _typeTable[48] = typeof(global::Windows.Devices.Geolocation.Geopoint);
            _typeTable[49] = typeof(global::Common.AccessoryId);
            _typeTable[50] = typeof(global::Common.Models.LastSeenInformation);
            _typeTable[51] = typeof(global::Windows.Foundation.Point);
            _typeTable[52] = typeof(global::Common.Models.ClassOfDevice);
            _typeTable[53] = typeof(global::Windows.UI.Xaml.Media.ImageSource);
            _typeTable[54] = typeof(global::Common.TreasureTag.TagIconType);
            _typeTable[55] = typeof(global::DeviceHub.App.UserControls.ApplicationGridControl);
            _typeTable[56] = typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Common.Models.ApplicationListItem>);
            _typeTable[57] = typeof(global::System.Collections.ObjectModel.Collection<global::Common.Models.ApplicationListItem>);
            _typeTable[58] = typeof(global::Common.Models.ApplicationListItem);
            _typeTable[59] = typeof(global::System.Func<global::System.String>);
            _typeTable[60] = typeof(global::System.MulticastDelegate);
            _typeTable[61] = typeof(global::System.Delegate);
            _typeTable[62] = typeof(global::DeviceHub.App.Pages.LumiaAccessoryPage);
            _typeTable[63] = typeof(global::Common.Converters.TimeSpanConverter);
            _typeTable[64] = typeof(global::DeviceHub.App.Converters.RssiToOpacityConverter);
            _typeTable[65] = typeof(global::DeviceHub.App.Converters.RssiToSignalStrengthIconConverter);
            _typeTable[66] = typeof(global::DeviceHub.App.Converters.RssiToColorConverter);
            _typeTable[67] = typeof(global::DeviceHub.App.Converters.BluetoothStateToStringConverter);
            _typeTable[68] = typeof(global::DeviceHub.App.Pages.AddDevicePage);
            _typeTable[69] = typeof(global::DeviceHub.App.Pages.FtuPage);
            _typeTable[70] = typeof(global::DeviceHub.App.Pages.LvtTestsPage);
            _typeTable[71] = typeof(global::DeviceHub.App.Pages.MapPage);
            _typeTable[72] = typeof(global::DeviceHub.App.Pages.PairingHelpPage);
            _typeTable[73] = typeof(global::DeviceHub.App.Converters.ApplicationCheckBoxWidthConverter);
            _typeTable[74] = typeof(global::DeviceHub.App.Pages.SelectApplicationTemplateSelector);
            _typeTable[75] = typeof(global::Windows.UI.Xaml.Controls.DataTemplateSelector);
            _typeTable[76] = typeof(global::Windows.UI.Xaml.DataTemplate);
            _typeTable[77] = typeof(global::DeviceHub.App.Pages.SelectApplicationPage);
            _typeTable[78] = typeof(global::DeviceHub.App.UserControls.ValueCards.InviteToCharge);
            _typeTable[79] = typeof(global::DeviceHub.App.Pages.ThirdPartyAccessoryPage);
            _typeTable[80] = typeof(global::DeviceHub.App.Converters.ConnectionStatusToColor);
            _typeTable[81] = typeof(global::DeviceHub.App.Converters.VisibilityConverter);
            _typeTable[82] = typeof(global::DeviceHub.App.Converters.PageWidthConverter);
            _typeTable[83] = typeof(global::Common.Converters.ValueCardTypeToColor);
            _typeTable[84] = typeof(global::Common.Converters.CountToVisibilityConverter);
            _typeTable[85] = typeof(global::DeviceHub.App.Converters.StringLengthToVisibilityConverter);
            _typeTable[86] = typeof(global::Common.Converters.LandingTileNameTextScaleConverter);
            _typeTable[87] = typeof(global::DeviceHub.App.UserControls.Mute);
            _typeTable[88] = typeof(global::DeviceHub.App.UserControls.BatteryLow);
            _typeTable[89] = typeof(global::DeviceHub.App.Pages.MainPage);
            _typeTable[90] = typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Common.Models.Device>);
            _typeTable[91] = typeof(global::System.Collections.ObjectModel.Collection<global::Common.Models.Device>);
            _typeTable[92] = typeof(global::System.Collections.Generic.IDictionary<global::System.String, global::System.String>);
            _typeTable[93] = typeof(global::Common.Utils.AccessorySettings);
            _typeTable[94] = typeof(global::Windows.UI.Color);
            _typeTable[95] = typeof(global::Common.Models.ValueCardType);
            _typeTable[96] = typeof(global::Windows.UI.Xaml.Media.Imaging.BitmapImage);
            _typeTable[97] = typeof(global::System.TimeSpan);
            _typeTable[98] = typeof(global::System.UInt64);
            _typeTable[99] = typeof(global::BtConnectionManager.BluetoothDeviceState);
            _typeTable[100] = typeof(global::Common.Models.ConnectionState);
            _typeTable[101] = typeof(global::Common.Utils.BluetoothLeUnpairAction);
            _typeTable[102] = typeof(global::DeviceHub.App.Pages.RenamePage);
            _typeTable[103] = typeof(global::DeviceHub.App.Pages.RestartPage);
            _typeTable[104] = typeof(global::DeviceHub.App.Pages.UsbDockPage);
            _typeTable[105] = typeof(global::DeviceHub.App.TreasureTag.Converters.WifiQuietZoneConverter);
            _typeTable[106] = typeof(global::DeviceHub.App.TreasureTag.Pages.AddQuietZonePage);
            _typeTable[107] = typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Common.TreasureTag.QuietZone.WifiProfileData>);
            _typeTable[108] = typeof(global::System.Collections.ObjectModel.Collection<global::Common.TreasureTag.QuietZone.WifiProfileData>);
            _typeTable[109] = typeof(global::Common.TreasureTag.QuietZone.WifiProfileData);
            _typeTable[110] = typeof(global::System.Collections.Generic.List<global::System.String>);
            _typeTable[111] = typeof(global::DeviceHub.App.TreasureTag.Pages.ResetHelpPage);
            _typeTable[112] = typeof(global::DeviceHub.App.TreasureTag.Pages.PairingErrorPage);
            _typeTable[113] = typeof(global::DeviceHub.App.TreasureTag.Pages.QuietZonePage);
            _typeTable[114] = typeof(global::Common.TreasureTag.TreasureTagDevice);
            _typeTable[115] = typeof(global::Common.Models.BluetoothLeDevice);
            _typeTable[116] = typeof(global::DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl);
            _typeTable[117] = typeof(global::System.Collections.ObjectModel.ObservableCollection<global::Common.TreasureTag.TagIconData>);
            _typeTable[118] = typeof(global::System.Collections.ObjectModel.Collection<global::Common.TreasureTag.TagIconData>);
            _typeTable[119] = typeof(global::Common.TreasureTag.TagIconData);
            _typeTable[120] = typeof(global::Windows.UI.Xaml.Media.SolidColorBrush);
            _typeTable[121] = typeof(global::DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl);
            _typeTable[122] = typeof(global::DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl);
            _typeTable[123] = typeof(global::DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage);
            _typeTable[124] = typeof(global::DeviceHub.App.TreasureTag.Converters.TagTypeToVisibilityConverter);
            _typeTable[125] = typeof(global::DeviceHub.App.UserControls.ConsentMissingControl);
            _typeTable[126] = typeof(global::DeviceHub.App.TreasureTag.UserControls.TagSettingsBar);
            _typeTable[127] = typeof(global::DeviceHub.App.UserControls.PivotMute);
            _typeTable[128] = typeof(global::DeviceHub.App.UserControls.PlayControl);
            _typeTable[129] = typeof(global::System.Action);
            _typeTable[130] = typeof(global::DeviceHub.App.TreasureTag.UserControls.TagMainBar);
            _typeTable[131] = typeof(global::Common.TreasureTag.IDeviceSettings);
            _typeTable[132] = typeof(global::DeviceHub.App.TreasureTag.Pages.TreasureTagPage);
            _typeTable[133] = typeof(global::DeviceHub.App.TreasureTag.ViewModels.TreasureTagPageViewModel);
            _typeTable[134] = typeof(global::DeviceHub.App.TreasureTag.Converters.FirmwareUpdateConverter);
            _typeTable[135] = typeof(global::DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage);
            _typeTable[136] = typeof(global::DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl);
            _typeTable[137] = typeof(global::System.Collections.Generic.IList<global::Common.Models.ValueCardType>);
            _typeTable[138] = typeof(global::System.Collections.ObjectModel.ObservableCollection<global::DeviceHub.App.UserControls.ValueCards.ValueCardModel>);
            _typeTable[139] = typeof(global::System.Collections.ObjectModel.Collection<global::DeviceHub.App.UserControls.ValueCards.ValueCardModel>);
            _typeTable[140] = typeof(global::DeviceHub.App.UserControls.ValueCards.ValueCardModel);
            _typeTable[141] = typeof(global::DeviceHub.App.UserControls.ValueCards.CardMode);
            _typeTable[142] = typeof(global::DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage);
            _typeTable[143] = typeof(global::DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl);
            _typeTable[144] = typeof(global::DeviceHub.App.TreasureTag.Converters.FtuVisibilityConverter);
            _typeTable[145] = typeof(global::DeviceHub.App.UserControls.AccessoryNameControl);
            _typeTable[146] = typeof(global::DeviceHub.App.UserControls.CircularProgressBar);
            _typeTable[147] = typeof(global::DeviceHub.App.Converters.UserControlLayoutConverter);
            _typeTable[148] = typeof(global::DeviceHub.App.Converters.AccessoryToSettingsVisibilityConverter);
            _typeTable[149] = typeof(global::DeviceHub.App.UserControls.ExpandingCircle);
            _typeTable[150] = typeof(global::DeviceHub.App.UserControls.LastSeenControl);
            _typeTable[151] = typeof(global::DeviceHub.App.UserControls.ValueCards.Find);
            _typeTable[152] = typeof(global::DeviceHub.App.UserControls.ValueCards.Ifttt);
            _typeTable[153] = typeof(global::DeviceHub.App.UserControls.ValueCards.StayInTouchMain);
            _typeTable[154] = typeof(global::DeviceHub.App.UserControls.ValueCards.ValueCard);
            _typeTable[155] = typeof(global::Common.Converters.DoubleConverter);
            _typeTable[156] = typeof(global::DeviceHub.App.WirelessCharger.Converters.TickToLabelConverter);
            _typeTable[157] = typeof(global::DeviceHub.App.WirelessCharger.Converters.BrightnessToSliderValueConverter);
            _typeTable[158] = typeof(global::DeviceHub.App.WirelessCharger.Pages.ChargerPage);
            _typeTable[159] = typeof(global::DeviceHub.App.WirelessCharger.ViewModels.ChargerPageViewModel);
            _typeTable[160] = typeof(global::DeviceHub.App.WirelessCharger.Pages.FtuPage);
            _typeTable[161] = typeof(global::DeviceHub.App.WirelessCharger.Pages.PairingErrorPage);
            _typeTable[162] = typeof(global::DeviceHub.App.WirelessCharger.Pages.ResetHelpPage);
            _typeTable[163] = typeof(global::DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage);
        }
    }
}

#pragma warning restore 1591
