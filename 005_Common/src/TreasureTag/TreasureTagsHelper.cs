/*
 * Gives one-call access to the known tag addresses and devices, building and initializing a fresh
 * AllTreasureTags for each call.
 */
using Common.Models;
using Common.Utils;
using Microsoft.Phone.AccessoryManager;
using System.Collections.Generic;

namespace Common.TreasureTag
{
    public static class TreasureTagsHelper
    {
        public static List<ulong> GetAllTreasureTagAddresses()
        {
            var allTreasureTags = new AllTreasureTags();
            allTreasureTags.Init();
            return allTreasureTags.AllTreasureTagAddresses;
        }

        public static List<Device> GetAllTreasureTagDevices()
        {
            var allTreasureTags = new AllTreasureTags();
            allTreasureTags.Init();
            // The devices are placed in a new list, so the caller can add or remove entries
            // without changing the collection held by AllTreasureTags.
            return new List<Device>(allTreasureTags.AllTreasureTagDevices);
        }
    }
}
