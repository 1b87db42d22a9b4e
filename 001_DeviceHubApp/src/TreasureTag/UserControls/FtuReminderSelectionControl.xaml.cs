/*
 * Lets the user pick a tag icon during first-time setup and saves it to the settings of the device
 * given by DeviceAddress. The grid is built in the constructor with the first icon preselected,
 * without reading any saved setting. Settings are fetched only once DeviceAddress is assigned.
 * After that, each selection writes the icon index to those settings; if no address has been set
 * yet, the selection is traced instead.
 */
using System;
using System.Collections.ObjectModel;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    public sealed partial class FtuReminderSelectionControl
    {
        public ObservableCollection<TagIconData> IconData { get; private set; }

        public FtuReminderSelectionControl()
        {
            IconData = new ObservableCollection<TagIconData>();
            InitializeComponent();

            // This runs before DeviceAddress can be set, so the initial selection is always the
            // first icon rather than a stored one.
            PopulateTagIconGrid();
            TagIconSelector.ItemsSource = IconData;
            Loaded += FtuReminderSelectionControl_Loaded;
        }

        public ulong DeviceAddress
        {
            get { return (ulong)GetValue(DeviceAddressProperty); }
            set 
            { 
                SetValue(DeviceAddressProperty, value);
                // Until this runs, _settings is null and selections are only traced, not saved.
                _settings = SettingsFactory.ForDevice(value);
            }
        }
        private static string _deviceAddressPropertyName = "DeviceAddress";

        public static readonly DependencyProperty DeviceAddressProperty =
            DependencyProperty.Register(_deviceAddressPropertyName,
                typeof (ulong),
                typeof (FtuReminderSelectionControl), null);

        private IDeviceSettings _settings;

        void FtuReminderSelectionControl_Loaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Uses the same 480-wide baseline, so a window 1080 wide scales the grid by 2.25.
            var scale = Windows.UI.Xaml.Window.Current.Bounds.Width / 480;
            GridScaleTransform.ScaleX = scale;
            GridScaleTransform.ScaleY = scale;
        }

        private void PopulateTagIconGrid()
        {
            IconData.Clear();
            int tagCount = Enum.GetNames(typeof (TagIconType)).Length;

            for (int i = 0; i < tagCount; i++)
            {
                var tagIconData = new TagIconData { Index = i, IsSelected = (i == 0) };
                IconData.Add(tagIconData);
            }
        }

        private void OnReminderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0) return;

            var newTag = e.AddedItems[0] as TagIconData;
         
            // Set other items as unselected.
            foreach (var data in IconData)
            {
                data.IsSelected = data == newTag;
            }

            if (_settings != null)
            {
                // Unlike the configure control, this writes the icon even when it has not changed
                // and updates no tile.
                _settings.TagIcon = (TagIconType)newTag.Index;
            }
            else
            {
                Tracer.Trace("Device address has not been set, settings is null.");
            }
        }
    }
}
