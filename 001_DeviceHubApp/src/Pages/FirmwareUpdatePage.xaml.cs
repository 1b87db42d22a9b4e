/*
 * Drives a USB dock firmware update from a single page. OnNavigatedTo takes the device and an
 * optional command from the navigation parameter, subscribes to the static UsbDockFirmwareUpdate
 * events and calls InitializeUi, which asks the firmware helper whether an update is needed and
 * picks a starting UI state. The private UiState setter does most of the work: each assignment
 * stores the new state, then rewrites the bound texts, flags, row heights and button on the UI
 * thread. The event handlers and the button map update progress and shared FirmwareUpdateState
 * changes onto UiState, and the button starts the update over RPC.
 * UsbDockFirmwareUpdate.FirmwareUpdateState is static and is both read and written here, so each
 * transition sets the shared state and the page state together by hand.
 */
namespace DeviceHub.App.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using DeviceHub.App.Common;
    using DeviceHub.App.Utils;
    using Windows.UI;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Navigation;
    using Windows.UI.Xaml.Input;
    using global::Common;
    using global::Common.Utils;
    using global::Common.Models;
    using System.ComponentModel;
    using global::Common.Converters;
    using DeviceHub.ServiceWrapper;
    using Utils = DeviceHub.App.Utils;

    public sealed partial class FirmwareUpdatePage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// One helper per page, used for three jobs: deciding whether an update is required or
        /// mandatory from the device properties, reading the firmware version packaged with the
        /// app, and extracting the firmware data before an update starts.
        /// </summary>
        UsbDockFirmwareHelper firmwareHelper = new UsbDockFirmwareHelper();

        private NavigationHelper navigationHelper;
        private string _updateStatus;
        private int _updateProgress;
        private bool _isUpdateInProgress;
        private bool _buttonEnabled;
        private RPCInterface _rpc;
        private GridLength _iconWidth;
        private Visibility _statusRowHeaderVisibility;
        private string _statusRow1;
        private string _statusRow2;
        private string _buttonText;
        private string _availableFirmwareVersion;
        private bool _isRestartRequired;
        private bool _isUpdateDone;
        private Thickness _deviceImageMargin;
        /// <summary>
        /// The page's own display state, kept apart from the static
        /// UsbDockFirmwareUpdate.FirmwareUpdateState. Read it through the UiState property, whose
        /// setter also redraws the page.
        /// </summary>
        private UiState _uiState;
        private bool _isUpdateRequired;
        private bool _isUpdateMandatory;
        /// <summary>
        /// Shared battery instance; InitializeUi compares its Level against 20 to decide whether
        /// the page opens in low-power mode.
        /// </summary>
        private PhoneBattery _battery;
                        
        /// <summary>
        /// Starts with the icon column at width zero and the status header collapsed, so nothing
        /// update-specific shows until InitializeUi picks a state. The image margin is written to
        /// the field directly without a change notification; DataContext is only assigned in
        /// OnNavigatedTo.
        /// </summary>
        public FirmwareUpdatePage()
        {
            this.InitializeComponent(); 
         
            this.IconWidth = new GridLength( 0 );
            this._deviceImageMargin = new Thickness( 0, 0, 0, 0 );
            this.StatusRowHeaderVisibility = Visibility.Collapsed;
            this.navigationHelper = new NavigationHelper(this);
            this.navigationHelper.LoadState += this.NavigationHelper_LoadState;
            this.navigationHelper.SaveState += this.NavigationHelper_SaveState;
            _battery = PhoneBattery.Instance;
        }

        /// <summary>
        /// Gets a scale factor from ScaleConverter using the "scalex" parameter and copies it to Y,
        /// so the whole layout scales uniformly and keeps its aspect ratio.
        /// </summary>
        private void Firmwareupdate_Loaded( object sender, RoutedEventArgs e )
        {
            var scaleConverter = new ScaleConverter();
            LayoutRootScaleTransform.ScaleX = (double)scaleConverter.Convert(0d,typeof(double), "scalex", null);
            LayoutRootScaleTransform.ScaleY = LayoutRootScaleTransform.ScaleX;
        }

        public NavigationHelper NavigationHelper
        {
            get { return this.navigationHelper; }
        }
                        
        public UsbDockDevice Device { get; private set; }

        /// <summary>
        /// Nothing is restored here; the page rebuilds its state on each visit from the navigation
        /// parameter and the shared update state.
        /// </summary>
        private void NavigationHelper_LoadState( object sender, LoadStateEventArgs e )
        {

        }

        
        private void NavigationHelper_SaveState( object sender, SaveStateEventArgs e )
        {
        }
        

        /// <summary>
        /// Expects e.Parameter to be a Dictionary&lt;string, object&gt; with a "device" entry
        /// holding a UsbDockDevice; the "command" entry is optional.
        /// </summary>
        protected override void OnNavigatedTo( NavigationEventArgs e )
        {
            Tracer.Trace( ">>>" );

            this.navigationHelper.OnNavigatedTo( e );

            var map = e.Parameter as Dictionary<string, object>;
            this.Device = map[ "device" ] as UsbDockDevice;

            // The page is its own binding source, which is why every bound property raises
            // PropertyChanged.
            DataContext = this;

            this._rpc = DeviceHubWP.App.RpcInterface;
            
            // Detaching before attaching keeps a repeated navigation to this page from adding a
            // second handler. The events are static, so the subscription lasts until
            // OnNavigatedFrom removes it.
            UsbDockFirmwareUpdate.StateChanged -= this.OnUsbDockStateChanged;
            UsbDockFirmwareUpdate.StateChanged += this.OnUsbDockStateChanged;
            UsbDockFirmwareUpdate.UpdateStatusChanged -= OnUpdateStatusChanged;
            UsbDockFirmwareUpdate.UpdateStatusChanged += OnUpdateStatusChanged;
            string command = string.Empty;
            object obj;
            // A command is only taken when the value is a string; otherwise it stays empty, and
            // InitializeUi treats an empty command the same as having no command.
            if (map.TryGetValue("command", out obj) && obj is string)
            {
                command = obj as string;
            }
            InitializeUi(command);
        }

        /// <summary>
        /// Translates the shared FirmwareUpdateState into a UiState. WaitingForDisconnect and
        /// DisconnectInProgress both show WaitingForReboot. Any state not named in the switch
        /// leaves UiState as it is.
        /// </summary>
        public void Update()
        {
            Tracer.Trace( ">>>" );

            switch ( UsbDockFirmwareUpdate.FirmwareUpdateState )
            {
                case FirmwareUpdateState.Idle:
                    UiState = UiState.Idle;
                    break;

                case FirmwareUpdateState.UpdateInProgress:
                    UiState = UiState.Updating;
                    break;

                case FirmwareUpdateState.WaitingForDisconnect:
                    UiState = UiState.WaitingForReboot;
                    break;

                case FirmwareUpdateState.DisconnectInProgress:
                    UiState = UiState.WaitingForReboot;
                    break;

                case FirmwareUpdateState.Complete:
                    UiState = UiState.Done;
                    break;

                case FirmwareUpdateState.LowPower:
                    UiState = UiState.LowPower;
                    break;
            }

            Tracer.Trace( "<<<" );
        }

        /// <summary>
        /// The setter stores the field at once, so code that reads UiState right after assigning it
        /// sees the new value even if the redraw runs later. The callback switches on _uiState as
        /// read when it runs, not on the value passed in, so it always draws the most recently set
        /// state.
        /// </summary>
        private UiState UiState
        {
            get
            {
                return _uiState;
            }
            set
            {
                _uiState = value;

                Execute.OnUiThread(() =>
                {
                    switch (_uiState)
                    {
                        case UiState.Idle:
                            Tracer.Trace("Idle");

                            IsUpdateInProgress = false;

                            // Entering Idle also resets the shared update state to Idle, keeping
                            // the two state machines aligned.
                            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;

                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubUpdateButtonText");
                            Button.Visibility = Visibility.Visible;
                            IsRestartRequired = false;
                            SetDeviceImageMarginTop(0);

                            // 120 and 208 are the standard heights of the fourth and fifth grid
                            // rows. Only WaitingForReboot uses another pair (48 and 325), together
                            // with a raised device image.
                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = false;
                            // A required update shows either the mandatory header and description
                            // or the plain "available" text, and the button is enabled only while
                            // the device is connected. When no update is required, the button
                            // stays disabled with an empty second row.
                            if (IsUpdateRequired)
                            {
                                if (IsUpdateMandatory)
                                {
                                    StatusRowHeaderVisibility = Visibility.Visible;
                                    StatusRow1 = NLNokiaDeviceHubImportantFwUpdateDescText;
                                }
                                else
                                {
                                    StatusRowHeaderVisibility = Visibility.Collapsed;
                                    StatusRow1 = NLNokiaDeviceHubFirmwareUpdateAvailableText;
                                }
                                StatusRow2 = NLNokiaDeviceHubFirmwareUpdateIncludesText;
                                ButtonEnabled = Device.IsConnected;
                            }
                            else
                            {
                                StatusRowHeaderVisibility = Visibility.Collapsed;
                                StatusRow1 = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateNotAvailableText");
                                StatusRow2 = string.Empty;
                                ButtonEnabled = false;
                            }
                            break;

                        case UiState.Updating:
                            Tracer.Trace("Updating");                            
                            // Asks UsbDockFirmwareUpdate to hold the lock for the duration of the
                            // update. ReleaseLock is called in the WaitingForReboot, LowPower and
                            // Error branches.
                            UsbDockFirmwareUpdate.PreventLock();
                            IsUpdateInProgress = true;
                            UpdateStatus = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateUpdatingText");
                            StatusRowHeaderVisibility = Visibility.Collapsed;
                            // The number 60 fills the placeholder in the localized "don't unplug"
                            // text.
                            StatusRow1 = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubUpdateDontUnplugCableText"), 60);
                            StatusRow2 = string.Empty;
                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubUpdateButtonText");
                            Button.Visibility = Visibility.Collapsed;
                            ButtonEnabled = false;
                            IsRestartRequired = false;
                            SetDeviceImageMarginTop(0);

                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = false;
                            break;

                        // Same layout as Updating but with the "working on it" status text. This
                        // branch does not call PreventLock.
                        case UiState.Waiting:
                            Tracer.Trace("Waiting");                            
                            IsUpdateInProgress = true;
                            UpdateStatus = LocalizationManager.GetString("NLNokiaDeviceHubUpdateWorkingOnItStatusText");
                            StatusRowHeaderVisibility = Visibility.Collapsed;
                            StatusRow1 = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubUpdateDontUnplugCableText"), 60);
                            StatusRow2 = string.Empty;
                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubUpdateButtonText");
                            Button.Visibility = Visibility.Collapsed;
                            ButtonEnabled = false;
                            IsRestartRequired = false;
                            SetDeviceImageMarginTop(0);

                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = false;
                            break;

                        case UiState.WaitingForReboot:
                            Tracer.Trace("WaitingForReboot");
                            UsbDockFirmwareUpdate.ReleaseLock();
                            IsUpdateInProgress = false;
                            UpdateStatus = string.Empty;
                            StatusRowHeaderVisibility = Visibility.Collapsed;
                            // AlmostDoneText asks the user to power-cycle the named device. The
                            // button is hidden, so leaving this state depends on a later state
                            // event.
                            StatusRow1 = AlmostDoneText;
                            StatusRow2 = string.Empty;
                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText");
                            Button.Visibility = Visibility.Collapsed;
                            ButtonEnabled = false;
                            // Progress is reset so the bar does not keep the last percentage
                            // reported before completion.
                            UpdateProgress = 0;
                            IsRestartRequired = true;
                            // The -47 top margin, together with the 48/325 row heights, moves the
                            // device image up to make room for the restart instructions.
                            SetDeviceImageMarginTop(-47);

                            FourthRow.Height = new GridLength(48);
                            FifthRow.Height = new GridLength(325);
                            IsUpdateDone = false;
                            break;

                        case UiState.Done:
                            Tracer.Trace("Done");
                            IsUpdateInProgress = false;
                            UpdateStatus = string.Empty;
                            StatusRowHeaderVisibility = Visibility.Collapsed;
                            StatusRow1 = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateSuccessfulText"), Device.Name);
                            StatusRow2 = string.Empty;
                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText");
                            // In Done and LowPower the button is visible and enabled with the
                            // "done" caption; OnButtonClick checks these two states to navigate
                            // away instead of updating.
                            Button.Visibility = Visibility.Visible;
                            ButtonEnabled = true;
                            UpdateProgress = 0;
                            IsRestartRequired = false;
                            SetDeviceImageMarginTop(0);

                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = true;
                            // The property's setter ignores the assigned value and only raises
                            // PropertyChanged, so this assignment makes bindings re-read the
                            // version text. The shared serial number is cleared at the same time.
                            NLNokiaDeviceHubFirmwareUpdateVersionNumberText = "";
                            UsbDockFirmwareUpdate.UsbSerialNumber = "";
                            break;

                        case UiState.LowPower:
                            Tracer.Trace("LowPower");
                            UsbDockFirmwareUpdate.ReleaseLock();
                            IsUpdateInProgress = false;
                            UpdateStatus = string.Empty;
                            StatusRowHeaderVisibility = Visibility.Collapsed;
                            // string.Format with no arguments returns the localized text as it is.
                            StatusRow1 = string.Format(LocalizationManager.GetString("NLNokiaDeviceHubUpdateBatteryTooLowText"));
                            StatusRow2 = string.Empty;
                            ButtonText = LocalizationManager.GetString("NLNokiaDeviceHubDoneButtonText");
                            Button.Visibility = Visibility.Visible;
                            ButtonEnabled = true;
                            UpdateProgress = 0;
                            IsRestartRequired = false;
                            SetDeviceImageMarginTop(0);

                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = false;
                            break;

                        // Error is not kept as a displayed state. Assigning Idle stores Idle and
                        // goes through the setter again, which runs the Idle branch and resets the
                        // shared state to Idle.
                        case UiState.Error:
                            Tracer.Trace("Error");
                            UsbDockFirmwareUpdate.ReleaseLock();
                            ButtonEnabled = true;
                            UiState = UiState.Idle;
                            IsRestartRequired = false;

                            FourthRow.Height = new GridLength(120);
                            FifthRow.Height = new GridLength(208);
                            IsUpdateDone = false;
                            break;
                    }
                });
            }
        }
        
        /// <summary>
        /// Handles progress events. All of its work runs on the UI thread because it touches bound
        /// properties and UiState.
        /// </summary>
        private void OnUpdateStatusChanged(object sender, UpdateStatusEventArgs e)
        {
            Tracer.Trace(">>>");

            Execute.OnUiThread(() =>
            {
                // A status event that arrives while the shared state is Idle or Complete means an
                // update is running, so the shared state is moved to UpdateInProgress first.
                if (UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.Idle || UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.Complete)
                {
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;
                }

                UpdateProgress = e.UpdateProgress;

                // Only a positive progress value with Ongoing status moves the page to Updating,
                // and only from Idle or Waiting. For example, progress 0 with Ongoing changes
                // nothing, and a later WaitingForReboot or Done is never pulled back to Updating.
                if (UpdateProgress > 0 && e.UpdateStatus == Utils.UpdateStatus.Ongoing)
                {
                    if (UiState == UiState.Idle || UiState == UiState.Waiting)
                        UiState = UiState.Updating;
                }

                if (e.UpdateStatus == Utils.UpdateStatus.Waiting)
                {
                    UiState = UiState.Waiting;
                }

                // Completed does not mean finished for the user: the dock still needs the power
                // cycle shown in WaitingForReboot.
                if (e.UpdateStatus == Utils.UpdateStatus.Completed)
                {
                    Tracer.Trace("Set to waiting for reboot");
                    UiState = UiState.WaitingForReboot;
                }

                // Failed goes through Error, which releases the lock and falls back to Idle.
                if (e.UpdateStatus == Utils.UpdateStatus.Failed)
                {
                    UiState = UiState.Error;
                }
            });
        }

        /// <summary>
        /// Handles changes of the shared FirmwareUpdateState. These checks are independent ifs, so
        /// more than one can apply to the same event.
        /// </summary>
        private void OnUsbDockStateChanged(object sender, FirmwareUpdateState e)
        {
            Tracer.Trace(">>>");

            Execute.OnUiThread(() =>
            {
                Tracer.Trace(">>");

                // An Idle event while already idle only refreshes the button's enabled state from
                // the connection flag, for example after the device reconnects.
                if (e == FirmwareUpdateState.Idle && UiState == UiState.Idle)
                {
                    if (IsUpdateRequired)
                    {
                        ButtonEnabled = Device.IsConnected;
                    }
                }

                // Low-power mode ends only when the shared state returns to Idle.
                if (UiState == UiState.LowPower && e == FirmwareUpdateState.Idle)
                {
                    UiState = UiState.Idle;
                }

                if (e == FirmwareUpdateState.WaitingForDisconnect)
                {
                    UiState = UiState.WaitingForReboot;
                }

                // Done is shown and the shared state is reset to Idle so a later update starts
                // from a clean state.
                if (e == FirmwareUpdateState.Complete)
                {
                    UiState = UiState.Done;
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                }

                if (e == FirmwareUpdateState.LowPower)
                {
                    UiState = UiState.LowPower;
                }

            });
        }

        /// <summary>
        /// Runs asynchronously on the UI thread. It first refreshes the required and mandatory
        /// flags and reads the packaged firmware version, which
        /// NLNokiaDeviceHubFirmwareUpdateIncludesText formats, and then chooses the starting state.
        /// The order of precedence is low battery, then the command, then shared Idle, then an
        /// update already in progress that is waiting. If none of these applies, UiState is left
        /// unchanged.
        /// </summary>
        private void InitializeUi(string command = null)
        {
            Tracer.Trace(">>");

            Execute.OnUiThread(async () =>
            {
                FirmwareUpdateResult updateResult = await firmwareHelper.IsFirmwareUpdateRequiredAndMandatory( Device.Properties );
                IsUpdateRequired = updateResult.IsRequired;
                IsUpdateMandatory = updateResult.IsMandatory;

                _availableFirmwareVersion = await firmwareHelper.GetFirmwareVersion();

                Tracer.Trace("Update required: " + IsUpdateRequired);
                Tracer.Trace("FW version in the app package: " + _availableFirmwareVersion);
                Tracer.Trace("FW version on the muncci: " + Device.McuVersionNumber);

                // The battery check overrides any command. For example, level 19 with
                // "updateactionfinished" still opens in LowPower, while level 20 goes on to the
                // command handling.
                if (_battery.Level < 20)
                {
                    
                    //Show low power mode
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.LowPower;
                    UiState = UiState.LowPower;
                }
                else if (!string.IsNullOrEmpty(command))
                {
                    Tracer.Trace("command string");
                    // "updaterequired" only traces a message; no UiState is set on this path.
                    if (command.Equals("updaterequired"))//direct trigger from install notification
                    {
                        Tracer.Trace("OS update requested");                        
                    }
                    else if (command.Equals("updateactionfinished"))//launched when notification disappears
                    {
                        Tracer.Trace("update finished");
                        // Device.UpdateStatus is compared as an exact string with "idle",
                        // "failed", "ongoing" and "waiting". Any other value, including null, ends
                        // in WaitingForReboot. For "idle", a device that no longer needs an update
                        // is shown as Done.
                        if (Device.UpdateStatus == "idle")
                        {
                            if (!IsUpdateRequired)
                            {
                                Tracer.Trace("update completed");
                                UiState = UiState.Done;
                                UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                            }
                            else
                            {
                                Tracer.Trace("update not completed");
                                UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                                UiState = UiState.Idle;
                            }
                        }
                        else if (Device.UpdateStatus == "failed")
                        {
                            Tracer.Trace("update failed");
                            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                            UiState = UiState.Idle;
                        }
                        else if (Device.UpdateStatus == "ongoing")
                        {
                            Tracer.Trace("update ongoing");
                            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;
                            UiState = UiState.Updating;
                        }
                        else if (Device.UpdateStatus == "waiting")
                        {
                            Tracer.Trace("update waiting");
                            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;
                            UiState = UiState.Waiting;
                        }
                        else
                        {
                            Tracer.Trace("set to waiting for reboot");
                            //steps required to reboot cycle before install can finish
                            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.WaitingForDisconnect;
                            UiState = UiState.WaitingForReboot;
                        }
                    }
                    else if (command.Equals("updateaction"))//launched from 2nd+ conttext menu items
                    {
                        Tracer.Trace("update action");
                        // UiState is set before the shared state here. The Idle branch also sets
                        // the shared state to Idle, so the following line repeats that value.
                        UiState = UiState.Idle;
                        UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                        
                    }
                    else if (command.Equals("checkupdate"))
                    {
                        Tracer.Trace("checkupdate");
                        UiState = UiState.Idle;
                        // The page is shown as Idle first, then only IsRequired is refreshed;
                        // IsUpdateMandatory keeps the value read at the top of this method.
                        FirmwareUpdateResult result = await firmwareHelper.IsFirmwareUpdateRequiredAndMandatory(Device.Properties);
                        IsUpdateRequired = result.IsRequired;
                        
                        UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                    }
                }
                else if (UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.Idle)
                {
                    Tracer.Trace("idle state detected");
                    // Traces every device property before the requirement is checked again, so the
                    // log shows the input that decision was based on.
                    foreach (KeyValuePair<string, string> pair in Device.Properties)
                    {
                        Tracer.Trace(String.Format("{0} = {1}", pair.Key, pair.Value));
                    }
                    updateResult = await firmwareHelper.IsFirmwareUpdateRequiredAndMandatory(Device.Properties);
                    IsUpdateRequired = updateResult.IsRequired;
                    Tracer.Trace("is update required: " + IsUpdateRequired);
                    if (IsUpdateRequired)
                    {
                        UiState = UiState.Idle;
                    }
                    else
                    {
                        UiState = UiState.Done;
                        UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
                    }
                }
                //used when we navigate to this page after the update has already started
                else if (UsbDockFirmwareUpdate.FirmwareUpdateState == FirmwareUpdateState.UpdateInProgress && Device.UpdateStatus == "waiting")
                {
                    // Resumes the Waiting display when the page is opened again while the device
                    // reports it is waiting.
                    UiState = UiState.Waiting;
                }

            });
        }

        /// <summary>
        /// Detaches both handlers so the static events stop calling into this page after it is
        /// left.
        /// </summary>
        protected override void OnNavigatedFrom( NavigationEventArgs e )
        {
            Tracer.Trace( ">>" );

            this.navigationHelper.OnNavigatedFrom( e );

            UsbDockFirmwareUpdate.StateChanged -= this.OnUsbDockStateChanged;
            UsbDockFirmwareUpdate.UpdateStatusChanged -= OnUpdateStatusChanged;
        }

        /// <summary>
        /// The getter passes McuVersionNumber for both format placeholders. The setter ignores its
        /// value and only raises the change notification; the Done branch uses this to refresh the
        /// text.
        /// </summary>
        public string NLNokiaDeviceHubFirmwareUpdateVersionNumberText
        {
            get
            {
                string s = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateVersionNumberText");
                return string.Format(s, Device.McuVersionNumber, Device.McuVersionNumber);
            }
            set
            {
                OnPropertyChanged("NLNokiaDeviceHubFirmwareUpdateVersionNumberText");
            }
        }

        /// <summary>
        /// These getters read Device each time they are called, so they depend on OnNavigatedTo
        /// having set it.
        /// </summary>
        public string NLNokiaDeviceHubFirmwareUpdateAvailableText
        {
            get
            {
                string s = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateAvailableText");
                return string.Format(s, Device.Name);
            }
        }

        /// <summary>
        /// _availableFirmwareVersion is null until InitializeUi finishes its await; string.Format
        /// turns a null argument into an empty string.
        /// </summary>
        public string NLNokiaDeviceHubFirmwareUpdateIncludesText
        {
            get
            {
                string s = LocalizationManager.GetString("NLNokiaDeviceHubFirmwareUpdateIncludesText");
                return string.Format(s, _availableFirmwareVersion);
            }
        }

        public string NLNokiaDeviceHubImportantFwUpdateHeaderText
        {
            get
            {
                string s = LocalizationManager.GetString("NLNokiaDeviceHubImportantFwUpdateHeaderText");
                return s;
            }
        }

        public string NLNokiaDeviceHubImportantFwUpdateDescText
        {
            get
            {
                string s = LocalizationManager.GetString("NLNokiaDeviceHubImportantFwUpdateDescText");
                return string.Format(s, Device.Name);
            }
        }

        public string AlmostDoneText
        {
            get
            {
                return string.Format(LocalizationManager.GetString("NLNokiaDeviceHubUpdatePleasePowerCycleText"), Device.Name);

            }
        }

        /// <summary>
        /// Plain bound property; like the ones that follow, it raises PropertyChanged on every set,
        /// even when the value is unchanged.
        /// </summary>
        public Visibility StatusRowHeaderVisibility
        {
            get
            {
                return this._statusRowHeaderVisibility;
            }
            set
            {
                this._statusRowHeaderVisibility = value;
                OnPropertyChanged( "StatusRowHeaderVisibility" );
            }
        }

        public string StatusRow1
        {
            get
            {
                return this._statusRow1;
            }
            set
            {
                this._statusRow1 = value;
                OnPropertyChanged( "StatusRow1" );
            }
        }

        public string StatusRow2
        {
            get
            {
                return this._statusRow2;
            }
            set
            {
                this._statusRow2 = value;
                OnPropertyChanged( "StatusRow2" );
            }
        }

        public string ButtonText
        {
            get
            {
                return this._buttonText;
            }
            set
            {
                this._buttonText = value;
                OnPropertyChanged( "ButtonText" );
            }
        }

        public string UpdateStatus
        {
            get
            {
                return _updateStatus;
            }
            set
            {
                _updateStatus = value;
                OnPropertyChanged( "UpdateStatus" );
            }
        }

        public int UpdateProgress
        {
            get
            {
                return _updateProgress;
            }
            set
            {
                _updateProgress = value;
                OnPropertyChanged( "UpdateProgress" );
            }
        }

        /// <summary>
        /// Also sets IconWidth to 48 or 0, so the progress icon column takes space only while an
        /// update is in progress or waiting.
        /// </summary>
        public bool IsUpdateInProgress
        {
            get
            {
                return _isUpdateInProgress;
            }
            set
            {
                _isUpdateInProgress = value;
                this.IconWidth = ( value ) ? new GridLength( 48 ) : new GridLength( 0 );
                OnPropertyChanged( "IsUpdateInProgress" );
            }
        }

        public bool ButtonEnabled
        {
            get
            {
                return _buttonEnabled;
            }
            set
            {
                _buttonEnabled = value;
                OnPropertyChanged( "ButtonEnabled" );
            }
        }

        public GridLength IconWidth
        {
            get
            {
                return this._iconWidth;
            }
            set
            {
                this._iconWidth = value;
                OnPropertyChanged( "IconWidth" );
            }
        }

        public bool IsRestartRequired
        {
            get
            {
                return this._isRestartRequired;
            }
            set
            {
                this._isRestartRequired = value;
                OnPropertyChanged( "IsRestartRequired" );
            }
        }

        public bool IsUpdateDone
        {
            get
            {
                return this._isUpdateDone;
            }
            set
            {
                this._isUpdateDone = value;
                OnPropertyChanged( "IsUpdateDone" );
            }
        }
        public bool IsUpdateRequired
        {
            get
            {
                return this._isUpdateRequired;
            }
            set
            {
                this._isUpdateRequired = value;
                OnPropertyChanged("IsUpdateRequired");
            }
        }
        public bool IsUpdateMandatory
        {
            get
            {
                return this._isUpdateMandatory;
            }
            set
            {
                this._isUpdateMandatory = value;
                OnPropertyChanged("IsUpdateMandatory");
            }
        }

        public Thickness DeviceImageMargin
        {
            get
            {
                return this._deviceImageMargin;
            }
            set
            {
                this._deviceImageMargin = value;
                OnPropertyChanged( "DeviceImageMargin" );
            }
        }

        /// <summary>
        /// Only the top margin ever varies: 0 for the standard layout and -47 for WaitingForReboot.
        /// </summary>
        private void SetDeviceImageMarginTop( double top )
        {
            this.DeviceImageMargin = new Thickness( 0, top, 0, 0 );
        }

        /// <summary>
        /// The single button is either "done" or "update". In Done or LowPower it leaves the page:
        /// it goes back if there is a back entry, otherwise it opens MainPage.
        /// </summary>
        private async void OnButtonClick( object sender, RoutedEventArgs e )
        {
            Tracer.Trace( ">>>" );

            if ( UiState == UiState.Done || UiState == UiState.LowPower )
            {
                Tracer.Trace( "Done clicked, exiting" );

                if ( NavigationHelper.CanGoBack() )
                {
                    Tracer.Trace( "can go back" );
                    NavigationHelper.GoBack();
                }
                else
                {
                    Tracer.Trace( "cannot go back - navigating to main page" );
                    this.Frame.Navigate(typeof( MainPage ) );
                }

                Tracer.Trace( "<<<" );

                return;
            }

            Tracer.Trace( "extracting fw" );
            // Firmware must be extracted before anything else; on failure the method returns and
            // the UI state is left unchanged.
            if ( !await firmwareHelper.ExtractAllFirmwareData() )
            {
                Tracer.Trace( "Extracting firmware failed!" );
                Tracer.Trace( "<<<" );
                return;
            }

            // The requirement is checked again just before starting. The local variable shadows
            // the property, so the IsUpdateRequired property itself is not changed here.
            if ( Device.IsConnected && IsUpdateRequired )
            {
                FirmwareUpdateResult result = await firmwareHelper.IsFirmwareUpdateRequiredAndMandatory( Device.Properties );
                bool IsUpdateRequired = result.IsRequired;

                // When the device no longer needs the update, the page assumes the firmware is
                // already installed and only a power cycle remains.
                if ( !IsUpdateRequired )
                {
                    Tracer.Trace( "set to waiting for reboot" );
                    UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.WaitingForDisconnect;
                    UiState = UiState.WaitingForReboot;

                    return;
                }
                
                // The shared state is set to UpdateInProgress before the RPC starts, so the status
                // handlers see an update in progress and the shared state is not reset to Idle.
                UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.UpdateInProgress;

                UiState = UiState.Updating;

                Tracer.Trace( string.Format( "Starting update for {0}", Device.UsbSerialNumber ) );
                // A nonzero return code means the update did not start. Error then releases the
                // lock and drops back to Idle.
                var rc = _rpc.StartUpdate( Device.UsbSerialNumber );

                if ( rc != 0 )
                {
                    Tracer.Trace( "update start failed: " + rc );
                    UiState = UiState.Error;
                }
                else
                {
                    Tracer.Trace( "update started" );
                }
            }
            else if ( Device.IsConnected && !IsUpdateRequired )
            {
                // A connected device with nothing to install goes straight to Done. When the
                // device is not connected, the click only traces.
                UiState = UiState.Done;
                UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;

            }
            Tracer.Trace( "<<<" );
        }

        /// <summary>
        /// Puts the shared state back to Idle and clears the in-progress flag, which also collapses
        /// the icon column.
        /// </summary>
        private void HandleUpdateFailed()
        {
            UsbDockFirmwareUpdate.FirmwareUpdateState = FirmwareUpdateState.Idle;
            IsUpdateInProgress = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
                
        /// <summary>
        /// Callers pass the property name explicitly. The event is raised on the calling thread,
        /// which is why state changes are marshalled to the UI thread first.
        /// </summary>
        private void OnPropertyChanged( [CallerMemberName] string propertyName = null )
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if ( handler != null )
                handler( this, new PropertyChangedEventArgs( propertyName ) );
        }
        
        /// <summary>
        /// Opens a support web page in the system's default handler. The launch is not awaited, so
        /// its result is not checked.
        /// </summary>
        private void TextBlock_Tapped( object sender, TappedRoutedEventArgs e )
        {
            var uri = new Uri( "http://support.example/device" );
            Windows.System.Launcher.LaunchUriAsync( uri );
        }
    }
}
