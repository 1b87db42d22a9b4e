/*
 * A stepped setup sequence for one Device, driven by an FtuViewModel. OnNavigatedTo builds the
 * view model from the navigation parameter, subscribes to its PropertyChanged and makes it the
 * DataContext. OnPropertyChanged turns each State change into control visibility, Next button text
 * and animation start/stop. When IsUserExit becomes true, it records the device with FirstTimeUse
 * and hands it to NavigationController. Button clicks only start exit storyboards; their Completed
 * handlers call Next or Previous on the view model and then start an entry storyboard, so content
 * swaps between the two animations.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using DeviceHub.App.Common;
using Common;
using Common.Utils;
using Common.TreasureTag;
using Common.Models;
using System.ComponentModel;
using Common.Converters;
using Windows.System;
using static DeviceHubWP.App;
using DeviceHub.App.TreasureTag.UserControls;
using FtuViewModel = Common.TreasureTag.FtuViewModel;

namespace DeviceHub.App.TreasureTag.Pages
{
    public sealed partial class TreasureTagFtuPage : Page
    {
        private NavigationHelper navigationHelper;
        private ObservableDictionary defaultViewModel = new ObservableDictionary();
        /// <summary>
        /// One converter instance does every resize in the Loaded handler, called directly with the
        /// "scaley" parameter rather than through a binding.
        /// </summary>
        private ScaleConverter _scaleConverter = new ScaleConverter();

        /// <summary>
        /// Kept next to the view model so key-up handling can write DisplayName and completion can
        /// pass this same Device on.
        /// </summary>
        private Device _device;
        private FtuViewModel _ftuViewModel;

        public TreasureTagFtuPage()
        {
            InitializeComponent();

            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;

            // Layout scaling waits for Loaded because it reads the sizes and margins set in XAML
            // and replaces them with scaled values.
            Loaded += TreasureTagFtuPage_Loaded;
        }

        private void TreasureTagFtuPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Both animation controls get the accessory id so each can set itself up for this kind
            // of device before its state is shown.
            ButtonAnimationControl.SetDeviceType(_ftuViewModel.Device.AccessoryId);
            ProximityAnimationControl.SetDeviceType(_ftuViewModel.Device.AccessoryId);

            // resize icons
            TreasureTagIcon.Height = (double)_scaleConverter.Convert(TreasureTagIcon.Height, typeof(double), "scaley", null);
            // For LoftOrTile both left and top margins are scaled; for any other accessory the
            // left margin is forced to 0 and only the top is scaled. Right and bottom margins are
            // kept as they are in both cases.
            if (_ftuViewModel.Device.AccessoryId == AccessoryId.LoftOrTile)
            {
                TreasureTagIcon.Margin = new Thickness(
                (double)_scaleConverter.Convert(TreasureTagIcon.Margin.Left, typeof(double), "scaley", null),
                (double)_scaleConverter.Convert(TreasureTagIcon.Margin.Top, typeof(double), "scaley", null),
                TreasureTagIcon.Margin.Right, TreasureTagIcon.Margin.Bottom);
            }
            else
            {
                TreasureTagIcon.Margin = new Thickness(0, (double)_scaleConverter.Convert(TreasureTagIcon.Margin.Top, typeof(double), "scaley", null),
                   TreasureTagIcon.Margin.Right, TreasureTagIcon.Margin.Bottom);
            }

            // Only the vertical offset is scaled here, matching the "scaley" parameter used for
            // the icon.
            TagIconSelector.Margin = new Thickness(
                  TagIconSelector.Margin.Left,
                  (double)_scaleConverter.Convert(TagIconSelector.Margin.Top, typeof(double), "scaley", null),
                  TagIconSelector.Margin.Right, TagIconSelector.Margin.Bottom);

            SubtitleNameTextPanel.Margin  = new Thickness(
                  SubtitleNameTextPanel.Margin.Left, 
                  (double)_scaleConverter.Convert(SubtitleNameTextPanel.Margin.Top, typeof(double), "scaley", null),
                  SubtitleNameTextPanel.Margin.Right, SubtitleNameTextPanel.Margin.Bottom); 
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

        private void NavigationHelper_LoadState(object sender, LoadStateEventArgs e)
        {
        }

        private void NavigationHelper_SaveState(object sender, SaveStateEventArgs e)
        {
        }

        /// <summary>
        /// The parameter must be a Device; anything else leaves _device and _ftuViewModel null and
        /// only writes a trace.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedTo(e);

            _device = e.Parameter as Device;
            if (_device != null)
            {
                _ftuViewModel = new FtuViewModel(_device);
                _ftuViewModel.PropertyChanged += OnPropertyChanged;
                // The icon selector is tied to the device through its Bluetooth address.
                TagIconSelector.DeviceAddress = _device.BluetoothAddress;
                this.DataContext = _ftuViewModel;
                // The text box starts with the current name; later edits flow back through
                // OnNameEditKeyUp.
                NameTextBox.Text = _device.DisplayName;
            }
            else
            {
                Tracer.Trace("Device is null.", TRACE_ZONE.None);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            this.navigationHelper.OnNavigatedFrom(e);

            // When no view model was created or the user has finished, the page is passed to
            // Helper.RemovePageFromBackStack as it is left.
            if ((_ftuViewModel == null) || (_ftuViewModel.IsUserExit == true))
            {
                Helper.RemovePageFromBackStack(this);
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Completion is handled only when IsUserExit changes to true, and only if a device was
            // received.
            if (e.PropertyName == "IsUserExit" && _ftuViewModel.IsUserExit == true)
            {
                if (_device != null)
                {
                    FirstTimeUse.SetFtuStarted(_device.BluetoothAddress);
                    DeviceHubWP.App.NavigationController.OnFtuCompleted(_device);
                }
            }
            else if (e.PropertyName == "State")
            {
                // Zigbee devices finish one step earlier, so the button shows the done text at
                // State 2. Other accessories show it at State 3, for example next at 2 and done at
                // 3.
                if (_ftuViewModel.Device.AccessoryId == AccessoryId.Zigbee)
                {
                    NextButtonText.Text = (_ftuViewModel.State == 2) ? LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText") : LocalizationManager.GetString("NLNokiaDeviceHubNextButtonText");
                }
                else
                {
                    NextButtonText.Text = (_ftuViewModel.State == 3) ? LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText") : LocalizationManager.GetString("NLNokiaDeviceHubNextButtonText");
                }
                
                // State 0 is the only step with the welcome text and name box, and it has no
                // Previous button because no step comes before it.
                if (_ftuViewModel.State == 0)
                {
                    WelcomeText.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    NameTextBox.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    PreviousButton.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                }
                else
                {
                    WelcomeText.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    NameTextBox.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    PreviousButton.Visibility = Windows.UI.Xaml.Visibility.Visible;
                }

                // Each of States 0 to 3 shows exactly one of these four controls; any other State
                // value hides all four.
                TreasureTagIcon.Visibility = (_ftuViewModel.State == 0) ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
                TagIconSelector.Visibility = (_ftuViewModel.State == 1) ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
                ProximityAnimationControl.Visibility = (_ftuViewModel.State == 2) ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
                ButtonAnimationControl.Visibility = (_ftuViewModel.State == 3) ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;

                // Each animation runs only while its control is visible and is stopped on every
                // other state, so leaving a step also halts its animation.
                if (_ftuViewModel.State == 2)
                {
                    ProximityAnimationControl.StartAnimation();
                }
                else
                {
                    ProximityAnimationControl.StopAnimation();
                }

                if (_ftuViewModel.State == 3)
                {
                    ButtonAnimationControl.StartAnimation();
                }
                else
                {
                    ButtonAnimationControl.StopAnimation();
                }
            }
        }

        private void OnPreviousButtonClick(object sender, RoutedEventArgs e)
        {
            // The click only plays the exit animation; the step change waits for
            // OnPreviousScreenExitCompleted.
            PreviousScreenExitStoryboard.Begin();
        }

        private void OnPreviousScreenExitCompleted(object sender, object e)
        {
            // Previous runs first so the entry storyboard animates in the earlier step's content.
            _ftuViewModel.Previous();
            PreviousScreenEntryStoryboard.Begin();
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            NextScreenExitStoryboard.Begin();
        }

        private void OnNextScreenExitCompleted(object sender, object e)
        {
            // Next may end the sequence by setting IsUserExit, which is checked right after.
            _ftuViewModel.Next();

            if (!_ftuViewModel.IsUserExit)
            {
                NextScreenEntryStoryboard.Begin();
            }
            else
            {
                // On exit, no entry animation is played and the whole layout is hidden.
                LayoutRoot.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            }
        }

        private void OnNameEditKeyUp(object sender, KeyRoutedEventArgs e)
        {
            // Enter is consumed and only takes focus off the box; every other key copies the box
            // text to the device's DisplayName, so the name follows typing.
            if (e.Key == VirtualKey.Enter)
            {
                e.Handled = true;
                LoseFocus(sender);
            }
            else
            {
                _device.DisplayName = NameTextBox.Text;
            }
        }

        /// <summary>
        /// Turning IsTabStop and IsEnabled off and back on drops keyboard focus from the control,
        /// and the original IsTabStop value is put back afterwards.
        /// </summary>
        private void LoseFocus(object sender)
        {
            var control = sender as Control;
            var oldTabStop = control.IsTabStop;
            control.IsTabStop = false; control.IsEnabled = false;
            control.IsEnabled = true; control.IsTabStop = oldTabStop;
        }
    }
}
