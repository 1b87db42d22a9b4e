/*
 * Shows a per-device grid of application tiles, drawn from the device's stored settings or, if
 * none are stored, from up to six recommended applications. SetBluetoothDevice must be called
 * before the control loads, because the Loaded and delete handlers read the device's address and
 * accessory id. Tapping the choose tile or button opens a selection page and hands it a callback
 * that builds the list to pick from. When that page navigates back, Loaded reads
 * Helper.PageReturnValue, saves either a whole new list or a single replacement into the settings,
 * and rebuilds SelectedApplications. Long-pressing a tile opens a flyout whose delete and replace
 * items edit the same stored list.
 */
using Common.Models;
using Common.Utils;
using DeviceHub.App.Pages;
using static DeviceHubWP.App;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;

namespace DeviceHub.App.UserControls
{
    public sealed partial class ApplicationGridControl
    {
        /// <summary>
        /// Null until SetBluetoothDevice is called; Loaded and OnDeleteClick dereference it without
        /// a check.
        /// </summary>
        private Device _device;
        /// <summary>
        /// The change callback mirrors each new value into TitleTextBlock, so setting Title in XAML
        /// or in code updates the header.
        /// </summary>
        public static DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ApplicationGridControl), new PropertyMetadata(string.Empty, TitlePropertyChanged));
        /// <summary>
        /// Set by OnReplaceClick just before navigating. When the selection page returns a single
        /// item, Loaded removes the tile with this id and adds the returned one in its place.
        /// </summary>
        public string ApplicationToBeReplaceId { get; set; }

        /// <summary>
        /// The collection the grid displays. Loaded clears and refills it, and AddApplications
        /// snapshots it as the current selection.
        /// </summary>
        public ObservableCollection<ApplicationListItem> SelectedApplications { get; set; }

        public ApplicationGridControl()
        {
            // DataContext is assigned after InitializeComponent because TitlePanel only exists
            // once the XAML is loaded.
            this.InitializeComponent();
            SelectedApplications = new ObservableCollection<ApplicationListItem>();
            // The grid binds to SelectedApplications on this control, not to the page's device.
            TitlePanel.DataContext = this;
            this.Loaded += ApplicationGridControl_Loaded;
        }

        /// <summary>
        /// Callers that are not an ApplicationGridControl are ignored.
        /// </summary>
        private static void TitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as ApplicationGridControl;
            if (instance == null)
            {
                return;
            }
            instance.Title = (string)e.NewValue;

            instance.TitleTextBlock.Text = instance.Title;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static DependencyProperty InfoProperty = DependencyProperty.Register("Info", typeof(string), typeof(ApplicationGridControl), new PropertyMetadata(string.Empty, InfoPropertyChanged));

        /// <summary>
        /// Empty or null Info collapses the text block with zero margin, so no blank gap is left;
        /// any other text shows it with a 24-pixel bottom margin.
        /// </summary>
        private static void InfoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = d as ApplicationGridControl;
            if (instance == null)
            {
                return;
            }
            instance.Info = (string)e.NewValue;
            instance.InfoTextBlock.Text = instance.Info;
            if (String.IsNullOrEmpty(instance.Info))
            {
                instance.InfoTextBlock.Visibility = Visibility.Collapsed;
                instance.InfoTextBlock.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                instance.InfoTextBlock.Visibility = Visibility.Visible;
                instance.InfoTextBlock.Margin = new Thickness(0, 0, 0, 24);
            }
        }

        public string Info
        {
            get { return (string)GetValue(InfoProperty); }
            set { SetValue(InfoProperty, value); }
        }

        /// <summary>
        /// Runs on each load, including when the user comes back from the selection page, so stored
        /// changes are applied before the grid is rebuilt.
        /// </summary>
        private void ApplicationGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            AccessorySettings settings = SettingsFactory.ForDevice(_device.BluetoothAddress);

            if (Helper.PageReturnValue != null)
            {
                // Returned from add/replace app pages, with selection.
                var comms = Helper.PageReturnValue as Dictionary<string, object>;
                // Only return values tagged with this control's type name are consumed; values
                // tagged for other controls stay in Helper.PageReturnValue.
                if (comms["control"].ToString() == GetType().Name)
                {
                    // "command" holds a list after a multi-select add, or a single item after a
                    // replace. The two as-casts decide which branch runs.
                    var list = comms["command"] as List<ApplicationListItem>;
                    if (list != null) 
                        settings.ApplicationGridItems = list.Select(a => new ApplicationItemSetting { Id = a.Id, Name = a.Name }).ToList();

                    // for replace
                    var app = comms["command"] as ApplicationListItem;
                    if (app != null && !string.IsNullOrWhiteSpace(ApplicationToBeReplaceId))
                    {
                        List<ApplicationItemSetting> items = settings.ApplicationGridItems;
                        // With nothing stored, the replacement starts from the same six
                        // recommended defaults the grid was showing, so it edits what the user
                        // saw.
                        if (items == null)
                        {
                            items =
                                PackageManager.GetRecommendedApplications(_device.AccessoryId)
                                          .Take(6)
                                          .Select(a => new ApplicationItemSetting { Id = a.Id, Name = a.Name })
                                          .ToList();
                        }

                        // RemoveAll drops every entry with that id, and the new item is then
                        // added. For example, with tiles A, B, C and B replaced by D, the stored
                        // list becomes A, C, D after the name sort.
                        items.RemoveAll(i => i.Id == ApplicationToBeReplaceId); // just in case
                        items.Add(new ApplicationItemSetting { Id = app.Id, Name = app.Name });
                        settings.ApplicationGridItems = items.OrderBy(i => i.Name).ToList(); // sort again after add
                    }
                    // Cleared so that a later load does not apply the same result again.
                    Helper.PageReturnValue = null;
                }
            }

            // Retrieve list for binding
            bool empty = true;

            //NOTE: SelectedApplications in this list are used to construct list 
            //passed to the DeviceInfoPage's GetUpdateDeviceTileTask, so they MUST
            //contain the information for pinning, i.e:
            //  1. ID of the apps
            //  2. Text label (name) of the app icon
            //  3. IconFunction returning the app icon 
            List<ApplicationListItem> applications = new List<ApplicationListItem>();
            // A stored list that is empty still counts as set, so a user who deleted every tile
            // gets an empty grid rather than the defaults.
            if (settings.ApplicationGridItems != null)
            {
                applications = settings.ApplicationGridItems.Select(a => new ApplicationListItem(a.Id, a.Name, false, false)).ToList();
                empty = false;
            }

            if (empty && applications.Count == 0)
            {
                // Global settings don't have any info. Use up to 6 recommended applications, for default.
                applications =
                    PackageManager.GetRecommendedApplications(_device.AccessoryId)
                                  .Take(6)
                                  .ToList();
            }

            // Every tile gets a fresh brush of the system accent colour.
            var accentColor = (Color)Application.Current.Resources["SystemColorControlAccentColor"];

            SelectedApplications.Clear();
            if (applications.Count > 0)
            {
                foreach (ApplicationListItem item in applications)
                {
                    item.BackgroundColor = new Windows.UI.Xaml.Media.SolidColorBrush(accentColor);
                    // A new foreach variable is captured on each pass, so each tile's function
                    // fetches its own icon by id.
                    item.ApplicationIconRetrieveFunction = () => RpcInterface.GetAppIcon(item.Id); 
                    SelectedApplications.Add(item);
                }
            }
            // Collapses the block again if Info was never set, since the default empty value may
            // not trigger InfoPropertyChanged.
            if (string.IsNullOrWhiteSpace(InfoTextBlock.Text))
            {
                InfoTextBlock.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only stores the device; the grid is filled later, when Loaded runs.
        /// </summary>
        public void SetBluetoothDevice(Device device)
        {
            Tracer.Trace("Enabling application grid for accessory.");
            _device = device;
        }

        private void OnApplicationGridViewControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = sender as GridView;
            // Both the choose tile and real apps come through here; the choose tile is recognised
            // by its empty Id.
            var item = grid.SelectedItem as ApplicationListItem;

            if (item != null)
            {
                if (string.IsNullOrWhiteSpace(item.Id))
                {
                    // choose app button
                    // Navigate to apps list page
                    AddApplications(true, false);
                }
                else
                {
                    // Launch application if supported
                    var rpcResult = RpcInterface.LaunchApp(item.Id);
                    // A non-zero result is treated as an error, and it is only traced, not shown
                    // to the user.
                    if (rpcResult != 0)
                    {
                        // error occurred
                        var msg = string.Format(CultureInfo.InvariantCulture,
                                                "RPC returned error {0} when starting application.", rpcResult);
                        Tracer.Trace(msg);
                    }
                }
            }
            // Clearing the selection lets the same tile raise SelectionChanged again on the next
            // tap.
            grid.SelectedItem = null; // so this item can be chosen again in the future without modifying the selected index
        }

        private void OnChooseAppsTapped(object sender, RoutedEventArgs e)
        {
            AddApplications(true, false);
        }

        /// <summary>
        /// The current tiles are copied now, but LoadList only runs when the selection page calls
        /// the returned function. The control name is sent along so that Loaded can recognise the
        /// page's return value.
        /// </summary>
        private void AddApplications(bool multiSelect, bool removeCurrentSelectionsFromList)
        {
            var currentlySelectedApplications = SelectedApplications.ToList();
            Func<List<ApplicationListItem>> command =
                () => LoadList(currentlySelectedApplications, multiSelect, removeCurrentSelectionsFromList);

            var data = new Dictionary<string, object>();
            data.Add("command", command);
            data.Add("control", GetType().Name);

            Helper.NavigateTo(typeof(SelectApplicationPage), data);
        }

        /// <summary>
        /// In replace mode (removeCurrentSelectionsFromList true), every app already in the grid is
        /// left out of the choices. In add mode, those apps stay in the list and are marked
        /// selected, so the page opens with the current grid ticked.
        /// </summary>
        private List<ApplicationListItem> LoadList(List<ApplicationListItem> currentlySelectedApplications, bool multiSelect, bool removeCurrentSelectionsFromList)
        {
            List<ApplicationListItem> applications = PackageManager.GetApplicationListItems(multiSelect);
            foreach (ApplicationListItem item in currentlySelectedApplications)
            {
                if (removeCurrentSelectionsFromList)
                {
                    // Selecting app to replace, so don't include app to be replaced.
                    applications.RemoveAll(a => a.Id == item.Id);
                }
                else
                {
                    // Selecting app to add, so mark others as selected.
                    var origItem = applications.FirstOrDefault(a => a.Id == item.Id);
                    if (origItem != null)
                        origItem.IsSelected = true;
                }
            }
            return applications;
        }

        private void OnHoldingApplication(object sender, HoldingRoutedEventArgs e)
        {
            // The tile is found through the DataContext of the element that was actually pressed.
            var source = e.OriginalSource as FrameworkElement;
            if (source == null)
            {
                return;
            }
            // Get the long tapped item
            var item = source.DataContext as ApplicationListItem;
            // The choose tile has an empty Id, so it gets no flyout.
            if (item == null || String.IsNullOrEmpty(item.Id))
            {
                // no menu popup for choose apps button
                return;
            }
            // Pop up the menu
            FlyoutBase.ShowAttachedFlyout((FrameworkElement)sender);
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
                return;
            var application = menu.DataContext as ApplicationListItem;
            if (application == null)
                return;

            var settings = SettingsFactory.ForDevice(_device.BluetoothAddress);
            // Falls back to the six recommended defaults when nothing is stored. After the delete,
            // the remaining defaults are saved as an explicit list.
            List<ApplicationItemSetting> apps = settings.ApplicationGridItems ??
                                                PackageManager.GetRecommendedApplications(_device.AccessoryId)
                                                          .Take(6)
                                                          .Select(a => new ApplicationItemSetting { Id = a.Id, Name = a.Name })
                                                          .ToList();
            apps.RemoveAll(i => i.Id == application.Id);

            settings.ApplicationGridItems = apps;

            // The displayed collection is updated directly, with no reload, so the grid changes at
            // once.
            SelectedApplications.Remove(application);
        }

        private void OnReplaceClick(object sender, RoutedEventArgs e)
        {
            var menu = sender as MenuFlyoutItem;
            if (menu == null)
                return;
            var application = menu.DataContext as ApplicationListItem;
            if (application == null)
                return;

            // The id is recorded before navigating, because Loaded needs it when the page returns
            // the chosen replacement.
            ApplicationToBeReplaceId = application.Id;
            // Single select, with the current tiles left out, so only one new app can be chosen
            // and it cannot duplicate a tile already in the grid.
            AddApplications(false, true);
        }
    }
}
