/*
 * Same setup flow as FtuViewModel, fixed to the shorter TreasureTagMini path: VideoStep1 shows the
 * mini guide and VideoStep2 sets IsUserExit. Its icon grid and TagSelected work as in
 * FtuViewModel, with one entry per TagIconType name and the choice written to the device's
 * settings. The constructor only builds the grid; it does not call OnStateChanged itself.
 */
using System;
using System.Text;
using Common.Models;
using Device = Common.Models.Device;
using Common.Utils;

namespace Common.TreasureTag
{
    using System.Collections.ObjectModel;
    
    public class FtuViewModelMini : Common.Models.FtuViewModel
    {
        private IDeviceSettings _settings;

        public FtuViewModelMini(Device device) 
            : base(device)
        {
            IconData = new ObservableCollection<TagIconData>();
            PopulateTagIconGrid();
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
                    Subtitle = LocalizationManager.GetString("NLDevicehubTreasuretagminiFTUguideText");
                    break;                

                case SUWState.VideoStep2:
                    // There is no VideoStep3 case here, so the mini flow ends at step two.
                    IsUserExit = true;
                    break;

                default:
                    break;
            }
        }

        private void PopulateTagIconGrid()
        {
            this.IconData.Clear();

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

        /// <summary>
        /// Clears every other icon's selection, then fetches settings once on first use and stores
        /// the index as a TagIconType.
        /// </summary>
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

            _settings.TagIcon = (TagIconType)tagIcon.Index;
        }
    }
}
