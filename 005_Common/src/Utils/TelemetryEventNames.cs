/*
 * Central list of telemetry event name strings, so callers log events under consistent names. The
 * string value, not the field name, is what gets logged.
 */
namespace Common.Utils
{
    public static class TelemetryEventNames
    {
        /// <summary>
        /// App lifecycle and page navigation events. The launch and activation values are shortened
        /// to start with App.
        /// </summary>
        public static string ApplicationLaunched = "AppLaunched";
        public static string ApplicationActivated = "AppActivated";
        public static string PageNavigatedTo = "PageNavigatedTo";
        public static string PageNavigatedFrom = "PageNavigatedFrom";
        
        public static string AboutInformation = "AboutInformation";
        public static string InAppPairing = "InAppPairing";
        public static string InAppPairingHResult = "InAppPairingHResult";

        /// <summary>
        /// Background task values differ from their field names in one respect: the two plain task
        /// events end in Task.
        /// </summary>
        public static string BackgroundTaskPreInstall = "BackgroundTaskPreInstallTask";
        public static string BackgroundTaskPreInstallUpdateNeeded = "BackgroundTaskPreInstallUpdateNeeded";
        public static string BackgroundTaskUpdate = "BackgroundTaskUpdateTask";
        public static string BackgroundTaskUpdateUpdateNeeded = "BackgroundTaskUpdateUpdateNeeded";

        /// <summary>
        /// Results recorded for TreasureTag install and uninstall during an application update.
        /// </summary>
        public static string ApplicationUpdateTreasureTagInstalled = "ApplicationUpdateTreasureTagInstalled";
        public static string ApplicationUpdateTreasureTagNotInstalled = "ApplicationUpdateTreasureTagNotInstalled";
        public static string ApplicationUpdateTreasureTagUninstallFailed = "ApplicationUpdateTreasureTagUninstallFailed";
        public static string ApplicationUpdateTreasureTagUninstalledSuccesfully = "ApplicationUpdateTreasureTagUninstalledSuccesfully";

        /// <summary>
        /// One event per auto-launch option, covering both on connect and on low battery.
        /// </summary>
        public static string AutoLaunchOnConnectDoNothing = "AutoLaunchOnConnectDoNothing";
        public static string AutoLaunchOnConnectThirdPartyApp = "AutoLaunchOnConnectThirdPartyApp";
        public static string AutoLaunchOnConnectDeviceHub = "AutoLaunchOnConnectDeviceHub";
        public static string AutoLaunchOnConnectShowToast = "AutoLaunchOnConnectShowToast";
        public static string AutoLaunchOnBatteryLowDoNothing = "AutoLaunchOnBatteryLowDoNothing";
        public static string AutoLaunchOnBatteryLowShowToast = "AutoLaunchOnBatteryLowShowToast";
    }
}
