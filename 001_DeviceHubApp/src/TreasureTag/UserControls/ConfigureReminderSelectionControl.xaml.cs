/*
 * Shows a grid of tag icons for an existing tag device and saves the chosen icon in that device's
 * settings. Assigning TagDevice loads the device's settings, rebuilds IconData with the saved icon
 * marked as selected, and binds it to TagIconSelector, so TagDevice must be set before any
 * selection can be saved. When the user picks a different icon, the handler writes it to the
 * settings and refreshes the device's tile. On load, the grid is scaled to the window width.
 */
using System;
using System.Collections.ObjectModel;
using Common.Models;
using Common.TreasureTag;
using Color = Windows.UI.Color;
using Common.Utils;
using DeviceHub.Tasks.Tiles;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls;

namespace DeviceHub.App.TreasureTag.UserControls
{
    public sealed partial class ConfigureReminderSelectionControl
    {
        public TreasureTagDevice TagDevice
        {
            get { return (TreasureTagDevice) GetValue(DeviceAddressProperty); }
            set
            {
                SetValue(DeviceAddressProperty, value);
                // Settings must be loaded before PopulateTagIconGrid, which reads the saved
                // TagIcon to decide which item starts out selected.
                _settings = SettingsFactory.ForDevice(value.BluetoothAddress);
                PopulateTagIconGrid();
                TagIconSelector.ItemsSource = IconData;
            }
        }

        public ObservableCollection<TagIconData> IconData { get; private set; }

        public ConfigureReminderSelectionControl()
        {
            IconData = new ObservableCollection<TagIconData>();
            InitializeComponent();

            Loaded += ConfigureReminderSelectionControl_Loaded;
        }
        private static string _devicePropertyName = "TagDevice";

        public static readonly DependencyProperty DeviceAddressProperty =
            DependencyProperty.Register(_devicePropertyName,
                typeof (TreasureTagDevice),
                typeof (FtuReminderSelectionControl), null);

        private IDeviceSettings _settings;

        void ConfigureReminderSelectionControl_Loaded(object sender, Windows.UI.Xaml.RoutedEventArgs e)
        {
            // Scales against a 480-wide layout, so a window 720 wide gives a factor of 1.5 on both
            // axes.
            double scale = Window.Current.Bounds.Width/480;
            GridScaleTransform.ScaleX = scale;
            GridScaleTransform.ScaleY = scale;
        }

        private void PopulateTagIconGrid()
        {
            IconData.Clear();
            var tags = Enum.GetNames(typeof(TagIconType));
            int tagCount = tags.Length;
            TagIconType tagIcon = _settings.TagIcon;

            bool selected = false;
            for (int i = 0; i < tagCount; i++)
            {
                // Each TagIconType name gets one item whose Index is its position, and only the
                // item whose name matches the saved icon is selected.
                if (tags[i] == Enum.GetName(typeof(TagIconType), tagIcon))
                {
                    selected = true;
                }
                else
                {
                    selected = false;
                }

                var tagIconData = new TagIconData { Index = i, IsSelected = selected };
                IconData.Add(tagIconData);
            }
        }

        private void OnReminderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes that add no item are ignored, so IconData keeps its current selection.
            if (e.AddedItems.Count <= 0) return;

            var newTag = e.AddedItems[0] as TagIconData;

            // Set other items as unselected.
            foreach (var data in IconData)
            {
                data.IsSelected = data == newTag;
            }

            if (_settings != null)
            {
                int selectedIndex = (int)_settings.TagIcon;

                // The tile is rebuilt only when the icon really changes. Index is cast straight
                // back to TagIconType, so the item at index 2 stores the enum value 2.
                if (selectedIndex != newTag.Index)
                {
                    _settings.TagIcon = (TagIconType)newTag.Index;
                    TileManager.CreateOrUpdateDeviceTile(TagDevice.BluetoothAddress,
                        (int)TagDevice.AccessoryId, TagDevice.IsConnected);
                }
            }
            else
            {
                Tracer.Trace("Device address has not been set, settings is null.");
            }
        }
    }
}
