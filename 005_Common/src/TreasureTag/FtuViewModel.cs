/*
 * Drives the first-time setup screens for a tag by mapping each setup state to a localized
 * subtitle or to the IsUserExit flag. It also keeps a grid of selectable icons, one per
 * TagIconType name, with the first entry preselected. TagSelected marks only the chosen icon and
 * stores the choice in the device's settings. A TreasureTagMini exits at VideoStep2 instead of
 * VideoStep3.
 */
using System;
using System.Text;
using Common.Models;
using Device = Common.Models.Device;
using Common.Utils;

namespace Common.TreasureTag
{
    using System.Collections.ObjectModel;
    
    public class FtuViewModel : Common.Models.FtuViewModel
    {
        /// <summary>
        /// Loaded on the first TagSelected call and reused afterwards.
        /// </summary>
        private IDeviceSettings _settings;

        public FtuViewModel(Device device) 
            : base(device)
        {
            IconData = new ObservableCollection<TagIconData>();
            PopulateTagIconGrid();
            // Runs after the grid is filled, so a subtitle is set for the current State at
            // construction.
            OnStateChanged();
        }

        protected override void OnStateChanged()
        {
            switch (State)
            {
                case SUWState.ChangeDisplayName:
                    Subtitle = LocalizationManager.GetString("NLDevicehubGiveanameText");
                    break;

                case SUWState.SelectIcon:
                    Subtitle = LocalizationManager.GetString("NLDevicehubSelectIconText");
                    break;

                case SUWState.VideoStep1:
                    if (Device.AccessoryId == AccessoryId.TreasureTagMini)
                    {
                        Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagminiFTUguideText");
                    }
                    else
                    {
                        Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagFTU1Text");
                    }
                    break;

                case SUWState.VideoStep2:
                    // For a TreasureTagMini the guide ends here, so the exit flag is set instead
                    // of showing a second video subtitle.
                    if (Device.AccessoryId == AccessoryId.TreasureTagMini)
                    {
                        IsUserExit = true;
                    }
                    else
                    {
                        Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagFTU2Text");
                    }
                    break;

                case SUWState.VideoStep3:
                    IsUserExit = true;
                    break;

                default:
                    break;
            }
        }

        private void PopulateTagIconGrid()
        {
            this.IconData.Clear();

            // The icon count equals the number of TagIconType names, e.g. four names give indices
            // 0 to 3, with index 0 preselected.
            int numTags = Enum.GetNames(typeof(TagIconType)).Length;
            for (int i = 0; i < numTags; i++)
            {
                var newTagIcon = new TagIconData
                {
                    Index = i,
                    IsSelected = i == 0
                };
                IconData.Add(newTagIcon);
            }
        }

        public ObservableCollection<TagIconData> IconData { get; private set; }

        public void TagSelected(TagIconData tagIcon)
        {
            foreach (var icon in IconData)
            {
                icon.IsSelected = (icon == tagIcon);
            }

            if (_settings == null)
            {
                _settings = SettingsFactory.ForDevice(Device.BluetoothAddress);
            }

            // The cast maps Index to the TagIconType member whose numeric value equals it. This
            // lines up with the grid only while the enum's values run from 0 to n-1.
            _settings.TagIcon = (TagIconType)tagIcon.Index;
        }
    }
}
