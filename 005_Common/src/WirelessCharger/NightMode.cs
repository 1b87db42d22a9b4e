/*
 * Keeps a charger's night-mode window and brightness. Set reports the window through the RPC
 * interface, stores it in the charger settings and then pushes the brightness that matches the
 * current time. The properties read straight from those settings.
 */
using System;
using System.Threading.Tasks;
using Common.Utils;
using DeviceHub.ServiceWrapper;

namespace Common.WirelessCharger
{
    public class NightMode
    {
        private readonly RPCInterface _rpc;
        private readonly IChargerSettings _settings;

        public NightMode(ulong btAddress, IChargerSettings settings, RPCInterface rpc)
        {
            _btAddress = btAddress;
            _settings = settings;
            _rpc = rpc;
        }
 
        public async Task<bool> Set(TimeSpan startTime, TimeSpan endTime, int brightness, Common.Gatt.Characteristic<int> brightnessCharacteristic)
        {
            // Success depends only on the RPC return code being 0, not on the brightness write.
            var result = _rpc.SetNightMode(_btAddress, startTime, endTime, true);
            _settings.NightModeStartTime = startTime;
            _settings.NightModeEndTime = endTime;
            _settings.NightModeBrightness = brightness;
            // This call must come after the settings are assigned, because SetDeviceBrightness
            // reads the new window and brightness from _settings.
            await ChargerUtils.SetDeviceBrightness(_settings, brightnessCharacteristic);
            return result == 0;
        }

        public TimeSpan StartTime { get { return _settings.NightModeStartTime; } }
        public TimeSpan EndTime { get { return _settings.NightModeEndTime; } }
        public int Brightness { get { return _settings.NightModeBrightness; } }

        private readonly ulong _btAddress;
    }
}
