using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.Phone.UI.Input;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Common;
using Common.Converters;
using Common.Models;
using Common.Utils;
using DeviceHub.App.Common;
using DeviceHub.App.Utils;

// The Basic Page item template is documented at http://go.microsoft.com/fwlink/?LinkId=234237



namespace DeviceHub.App.Pages
{
    /// <summary>
    /// First time use page that walks the user through the introduction screens.
    /// </summary>
    public sealed partial class FtuPage : Page
    {
        private readonly ObservableDictionary defaultViewModel = new ObservableDictionary();
        private readonly NavigationHelper navigationHelper;
        public bool ClearBackStackOnExit = false;

        private global::Common.Models.Device _device;
        private FtuViewModel _ftuViewModel;

        public FtuPage()
        {
            this.InitializeComponent();
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            this.Loaded += this.FtuPage_Loaded;
        }

        /// <summary>
        /// NavigationHelper is used on each page to aid in navigation and 
        /// process lifetime management
        /// </summary>
        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }

        /// <summary>
        /// This can be changed to a strongly typed view model.
        /// </summary>
        public ObservableDictionary DefaultViewModel
        {
            get { return this.defaultViewModel; }
        }

        /// <summary>
        /// NavigationHelper_LoadState event handler
        /// Populates the page with content passed during navigation.  Any saved state is also
        /// provided when recreating a page from a prior session.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides both the navigation parameter passed to
        /// <see cref="Frame.Navigate(Type, Object)"/> when this page was initially requested and
        /// a dictionary of state preserved by this page during an earlier
        /// session.
        /// </param>
        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        /// <summary>
        /// NavigationHelper_SaveState event handler
        /// Preserves the state of this page when it is left.
        /// </summary>
        /// <param name="sender">
        /// The source of the event; typically <see cref="NavigationHelper"/>
        /// </param>
        /// <param name="e">Event data that provides a dictionary to be filled with
        /// the state of this page.
        /// </param>
        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// Invoked when this page is about to be displayed in a Frame.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached. The Parameter
        /// property is typically used to configure the page.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedTo, new { PageType = this.GetType().Name });
            this.navigationHelper.OnNavigatedTo(e);

            _device = e.Parameter as global::Common.Models.Device;
            if (_ftuViewModel == null)
            {
                _ftuViewModel = new FtuViewModel(_device);
            }

            // Without a view model there is nothing to bind or animate, so the page keeps its XAML
            // defaults.
            if (_ftuViewModel == null)
                return;

            _ftuViewModel.PropertyChanged += OnPropertyChanged;
            DataContext = _ftuViewModel;
 
            // PrepareModel runs after the handler is attached so the initial State change reaches
            // OnPropertyChanged and sets button visibility.
            _ftuViewModel.PrepareModel();

            ApplicationSettings applicationSettings = new ApplicationSettings();
            // The check box only reflects the stored setting. The setting changes through
            // OnLocationChanged on user clicks.
            LocationCheckBox.IsChecked = applicationSettings.IsLocationUsageAllowed;
        }

        private async void FtuPage_Loaded(object sender, RoutedEventArgs e)
        {
            var sc = new ScaleConverter();
            // The factor returned for "scaley" multiplies the vertical spacing below. For example,
            // a factor of 1.5 turns the 200 height into 300 and the 20 top margins into 30.
            double newWidthScale = (double)sc.Convert(0.0, typeof(double), "scaley", null);

            // Only top margins and the image height are scaled. Left, right and bottom margins
            // keep their XAML values.
            Image.Margin = new Thickness(Image.Margin.Left, newWidthScale * Image.Margin.Top, Image.Margin.Right, Image.Margin.Bottom);
            Image.Height = newWidthScale * Image.Height;
            Text.Margin = new Thickness(Text.Margin.Left, newWidthScale * Text.Margin.Top, Text.Margin.Right, Text.Margin.Bottom);
            LocationCheckBox.Margin = new Thickness(LocationCheckBox.Margin.Left, newWidthScale * LocationCheckBox.Margin.Top, LocationCheckBox.Margin.Right, LocationCheckBox.Margin.Bottom);

            // remove treasure tag on FTU

            await Task.Run(() =>
            {
                ApplicationUpdateUtility.RemoveTreasureTagApplication(TelemetryClient.Current);
            });
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsUserExit")
            {
                if (_ftuViewModel.IsUserExit)
                {         
                    // First use is marked done before navigating, so the walkthrough is not shown
                    // again even if navigation leaves this page early.
                    global::Common.Models.FirstTimeUse.SetFirstTimeApplicationUseCompleted(true);

                    // With no device parameter the app goes to the main page. Otherwise it opens
                    // the page for that accessory.
                    if (_device == null) // this is the first use of the application
                    {
                        Frame.Navigate(typeof(MainPage));
                    }
                    else // or the application is opened from tag and hasn't been updated
                    {
                        global::Common.Models.FirstTimeUse.SetFtuStarted(_device.BluetoothAddress);
                        NavigationController.NavigateToDeviceSpecificPage(DeviceHubWP.App.RpcInterface, _device, "Use");
                    }
                }
            }

            if (e.PropertyName == "State")
            {
                switch (_ftuViewModel.State)
                {
                    // The location screen hides both footer buttons. Leaving it depends on the
                    // buttons in the screen content.
                    case FtuViewModel.FtuState.LocationSettings:
                        
                        NextButton.Visibility = Visibility.Collapsed;
                        PreviousButton.Visibility = Visibility.Collapsed;
                        break;

                    case FtuViewModel.FtuState.Start:
                            
                        HeaderText.Visibility = Visibility.Collapsed;
                        OpenGadgetsButton.Visibility = Visibility.Collapsed;
                        Image.Visibility = Visibility.Visible;

                        NextButton.Visibility = Visibility.Visible;
                        PreviousButton.Visibility = Visibility.Collapsed;
                        NextButtonText.Text = LocalizationManager.GetString("NLNokiaDeviceHubNextButtonText");

                        break;

                    // On the last screen the forward button is labelled Done. The next Next call
                    // is expected to set IsUserExit.
                    case FtuViewModel.FtuState.TutorialMoreContent:

                        NextButton.Visibility = Visibility.Visible;
                        PreviousButton.Visibility = Visibility.Visible;
                        NextButtonText.Text = LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText");

                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Invoked when this page is no longer displayed.
        /// </summary>
        /// <param name="e">Event data that describes how this page was reached.</param>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            TelemetryClient.Current.WriteInfo(TelemetryEventNames.PageNavigatedFrom, new { PageType = this.GetType().Name });
            if (_ftuViewModel != null)
            {
                // Unsubscribing keeps a model that outlives this page from driving navigation or
                // touching controls here.
                _ftuViewModel.PropertyChanged -= OnPropertyChanged;
            }

            // Location is pushed to the accessory interface only when the setting is allowed. A
            // cleared check box sends nothing from here.
            ApplicationSettings applicationSettings = new ApplicationSettings();
            if (applicationSettings.IsLocationUsageAllowed)
            {
                DeviceHubWP.App.RpcInterface.SetLocation(applicationSettings.IsLocationUsageAllowed);
                Helper.GetCurrentLocation();
            }

            // Called after unsubscribing and after the location update, so the helper's state
            // handling sees the page as it is being left.
            this.navigationHelper.OnNavigatedFrom(e);

            // With no view model, or after the user finished the walkthrough, this page is dropped
            // from the back stack so Back cannot return to it.
            if (_ftuViewModel == null || _ftuViewModel.IsUserExit) // if this is FTU page or "Exit" button is clicked remove FTU page from back stack
            {
                Helper.RemovePageFromBackStack(this);
            }
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            NextScreenExitStoryboard.Begin();
        }

        /// <summary>
        /// Runs once the exit slide has moved the layout off screen to the left. The model advances
        /// only after that, so the new content never shows during the outgoing animation.
        /// </summary>
        private void OnNextScreenExitCompleted(object sender, object e)
        {
            _ftuViewModel.Next();

            // Once the model reports a user exit, the layout stays hidden and no entry slide
            // starts. The PropertyChanged handler has already navigated away when Next raised
            // IsUserExit.
            if (_ftuViewModel.IsUserExit)
            {
                LayoutRoot.Visibility = Visibility.Collapsed;
            }
            else
            {
                NextScreenEntryStoryboard.Begin();
            }
        }

        private void OnPreviousButtonClick(object sender, RoutedEventArgs e)
        {
            PreviousScreenExitStoryboard.Begin();
        }

        /// <summary>
        /// Same ordering as the forward path. The model steps back only after the layout has slid
        /// off to the right, and the next screen then slides in from the left edge.
        /// </summary>
        private void OnPreviousScreenExitCompleted(object sender, object e)
        {
            _ftuViewModel.Previous();
            PreviousScreenEntryStoryboard.Begin();
        }

        private void OnLocationChanged(object sender, RoutedEventArgs e)
        {
            ApplicationSettings applicationSettings = new ApplicationSettings();
            // IsChecked is nullable. This relies on the check box being two-state, where a click
            // always gives true or false.
            applicationSettings.IsLocationUsageAllowed = LocationCheckBox.IsChecked.Value;
        }
    }
}
