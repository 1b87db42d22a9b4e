/*
 * Removes one installed application through an RPC interface and records each outcome in
 * telemetry. The RPC channel is opened first. Only when that succeeds does the code look up the
 * product id, try to uninstall it and then close the channel.
 */
using DeviceHub.ServiceWrapper;
using Common.Utils;

namespace Common.Utils
{
    public static class ApplicationUpdateUtility
    {
        /// <summary>
        /// Returns true only when the application was found and UninstallApp returned 0; a missing
        /// application and any failure both return false.
        /// </summary>
        public static bool RemoveTreasureTagApplication(TelemetryEventSource telemetryClient)
        {
            bool uninstallSuccessful = false;
            RPCInterface rpcInterface = new RPCInterface();
            // A return value of 0 means the channel is open; any other value skips the lookup and
            // the close and is logged as an error.
            int rpcOpenRetVal = rpcInterface.Open(disposeItems: false);
            if (rpcOpenRetVal == 0)
            {
                string productId = rpcInterface.GetAppProductId("NokiaCorporation.NokiaTreasureTag");
                // A null or empty product id counts as not installed and is reported as info, not
                // as an error.
                if (!string.IsNullOrEmpty(productId))
                {
                    telemetryClient.WriteInfo(TelemetryEventNames.ApplicationUpdateTreasureTagInstalled);
                    var retval = rpcInterface.UninstallApp(productId);
                    Tracer.Trace("uninstall app ret=" + retval);
                    if (retval == 0)
                    {
                        ApplicationSettings settings = new ApplicationSettings();
                        // Recorded in application settings only after an uninstall that returned
                        // 0.
                        settings.IsTreasureTagApplicationAutoRemoved = true;
                        telemetryClient.WriteInfo(TelemetryEventNames.ApplicationUpdateTreasureTagUninstalledSuccesfully);
                        uninstallSuccessful = true;
                    }
                    else
                    {
                        telemetryClient.WriteError(TelemetryEventNames.ApplicationUpdateTreasureTagUninstallFailed, new { RpcOpenRetVal = rpcOpenRetVal, UiniInstallRetVal = retval });
                    }
                }
                else
                {
                    telemetryClient.WriteInfo(TelemetryEventNames.ApplicationUpdateTreasureTagNotInstalled);
                }
                // Runs whether or not the application was installed, because the channel was
                // opened successfully.
                int rpcCloseRetVal = rpcInterface.Close();
                Tracer.Trace("close rpc=" + rpcCloseRetVal);
            }
            else
            {
                Tracer.Trace("failed to open rpc, error=" + rpcOpenRetVal, TRACE_ZONE.ERROR);
                telemetryClient.WriteError(TelemetryEventNames.ApplicationUpdateTreasureTagUninstallFailed, new { RpcOpenRetVal = rpcOpenRetVal });
            }
            return uninstallSuccessful;
        }
    }
}
