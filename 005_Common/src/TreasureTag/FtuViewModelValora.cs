/*
 * Drives a first-time-use flow for a tag device. Each state change sets a localized subtitle, or
 * flags the user exit on Finish. An icon grid is built with one entry per TagIconType name, and
 * the first entry starts selected. When the user picks an icon, TagSelected moves the selection
 * flag to that entry and writes the matching enum value into the device's settings, which are
 * fetched on the first pick and then reused.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using Windows.UI;

using Common.Models;
using Common.Utils;

using DeviceHub.ServiceWrapper;

namespace Common.TreasureTag
{
    public class FtuViewModelValora : FtuViewModel
    {
        public FtuViewModelValora(Device device)
            : base(device)
        {
            // IconData must exist before PopulateTagIconGrid runs, because that method clears and
            // fills it.
            IconData = new ObservableCollection<TagIconData>();
            PopulateTagIconGrid();
        }

        /// <summary>
        /// States not listed leave Subtitle as it was; Finish changes no subtitle and only sets
        /// IsUserExit.
        /// </summary>
        protected override void OnStateChanged()
        {
            switch (State)
            {
                case FtuState.Start:
                    Subtitle = LocalizationManager.GetString("NLDevicehubGiveanameText");
                    break;
                case FtuState.ChooseIcon:
                    Subtitle = LocalizationManager.GetString("NLDevicehubSelectIconText");
                    break;
                case FtuState.TutorialSlideShowStepOne:
                    Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagFTU1Text");
                    break;
                case FtuState.TutorialSlideShowStepTwo:
                    Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagFTU2Text");
                    break;
                case FtuState.Finish:
                    IsUserExit = true;
                    break;
                default:
                    break;
            }
        }

        private void PopulateTagIconGrid()
        {
            // Clearing first means a repeated call rebuilds the grid instead of appending to it.
            IconData.Clear();
            //The icon type is an enum of the available icons, use that to determine number of icons
            int numIcons = Enum.GetNames(typeof(TagIconType)).Length;

            // Add icons to grid
            for (int i = 0; i < numIcons; ++i)
            {
                TagIconData icon = new TagIconData();
                icon.Index = i;
                // Index 0 starts selected, so with three enum names the grid holds indexes 0, 1
                // and 2, with only 0 selected.
                icon.IsSelected = (i == 0);
                IconData.Add(icon);
            }
        }

        private IDeviceSettings _settings = null;

        /// <summary>
        /// Collection of tag icons
        /// </summary>
        public ObservableCollection<TagIconData> IconData
        {
            get;
            private set;
        }
           
        /// <summary>
        /// User selected a tag icon, update the device settings
        /// </summary>
        /// <param name="tagIcon"></param>
        public void TagSelected(TagIconData tagIcon)
        {
            foreach (TagIconData icon in IconData)
            {                
                // The comparison is by reference, so an icon object not taken from IconData
                // deselects every entry, yet its Index is still written to the settings.
                icon.IsSelected = icon == tagIcon;                
            }

            if (_settings == null)
            {
                _settings = SettingsFactory.ForDevice(base.Device.BluetoothAddress);
            }

            //The index value is the same as the enum value
            _settings.TagIcon = (TagIconType)tagIcon.Index;            
        }
    }
}
