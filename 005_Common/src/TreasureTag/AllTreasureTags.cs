/*
 * Loads the paired devices found in the configured device folder and keeps only those whose
 * accessory id is TreasureTag, TreasureTagMini or Valora. Init must run before
 * AllTreasureTagAddresses is read, because that list is rebuilt from AllTreasureTagDevices on each
 * get.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Models;
using Common.Utils;

namespace Common.TreasureTag
{
    public class AllTreasureTags
    {
        public IList<Device> AllTreasureTagDevices { get; set; }
        public List<ulong> AllTreasureTagAddresses
        {
            get { return this.AllTreasureTagDevices.Select(device => device.BluetoothAddress).ToList(); }
        }

        public void Init()
        {
            DhConfig config = new DhConfig();
            var serviceConfigurations = ServiceConfiguration.Parse(config.GetServiceConfiguration());
            IList<Device> allPairedDevice = DeviceParser.Scan(serviceConfigurations.DeviceFolder, null);
           var devicesList = new List<Device>();

            // A null scan result leaves the device list empty rather than null.
            if (allPairedDevice != null)
            {
                devicesList.AddRange(allPairedDevice.Where(pairedDevice => pairedDevice.AccessoryId == AccessoryId.TreasureTag || pairedDevice.AccessoryId == AccessoryId.TreasureTagMini || pairedDevice.AccessoryId == AccessoryId.Valora));
            }
            AllTreasureTagDevices = devicesList;
        }
    }
}
