namespace DeviceHub.App.DeviceHub_App_XamlTypeInfo {
    internal partial class XamlTypeInfoProvider {
        private Windows.UI.Xaml.Markup.IXamlMember CreateXamlMember(string longMemberName) {
            XamlMember member = null;
            string memberName = longMemberName;
            switch(memberName) {
                case "DeviceHub.App.Pages.AboutPage.PhoneBattery":
                    XamlUserType typeDeviceHubAppPagesAboutPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AboutPage")));
                    member = new XamlMember(this, "PhoneBattery", "Common.Models.PhoneBattery");
                    member.Getter = get_0_AboutPage_PhoneBattery;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.AboutPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesAboutPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AboutPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_1_AboutPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.AboutPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesAboutPage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AboutPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_2_AboutPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.AboutPage.StatusText":
                    XamlUserType typeDeviceHubAppPagesAboutPage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AboutPage")));
                    member = new XamlMember(this, "StatusText", "String");
                    member.Getter = get_3_AboutPage_StatusText;
                    member.Setter = set_3_AboutPage_StatusText;
                    break;
                case "DeviceHub.App.Pages.AboutPage.IsNotBusyCleaning":
                    XamlUserType typeDeviceHubAppPagesAboutPage4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AboutPage")));
                    member = new XamlMember(this, "IsNotBusyCleaning", "Boolean");
                    member.Getter = get_4_AboutPage_IsNotBusyCleaning;
                    member.Setter = set_4_AboutPage_IsNotBusyCleaning;
                    break;
                case "SegoeFont.SegoeMDL2FontIcon.GlyphSize":
                    XamlUserType typeSegoeFontSegoeMDL2FontIcon = ((XamlUserType)(this.GetXamlTypeByName("SegoeFont.SegoeMDL2FontIcon")));
                    member = new XamlMember(this, "GlyphSize", "SegoeFont.GlyphContext");
                    member.SetIsDependencyProperty();
                    member.Getter = get_5_SegoeMDL2FontIcon_GlyphSize;
                    member.Setter = set_5_SegoeMDL2FontIcon_GlyphSize;
                    break;
                case "SegoeFont.SegoeMDL2FontIcon.GlyphName":
                    XamlUserType typeSegoeFontSegoeMDL2FontIcon1 = ((XamlUserType)(this.GetXamlTypeByName("SegoeFont.SegoeMDL2FontIcon")));
                    member = new XamlMember(this, "GlyphName", "SegoeFont.SegoeMDL2Icon");
                    member.SetIsDependencyProperty();
                    member.Getter = get_6_SegoeMDL2FontIcon_GlyphName;
                    member.Setter = set_6_SegoeMDL2FontIcon_GlyphName;
                    break;
                case "SegoeFont.SegoeMDL2FontIcon.FontSize":
                    XamlUserType typeSegoeFontSegoeMDL2FontIcon2 = ((XamlUserType)(this.GetXamlTypeByName("SegoeFont.SegoeMDL2FontIcon")));
                    member = new XamlMember(this, "FontSize", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_7_SegoeMDL2FontIcon_FontSize;
                    member.Setter = set_7_SegoeMDL2FontIcon_FontSize;
                    break;
                case "SegoeFont.SegoeMDL2FontIcon.OriginX":
                    XamlUserType typeSegoeFontSegoeMDL2FontIcon3 = ((XamlUserType)(this.GetXamlTypeByName("SegoeFont.SegoeMDL2FontIcon")));
                    member = new XamlMember(this, "OriginX", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_8_SegoeMDL2FontIcon_OriginX;
                    member.Setter = set_8_SegoeMDL2FontIcon_OriginX;
                    break;
                case "SegoeFont.SegoeMDL2FontIcon.OriginY":
                    XamlUserType typeSegoeFontSegoeMDL2FontIcon4 = ((XamlUserType)(this.GetXamlTypeByName("SegoeFont.SegoeMDL2FontIcon")));
                    member = new XamlMember(this, "OriginY", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_9_SegoeMDL2FontIcon_OriginY;
                    member.Setter = set_9_SegoeMDL2FontIcon_OriginY;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_10_FirmwareUpdatePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.Device":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "Device", "Common.Models.UsbDockDevice");
                    member.Getter = get_11_FirmwareUpdatePage_Device;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NLNokiaDeviceHubFirmwareUpdateVersionNumberText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NLNokiaDeviceHubFirmwareUpdateVersionNumberText", "String");
                    member.Getter = get_12_FirmwareUpdatePage_NLNokiaDeviceHubFirmwareUpdateVersionNumberText;
                    member.Setter = set_12_FirmwareUpdatePage_NLNokiaDeviceHubFirmwareUpdateVersionNumberText;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NLNokiaDeviceHubFirmwareUpdateAvailableText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NLNokiaDeviceHubFirmwareUpdateAvailableText", "String");
                    member.Getter = get_13_FirmwareUpdatePage_NLNokiaDeviceHubFirmwareUpdateAvailableText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NLNokiaDeviceHubFirmwareUpdateIncludesText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NLNokiaDeviceHubFirmwareUpdateIncludesText", "String");
                    member.Getter = get_14_FirmwareUpdatePage_NLNokiaDeviceHubFirmwareUpdateIncludesText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NLNokiaDeviceHubImportantFwUpdateHeaderText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NLNokiaDeviceHubImportantFwUpdateHeaderText", "String");
                    member.Getter = get_15_FirmwareUpdatePage_NLNokiaDeviceHubImportantFwUpdateHeaderText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.NLNokiaDeviceHubImportantFwUpdateDescText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage6 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "NLNokiaDeviceHubImportantFwUpdateDescText", "String");
                    member.Getter = get_16_FirmwareUpdatePage_NLNokiaDeviceHubImportantFwUpdateDescText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.AlmostDoneText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage7 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "AlmostDoneText", "String");
                    member.Getter = get_17_FirmwareUpdatePage_AlmostDoneText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.StatusRowHeaderVisibility":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage8 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "StatusRowHeaderVisibility", "Windows.UI.Xaml.Visibility");
                    member.Getter = get_18_FirmwareUpdatePage_StatusRowHeaderVisibility;
                    member.Setter = set_18_FirmwareUpdatePage_StatusRowHeaderVisibility;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.StatusRow1":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage9 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "StatusRow1", "String");
                    member.Getter = get_19_FirmwareUpdatePage_StatusRow1;
                    member.Setter = set_19_FirmwareUpdatePage_StatusRow1;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.StatusRow2":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage10 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "StatusRow2", "String");
                    member.Getter = get_20_FirmwareUpdatePage_StatusRow2;
                    member.Setter = set_20_FirmwareUpdatePage_StatusRow2;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.ButtonText":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage11 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "ButtonText", "String");
                    member.Getter = get_21_FirmwareUpdatePage_ButtonText;
                    member.Setter = set_21_FirmwareUpdatePage_ButtonText;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.UpdateStatus":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage12 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "UpdateStatus", "String");
                    member.Getter = get_22_FirmwareUpdatePage_UpdateStatus;
                    member.Setter = set_22_FirmwareUpdatePage_UpdateStatus;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.UpdateProgress":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage13 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "UpdateProgress", "Int32");
                    member.Getter = get_23_FirmwareUpdatePage_UpdateProgress;
                    member.Setter = set_23_FirmwareUpdatePage_UpdateProgress;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IsUpdateInProgress":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage14 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IsUpdateInProgress", "Boolean");
                    member.Getter = get_24_FirmwareUpdatePage_IsUpdateInProgress;
                    member.Setter = set_24_FirmwareUpdatePage_IsUpdateInProgress;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.ButtonEnabled":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage15 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "ButtonEnabled", "Boolean");
                    member.Getter = get_25_FirmwareUpdatePage_ButtonEnabled;
                    member.Setter = set_25_FirmwareUpdatePage_ButtonEnabled;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IconWidth":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage16 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IconWidth", "Windows.UI.Xaml.GridLength");
                    member.Getter = get_26_FirmwareUpdatePage_IconWidth;
                    member.Setter = set_26_FirmwareUpdatePage_IconWidth;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IsRestartRequired":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage17 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IsRestartRequired", "Boolean");
                    member.Getter = get_27_FirmwareUpdatePage_IsRestartRequired;
                    member.Setter = set_27_FirmwareUpdatePage_IsRestartRequired;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IsUpdateDone":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage18 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IsUpdateDone", "Boolean");
                    member.Getter = get_28_FirmwareUpdatePage_IsUpdateDone;
                    member.Setter = set_28_FirmwareUpdatePage_IsUpdateDone;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IsUpdateRequired":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage19 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IsUpdateRequired", "Boolean");
                    member.Getter = get_29_FirmwareUpdatePage_IsUpdateRequired;
                    member.Setter = set_29_FirmwareUpdatePage_IsUpdateRequired;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.IsUpdateMandatory":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage20 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "IsUpdateMandatory", "Boolean");
                    member.Getter = get_30_FirmwareUpdatePage_IsUpdateMandatory;
                    member.Setter = set_30_FirmwareUpdatePage_IsUpdateMandatory;
                    break;
                case "DeviceHub.App.Pages.FirmwareUpdatePage.DeviceImageMargin":
                    XamlUserType typeDeviceHubAppPagesFirmwareUpdatePage21 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FirmwareUpdatePage")));
                    member = new XamlMember(this, "DeviceImageMargin", "Windows.UI.Xaml.Thickness");
                    member.Getter = get_31_FirmwareUpdatePage_DeviceImageMargin;
                    member.Setter = set_31_FirmwareUpdatePage_DeviceImageMargin;
                    break;
                case "DeviceHub.App.Pages.LegacyThirdPartyFtuPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesLegacyThirdPartyFtuPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LegacyThirdPartyFtuPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_32_LegacyThirdPartyFtuPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.LocationSettingPage.IsSystemLocationDisabled":
                    XamlUserType typeDeviceHubAppPagesLocationSettingPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LocationSettingPage")));
                    member = new XamlMember(this, "IsSystemLocationDisabled", "Boolean");
                    member.Getter = get_33_LocationSettingPage_IsSystemLocationDisabled;
                    member.Setter = set_33_LocationSettingPage_IsSystemLocationDisabled;
                    break;
                case "DeviceHub.App.Pages.LocationSettingPage.IsApplicationLocationUsageAllowed":
                    XamlUserType typeDeviceHubAppPagesLocationSettingPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LocationSettingPage")));
                    member = new XamlMember(this, "IsApplicationLocationUsageAllowed", "Boolean");
                    member.Getter = get_34_LocationSettingPage_IsApplicationLocationUsageAllowed;
                    member.Setter = set_34_LocationSettingPage_IsApplicationLocationUsageAllowed;
                    break;
                case "DeviceHub.App.Pages.LocationSettingPage.ApplicationSettingOpacity":
                    XamlUserType typeDeviceHubAppPagesLocationSettingPage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LocationSettingPage")));
                    member = new XamlMember(this, "ApplicationSettingOpacity", "Double");
                    member.Getter = get_35_LocationSettingPage_ApplicationSettingOpacity;
                    member.Setter = set_35_LocationSettingPage_ApplicationSettingOpacity;
                    break;
                case "DeviceHub.App.Pages.LocationSettingPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesLocationSettingPage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LocationSettingPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_36_LocationSettingPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.PivotBatteryLow.BatteryLevel":
                    XamlUserType typeDeviceHubAppUserControlsPivotBatteryLow = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PivotBatteryLow")));
                    member = new XamlMember(this, "BatteryLevel", "Int32");
                    member.SetIsDependencyProperty();
                    member.Getter = get_37_PivotBatteryLow_BatteryLevel;
                    member.Setter = set_37_PivotBatteryLow_BatteryLevel;
                    break;
                case "DeviceHub.App.UserControls.PivotBatteryLow.BatteryIcon":
                    XamlUserType typeDeviceHubAppUserControlsPivotBatteryLow1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PivotBatteryLow")));
                    member = new XamlMember(this, "BatteryIcon", "SegoeFont.SegoeMDL2Icon");
                    member.Getter = get_38_PivotBatteryLow_BatteryIcon;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.Bubble.AccentBrush":
                    XamlUserType typeDeviceHubAppUserControlsBubble = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.Bubble")));
                    member = new XamlMember(this, "AccentBrush", "Windows.UI.Xaml.Media.Brush");
                    member.SetIsDependencyProperty();
                    member.Getter = get_39_Bubble_AccentBrush;
                    member.Setter = set_39_Bubble_AccentBrush;
                    break;
                case "DeviceHub.App.UserControls.Bubble.Text":
                    XamlUserType typeDeviceHubAppUserControlsBubble1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.Bubble")));
                    member = new XamlMember(this, "Text", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_40_Bubble_Text;
                    member.Setter = set_40_Bubble_Text;
                    break;
                case "DeviceHub.App.UserControls.Bubble.SubText":
                    XamlUserType typeDeviceHubAppUserControlsBubble2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.Bubble")));
                    member = new XamlMember(this, "SubText", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_41_Bubble_SubText;
                    member.Setter = set_41_Bubble_SubText;
                    break;
                case "DeviceHub.App.UserControls.Bubble.ConnectButtonVisibility":
                    XamlUserType typeDeviceHubAppUserControlsBubble3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.Bubble")));
                    member = new XamlMember(this, "ConnectButtonVisibility", "Windows.UI.Xaml.Visibility");
                    member.SetIsDependencyProperty();
                    member.Getter = get_42_Bubble_ConnectButtonVisibility;
                    member.Setter = set_42_Bubble_ConnectButtonVisibility;
                    break;
                case "DeviceHub.App.UserControls.Bubble.IsFindPivot":
                    XamlUserType typeDeviceHubAppUserControlsBubble4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.Bubble")));
                    member = new XamlMember(this, "IsFindPivot", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_43_Bubble_IsFindPivot;
                    member.Setter = set_43_Bubble_IsFindPivot;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.IsConnected":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "IsConnected", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_44_AccessoryFinderMap_IsConnected;
                    member.Setter = set_44_AccessoryFinderMap_IsConnected;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.BackgroundBrush":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "BackgroundBrush", "Windows.UI.Xaml.Media.Brush");
                    member.SetIsDependencyProperty();
                    member.Getter = get_45_AccessoryFinderMap_BackgroundBrush;
                    member.Setter = set_45_AccessoryFinderMap_BackgroundBrush;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.Center":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "Center", "Windows.Devices.Geolocation.Geopoint");
                    member.SetIsDependencyProperty();
                    member.Getter = get_46_AccessoryFinderMap_Center;
                    member.Setter = set_46_AccessoryFinderMap_Center;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.ZoomLevel":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "ZoomLevel", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_47_AccessoryFinderMap_ZoomLevel;
                    member.Setter = set_47_AccessoryFinderMap_ZoomLevel;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.AccessoryId":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "AccessoryId", "Common.AccessoryId");
                    member.SetIsDependencyProperty();
                    member.Getter = get_48_AccessoryFinderMap_AccessoryId;
                    member.Setter = set_48_AccessoryFinderMap_AccessoryId;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.LastSeenInfo":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "LastSeenInfo", "Common.Models.LastSeenInformation");
                    member.SetIsDependencyProperty();
                    member.Getter = get_49_AccessoryFinderMap_LastSeenInfo;
                    member.Setter = set_49_AccessoryFinderMap_LastSeenInfo;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.LastSeenInfoEnabled":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap6 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "LastSeenInfoEnabled", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_50_AccessoryFinderMap_LastSeenInfoEnabled;
                    member.Setter = set_50_AccessoryFinderMap_LastSeenInfoEnabled;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.TouchEnabled":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap7 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "TouchEnabled", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_51_AccessoryFinderMap_TouchEnabled;
                    member.Setter = set_51_AccessoryFinderMap_TouchEnabled;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.TransformOrigin":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap8 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "TransformOrigin", "Windows.Foundation.Point");
                    member.SetIsDependencyProperty();
                    member.Getter = get_52_AccessoryFinderMap_TransformOrigin;
                    member.Setter = set_52_AccessoryFinderMap_TransformOrigin;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.DeviceClass":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap9 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "DeviceClass", "Common.Models.ClassOfDevice");
                    member.SetIsDependencyProperty();
                    member.Getter = get_53_AccessoryFinderMap_DeviceClass;
                    member.Setter = set_53_AccessoryFinderMap_DeviceClass;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.DeviceImageSource":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap10 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "DeviceImageSource", "Windows.UI.Xaml.Media.ImageSource");
                    member.Getter = get_54_AccessoryFinderMap_DeviceImageSource;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.SwingAnimation":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap11 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "SwingAnimation", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_55_AccessoryFinderMap_SwingAnimation;
                    member.Setter = set_55_AccessoryFinderMap_SwingAnimation;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.IsCurrentLocationAvailable":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap12 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "IsCurrentLocationAvailable", "Boolean");
                    member.Getter = get_56_AccessoryFinderMap_IsCurrentLocationAvailable;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.TagIcon":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap13 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "TagIcon", "Common.TreasureTag.TagIconType");
                    member.SetIsDependencyProperty();
                    member.Getter = get_57_AccessoryFinderMap_TagIcon;
                    member.Setter = set_57_AccessoryFinderMap_TagIcon;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.IsMapEnabled":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap14 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "IsMapEnabled", "Boolean");
                    member.Getter = get_58_AccessoryFinderMap_IsMapEnabled;
                    member.Setter = set_58_AccessoryFinderMap_IsMapEnabled;
                    break;
                case "DeviceHub.App.UserControls.AccessoryFinderMap.TagIconSource":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryFinderMap15 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryFinderMap")));
                    member = new XamlMember(this, "TagIconSource", "Windows.UI.Xaml.Media.ImageSource");
                    member.Getter = get_59_AccessoryFinderMap_TagIconSource;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ApplicationGridControl.Title":
                    XamlUserType typeDeviceHubAppUserControlsApplicationGridControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ApplicationGridControl")));
                    member = new XamlMember(this, "Title", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_60_ApplicationGridControl_Title;
                    member.Setter = set_60_ApplicationGridControl_Title;
                    break;
                case "DeviceHub.App.UserControls.ApplicationGridControl.ApplicationToBeReplaceId":
                    XamlUserType typeDeviceHubAppUserControlsApplicationGridControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ApplicationGridControl")));
                    member = new XamlMember(this, "ApplicationToBeReplaceId", "String");
                    member.Getter = get_61_ApplicationGridControl_ApplicationToBeReplaceId;
                    member.Setter = set_61_ApplicationGridControl_ApplicationToBeReplaceId;
                    break;
                case "DeviceHub.App.UserControls.ApplicationGridControl.SelectedApplications":
                    XamlUserType typeDeviceHubAppUserControlsApplicationGridControl2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ApplicationGridControl")));
                    member = new XamlMember(this, "SelectedApplications", "System.Collections.ObjectModel.ObservableCollection`1<Common.Models.ApplicationListItem>");
                    member.Getter = get_62_ApplicationGridControl_SelectedApplications;
                    member.Setter = set_62_ApplicationGridControl_SelectedApplications;
                    break;
                case "Common.Models.ApplicationListItem.IsMultiSelect":
                    XamlUserType typeCommonModelsApplicationListItem = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "IsMultiSelect", "Boolean");
                    member.Getter = get_63_ApplicationListItem_IsMultiSelect;
                    member.Setter = set_63_ApplicationListItem_IsMultiSelect;
                    break;
                case "Common.Models.ApplicationListItem.IsSelected":
                    XamlUserType typeCommonModelsApplicationListItem1 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "IsSelected", "Boolean");
                    member.Getter = get_64_ApplicationListItem_IsSelected;
                    member.Setter = set_64_ApplicationListItem_IsSelected;
                    break;
                case "Common.Models.ApplicationListItem.Id":
                    XamlUserType typeCommonModelsApplicationListItem2 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "Id", "String");
                    member.Getter = get_65_ApplicationListItem_Id;
                    member.Setter = set_65_ApplicationListItem_Id;
                    break;
                case "Common.Models.ApplicationListItem.Name":
                    XamlUserType typeCommonModelsApplicationListItem3 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "Name", "String");
                    member.Getter = get_66_ApplicationListItem_Name;
                    member.Setter = set_66_ApplicationListItem_Name;
                    break;
                case "Common.Models.ApplicationListItem.ApplicationIcon":
                    XamlUserType typeCommonModelsApplicationListItem4 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "ApplicationIcon", "Windows.UI.Xaml.Media.ImageSource");
                    member.Getter = get_67_ApplicationListItem_ApplicationIcon;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.ApplicationListItem.ApplicationIconPath":
                    XamlUserType typeCommonModelsApplicationListItem5 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "ApplicationIconPath", "String");
                    member.Getter = get_68_ApplicationListItem_ApplicationIconPath;
                    member.Setter = set_68_ApplicationListItem_ApplicationIconPath;
                    break;
                case "Common.Models.ApplicationListItem.ApplicationIconRetrieveFunction":
                    XamlUserType typeCommonModelsApplicationListItem6 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "ApplicationIconRetrieveFunction", "System.Func`1<String>");
                    member.Getter = get_69_ApplicationListItem_ApplicationIconRetrieveFunction;
                    member.Setter = set_69_ApplicationListItem_ApplicationIconRetrieveFunction;
                    break;
                case "Common.Models.ApplicationListItem.BackgroundColor":
                    XamlUserType typeCommonModelsApplicationListItem7 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.ApplicationListItem")));
                    member = new XamlMember(this, "BackgroundColor", "Windows.UI.Xaml.Media.Brush");
                    member.Getter = get_70_ApplicationListItem_BackgroundColor;
                    member.Setter = set_70_ApplicationListItem_BackgroundColor;
                    break;
                case "DeviceHub.App.UserControls.ApplicationGridControl.Info":
                    XamlUserType typeDeviceHubAppUserControlsApplicationGridControl3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ApplicationGridControl")));
                    member = new XamlMember(this, "Info", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_71_ApplicationGridControl_Info;
                    member.Setter = set_71_ApplicationGridControl_Info;
                    break;
                case "DeviceHub.App.Pages.LumiaAccessoryPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesLumiaAccessoryPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LumiaAccessoryPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_72_LumiaAccessoryPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.LumiaAccessoryPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesLumiaAccessoryPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LumiaAccessoryPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_73_LumiaAccessoryPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.AddDevicePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesAddDevicePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AddDevicePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_74_AddDevicePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.AddDevicePage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesAddDevicePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.AddDevicePage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_75_AddDevicePage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FtuPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesFtuPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FtuPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_76_FtuPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.FtuPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesFtuPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.FtuPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_77_FtuPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.LvtTestsPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesLvtTestsPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.LvtTestsPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_78_LvtTestsPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.MapPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesMapPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MapPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_79_MapPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.MapPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesMapPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MapPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_80_MapPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.PairingHelpPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesPairingHelpPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.PairingHelpPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_81_PairingHelpPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.PairingHelpPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesPairingHelpPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.PairingHelpPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_82_PairingHelpPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.SelectApplicationTemplateSelector.MultiSelectTemplate":
                    XamlUserType typeDeviceHubAppPagesSelectApplicationTemplateSelector = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.SelectApplicationTemplateSelector")));
                    member = new XamlMember(this, "MultiSelectTemplate", "Windows.UI.Xaml.DataTemplate");
                    member.Getter = get_83_SelectApplicationTemplateSelector_MultiSelectTemplate;
                    member.Setter = set_83_SelectApplicationTemplateSelector_MultiSelectTemplate;
                    break;
                case "DeviceHub.App.Pages.SelectApplicationTemplateSelector.SingleSelectTemplate":
                    XamlUserType typeDeviceHubAppPagesSelectApplicationTemplateSelector1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.SelectApplicationTemplateSelector")));
                    member = new XamlMember(this, "SingleSelectTemplate", "Windows.UI.Xaml.DataTemplate");
                    member.Getter = get_84_SelectApplicationTemplateSelector_SingleSelectTemplate;
                    member.Setter = set_84_SelectApplicationTemplateSelector_SingleSelectTemplate;
                    break;
                case "DeviceHub.App.Pages.SelectApplicationPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesSelectApplicationPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.SelectApplicationPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_85_SelectApplicationPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.SelectApplicationPage.IsMultiSelect":
                    XamlUserType typeDeviceHubAppPagesSelectApplicationPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.SelectApplicationPage")));
                    member = new XamlMember(this, "IsMultiSelect", "Boolean");
                    member.Getter = get_86_SelectApplicationPage_IsMultiSelect;
                    member.Setter = set_86_SelectApplicationPage_IsMultiSelect;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.PhoneBattery":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "PhoneBattery", "Common.Models.PhoneBattery");
                    member.SetIsDependencyProperty();
                    member.Getter = get_87_InviteToCharge_PhoneBattery;
                    member.Setter = set_87_InviteToCharge_PhoneBattery;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.BatteryLevel":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "BatteryLevel", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_88_InviteToCharge_BatteryLevel;
                    member.Setter = set_88_InviteToCharge_BatteryLevel;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.ChargingStatus":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "ChargingStatus", "String");
                    member.Getter = get_89_InviteToCharge_ChargingStatus;
                    member.Setter = set_89_InviteToCharge_ChargingStatus;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.IsCharging":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "IsCharging", "Boolean");
                    member.Getter = get_90_InviteToCharge_IsCharging;
                    member.Setter = set_90_InviteToCharge_IsCharging;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.BatteryLevelString":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "BatteryLevelString", "String");
                    member.Getter = get_91_InviteToCharge_BatteryLevelString;
                    member.Setter = set_91_InviteToCharge_BatteryLevelString;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.TimeRemainingString":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "TimeRemainingString", "String");
                    member.Getter = get_92_InviteToCharge_TimeRemainingString;
                    member.Setter = set_92_InviteToCharge_TimeRemainingString;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.InviteToCharge.TimeRemainingHelpText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsInviteToCharge6 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.InviteToCharge")));
                    member = new XamlMember(this, "TimeRemainingHelpText", "String");
                    member.Getter = get_93_InviteToCharge_TimeRemainingHelpText;
                    member.Setter = set_93_InviteToCharge_TimeRemainingHelpText;
                    break;
                case "DeviceHub.App.Pages.ThirdPartyAccessoryPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesThirdPartyAccessoryPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.ThirdPartyAccessoryPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_94_ThirdPartyAccessoryPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.ThirdPartyAccessoryPage.PhoneBattery":
                    XamlUserType typeDeviceHubAppPagesThirdPartyAccessoryPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.ThirdPartyAccessoryPage")));
                    member = new XamlMember(this, "PhoneBattery", "Common.Models.PhoneBattery");
                    member.Getter = get_95_ThirdPartyAccessoryPage_PhoneBattery;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.BatteryLow.BatteryLevel":
                    XamlUserType typeDeviceHubAppUserControlsBatteryLow = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.BatteryLow")));
                    member = new XamlMember(this, "BatteryLevel", "Int32");
                    member.SetIsDependencyProperty();
                    member.Getter = get_96_BatteryLow_BatteryLevel;
                    member.Setter = set_96_BatteryLow_BatteryLevel;
                    break;
                case "DeviceHub.App.UserControls.BatteryLow.BatteryIcon":
                    XamlUserType typeDeviceHubAppUserControlsBatteryLow1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.BatteryLow")));
                    member = new XamlMember(this, "BatteryIcon", "SegoeFont.SegoeMDL2Icon");
                    member.Getter = get_97_BatteryLow_BatteryIcon;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.MainPage.PairedDevices":
                    XamlUserType typeDeviceHubAppPagesMainPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MainPage")));
                    member = new XamlMember(this, "PairedDevices", "System.Collections.ObjectModel.ObservableCollection`1<Common.Models.Device>");
                    member.Getter = get_98_MainPage_PairedDevices;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.Properties":
                    XamlUserType typeCommonModelsDevice = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "Properties", "System.Collections.Generic.IDictionary`2<String, String>");
                    member.Getter = get_99_Device_Properties;
                    member.Setter = set_99_Device_Properties;
                    break;
                case "Common.Models.Device.LastSeenInformation":
                    XamlUserType typeCommonModelsDevice1 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "LastSeenInformation", "Common.Models.LastSeenInformation");
                    member.Getter = get_100_Device_LastSeenInformation;
                    member.Setter = set_100_Device_LastSeenInformation;
                    break;
                case "Common.Models.Device.IsLastSeenInformationAvailable":
                    XamlUserType typeCommonModelsDevice2 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "IsLastSeenInformationAvailable", "Boolean");
                    member.Getter = get_101_Device_IsLastSeenInformationAvailable;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.ChangedProperty":
                    XamlUserType typeCommonModelsDevice3 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "ChangedProperty", "String");
                    member.Getter = get_102_Device_ChangedProperty;
                    member.Setter = set_102_Device_ChangedProperty;
                    break;
                case "Common.Models.Device.IsFreshConnectionConfirmed":
                    XamlUserType typeCommonModelsDevice4 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "IsFreshConnectionConfirmed", "Boolean");
                    member.Getter = get_103_Device_IsFreshConnectionConfirmed;
                    member.Setter = set_103_Device_IsFreshConnectionConfirmed;
                    break;
                case "Common.Models.Device.Settings":
                    XamlUserType typeCommonModelsDevice5 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "Settings", "Common.Utils.AccessorySettings");
                    member.Getter = get_104_Device_Settings;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.DisplayName":
                    XamlUserType typeCommonModelsDevice6 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "DisplayName", "String");
                    member.Getter = get_105_Device_DisplayName;
                    member.Setter = set_105_Device_DisplayName;
                    break;
                case "Common.Models.Device.AutomationId_ForDisplayName":
                    XamlUserType typeCommonModelsDevice7 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "AutomationId_ForDisplayName", "String");
                    member.Getter = get_106_Device_AutomationId_ForDisplayName;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.AutomationId_NameTextBox":
                    XamlUserType typeCommonModelsDevice8 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "AutomationId_NameTextBox", "String");
                    member.Getter = get_107_Device_AutomationId_NameTextBox;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.NickName":
                    XamlUserType typeCommonModelsDevice9 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "NickName", "String");
                    member.Getter = get_108_Device_NickName;
                    member.Setter = set_108_Device_NickName;
                    break;
                case "Common.Models.Device.AutomationId_ForNickName":
                    XamlUserType typeCommonModelsDevice10 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "AutomationId_ForNickName", "String");
                    member.Getter = get_109_Device_AutomationId_ForNickName;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.BubbleBrush":
                    XamlUserType typeCommonModelsDevice11 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "BubbleBrush", "Windows.UI.Xaml.Media.Brush");
                    member.Getter = get_110_Device_BubbleBrush;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.BubbleColor":
                    XamlUserType typeCommonModelsDevice12 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "BubbleColor", "Windows.UI.Color");
                    member.Getter = get_111_Device_BubbleColor;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.AccentBrush":
                    XamlUserType typeCommonModelsDevice13 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "AccentBrush", "Windows.UI.Xaml.Media.Brush");
                    member.Getter = get_112_Device_AccentBrush;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.TileBrush":
                    XamlUserType typeCommonModelsDevice14 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "TileBrush", "Windows.UI.Xaml.Media.Brush");
                    member.Getter = get_113_Device_TileBrush;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.TileColor":
                    XamlUserType typeCommonModelsDevice15 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "TileColor", "Windows.UI.Color");
                    member.Getter = get_114_Device_TileColor;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.ValueCardType":
                    XamlUserType typeCommonModelsDevice16 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "ValueCardType", "Common.Models.ValueCardType");
                    member.Getter = get_115_Device_ValueCardType;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.OverlayImage":
                    XamlUserType typeCommonModelsDevice17 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "OverlayImage", "Windows.UI.Xaml.Media.Imaging.BitmapImage");
                    member.Getter = get_116_Device_OverlayImage;
                    member.Setter = set_116_Device_OverlayImage;
                    break;
                case "Common.Models.Device.UseBubbleText":
                    XamlUserType typeCommonModelsDevice18 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "UseBubbleText", "String");
                    member.Getter = get_117_Device_UseBubbleText;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.UseBubbleSubText":
                    XamlUserType typeCommonModelsDevice19 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "UseBubbleSubText", "String");
                    member.Getter = get_118_Device_UseBubbleSubText;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.FindBubbleText":
                    XamlUserType typeCommonModelsDevice20 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "FindBubbleText", "String");
                    member.Getter = get_119_Device_FindBubbleText;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.FindBubbleSubText":
                    XamlUserType typeCommonModelsDevice21 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "FindBubbleSubText", "String");
                    member.Getter = get_120_Device_FindBubbleSubText;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.ConfigureBubbleText":
                    XamlUserType typeCommonModelsDevice22 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "ConfigureBubbleText", "String");
                    member.Getter = get_121_Device_ConfigureBubbleText;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.BatteryLevelImage":
                    XamlUserType typeCommonModelsDevice23 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "BatteryLevelImage", "Windows.UI.Xaml.Media.Imaging.BitmapImage");
                    member.Getter = get_122_Device_BatteryLevelImage;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.Device.IsMuted":
                    XamlUserType typeCommonModelsDevice24 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.Device")));
                    member = new XamlMember(this, "IsMuted", "Boolean");
                    member.Getter = get_123_Device_IsMuted;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.Rssi":
                    XamlUserType typeCommonModelsBaseDevice = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "Rssi", "Int32");
                    member.Getter = get_124_BaseDevice_Rssi;
                    member.Setter = set_124_BaseDevice_Rssi;
                    break;
                case "Common.Models.BaseDevice.RssiTimeSpan":
                    XamlUserType typeCommonModelsBaseDevice1 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "RssiTimeSpan", "TimeSpan");
                    member.Getter = get_125_BaseDevice_RssiTimeSpan;
                    member.Setter = set_125_BaseDevice_RssiTimeSpan;
                    break;
                case "Common.Models.BaseDevice.BluetoothAddress":
                    XamlUserType typeCommonModelsBaseDevice2 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "BluetoothAddress", "UInt64");
                    member.Getter = get_126_BaseDevice_BluetoothAddress;
                    member.Setter = set_126_BaseDevice_BluetoothAddress;
                    break;
                case "Common.Models.BaseDevice.AutomationId":
                    XamlUserType typeCommonModelsBaseDevice3 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "AutomationId", "String");
                    member.Getter = get_127_BaseDevice_AutomationId;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.Name":
                    XamlUserType typeCommonModelsBaseDevice4 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "Name", "String");
                    member.Getter = get_128_BaseDevice_Name;
                    member.Setter = set_128_BaseDevice_Name;
                    break;
                case "Common.Models.BaseDevice.AutomationId_ForDeviceName":
                    XamlUserType typeCommonModelsBaseDevice5 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "AutomationId_ForDeviceName", "String");
                    member.Getter = get_129_BaseDevice_AutomationId_ForDeviceName;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.DeviceState":
                    XamlUserType typeCommonModelsBaseDevice6 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "DeviceState", "BtConnectionManager.BluetoothDeviceState");
                    member.Getter = get_130_BaseDevice_DeviceState;
                    member.Setter = set_130_BaseDevice_DeviceState;
                    break;
                case "Common.Models.BaseDevice.AutomationId_ForLastSeenInfoName":
                    XamlUserType typeCommonModelsBaseDevice7 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "AutomationId_ForLastSeenInfoName", "String");
                    member.Getter = get_131_BaseDevice_AutomationId_ForLastSeenInfoName;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.ConnectionStatus":
                    XamlUserType typeCommonModelsBaseDevice8 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "ConnectionStatus", "String");
                    member.Getter = get_132_BaseDevice_ConnectionStatus;
                    member.Setter = set_132_BaseDevice_ConnectionStatus;
                    break;
                case "Common.Models.BaseDevice.IsConnected":
                    XamlUserType typeCommonModelsBaseDevice9 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "IsConnected", "Boolean");
                    member.Getter = get_133_BaseDevice_IsConnected;
                    member.Setter = set_133_BaseDevice_IsConnected;
                    break;
                case "Common.Models.BaseDevice.ConnectionState":
                    XamlUserType typeCommonModelsBaseDevice10 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "ConnectionState", "Common.Models.ConnectionState");
                    member.Getter = get_134_BaseDevice_ConnectionState;
                    member.Setter = set_134_BaseDevice_ConnectionState;
                    break;
                case "Common.Models.BaseDevice.IsPinned":
                    XamlUserType typeCommonModelsBaseDevice11 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "IsPinned", "Boolean");
                    member.Getter = get_135_BaseDevice_IsPinned;
                    member.Setter = set_135_BaseDevice_IsPinned;
                    break;
                case "Common.Models.BaseDevice.ConnectOptionVisibility":
                    XamlUserType typeCommonModelsBaseDevice12 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "ConnectOptionVisibility", "Windows.UI.Xaml.Visibility");
                    member.Getter = get_136_BaseDevice_ConnectOptionVisibility;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.DisconnectOptionVisibility":
                    XamlUserType typeCommonModelsBaseDevice13 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "DisconnectOptionVisibility", "Windows.UI.Xaml.Visibility");
                    member.Getter = get_137_BaseDevice_DisconnectOptionVisibility;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.RenameOptionVisibility":
                    XamlUserType typeCommonModelsBaseDevice14 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "RenameOptionVisibility", "Windows.UI.Xaml.Visibility");
                    member.Getter = get_138_BaseDevice_RenameOptionVisibility;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.RemoveOptionVisibility":
                    XamlUserType typeCommonModelsBaseDevice15 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "RemoveOptionVisibility", "Windows.UI.Xaml.Visibility");
                    member.Getter = get_139_BaseDevice_RemoveOptionVisibility;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.DeviceClass":
                    XamlUserType typeCommonModelsBaseDevice16 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "DeviceClass", "Common.Models.ClassOfDevice");
                    member.Getter = get_140_BaseDevice_DeviceClass;
                    member.Setter = set_140_BaseDevice_DeviceClass;
                    break;
                case "Common.Models.BaseDevice.AccessoryId":
                    XamlUserType typeCommonModelsBaseDevice17 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "AccessoryId", "Common.AccessoryId");
                    member.Getter = get_141_BaseDevice_AccessoryId;
                    member.SetIsReadOnly();
                    break;
                case "Common.Models.BaseDevice.IsBusy":
                    XamlUserType typeCommonModelsBaseDevice18 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "IsBusy", "Boolean");
                    member.Getter = get_142_BaseDevice_IsBusy;
                    member.Setter = set_142_BaseDevice_IsBusy;
                    break;
                case "Common.Models.BaseDevice.UnpairAction":
                    XamlUserType typeCommonModelsBaseDevice19 = ((XamlUserType)(this.GetXamlTypeByName("Common.Models.BaseDevice")));
                    member = new XamlMember(this, "UnpairAction", "Common.Utils.BluetoothLeUnpairAction");
                    member.Getter = get_143_BaseDevice_UnpairAction;
                    member.Setter = set_143_BaseDevice_UnpairAction;
                    break;
                case "DeviceHub.App.Pages.MainPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesMainPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MainPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_144_MainPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.MainPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesMainPage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MainPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_145_MainPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.MainPage.IsBluetoothOn":
                    XamlUserType typeDeviceHubAppPagesMainPage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.MainPage")));
                    member = new XamlMember(this, "IsBluetoothOn", "Boolean");
                    member.Getter = get_146_MainPage_IsBluetoothOn;
                    member.Setter = set_146_MainPage_IsBluetoothOn;
                    break;
                case "DeviceHub.App.Pages.RenamePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesRenamePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.RenamePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_147_RenamePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.RenamePage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppPagesRenamePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.RenamePage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_148_RenamePage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.Pages.UsbDockPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppPagesUsbDockPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.Pages.UsbDockPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_149_UsbDockPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage.WifiData":
                    XamlUserType typeDeviceHubAppTreasureTagPagesAddQuietZonePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.AddQuietZonePage")));
                    member = new XamlMember(this, "WifiData", "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.QuietZone.WifiProfileData>");
                    member.Getter = get_150_AddQuietZonePage_WifiData;
                    member.SetIsReadOnly();
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.IsActive":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "IsActive", "Boolean");
                    member.Getter = get_151_WifiProfileData_IsActive;
                    member.SetIsReadOnly();
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.IsEnabled":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData1 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "IsEnabled", "Boolean");
                    member.Getter = get_152_WifiProfileData_IsEnabled;
                    member.Setter = set_152_WifiProfileData_IsEnabled;
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.SignalStrength":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData2 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "SignalStrength", "Int32");
                    member.Getter = get_153_WifiProfileData_SignalStrength;
                    member.SetIsReadOnly();
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.CheckBoxColor":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData3 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "CheckBoxColor", "String");
                    member.Getter = get_154_WifiProfileData_CheckBoxColor;
                    member.SetIsReadOnly();
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.Name":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData4 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "Name", "String");
                    member.Getter = get_155_WifiProfileData_Name;
                    member.Setter = set_155_WifiProfileData_Name;
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.Ssid":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData5 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "Ssid", "String");
                    member.Getter = get_156_WifiProfileData_Ssid;
                    member.Setter = set_156_WifiProfileData_Ssid;
                    break;
                case "Common.TreasureTag.QuietZone.WifiProfileData.IsSelected":
                    XamlUserType typeCommonTreasureTagQuietZoneWifiProfileData6 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.QuietZone.WifiProfileData")));
                    member = new XamlMember(this, "IsSelected", "Boolean");
                    member.Getter = get_157_WifiProfileData_IsSelected;
                    member.Setter = set_157_WifiProfileData_IsSelected;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage.KnownWifiSsids":
                    XamlUserType typeDeviceHubAppTreasureTagPagesAddQuietZonePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.AddQuietZonePage")));
                    member = new XamlMember(this, "KnownWifiSsids", "System.Collections.Generic.List`1<String>");
                    member.Getter = get_158_AddQuietZonePage_KnownWifiSsids;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage.UnSavedWifiProfileSsids":
                    XamlUserType typeDeviceHubAppTreasureTagPagesAddQuietZonePage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.AddQuietZonePage")));
                    member = new XamlMember(this, "UnSavedWifiProfileSsids", "System.Collections.Generic.List`1<String>");
                    member.Getter = get_159_AddQuietZonePage_UnSavedWifiProfileSsids;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesAddQuietZonePage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.AddQuietZonePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_160_AddQuietZonePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.AddQuietZonePage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesAddQuietZonePage4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.AddQuietZonePage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_161_AddQuietZonePage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.ResetHelpPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesResetHelpPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.ResetHelpPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_162_ResetHelpPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.PairingErrorPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesPairingErrorPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.PairingErrorPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_163_PairingErrorPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.QuietZonePage.WifiData":
                    XamlUserType typeDeviceHubAppTreasureTagPagesQuietZonePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.QuietZonePage")));
                    member = new XamlMember(this, "WifiData", "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.QuietZone.WifiProfileData>");
                    member.Getter = get_164_QuietZonePage_WifiData;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.QuietZonePage.TreasureTagDevice":
                    XamlUserType typeDeviceHubAppTreasureTagPagesQuietZonePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.QuietZonePage")));
                    member = new XamlMember(this, "TreasureTagDevice", "Common.TreasureTag.TreasureTagDevice");
                    member.Getter = get_165_QuietZonePage_TreasureTagDevice;
                    member.Setter = set_165_QuietZonePage_TreasureTagDevice;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.QuietZonePage.IsQuietZoneActive":
                    XamlUserType typeDeviceHubAppTreasureTagPagesQuietZonePage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.QuietZonePage")));
                    member = new XamlMember(this, "IsQuietZoneActive", "Boolean");
                    member.Getter = get_166_QuietZonePage_IsQuietZoneActive;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.QuietZonePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesQuietZonePage3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.QuietZonePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_167_QuietZonePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.QuietZonePage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesQuietZonePage4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.QuietZonePage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_168_QuietZonePage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl.IconData":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsFtuReminderSelectionControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl")));
                    member = new XamlMember(this, "IconData", "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.TagIconData>");
                    member.Getter = get_169_FtuReminderSelectionControl_IconData;
                    member.SetIsReadOnly();
                    break;
                case "Common.TreasureTag.TagIconData.Index":
                    XamlUserType typeCommonTreasureTagTagIconData = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "Index", "Int32");
                    member.Getter = get_170_TagIconData_Index;
                    member.Setter = set_170_TagIconData_Index;
                    break;
                case "Common.TreasureTag.TagIconData.ImagePath":
                    XamlUserType typeCommonTreasureTagTagIconData1 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "ImagePath", "String");
                    member.Getter = get_171_TagIconData_ImagePath;
                    member.Setter = set_171_TagIconData_ImagePath;
                    break;
                case "Common.TreasureTag.TagIconData.DarkImagePath":
                    XamlUserType typeCommonTreasureTagTagIconData2 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "DarkImagePath", "String");
                    member.Getter = get_172_TagIconData_DarkImagePath;
                    member.Setter = set_172_TagIconData_DarkImagePath;
                    break;
                case "Common.TreasureTag.TagIconData.IsSelected":
                    XamlUserType typeCommonTreasureTagTagIconData3 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "IsSelected", "Boolean");
                    member.Getter = get_173_TagIconData_IsSelected;
                    member.Setter = set_173_TagIconData_IsSelected;
                    break;
                case "Common.TreasureTag.TagIconData.BackgroundColor":
                    XamlUserType typeCommonTreasureTagTagIconData4 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "BackgroundColor", "Windows.UI.Xaml.Media.SolidColorBrush");
                    member.Getter = get_174_TagIconData_BackgroundColor;
                    member.Setter = set_174_TagIconData_BackgroundColor;
                    break;
                case "Common.TreasureTag.TagIconData.Opacity":
                    XamlUserType typeCommonTreasureTagTagIconData5 = ((XamlUserType)(this.GetXamlTypeByName("Common.TreasureTag.TagIconData")));
                    member = new XamlMember(this, "Opacity", "Double");
                    member.Getter = get_175_TagIconData_Opacity;
                    member.Setter = set_175_TagIconData_Opacity;
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl.DeviceAddress":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsFtuReminderSelectionControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.FtuReminderSelectionControl")));
                    member = new XamlMember(this, "DeviceAddress", "UInt64");
                    member.SetIsDependencyProperty();
                    member.Getter = get_176_FtuReminderSelectionControl_DeviceAddress;
                    member.Setter = set_176_FtuReminderSelectionControl_DeviceAddress;
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl._deviceId":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsFtuProximityAnimationControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.FtuProximityAnimationControl")));
                    member = new XamlMember(this, "_deviceId", "Common.AccessoryId");
                    member.Getter = get_177_FtuProximityAnimationControl__deviceId;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl._deviceId":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsFtuButtonAnimationControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.FtuButtonAnimationControl")));
                    member = new XamlMember(this, "_deviceId", "Common.AccessoryId");
                    member.Getter = get_178_FtuButtonAnimationControl__deviceId;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTreasureTagFtuPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_179_TreasureTagFtuPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTreasureTagFtuPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TreasureTagFtuPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_180_TreasureTagFtuPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.DialogBackground":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "DialogBackground", "Windows.UI.Xaml.Media.Brush");
                    member.SetIsDependencyProperty();
                    member.Getter = get_181_ConsentMissingControl_DialogBackground;
                    member.Setter = set_181_ConsentMissingControl_DialogBackground;
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.SettingsUri":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "SettingsUri", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_182_ConsentMissingControl_SettingsUri;
                    member.Setter = set_182_ConsentMissingControl_SettingsUri;
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.ButtonText":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "ButtonText", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_183_ConsentMissingControl_ButtonText;
                    member.Setter = set_183_ConsentMissingControl_ButtonText;
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.Text":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "Text", "String");
                    member.SetIsDependencyProperty();
                    member.Getter = get_184_ConsentMissingControl_Text;
                    member.Setter = set_184_ConsentMissingControl_Text;
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.ControlMargin":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "ControlMargin", "Windows.UI.Xaml.Thickness");
                    member.SetIsDependencyProperty();
                    member.Getter = get_185_ConsentMissingControl_ControlMargin;
                    member.Setter = set_185_ConsentMissingControl_ControlMargin;
                    break;
                case "DeviceHub.App.UserControls.ConsentMissingControl.ControlHeight":
                    XamlUserType typeDeviceHubAppUserControlsConsentMissingControl5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ConsentMissingControl")));
                    member = new XamlMember(this, "ControlHeight", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_186_ConsentMissingControl_ControlHeight;
                    member.Setter = set_186_ConsentMissingControl_ControlHeight;
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.TagSettingsBar.TreasureTagDevice":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsTagSettingsBar = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.TagSettingsBar")));
                    member = new XamlMember(this, "TreasureTagDevice", "Common.TreasureTag.TreasureTagDevice");
                    member.SetIsDependencyProperty();
                    member.Getter = get_187_TagSettingsBar_TreasureTagDevice;
                    member.Setter = set_187_TagSettingsBar_TreasureTagDevice;
                    break;
                case "DeviceHub.App.UserControls.PlayControl.IsEnabled":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "IsEnabled", "Boolean");
                    member.SetIsDependencyProperty();
                    member.Getter = get_188_PlayControl_IsEnabled;
                    member.Setter = set_188_PlayControl_IsEnabled;
                    break;
                case "DeviceHub.App.UserControls.PlayControl.PlayingStartedAction":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "PlayingStartedAction", "System.Action");
                    member.Getter = get_189_PlayControl_PlayingStartedAction;
                    member.Setter = set_189_PlayControl_PlayingStartedAction;
                    break;
                case "DeviceHub.App.UserControls.PlayControl.PlayingCompletedAction":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "PlayingCompletedAction", "System.Action");
                    member.Getter = get_190_PlayControl_PlayingCompletedAction;
                    member.Setter = set_190_PlayControl_PlayingCompletedAction;
                    break;
                case "DeviceHub.App.UserControls.PlayControl.BackgroundColor":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "BackgroundColor", "String");
                    member.Getter = get_191_PlayControl_BackgroundColor;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.PlayControl.CommandText":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "CommandText", "String");
                    member.Getter = get_192_PlayControl_CommandText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.PlayControl.AccessoryId":
                    XamlUserType typeDeviceHubAppUserControlsPlayControl5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.PlayControl")));
                    member = new XamlMember(this, "AccessoryId", "Common.AccessoryId");
                    member.Getter = get_193_PlayControl_AccessoryId;
                    member.Setter = set_193_PlayControl_AccessoryId;
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.TagMainBar.Settings":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsTagMainBar = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.TagMainBar")));
                    member = new XamlMember(this, "Settings", "Common.TreasureTag.IDeviceSettings");
                    member.Getter = get_194_TagMainBar_Settings;
                    member.Setter = set_194_TagMainBar_Settings;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TreasureTagPage.ViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTreasureTagPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TreasureTagPage")));
                    member = new XamlMember(this, "ViewModel", "DeviceHub.App.TreasureTag.ViewModels.TreasureTagPageViewModel");
                    member.Getter = get_195_TreasureTagPage_ViewModel;
                    member.Setter = set_195_TreasureTagPage_ViewModel;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TreasureTagPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTreasureTagPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TreasureTagPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_196_TreasureTagPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage.TreasureTagDevice":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTTFirmwareUpdatePage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage")));
                    member = new XamlMember(this, "TreasureTagDevice", "Common.TreasureTag.TreasureTagDevice");
                    member.Getter = get_197_TTFirmwareUpdatePage_TreasureTagDevice;
                    member.Setter = set_197_TTFirmwareUpdatePage_TreasureTagDevice;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTTFirmwareUpdatePage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_198_TTFirmwareUpdatePage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesTTFirmwareUpdatePage2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.TTFirmwareUpdatePage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_199_TTFirmwareUpdatePage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl.SelectedType":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardSelectorControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl")));
                    member = new XamlMember(this, "SelectedType", "Common.Models.ValueCardType");
                    member.Getter = get_200_ValueCardSelectorControl_SelectedType;
                    member.Setter = set_200_ValueCardSelectorControl_SelectedType;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl.ResultType":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardSelectorControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl")));
                    member = new XamlMember(this, "ResultType", "Common.Models.ValueCardType");
                    member.Getter = get_201_ValueCardSelectorControl_ResultType;
                    member.Setter = set_201_ValueCardSelectorControl_ResultType;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl.SupportedValueCards":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardSelectorControl2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl")));
                    member = new XamlMember(this, "SupportedValueCards", "System.Collections.Generic.IList`1<Common.Models.ValueCardType>");
                    member.Getter = get_202_ValueCardSelectorControl_SupportedValueCards;
                    member.Setter = set_202_ValueCardSelectorControl_SupportedValueCards;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl.ValueCards":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardSelectorControl3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardSelectorControl")));
                    member = new XamlMember(this, "ValueCards", "System.Collections.ObjectModel.ObservableCollection`1<DeviceHub.App.UserControls.ValueCards.ValueCardModel>");
                    member.Getter = get_203_ValueCardSelectorControl_ValueCards;
                    member.Setter = set_203_ValueCardSelectorControl_ValueCards;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardModel.CardType":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardModel = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardModel")));
                    member = new XamlMember(this, "CardType", "Common.Models.ValueCardType");
                    member.Getter = get_204_ValueCardModel_CardType;
                    member.Setter = set_204_ValueCardModel_CardType;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardModel.IsSelected":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardModel1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardModel")));
                    member = new XamlMember(this, "IsSelected", "Boolean");
                    member.Getter = get_205_ValueCardModel_IsSelected;
                    member.Setter = set_205_ValueCardModel_IsSelected;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardModel.SelectedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardModel2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardModel")));
                    member = new XamlMember(this, "SelectedAction", "System.Action");
                    member.Getter = get_206_ValueCardModel_SelectedAction;
                    member.Setter = set_206_ValueCardModel_SelectedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCardModel.Mode":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCardModel3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCardModel")));
                    member = new XamlMember(this, "Mode", "DeviceHub.App.UserControls.ValueCards.CardMode");
                    member.Getter = get_207_ValueCardModel_Mode;
                    member.Setter = set_207_ValueCardModel_Mode;
                    break;
                case "DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppTreasureTagPagesValueCardSelectorPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_208_ValueCardSelectorPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppTreasureTagPagesValueCardSelectorPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.Pages.ValueCardSelectorPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_209_ValueCardSelectorPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl.IconData":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsConfigureReminderSelectionControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl")));
                    member = new XamlMember(this, "IconData", "System.Collections.ObjectModel.ObservableCollection`1<Common.TreasureTag.TagIconData>");
                    member.Getter = get_210_ConfigureReminderSelectionControl_IconData;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl.TagDevice":
                    XamlUserType typeDeviceHubAppTreasureTagUserControlsConfigureReminderSelectionControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.TreasureTag.UserControls.ConfigureReminderSelectionControl")));
                    member = new XamlMember(this, "TagDevice", "Common.TreasureTag.TreasureTagDevice");
                    member.Getter = get_211_ConfigureReminderSelectionControl_TagDevice;
                    member.Setter = set_211_ConfigureReminderSelectionControl_TagDevice;
                    break;
                case "DeviceHub.App.UserControls.AccessoryNameControl.BluetoothAddress":
                    XamlUserType typeDeviceHubAppUserControlsAccessoryNameControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.AccessoryNameControl")));
                    member = new XamlMember(this, "BluetoothAddress", "UInt64");
                    member.SetIsDependencyProperty();
                    member.Getter = get_212_AccessoryNameControl_BluetoothAddress;
                    member.Setter = set_212_AccessoryNameControl_BluetoothAddress;
                    break;
                case "DeviceHub.App.UserControls.CircularProgressBar.Radius":
                    XamlUserType typeDeviceHubAppUserControlsCircularProgressBar = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.CircularProgressBar")));
                    member = new XamlMember(this, "Radius", "Int32");
                    member.SetIsDependencyProperty();
                    member.Getter = get_213_CircularProgressBar_Radius;
                    member.Setter = set_213_CircularProgressBar_Radius;
                    break;
                case "DeviceHub.App.UserControls.CircularProgressBar.SegmentColor":
                    XamlUserType typeDeviceHubAppUserControlsCircularProgressBar1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.CircularProgressBar")));
                    member = new XamlMember(this, "SegmentColor", "Windows.UI.Xaml.Media.Brush");
                    member.SetIsDependencyProperty();
                    member.Getter = get_214_CircularProgressBar_SegmentColor;
                    member.Setter = set_214_CircularProgressBar_SegmentColor;
                    break;
                case "DeviceHub.App.UserControls.CircularProgressBar.StrokeThickness":
                    XamlUserType typeDeviceHubAppUserControlsCircularProgressBar2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.CircularProgressBar")));
                    member = new XamlMember(this, "StrokeThickness", "Int32");
                    member.SetIsDependencyProperty();
                    member.Getter = get_215_CircularProgressBar_StrokeThickness;
                    member.Setter = set_215_CircularProgressBar_StrokeThickness;
                    break;
                case "DeviceHub.App.UserControls.CircularProgressBar.Percentage":
                    XamlUserType typeDeviceHubAppUserControlsCircularProgressBar3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.CircularProgressBar")));
                    member = new XamlMember(this, "Percentage", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_216_CircularProgressBar_Percentage;
                    member.Setter = set_216_CircularProgressBar_Percentage;
                    break;
                case "DeviceHub.App.UserControls.CircularProgressBar.Angle":
                    XamlUserType typeDeviceHubAppUserControlsCircularProgressBar4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.CircularProgressBar")));
                    member = new XamlMember(this, "Angle", "Double");
                    member.SetIsDependencyProperty();
                    member.Getter = get_217_CircularProgressBar_Angle;
                    member.Setter = set_217_CircularProgressBar_Angle;
                    break;
                case "DeviceHub.App.UserControls.LastSeenControl.LastSeenInformation":
                    XamlUserType typeDeviceHubAppUserControlsLastSeenControl = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.LastSeenControl")));
                    member = new XamlMember(this, "LastSeenInformation", "Common.Models.LastSeenInformation");
                    member.SetIsDependencyProperty();
                    member.Getter = get_218_LastSeenControl_LastSeenInformation;
                    member.Setter = set_218_LastSeenControl_LastSeenInformation;
                    break;
                case "DeviceHub.App.UserControls.LastSeenControl.AccessoryName":
                    XamlUserType typeDeviceHubAppUserControlsLastSeenControl1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.LastSeenControl")));
                    member = new XamlMember(this, "AccessoryName", "String");
                    member.Getter = get_219_LastSeenControl_AccessoryName;
                    member.Setter = set_219_LastSeenControl_AccessoryName;
                    break;
                case "DeviceHub.App.UserControls.LastSeenControl.NearText":
                    XamlUserType typeDeviceHubAppUserControlsLastSeenControl2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.LastSeenControl")));
                    member = new XamlMember(this, "NearText", "String");
                    member.Getter = get_220_LastSeenControl_NearText;
                    member.Setter = set_220_LastSeenControl_NearText;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Find.FindButtonClickedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsFind = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Find")));
                    member = new XamlMember(this, "FindButtonClickedAction", "System.Action");
                    member.Getter = get_221_Find_FindButtonClickedAction;
                    member.Setter = set_221_Find_FindButtonClickedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Find.CompletedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsFind1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Find")));
                    member = new XamlMember(this, "CompletedAction", "System.Action");
                    member.Getter = get_222_Find_CompletedAction;
                    member.Setter = set_222_Find_CompletedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Find.ButtonIcon":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsFind2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Find")));
                    member = new XamlMember(this, "ButtonIcon", "String");
                    member.Getter = get_223_Find_ButtonIcon;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Find.CommandText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsFind3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Find")));
                    member = new XamlMember(this, "CommandText", "String");
                    member.Getter = get_224_Find_CommandText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Find.HeaderText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsFind4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Find")));
                    member = new XamlMember(this, "HeaderText", "String");
                    member.Getter = get_225_Find_HeaderText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.Ifttt.FindButtonClickedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsIfttt = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.Ifttt")));
                    member = new XamlMember(this, "FindButtonClickedAction", "System.Action");
                    member.Getter = get_226_Ifttt_FindButtonClickedAction;
                    member.Setter = set_226_Ifttt_FindButtonClickedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.StayInTouchMain.Mode":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsStayInTouchMain = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.StayInTouchMain")));
                    member = new XamlMember(this, "Mode", "DeviceHub.App.UserControls.ValueCards.CardMode");
                    member.SetIsDependencyProperty();
                    member.Getter = get_227_StayInTouchMain_Mode;
                    member.Setter = set_227_StayInTouchMain_Mode;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.StayInTouchMain.RightButtonText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsStayInTouchMain1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.StayInTouchMain")));
                    member = new XamlMember(this, "RightButtonText", "String");
                    member.Getter = get_228_StayInTouchMain_RightButtonText;
                    member.Setter = set_228_StayInTouchMain_RightButtonText;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.ActionButtonProperty":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "ActionButtonProperty", "System.Action");
                    member.Getter = get_229_ValueCard_ActionButtonProperty;
                    member.Setter = set_229_ValueCard_ActionButtonProperty;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.Completed":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "Completed", "System.Action");
                    member.SetIsDependencyProperty();
                    member.Getter = get_230_ValueCard_Completed;
                    member.Setter = set_230_ValueCard_Completed;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.ButtonVisibility":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard2 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "ButtonVisibility", "Windows.UI.Xaml.Visibility");
                    member.SetIsDependencyProperty();
                    member.Getter = get_231_ValueCard_ButtonVisibility;
                    member.Setter = set_231_ValueCard_ButtonVisibility;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.ActionButtonClickedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard3 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "ActionButtonClickedAction", "System.Action");
                    member.Getter = get_232_ValueCard_ActionButtonClickedAction;
                    member.Setter = set_232_ValueCard_ActionButtonClickedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.CompletedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard4 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "CompletedAction", "System.Action");
                    member.Getter = get_233_ValueCard_CompletedAction;
                    member.Setter = set_233_ValueCard_CompletedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.RightButtonClickedAction":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard5 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "RightButtonClickedAction", "System.Action");
                    member.Getter = get_234_ValueCard_RightButtonClickedAction;
                    member.Setter = set_234_ValueCard_RightButtonClickedAction;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.ValueCardTypeProperty":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard6 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "ValueCardTypeProperty", "Common.Models.ValueCardType");
                    member.SetIsDependencyProperty();
                    member.Getter = get_235_ValueCard_ValueCardTypeProperty;
                    member.Setter = set_235_ValueCard_ValueCardTypeProperty;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.Mode":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard7 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "Mode", "DeviceHub.App.UserControls.ValueCards.CardMode");
                    member.SetIsDependencyProperty();
                    member.Getter = get_236_ValueCard_Mode;
                    member.Setter = set_236_ValueCard_Mode;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.CardType":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard8 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "CardType", "Common.Models.ValueCardType");
                    member.Getter = get_237_ValueCard_CardType;
                    member.Setter = set_237_ValueCard_CardType;
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.IsUseMode":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard9 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "IsUseMode", "Boolean");
                    member.Getter = get_238_ValueCard_IsUseMode;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.IsSelectMode":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard10 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "IsSelectMode", "Boolean");
                    member.Getter = get_239_ValueCard_IsSelectMode;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.HeaderText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard11 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "HeaderText", "String");
                    member.Getter = get_240_ValueCard_HeaderText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.BackgroundImage":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard12 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "BackgroundImage", "Windows.UI.Xaml.Media.ImageSource");
                    member.Getter = get_241_ValueCard_BackgroundImage;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.UserControls.ValueCards.ValueCard.RightButtonText":
                    XamlUserType typeDeviceHubAppUserControlsValueCardsValueCard13 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.UserControls.ValueCards.ValueCard")));
                    member = new XamlMember(this, "RightButtonText", "String");
                    member.Getter = get_242_ValueCard_RightButtonText;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.ChargerPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesChargerPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.ChargerPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_243_ChargerPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.ChargerPage.ViewModel":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesChargerPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.ChargerPage")));
                    member = new XamlMember(this, "ViewModel", "DeviceHub.App.WirelessCharger.ViewModels.ChargerPageViewModel");
                    member.Getter = get_244_ChargerPage_ViewModel;
                    member.Setter = set_244_ChargerPage_ViewModel;
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.FtuPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesFtuPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.FtuPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_245_FtuPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.FtuPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesFtuPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.FtuPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_246_FtuPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.PairingErrorPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesPairingErrorPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.PairingErrorPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_247_PairingErrorPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.ResetHelpPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesResetHelpPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.ResetHelpPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_248_ResetHelpPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage.NavigationHelper":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesValueCardSelectorPage = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage")));
                    member = new XamlMember(this, "NavigationHelper", "DeviceHub.App.Common.NavigationHelper");
                    member.Getter = get_249_ValueCardSelectorPage_NavigationHelper;
                    member.SetIsReadOnly();
                    break;
                case "DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage.DefaultViewModel":
                    XamlUserType typeDeviceHubAppWirelessChargerPagesValueCardSelectorPage1 = ((XamlUserType)(this.GetXamlTypeByName("DeviceHub.App.WirelessCharger.Pages.ValueCardSelectorPage")));
                    member = new XamlMember(this, "DefaultViewModel", "DeviceHub.App.Common.ObservableDictionary");
                    member.Getter = get_250_ValueCardSelectorPage_DefaultViewModel;
                    member.SetIsReadOnly();
                    break;
            }
            return member;
        }
    }
}
