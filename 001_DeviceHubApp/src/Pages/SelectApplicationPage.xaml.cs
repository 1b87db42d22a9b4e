using DeviceHub.App.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;
using Common.Converters;
using Common.Models;
using Common.Utils;
using Windows.UI.Xaml.Navigation;
using System.Linq;
using DeviceHub.App.Utils;

namespace DeviceHub.App.Pages
{
    /// <summary>
    /// This page allows the user to select a single or multiple applications from their
    /// Windows Phone.
    /// </summary>
    public sealed partial class SelectApplicationPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// The control that launched the picker. It is passed back together with the result.
        /// </summary>
        private string _previousControl;
        private List<ApplicationListItem> _applicationItems;
        private bool _isMultiSelect;
        private Dictionary<string, Object> _parameters;
        private NavigationHelper navigationHelper;
        private bool _initialized;

        public SelectApplicationPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.Loaded += this.SelectApplicationPage_Loaded;
        }

        /// <summary>
        /// Helper that allows pages to be swapped using the back and forward keys.
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return navigationHelper; }
        }

        /// <summary>
        /// On navigation save the parameters so we have context of what invoked the picker
        /// and comparison items if we need it.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedTo(e);
            // If the parameter is not a string-keyed dictionary, this is null and the Loaded
            // handler then fails.
            _parameters = e.Parameter as Dictionary<string, Object>;
        }

        /// <summary>
        /// Set the list view output.
        /// </summary>
        /// <param name="application"></param>
        private void SetApplicationList(List<ApplicationListItem> application)
        {
            ApplicationList.ItemsSource = application;
        }

        /// <summary>
        /// A helper to show certain controls depending on if the picker is for a single or multiple
        /// application picker.
        /// </summary>
        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            set
            {
                _isMultiSelect = value;
                MultiAppHeader.Visibility = _isMultiSelect ? Visibility.Visible : Visibility.Collapsed;
                SimpleAppHeader.Visibility = _isMultiSelect ? Visibility.Collapsed : Visibility.Visible;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// On navigating away from the page.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            navigationHelper.OnNavigatedFrom(e);
        }

        /// <summary>
        /// Reads the invoking control and the command that supplies the application data,
        /// then loads the list in the background and shows it when it is ready.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Both the "control" and "command" keys must be present, or the indexer throws. A
            // value of the wrong type becomes null through "as".
            _previousControl = _parameters["control"] as string;
            var loadListData = _parameters["command"] as Func<List<ApplicationListItem>>;
            
            var resource = new ToUpperCaseConverter();

            // Convert returns object, so ToString turns the uppercased header back into text.
            MultiAppHeader.Text = resource.Convert(MultiAppHeader.Text, typeof(string), null, null).ToString();
            SimpleAppHeader.Text = resource.Convert(SimpleAppHeader.Text, typeof(string), null, null).ToString();

            Task.Run(() =>
            {
                // The command delegate supplied by the caller provides the list of applications.
                _applicationItems = loadListData();

                Execute.OnUiThread(() =>
                {
                    SetApplicationList(_applicationItems);
                    // One flagged item puts the whole page in multi-select mode. An empty list
                    // stays in single mode.
                    IsMultiSelect = _applicationItems.Any(i => i.IsMultiSelect);
                    // The search box appears only after _applicationItems is set, so Search never
                    // runs before the list exists.
                    this.SearchPanel.Visibility = Visibility.Visible;
                    this.ApplicationList.Visibility = Visibility.Visible;
                    this.ProgressIndicator.Visibility = Visibility.Collapsed;
                    // Set last, so selection events raised while the list is being filled are
                    // ignored.
                    _initialized = true;
                });
            });
        }

        /// <summary>
        /// In multi-select mode the tapped item is marked as selected. Otherwise the tapped
        /// item is passed back to the previous page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplicationList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignore selection changes until the list has loaded and the mode is known.
            if (!_initialized)
                return;
            
            var item = ApplicationList.SelectedItem as ApplicationListItem;
            if (item != null)
            {
                if (IsMultiSelect)
                {
                    // The ListView allows only one selected row. Each tap toggles the item's mark,
                    // and other items keep IsSelected, so the marks add up across taps.
                    item.IsSelected = !item.IsSelected;
                    ApplicationList.SelectedItem = null;
                    return;
                }

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("control", _previousControl);
                // In single mode "command" carries one ApplicationListItem. In multi mode it
                // carries a List of them, so the receiver has to check the type.
                parameters.Add("command", item);

                // The result is stored before navigating back so the previous page can pick it up
                // when it returns.
                Helper.PageReturnValue = parameters;
                NavigationController.NavigateBack();
            }
        }

        /// <summary>
        /// Highlights the search box while it has focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextBoxSearchGotFocus(object sender, RoutedEventArgs e)
        {
            TextBoxSearch.Foreground = new SolidColorBrush(Colors.Black);
            TextBoxSearch.Background = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Restores the search box colours when it loses focus.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTextBoxSearchLostFocus(object sender, RoutedEventArgs e)
        {
            TextBoxSearch.Foreground = new SolidColorBrush(Colors.White);
            TextBoxSearch.Background = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Passes all selected items back to the previous page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAppBarDoneButtonClick(object sender, RoutedEventArgs e)
        {
            // This reads the full list rather than the filtered one. Items marked before a search
            // narrowed the view are still returned.
            var selection = _applicationItems.Where(i => i.IsSelected).ToList();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("control", _previousControl);
            parameters.Add("command", selection);

            Helper.PageReturnValue = parameters;
            NavigationController.NavigateBack();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private void TextBoxSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            Search();
        }

        private void Search()
        {
            // Both sides are lowercased, so the match ignores case. Empty search text matches
            // every item, because Contains("") is true. Each keystroke rebuilds the shown list
            // from the full one.
            var searchResults = _applicationItems.Where(a => a.Name.ToLower().Contains(TextBoxSearch.Text.ToLower())).ToList();

            SetApplicationList(searchResults);
        }
    }

    /// <summary>
    /// Chooses the item template depending on whether the item belongs to a multi-select list.
    /// </summary>
    class SelectApplicationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MultiSelectTemplate { get; set; }
        public DataTemplate SingleSelectTemplate { get; set; }

        protected override DataTemplate SelectTemplateCore(Object item, DependencyObject container)
        {
            // Each item picks its own template from its IsMultiSelect flag, not from the page's
            // mode.
            if (!(item as ApplicationListItem).IsMultiSelect)
            {
                return SingleSelectTemplate;
            }
            else
            {
                return MultiSelectTemplate;
            }
        }
    }
}
