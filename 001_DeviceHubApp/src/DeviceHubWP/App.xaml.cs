/*
 * Runs the app's foreground start-up and lifetime, and talks to a device service over an RPC
 * interface. Each launch or activation builds a fresh root frame and subscribes to battery and RPC
 * events. SetupFrame then either finishes set-up at once or installs a service update first and
 * resumes in the IUpdaterCallback.UpdateCompleted callback, which shows a restart page or
 * continues. Window visibility opens and closes the RPC connection once the update check is done.
 * RPC event strings are parsed in OnRpcEvent and routed to the battery model, the paired device
 * container and the dock firmware updater. Static, lazily created singletons (RPC interface,
 * update manager, service configuration, device container) are shared across these paths.
 */
using System;
using System.Diagnostics;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;
using Windows.UI.Popups;
using Windows.Storage;
using Windows.System;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.UI.Core;
using System.ComponentModel;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.UI.Xaml.Media.Animation;
using DeviceHub.ServiceUpdater;
using DeviceHub.ServiceWrapper;
using System.Threading.Tasks;
using System.Linq;
using Windows.Storage.Streams;
using Common.Utils;
using Common.Models;
using Common;
using Common.Gatt;
using DeviceHub.Tasks;
using DeviceHub.App.ViewModels;
using DeviceHub.Tasks.Tiles;
using System.Runtime.InteropServices.WindowsRuntime;

namespace DeviceHubWP
{
    /// <summary>
    /// Provides application-specific behavior to supplement the default Application class.
    /// </summary>
    public sealed partial class App : Application, IUpdaterCallback
    {
        /// <summary>
        /// Initializes the singleton application object.  This is the first line of authored code
        /// executed, and as such is the logical equivalent of main() or WinMain().
        /// </summary>
        public App()
        {
            // Loads the XAML-declared application resources before any other set-up touches them.
            InitializeComponent();
            
            // Sets the shared flag to false for this process, so code that reads
            // Helper.IsBackgroundTask sees the foreground app.
            Helper.IsBackgroundTask = false;

            this.Suspending += OnSuspending;

            // Created once here because PostFrameSetup subscribes this instance's handlers to the
            // static DeviceContainer events on every launch.
            NavigationController = new DeviceHub.App.Utils.NavigationController();

            // Unhandled exceptions are only traced; nothing else is done with them here.
            this.UnhandledException += App_UnhandledException;
        }

        /// <summary>
        /// Traces the exception text and message when the event carries an exception, otherwise a
        /// fixed note; it does not set Handled.
        /// </summary>
        void App_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
	        if (null != e && null != e.Exception)
	        {
		        Common.Utils.Tracer.Trace( "Exception: " + e.Exception.ToString() +
		                                   " Message: " + e.Message );
	        }
	        else {
		        Common.Utils.Tracer.Trace(	"No exception information available");
	        }
        }

        /// <summary>
        /// Subscribed in PrepareRootFrame; traces both current values whichever property changed.
        /// </summary>
        private void OnBatteryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Common.Utils.Tracer.Trace("Charging: " + _battery.IsCharging);
            Common.Utils.Tracer.Trace("BatteryLevel: " + _battery.Level);
        }

	    /// <summary>
	    /// Taken from PhoneBattery.Instance in PrepareRootFrame; OnRpcEvent writes battery events
	    /// into it, and it stays null until the first launch or activation.
	    /// </summary>
	    private PhoneBattery _battery;
		/// <summary>
		/// Replaced by a new instance on every call to PrepareRootFrame.
		/// </summary>
		public static BluetoothRadioState BluetoothConnection;

        /// <summary>
        /// Becomes true only when Open returns _rpcOpenSuccess, and lets OpenRpcConnection and
        /// CloseRpcConnection skip repeated opens and closes.
        /// </summary>
        private static bool _isRpcOpened = false;
        private static RPCInterface _rpcInterface;
        /// <summary>
        /// Created on first read and never reset, so the same instance and its event subscriptions
        /// survive close and reopen cycles.
        /// </summary>
        public static RPCInterface RpcInterface
        {
            get
            {
                if (_rpcInterface == null)
                {
                    _rpcInterface = new RPCInterface();
                }

                return _rpcInterface;
            }
        }

        public static DeviceHub.App.Utils.NavigationController NavigationController { get; private set; }

        /// <summary>
        /// If Open returns anything other than 0, for example 5, the flag stays false, 5 is traced,
        /// and the next visible-window event tries again.
        /// </summary>
        public static void OpenRpcConnection()
        {
            if (!_isRpcOpened)
            {
                Tracer.Trace("RPC opening");
                int rpcOpenResult = RpcInterface.Open( true );
                if (rpcOpenResult == _rpcOpenSuccess)
                {
                    _isRpcOpened = true;
                }
                Tracer.Trace(String.Format("RPC open result: {0}", rpcOpenResult));
            }
        }

        /// <summary>
        /// The flag is cleared whatever Close returns, so the next OpenRpcConnection always calls
        /// Open again.
        /// </summary>
        private static void CloseRpcConnection()
        {
            if (_isRpcOpened)
            {
                int rpcCloseResult = RpcInterface.Close();
                Tracer.Trace(String.Format("RPC close result: {0}", rpcCloseResult));
                _isRpcOpened = false;
            }
        }

        /// <summary>
        /// The result code RpcInterface.Open returns on success.
        /// </summary>
        private const int _rpcOpenSuccess = 0;

        private static ServiceUpdateManager _updateManager;
        /// <summary>
        /// Built once through Factory.GetManager; every read is traced, including the cached ones.
        /// </summary>
        public static ServiceUpdateManager UpdateManager
        {
            get
            {
                Tracer.Trace(">>>");
                if (_updateManager == null)
                {
                    Factory updaterFactory = new Factory();
                    _updateManager = updaterFactory.GetManager();
                }

                return _updateManager;
            }
        }

        private static ServiceConfiguration _serviceConfiguration;
        /// <summary>
        /// Parsed on first read and cached; UpdateServiceOnfiguration replaces the cached value
        /// when called.
        /// </summary>
        public static ServiceConfiguration ServiceConfiguration
        {
            get
            {
                if (_serviceConfiguration == null)
                {
                    UpdateServiceOnfiguration();
                }

                return _serviceConfiguration;
            }
        }

        /// <summary>
        /// Parses the raw configuration string returned by DhConfig into the cached
        /// ServiceConfiguration.
        /// </summary>
        private static void UpdateServiceOnfiguration()
        {
            _serviceConfiguration = ServiceConfiguration.Parse(new DhConfig().GetServiceConfiguration());
        }

        private static DeviceContainer _deviceContainer;
        /// <summary>
        /// The container is created only through this property; handlers that read _deviceContainer
        /// directly skip their work until something, such as FinishFrameSetUp, has read it.
        /// </summary>
        public static DeviceContainer PairedDeviceContainer
        {
            get
            {
                if (_deviceContainer == null)
                {
                    _deviceContainer = new DeviceContainer();
                }
                return _deviceContainer;
            }
        }

        /// <summary>
        /// Holds a copy of the frame's ContentTransitions taken in FinishFrameSetUp, put back by
        /// RootFrame_FirstNavigated.
        /// </summary>
        private Windows.UI.Xaml.Media.Animation.TransitionCollection transitions;
        bool _windowVisible;

        /// <summary>
        /// Invoked when the application is activated (i.e. user selects a contract from a search, share, or file picker).
        /// </summary>
        /// <param name="args">Details about the activation request.</param>
        protected override void OnActivated(IActivatedEventArgs args)
        {
            Tracer.Trace(">>");

            TelemetryClient.Current.WriteInfo(TelemetryEventNames.ApplicationActivated);

            // PrepareRootFrame replaces the window content with a new frame, so any earlier page
            // is dropped.
            Frame rootFrame = PrepareRootFrame();

            // PostFrameSetup runs only after SetupFrame's task ends, which includes waiting for an
            // update install when one is needed.
            Execute.OnUiThread(async () =>
            {
                await SetupFrame(rootFrame, args);
                PostFrameSetup();
            });

            base.OnActivated(args);
        }

        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            Tracer.Trace(">>");

            TelemetryClient.Current.WriteInfo(TelemetryEventNames.ApplicationLaunched);

            Frame rootFrame = PrepareRootFrame();
            // Empty content makes FinishFrameSetUp perform the default navigation for this launch.
            rootFrame.Content = null;
            string msg = "TileId: " + e.TileId + "  ActivationKind: " + Enum.GetName(typeof(ActivationKind), e.Kind);
            Tracer.Trace(msg);

            Execute.OnUiThread(async () =>
            {
                await SetupFrame(rootFrame, e);
                PostFrameSetup();
            });
        }

        private Frame PrepareRootFrame() 
        {
            // A new Frame on every launch or activation; the cast on the next line therefore
            // always finds a Frame.
            Window.Current.Content = new Frame();

            Frame rootFrame = Window.Current.Content as Frame;
            
            // Keeps at most one page in the frame's navigation cache.
            rootFrame.CacheSize = 1;

            Tracer.Trace("");

            _battery = PhoneBattery.Instance;
            _battery.PropertyChanged += new PropertyChangedEventHandler(OnBatteryPropertyChanged);

            // Subscribing before the connection is opened means events are handled from the first
            // one; the remove-then-add in SubscribeForRpcEvents keeps one handler across calls.
            SubscribeForRpcEvents();

            BluetoothConnection = new BluetoothRadioState();

            // Looks up a fixed public data folder on a thread-pool thread and asks for a
            // subfolder; OpenIfExists lets later launches reuse the existing one.
            Task getFolderTask = Task.Run(async () =>
            {
                StorageFolder folder = await StorageFolder.GetFolderFromPathAsync("c:\\Data\\SharedData\\OEM\\Public\\Nokia\\");
                folder.CreateFolderAsync("DeviceHub\\", CreationCollisionOption.OpenIfExists);
            });

            // Blocks until the folder task ends, so the frame is returned only afterwards.
            getFolderTask.Wait();

            // Mirrors the layout for right-to-left languages reported by LocalizationManager.
            bool flowDirectionRightToLeft = LocalizationManager.GetIsFlowDirectionRightToLeft();
            rootFrame.FlowDirection = flowDirectionRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;

            return rootFrame;
        }
        
        private void PostFrameSetup()
        {
            //register to window visibility changed only when window is already in visible state
            Window.Current.VisibilityChanged -= new WindowVisibilityChangedEventHandler(OnWindowVisibilityChanged);
            // Removing before adding keeps exactly one handler when launch and activation both run
            // this method.
            Window.Current.VisibilityChanged += new WindowVisibilityChangedEventHandler(OnWindowVisibilityChanged);
            // Shows the window after its frame and handlers are set.
            Window.Current.Activate();

            BackgroundTaskHelper.RegisterTasksOnLaunchOrUpdate();

            // Same remove-then-add pattern for the static device events, so repeated activations
            // never double the navigation callbacks.
            DeviceContainer.NewDeviceDiscovered -= NavigationController.OnNewDeviceDiscovered;
            DeviceContainer.NewDeviceDiscovered += NavigationController.OnNewDeviceDiscovered;

            DeviceContainer.DeviceConnected -= NavigationController.OnDeviceConnected;
            DeviceContainer.DeviceConnected += NavigationController.OnDeviceConnected;

            Device.DeviceRenamed -= OnDeviceRenamed;
            Device.DeviceRenamed += OnDeviceRenamed;

            Helper.LocationConsentChanged -= Helper_LocationConsentChanged;
            Helper.LocationConsentChanged += Helper_LocationConsentChanged;
        }

        /// <summary>
        /// Passes the new location consent straight to the device service over RPC.
        /// </summary>
        void Helper_LocationConsentChanged(object sender, bool locationUsageEnabled)
        {
            RpcInterface.SetLocation(locationUsageEnabled);
        }

        /// <summary>
        /// Looks the renamed device up by address; an unknown address does nothing, otherwise its
        /// large tile is refreshed with its accessory id and connection state and the app tile is
        /// updated.
        /// </summary>
        void OnDeviceRenamed(object sender, ulong address)
        {
            Device device = Helper.GetDevice(address);

            if(null != device)
            { 
                
                TileManager.CreateOrUpdateDeviceTile(
                    address, 
                    (int)device.AccessoryId, 
                    device.IsConnected,
                    null, 
                    CreateTileOptions.LargeTileLivePrimaryOnly, 
                    null);
                TileManager.UpdateApplicationTile();
            }
        }

        /// <summary>
        /// Async void, so SetupFrame does not wait for it; version data is extracted only when the
        /// versions file is not found.
        /// </summary>
        private async void GenerateVersionsInf() 
        {
            UsbDockFirmwareHelper firmwareHelper = new UsbDockFirmwareHelper();
            if (firmwareHelper != null) 
            {
                bool result = await firmwareHelper.IsVersionsInfExist();
                if (!result) 
                {
                    await firmwareHelper.ExtractVersionsData();
                }
            }
        } 

        /// <summary>
        /// Two paths: if an update is needed, the frame and arguments are stored and set-up resumes
        /// in UpdateCompleted; otherwise the check is marked done and set-up finishes at once.
        /// </summary>
        private async Task SetupFrame(Frame frame, IActivatedEventArgs e)
        {
            Tracer.Trace(">>");

            GenerateVersionsInf();

            if(UpdateManager.NeedToUpdate())
            {
                _frameToNavigateAfterUpdateCheckNoReboot = frame;
                _launchActivatedEventArgsAfterUpdateCheckNoReboot = e;

                // Passes this app as the IUpdaterCallback whose UpdateCompleted continues the
                // launch.
                await UpdateManager.InstallUpdateAndStartService(this);
            }
            else
            {
                // Set before FinishFrameSetUp so visibility changes from now on open and close the
                // RPC connection.
                _updateCheckDone = true;
                FinishFrameSetUp(frame, e);
            }
        }

        /// <summary>
        /// Scans devices and applies the activation arguments, then on the UI thread navigates only
        /// if the frame still has no page.
        /// </summary>
        private void FinishFrameSetUp(Frame frame, IActivatedEventArgs e)
        {
            Tracer.Trace(">>");            

            // Reading the property creates the container on first use, so the later handlers that
            // use the field start working from here.
            PairedDeviceContainer.ScanDevices(RpcInterface);
            
            DeviceHub.App.Utils.NavigationController.ProcessAppActivationArguments(e);
            
            var eventLaunch = e as LaunchActivatedEventArgs;
            Execute.OnUiThread(() =>
            {
                // A frame that already shows a page is left alone, so no second navigation
                // happens.
                if (frame.Content == null)
                {
                    if (frame.ContentTransitions != null)
                    {
                        // Saves a copy of the frame's transitions so they can be put back after
                        // the first page appears.
                        this.transitions = new TransitionCollection();
                        foreach (var c in frame.ContentTransitions)
                        {
                            this.transitions.Add(c);
                        }
                    }

                    //The transition is suppressed at this stage; RootFrame_FirstNavigated restores it.
                    frame.ContentTransitions = null;
                    // Hooked so the saved transitions return after the first navigation completes.
                    frame.Navigated += this.RootFrame_FirstNavigated;

                    //on a 'normal' activation (i.e. not through a direct deep link to home screen),
                    //process the activation event and navigate to the coresponding page. 
                    DeviceHub.App.Utils.NavigationController.DefaultAppLaunch(frame, eventLaunch);

                }
            });            
        }

        /// <summary>
        /// Gates RPC opening and closing in OnWindowVisibilityChanged until the update check has
        /// finished.
        /// </summary>
        private bool _updateCheckDone;
        /// <summary>
        /// Frame and arguments stored by SetupFrame while an update installs, used by
        /// UpdateCompleted to finish set-up.
        /// </summary>
        private Frame _frameToNavigateAfterUpdateCheckNoReboot;
        private IActivatedEventArgs _launchActivatedEventArgsAfterUpdateCheckNoReboot;

        /// <summary>
        /// Called when the update attempt ends; it marks the check done, refreshes the service
        /// configuration, then either restarts or continues the stored launch.
        /// </summary>
        void IUpdaterCallback.UpdateCompleted( UpdateStatus status )
        {
            _updateCheckDone = true;
            Tracer.Trace("Service update status: " + Enum.GetName(typeof(UpdateStatus), status ));

            UpdateManager.UpdateServiceConfig();

            // For example, status NotInstalled with no reboot needed continues the launch, while
            // any status other than NotInstalled or Unsupported shows the restart page.
            if ((UpdateManager.NeedToReboot()) ||
                ((status != UpdateStatus.NotInstalled) && (status != UpdateStatus.Unsupported)))
            {
                var rootFrame = Window.Current.Content as Frame;
                if (rootFrame != null)
                {
                    rootFrame.Navigate(typeof(DeviceHub.App.Pages.RestartPage));
                }
                else
                {
                    Tracer.Trace("Application root frame is null.");
                }
            }
            else
            {
                // Resumes the launch with the frame and arguments stored in SetupFrame.
                FinishFrameSetUp(_frameToNavigateAfterUpdateCheckNoReboot, _launchActivatedEventArgsAfterUpdateCheckNoReboot);
            }
        }

        private void OnWindowVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            Tracer.Trace(">>");

            // Records the current visibility in _windowVisible.
            _windowVisible = e.Visible;

            DeviceHub.App.Utils.NavigationController.OnWindowVisibilityChanged(e.Visible);

            if (e.Visible)
            {
                Tracer.Trace("Visible");
                // RPC is opened only after the update check, because the service may be replaced
                // during the update.
                if (_updateCheckDone)
                {
                    Tracer.Trace("RPC opening");

                    // The device discovery and initial ready notification is sent from method FinishFrameSetUp that will not be called after sericing restart
                    SubscribeForRpcEvents();
                    OpenRpcConnection();
                }

                // Uses the field, not the property, so becoming visible never creates the
                // container; it only rescans and refreshes one that exists.
                if (_deviceContainer != null)
                { 
                    _deviceContainer.ScanDevices(RpcInterface);
                    _deviceContainer.UpdatePinnedStatus();
                    _deviceContainer.RefreshBleDeviceConsents();
                }
            }
            else
            {
                Tracer.Trace("Not visible");

                // Released whenever the window is hidden.
                DeviceHub.App.Utils.UsbDockFirmwareUpdate.ReleaseLock();

                // Mirrors the visible branch: the connection is closed only once the update check
                // is done.
                if (_updateCheckDone)
                {
                    Tracer.Trace("RPC closing");

                    UnsubscribeRpcEvents();
                    CloseRpcConnection();
                }

                // The client is disposed and cleared on every hide.
                if (TelemetryClient.Current != null)
                {
                    Tracer.Trace("Releasing telemetry client");
                    TelemetryClient.Current.Dispose();
                    TelemetryClient.Current = null;
                }
            }
        }

        /// <summary>
        /// For each paired device that is a BluetoothLeDevice, disposes its GATT services and then
        /// the connection found for its address.
        /// </summary>
        private void DisposeAllBleDevices()
        {
            var bleDevices = _deviceContainer.PairedDevices.Where((i) => i is BluetoothLeDevice);
            bleDevices.ForEach((i) => 
                                   {
                                       Connection connection = Connection.ForAddress(i.BluetoothAddress);

                                       GattServiceRegistry.DisposeGattServices(connection.Device);

                                       connection.Dispose();
                                   });
        }

        /// <summary>
        /// Remove-then-add keeps a single OnRpcEvent handler however often this runs.
        /// </summary>
        private void SubscribeForRpcEvents()
        {
            RpcInterface.DeviceHubEventAll -= OnRpcEvent;
            RpcInterface.DeviceHubEventAll += OnRpcEvent;
        }

        private void UnsubscribeRpcEvents()
        {
            RpcInterface.DeviceHubEventAll -= OnRpcEvent;
        }

        /// <summary>
        /// Parses the event string into key-value pairs and dispatches on the "eventname" value; an
        /// unparsable event, or a name matching no branch, changes nothing.
        /// </summary>
        private void OnRpcEvent(string dhEvent)
        {
            Tracer.Trace(">>>");

            IDictionary<string, string> parsedValues = DeviceStateEventParser.Parse(dhEvent);
            if (parsedValues == null)
            {
                return;
            }

            var eventName = parsedValues["eventname"];

	        Tracer.Trace( dhEvent );
			
            // Charging is true only for the value "1"; for example charging "1" and batterylevel
            // "57" set IsCharging true and Level 57. A level that is not an integer throws, and
            // the catch traces it.
            if (eventName == "batteryevent")
            {
                try
                {
	                _battery.IsCharging = parsedValues["charging"] == "1" ? true : false;
                    _battery.Level = int.Parse(parsedValues["batterylevel"]);
                    DeviceHub.App.Utils.UsbDockFirmwareUpdate.OnRpcEvent(dhEvent);
                    Tracer.Trace("battery level: " + parsedValues["batterylevel"]);
                    Tracer.Trace("Charging: " + parsedValues["charging"]);
                }
                catch (Exception ex)
                {
                    string message = string.Format("Exception when handling DH event {0}", dhEvent);
                    Tracer.Trace(message, TRACE_ZONE.ERROR);
                    Tracer.Trace(ex.ToString(), TRACE_ZONE.ERROR);
                }
            }
            else if (eventName == "btradioevent")
            {
            }
            else if ((eventName == "btdeviceevent") || (eventName == "wiredheadset") || (eventName == "wiredheadsetwithmic"))
            {
                // Device objects are updated on the UI thread; the container is rescanned first so
                // the parsed device can be matched against the current list.
                Execute.OnUiThread( () =>
                                    {
                                        if (_deviceContainer == null)
                                        {
                                            return;
                                        }

                                        _deviceContainer.ScanDevices(RpcInterface);

                                        Device deviceEvent = DeviceParser.Parse(dhEvent, RpcInterface);
                                        if (deviceEvent == null)
                                        {
                                            return;
                                        }

                                        // Bluetooth and wired headset events are matched to a
                                        // paired device by BluetoothAddress; with no match the
                                        // parsed values are dropped.
                                        Device device = _deviceContainer.PairedDevices.FirstOrDefault((i) => i.BluetoothAddress == deviceEvent.BluetoothAddress );
                                        if (device != null)
                                        {
                                            device.UpdateProperties(deviceEvent);
                                        }
                                    });
            }
            else if (eventName == "usbdockevent")
            {
                Tracer.Trace("USB dock event");
                Execute.OnUiThread(() =>
                                   {
                                       if (_deviceContainer == null)
                                       {
                                           return;
                                       }

                                       _deviceContainer.ScanDevices(RpcInterface);
                                       Device deviceEvent = DeviceParser.Parse(dhEvent, RpcInterface);

                                       if (deviceEvent == null)
                                       {
                                           return;
                                       }

                                       // Dock events are matched by UsbSerialNumber among paired
                                       // UsbDockDevice entries instead of by address.
                                       Device device = _deviceContainer.PairedDevices.FirstOrDefault((i) =>
                                                                                                     {
                                                                                                         return i is UsbDockDevice &&
                                                                                                             (i as UsbDockDevice).UsbSerialNumber == (deviceEvent as UsbDockDevice).UsbSerialNumber;
                                                                                                     });
                                       if (device != null)
                                       {
                                           device.UpdateProperties(deviceEvent);
                                       }

                                       // The firmware updater gets every dock event that parsed to
                                       // a device, whether or not a paired dock matched.
                                       DeviceHub.App.Utils.UsbDockFirmwareUpdate.OnRpcEvent(dhEvent);
                                   });
            }
            else if (eventName == "updateprogressevent")
            {
                Tracer.Trace("Update progress event");
                // Devices are rescanned only when the status is "completed" or "failed"; the
                // firmware updater receives every progress event.
                if (parsedValues.ContainsKey("updatestatus"))
                {
                    if(parsedValues["updatestatus"] == "completed" || parsedValues["updatestatus"] == "failed")
                    {
                        Tracer.Trace("Update status: " + parsedValues["updatestatus"]);
                        _deviceContainer.ScanDevices(RpcInterface);
                    }
                }
                DeviceHub.App.Utils.UsbDockFirmwareUpdate.OnRpcEvent(dhEvent);
            }

            Tracer.Trace("<<<");
        }

        /// <summary>
        /// Restores the content transitions after the app has launched.
        /// </summary>
        void RootFrame_FirstNavigated(object sender, NavigationEventArgs e)
        {
            var rootFrame = sender as Frame;
            // Uses the transitions saved in FinishFrameSetUp, or a single
            // NavigationThemeTransition when none were saved, then unsubscribes so this runs once
            // per frame.
            rootFrame.ContentTransitions = this.transitions ?? new TransitionCollection() { new NavigationThemeTransition() };
            rootFrame.Navigated -= this.RootFrame_FirstNavigated;
        }
                
        /// <summary>
        /// Invoked when application execution is being suspended.  Application state is saved
        /// without knowing whether the application will be terminated or resumed with the contents
        /// of memory still intact.
        /// </summary>
        /// <param name="sender">The source of the suspend request.</param>
        /// <param name="e">Details about the suspend request.</param>
        private async void OnSuspending(object sender, SuspendingEventArgs e)
        {
            Tracer.Trace(">>>");
            // The deferral keeps suspension pending until SaveAsync has finished writing the
            // session state.
            SuspendingDeferral deferral = e.SuspendingOperation.GetDeferral();
            await DeviceHub.App.Common.SuspensionManager.SaveAsync();
            deferral.Complete();

            Tracer.Trace("<<<");
        }
    }
}
