/*
 * Shows a paired accessory on a map control created in code: the accessory's last-seen point, the
 * phone's own position and an icon with an animated signal ring. Dependency property callbacks
 * pass the inputs (last-seen info, connection state, device identity, brush, tag icon) on to Open
 * and SetAccessoryIcon. Open lazily builds the map, a Geolocator and the overlay children.
 * SetAccessoryIcon builds and attaches the icon tree once per map control and then calls
 * RefreshAccessoryIcon, which derives a MapUIState and restyles only when that state changes.
 * SetCurrentLocation and CenterMap run through Execute.OnUiThread to get the device position and
 * frame the view. Close and CleanMapControl detach everything, so a later Open starts from a new
 * map control.
 */
using Common;
using Common.Models;
using Common.TreasureTag;
using Common.Utils;
using Microsoft.Phone.AccessoryManager.AbstractionLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Maps;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Utils;

namespace DeviceHub.App.UserControls
{
    public sealed partial class AccessoryFinderMap : UserControl, INotifyPropertyChanged
    {
        #region Members
        /// <summary>
        /// Assigned to MapServiceToken each time CreateMapControl builds a new map control.
        /// </summary>
        private readonly string MAPSERVICETOKEN = "YOUR_MAP_SERVICE_TOKEN";

        /// <summary>
        /// Accessory position copied from LastSeenInfo.Geopoint; null means no known location,
        /// which is what IsAccessoryLocationAvailable tests and what steers RefreshAccessoryIcon,
        /// SetAccessoryIconLocation and CenterMap.
        /// </summary>
        private Geopoint _accessoryLocation;
        /// <summary>
        /// Circle behind the accessory image; RefreshAccessoryIcon switches it between a 72-pixel
        /// translucent disc and a 210-pixel dark disc depending on the UI state.
        /// </summary>
        private Ellipse _accessoryBackground;
        /// <summary>
        /// Faint ring circle (resting opacity 0.2), filled with BackgroundBrush only in the
        /// ConnectedMap state.
        /// </summary>
        private Ellipse _accessorySignal;
        /// <summary>
        /// Second ring circle that stays transparent until AnimateTagRinging fills it, and turns
        /// transparent again when SignalCopy_Ring completes.
        /// </summary>
        private Ellipse _accessorySignalCopy;
        /// <summary>
        /// Container placed on the map at the accessory position; it holds the three circles and
        /// then _accessoryIconGrid, so the icon grid is drawn on top of them.
        /// </summary>
        private Grid _accessoryRootGrid;
        /// <summary>
        /// Holds the accessory image and, for tag accessories, the small reminder image laid over
        /// it.
        /// </summary>
        private Grid _accessoryIconGrid;
        private Image _accessoryIcon;
        /// <summary>
        /// Small 14-pixel tag icon, only created when AccessoryInfo.IsTreasureTag is true for
        /// AccessoryId.
        /// </summary>
        private Image _reminderImage;
        /// <summary>
        /// Device position; the default (0,0) is read by IsCurrentLocationAvailable as no position
        /// yet, and SetCurrentLocation resets to it on unauthorized access.
        /// </summary>
        private BasicGeoposition _currentLocation = new BasicGeoposition();
        /// <summary>
        /// Ring-and-dot marker for the device position, shown only while TouchEnabled is set.
        /// </summary>
        private UIElement _currentLocationIcon;
        private LastSeenControl _lastSeenControl;
        /// <summary>
        /// Created in code by CreateMapControl and set back to null by CleanMapControl; most
        /// methods here dereference it and expect it to exist.
        /// </summary>
        private MapControl MapControl;

        /// <summary>
        /// Set once LastSeenInfoChanged has handed last-seen data to _lastSeenControl;
        /// IsCurrentLocationNeeded requires it before querying the device position in the
        /// connected, non-touch case.
        /// </summary>
        private bool _lastSeenInfoInitialized = false;
        /// <summary>
        /// Created in Open only when location usage is allowed; Close unhooks and drops it, and
        /// RefreshAccessoryIcon reads its LocationStatus to force the map off.
        /// </summary>
        private Geolocator _locator;
        /// <summary>
        /// Once set, SetCurrentLocation stops calling CenterMap, so later position updates do not
        /// move a view that already frames both points; CenterMap clears it again when it centres
        /// on the accessory alone.
        /// </summary>
        private bool _middlePointCenteredDone = false;
        /// <summary>
        /// Guards Open so only the first call, or a forced one, queues an initial CenterMap.
        /// </summary>
        private bool _initialCenteringDone = false;

        /// <summary>
        /// Raised by the IsMapEnabled setter, and only when the value actually flips.
        /// </summary>
        public event System.EventHandler MapEnabledChanged;
        /// <summary>
        /// Raised from UpdateLocationUsage with the Geolocator status arguments, for the Disabled
        /// and Ready statuses only.
        /// </summary>
        public event System.EventHandler<StatusChangedEventArgs> MapStatusChanged;

        /// <summary>
        /// Last state applied by RefreshAccessoryIcon; reset to Unknown whenever a new map control
        /// is created so that the next refresh restyles the new control.
        /// </summary>
        private MapUIState _mapUiState = MapUIState.Unknown;

        private bool _isMapEnabled = false;

        /// <summary>
        /// Set when the icon tree has been attached to the current map control; CleanMapControl
        /// clears it so the tree is attached again to the next control.
        /// </summary>
        private bool _accessoryIconSet = false;

        /// <summary>
        /// Layout modes chosen by RefreshAccessoryIcon from IsConnected and location availability;
        /// Unknown is both the start value and the result when BackgroundBrush is null, and is
        /// never applied to the visuals.
        /// </summary>
        public enum MapUIState
        {
            Unknown,
            ConnectedNoMap,
            ConnectedMap,
            DisconnectedNoMap,
            DisconnectedMap,
        }
        #endregion

        #region DependencyProperties
        /// <summary>
        /// Default comes from LastKnown.Location; no changed callback is registered, so the value
        /// is only read when CreateMapControl copies it into a new map control.
        /// </summary>
        public static DependencyProperty CenterProperty =
               DependencyProperty.Register("Center", typeof(Geopoint), typeof(AccessoryFinderMap), new PropertyMetadata(LastKnown.Location));

        /// <summary>
        /// A zero zoom level is skipped by ZoomLevelChanged; the value reaches the map control only
        /// when CreateMapControl builds it.
        /// </summary>
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(double), typeof(AccessoryFinderMap), new PropertyMetadata(0.0, ZoomLevelChanged));

        public static readonly DependencyProperty LastSeenInfoProperty =
            DependencyProperty.Register("LastSeenInfo", typeof(LastSeenInformation), typeof(AccessoryFinderMap), new PropertyMetadata(null, LastSeenInfoChanged));

        public static readonly DependencyProperty LastSeenInfoEnabledProperty =
            DependencyProperty.Register("LastSeenInfoEnabled", typeof(bool), typeof(AccessoryFinderMap), new PropertyMetadata(false, LastSeenInfoEnabledChanged));

        public static readonly DependencyProperty TouchEnabledProperty =
            DependencyProperty.Register("TouchEnabled", typeof(bool), typeof(AccessoryFinderMap), new PropertyMetadata(false, TouchEnabledChanged));

        public static readonly DependencyProperty TransformOriginProperty =
            DependencyProperty.Register("TransformOrigin", typeof(Point), typeof(AccessoryFinderMap), new PropertyMetadata(new Point(), TransformOriginChanged));

        public static readonly DependencyProperty AccessoryIdProperty =
            DependencyProperty.Register("AccessoryId", typeof(AccessoryId), typeof(AccessoryFinderMap), new PropertyMetadata(AccessoryId.None, AccessoryIdChanged));

        /// <summary>
        /// Used as the image fallback in GetDeviceImageSource when AccessoryId matches no known
        /// case; null means no class information.
        /// </summary>
        public static readonly DependencyProperty DeviceClassProperty =
            DependencyProperty.Register("DeviceClass", typeof(ClassOfDevice), typeof(AccessoryFinderMap), new PropertyMetadata(null, DeviceClassChanged));

        /// <summary>
        /// Must be non-null for the accessory icon to be built or restyled: SetAccessoryIcon,
        /// RefreshAccessoryIcon and AnimateTagRinging all do nothing without it.
        /// </summary>
        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(AccessoryFinderMap), new PropertyMetadata(null, BackgroundBrushChanged));

        /// <summary>
        /// Setting it to true starts AnimateTagRinging; setting it to false does not stop a ring
        /// that is already running.
        /// </summary>
        public static readonly DependencyProperty SwingAnimationProperty =
            DependencyProperty.Register("SwingAnimation", typeof(bool), typeof(AccessoryFinderMap), new PropertyMetadata(false, SwingAnimationChanged));

        public static readonly DependencyProperty IsConnectedProperty =
            DependencyProperty.Register("IsConnected", typeof(bool), typeof(AccessoryFinderMap), new PropertyMetadata(false, IsConnectedChanged));

        public static readonly DependencyProperty TagIconProperty =
            DependencyProperty.Register("TagIcon", typeof(TagIconType), typeof(AccessoryFinderMap), new PropertyMetadata(TagIconType.Default, TagIconChanged));
        #endregion

        #region Managed Event Callbacks
        /// <summary>
        /// Writes a non-zero value back through the ZoomLevel property; a zero value is left alone.
        /// </summary>
        private static void ZoomLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            var zoomLevel = (double)e.NewValue;
            if (map != null)
            {
                if (zoomLevel != 0)
                {
                    map.ZoomLevel = zoomLevel;
                }
            }
        }

        /// <summary>
        /// Reacts to new last-seen data: makes sure the map and its overlays exist, copies the
        /// point into _accessoryLocation, pushes the data to _lastSeenControl and rebuilds the
        /// icon. A null value only clears MapControl.MapElements.
        /// </summary>
        private static void LastSeenInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            var lastSeenInfo = e.NewValue as LastSeenInformation;
            if (map != null)
            {
                if (lastSeenInfo != null)
                {
                    map.LastSeenInfo = lastSeenInfo;

                    // Open also creates the map control and locator, but it returns before
                    // creating _lastSeenControl when location usage is not allowed, which is why
                    // the control is checked again below.
                    if (map._lastSeenControl == null)
                    {
                        Tracer.Trace("Open");
                        map.Open();
                    }

                    // Setting _accessoryLocation has to be throughout LastSeenInfo (not the below LastSeeninfo.Geopoint). 
                    // This is because SetCurrentLocation() is still needed afterwards.
                    if (map.LastSeenInfo.Geopoint != null)
                    {
                        // From here the accessory position follows the last-seen point; later
                        // moves arrive through LastSeenInfo_PropertyChanged.
                        map._accessoryLocation = map.LastSeenInfo.Geopoint;
                        Tracer.Trace(string.Format("Accessory location set. Lat:{0} Lon:{1}", map._accessoryLocation.Position.Latitude, map._accessoryLocation.Position.Longitude));
                    }

                    // Only reached when Open managed to create the view; marking
                    // _lastSeenInfoInitialized lets IsCurrentLocationNeeded query the device
                    // position in the connected, non-touch case.
                    if (map._lastSeenControl != null)
                    {
                        map._lastSeenControl.LastSeenInformation = map.LastSeenInfo;
                        map.AddLastSeenInfo();
                        map._lastSeenInfoInitialized = true;
                    }

                    // Passing false keeps an existing reminder image; the icon tree is built here
                    // only if BackgroundBrush is already set.
                    map.SetAccessoryIcon(false);
                }
                else
                {
                    map.RemoveLastSeenInfo();
                }
            }
        }

        /// <summary>
        /// Fades _lastSeenControl in or out over 600 ms. The target opacity is 1 only when the
        /// property is true and an accessory location is known; every other case fades to 0. The
        /// fade starts from the current opacity, so a toggle partway through continues from where
        /// the control is.
        /// </summary>
        private static void LastSeenInfoEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                map.LastSeenInfoEnabled = (bool)e.NewValue;

                if (map._lastSeenControl == null)
                {
                    Tracer.Trace("Open");
                    // Opened here so the view exists before it is animated.
                    map.Open();
                }

                if (map._lastSeenControl == null)
                {
                    return;
                }

                var storyboard = new Storyboard();

                DoubleAnimation animationOpacity = new DoubleAnimation();
                animationOpacity.From = map._lastSeenControl.Opacity;

                // Made visible before animating so a fade-in can be seen; a fade-out leaves it
                // Visible at opacity 0.
                map._lastSeenControl.Visibility = Visibility.Visible;

                if (map.LastSeenInfoEnabled)
                {
                    if (map.IsAccessoryLocationAvailable())
                    {
                        // When location info is available, show it. Otherwise keep it hidden.
                        animationOpacity.To = 1;
                    }
                    else
                    {
                        animationOpacity.To = 0;
                    }
                }
                else
                {
                    animationOpacity.To = 0;
                }

                Storyboard.SetTarget(animationOpacity, map._lastSeenControl);
                Storyboard.SetTargetProperty(animationOpacity, "Opacity");
                animationOpacity.Duration = new Duration(TimeSpan.FromMilliseconds(600));

                storyboard.Children.Add(animationOpacity);
                storyboard.Begin();
            }
        }

        /// <summary>
        /// Turning touch on opens the map if no locator exists yet; turning it off changes nothing
        /// here, and the touch state is only read on later refreshes.
        /// </summary>
        private static void TouchEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                map.TouchEnabled = (bool)e.NewValue;

                if (map._locator == null && map.TouchEnabled)
                {
                    Tracer.Trace("Open");
                    map.Open();
                }
            }
        }

        /// <summary>
        /// As an async void callback it returns to the property setter before CenterMap finishes;
        /// SetTransformOrigin needs MapControl to exist already.
        /// </summary>
        private async static void TransformOriginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                map.TransformOrigin = (Point)e.NewValue;

                // Applies the origin to the map control first and then recentres, so the new view
                // uses it.
                map.SetTransformOrigin((Point)e.NewValue);

                Tracer.Trace("Center map");
                await map.CenterMap();
            }
        }

        /// <summary>
        /// Rebuilds the icon on an identity change; SetAccessoryIcon reuses an existing
        /// _accessoryIcon, so a different image is only picked when no icon has been created yet.
        /// </summary>
        private static void AccessoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                if (map.AccessoryId != (AccessoryId)e.NewValue)
                {
                    map.AccessoryId = (AccessoryId)e.NewValue;

                    map.SetAccessoryIcon(false);
                }
            }
        }

        private static void DeviceClassChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                if (map.DeviceClass != (ClassOfDevice)e.NewValue)
                {
                    map.DeviceClass = (ClassOfDevice)e.NewValue;

                    map.SetAccessoryIcon(false);
                }
            }
        }

        /// <summary>
        /// Besides rebuilding, calls RefreshAccessoryIcon so the new brush can reach the circles;
        /// that method only restyles when the UI state changes.
        /// </summary>
        private static void BackgroundBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                if (map.BackgroundBrush != (Brush)e.NewValue)
                {
                    map.BackgroundBrush = (Brush)e.NewValue;

                    map.SetAccessoryIcon(false);
                    map.RefreshAccessoryIcon();
                }
            }
        }

        private static void SwingAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                map.SwingAnimation = (bool)e.NewValue;
                if (map.SwingAnimation)
                {
                    map.AnimateTagRinging();
                }
            }
        }

        private static void IsConnectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace();

            var map = d as AccessoryFinderMap;

            if (map != null)
            {
                if (map.IsConnected != (bool)e.NewValue)
                {
                    map.IsConnected = (bool)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Always calls SetAccessoryIcon(true) so the reminder image picks up the new
        /// TagIconSource, whatever the guard below decides.
        /// </summary>
        private static void TagIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Tracer.Trace(string.Format("TagIcon: {0}", (TagIconType)e.NewValue));
            var map = d as AccessoryFinderMap;
            if (map != null)
            {
                if (map.TagIcon != (TagIconType)e.NewValue)
                {
                    map.TagIcon = (TagIconType)e.NewValue;
                }

                map.SetAccessoryIcon(true);
            }
        }
        #endregion

        #region Structure
        /// <summary>
        /// The getter only traces when the data or its Geopoint is missing; it still returns the
        /// stored value, which may be null.
        /// </summary>
        public LastSeenInformation LastSeenInfo
        {
            get
            {
                var lsi = (LastSeenInformation)GetValue(LastSeenInfoProperty);
                if (lsi == null || lsi.Geopoint == null)
                {
                    Tracer.Trace("get: LastSeenInfo not available");
                }
                return lsi;
            }
            set
            {
                SetValue(LastSeenInfoProperty, value);
            }
        }

        public bool LastSeenInfoEnabled
        {
            get
            {
                return (bool)GetValue(LastSeenInfoEnabledProperty);
            }
            set
            {
                SetValue(LastSeenInfoEnabledProperty, value);
            }
        }

        public bool TouchEnabled
        {
            get
            {
                return (bool)GetValue(TouchEnabledProperty);
            }
            set
            {
                SetValue(TouchEnabledProperty, value);
            }
        }

        public Point TransformOrigin
        {
            get
            {
                return (Point)GetValue(TransformOriginProperty);
            }
            set
            {
                SetValue(TransformOriginProperty, value);
            }
        }

        public AccessoryId AccessoryId
        {
            get
            {
                return (AccessoryId)GetValue(AccessoryIdProperty);
            }
            set
            {
                SetValue(AccessoryIdProperty, value);
            }
        }

        public ClassOfDevice DeviceClass
        {
            get
            {
                return (ClassOfDevice)GetValue(DeviceClassProperty);
            }
            set
            {
                SetValue(DeviceClassProperty, value);
            }
        }

        public Brush BackgroundBrush
        {
            get
            {
                return (Brush)GetValue(BackgroundBrushProperty);
            }
            set
            {
                SetValue(BackgroundBrushProperty, value);
            }
        }

        public double ZoomLevel
        {
            get
            {
                return (double)GetValue(ZoomLevelProperty);
            }
            set
            {
                SetValue(ZoomLevelProperty, value);
            }
        }

        public Geopoint Center
        {
            get
            {
                return GetValue(CenterProperty) as Geopoint;
            }
            set
            {
                SetValue(CenterProperty, value);
            }
        }

        /// <summary>
        /// Each read builds a new BitmapImage through GetDeviceImageSource, so two reads give two
        /// separate image objects.
        /// </summary>
        public ImageSource DeviceImageSource
        {
            get
            {
                return GetDeviceImageSource();
            }
        }

        public bool SwingAnimation
        {
            get
            {
                return (bool)GetValue(SwingAnimationProperty);
            }
            set
            {
                SetValue(SwingAnimationProperty, value);
            }
        }

        public bool IsConnected
        {
            get
            {
                return (bool)GetValue(IsConnectedProperty);
            }
            set
            {
                SetValue(IsConnectedProperty, value);
            }
        }

        /// <summary>
        /// False when no position has been stored ((0,0) counts as none) or when there is neither
        /// an accessory location nor a connection. Example: connected, accessory location null,
        /// position (60.17, 24.94) gives true; the same position while disconnected gives false.
        /// </summary>
        public bool IsCurrentLocationAvailable
        {
            get
            {
                if ((_currentLocation.Longitude == 0 && _currentLocation.Latitude == 0) || (!IsAccessoryLocationAvailable() && !IsConnected))
                {
                    return false;
                }
                return true;
            }
        }

        public TagIconType TagIcon
        {
            get
            {
                return (TagIconType)GetValue(TagIconProperty);
            }
            set
            {
                SetValue(TagIconProperty, value);
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// DataContext is set to the control itself so bindings inside RootControl resolve against
        /// these properties.
        /// </summary>
        public AccessoryFinderMap()
        {
            Tracer.Trace();
            this.InitializeComponent();

            this.RootControl.DataContext = this;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Create map control and initialize basics
        /// </summary>
        private void CreateMapControl()
        {
            // Runs once per map control lifetime; the new control starts transparent and
            // RefreshAccessoryIcon makes it visible when a map state is applied.
            if (MapControl == null)
            {
                MapControl = new MapControl();
                MapControl.Opacity = 0;
                // Forces the next RefreshAccessoryIcon to restyle this new control even if the
                // computed state equals the one used with the previous control.
                _mapUiState = MapUIState.Unknown;

                this.RootControl.Children.Add(MapControl);

                MapControl.MapServiceToken = MAPSERVICETOKEN;
                MapControl.Center = this.Center;
                MapControl.ZoomLevel = this.ZoomLevel;
            }
        }

        /// <summary>
        /// Tells whether the device location has to be queried.
        /// </summary>
        private bool IsCurrentLocationNeeded()
        {
            Tracer.Trace();

            var accessoryLocationAvailable = IsAccessoryLocationAvailable();

            Tracer.Trace(string.Format("TouchEnabled:{0} AccessoryLocationAvailable:{1} IsConnected:{2}",
                this.TouchEnabled, accessoryLocationAvailable, this.IsConnected));

            // True whenever touch is on; otherwise only for a connected accessory with no known
            // location once last-seen data has been set up, the case where
            // SetAccessoryIconLocation puts the icon at the device position.
            if (this.TouchEnabled)
            {
                Tracer.Trace("return true");
                return true;
            }
            else if (!this.TouchEnabled && this.IsConnected
                                        && !accessoryLocationAvailable
                                        && this._lastSeenInfoInitialized)
            {
                Tracer.Trace("return true");
                return true;
            }

            Tracer.Trace("return false");
            return false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Open
        /// </summary>
        public void Open(bool forceCenter = false)
        {
            Tracer.Trace();

            // The map control is created before the permission check, so it exists after Open even
            // when location usage is not allowed; the locator, position marker and last-seen view
            // are then left uncreated.
            CreateMapControl();

            var applicationSettings = new ApplicationSettings();
            if (!applicationSettings.IsLocationUsageAllowed)
            {
                return;
            }

            if (_locator == null)
            {
                Tracer.Trace("initialize _locator");

                // High accuracy, a report every 15000 ms and a 10 m movement threshold.
                _locator = new Geolocator
                {
                    DesiredAccuracy = PositionAccuracy.High,
                    ReportInterval = (uint)TimeSpan.FromSeconds(15).TotalMilliseconds,
                    MovementThreshold = 10        // The units are meters.
                };

                // Removing before adding keeps one subscription per handler.
                _locator.PositionChanged -= OnLocatorPositionChanged;
                _locator.PositionChanged += OnLocatorPositionChanged;

                _locator.StatusChanged -= OnLocatorStatusChanged;
                _locator.StatusChanged += OnLocatorStatusChanged;
            }

            // The marker starts collapsed; SetCurrentLocation places and shows it when
            // TouchEnabled is set.
            if (_currentLocationIcon == null)
            {
                Tracer.Trace("initialize _currentLocationIcon");
                _currentLocationIcon = CreateCurrentLocationIcon();
                MapControl.Children.Add(_currentLocationIcon);
            }

            if (_lastSeenControl == null)
            {
                Tracer.Trace("initialize _lastSeenControl");
                _lastSeenControl = new LastSeenControl();
                // Starts transparent; LastSeenInfoEnabledChanged fades it in.
                _lastSeenControl.Opacity = 0;
                MapControl.Children.Add(_lastSeenControl);
            }

            // The flag is set before the work is queued, so repeated Open calls do not queue
            // another centering; forceCenter, passed when the accessory location changes, bypasses
            // it.
            if (!_initialCenteringDone || forceCenter)
            {
                _initialCenteringDone = true;
                // In some cases this called multiple times concurrently leading to exception in centering map.
                Execute.OnUiThread(async () =>
                {
                    try
                    {
                        Tracer.Trace(string.Format("Center map. Forced: {0}", forceCenter));
                        await CenterMap();
                    }
                    catch (Exception) { }
                });
            }
        }

        private Grid CreateCurrentLocationIcon()
        {
            // Builds a 30-pixel black ring with a 12-pixel accent-coloured dot, collapsed until
            // SetCurrentLocation places it.
            var currentLocationIcon = new Grid();
            currentLocationIcon.Height = 30;
            currentLocationIcon.Width = 30;
            currentLocationIcon.Visibility = Visibility.Collapsed;

            var stroke = new Ellipse();
            stroke.Height = 30;
            stroke.Width = 30;
            stroke.Fill = new SolidColorBrush(Colors.Transparent);
            stroke.Stroke = new SolidColorBrush(Colors.Black);
            stroke.StrokeThickness = 4;

            currentLocationIcon.Children.Add(stroke);

            var backGround = new Ellipse();
            backGround.Height = 12;
            backGround.Width = 12;
            backGround.Fill = Helper.SystemAccentBrush;

            currentLocationIcon.Children.Add(backGround);

            return currentLocationIcon;
        }

        /// <summary>
        /// Only Disabled and Ready are handled; other statuses are only traced. Both cases refresh
        /// the icon, which hides the map while the locator is Disabled, and then report through
        /// UpdateLocationUsage.
        /// </summary>
        private void OnLocatorStatusChanged(Geolocator sender, StatusChangedEventArgs args)
        {
            Tracer.Trace(string.Format("OnLocatorStatusChanged: {0}", args.Status));

            switch (args.Status)
            {
                case PositionStatus.Disabled:
                    Execute.OnUiThread(() =>
                    {
                        RefreshAccessoryIcon();
                        UpdateLocationUsage(false, args);
                    });
                    break;

                case PositionStatus.Ready:
                    Execute.OnUiThread(() =>
                    {
                        RefreshAccessoryIcon();
                        UpdateLocationUsage(true, args);
                    });
                    break;
            }
        }

        /// <summary>
        /// Sends the enabled flag through Helper.UpdateLocationUsageToService and forwards the
        /// Geolocator status to MapStatusChanged subscribers; the handler is copied to a local
        /// first so an unsubscribe between the check and the call cannot leave a null to invoke.
        /// </summary>
        private void UpdateLocationUsage(bool locationUsageEnabled, StatusChangedEventArgs args)
        {
            var applicationSettings = new ApplicationSettings();
            Helper.UpdateLocationUsageToService(applicationSettings, locationUsageEnabled);

            var tmpEvent = this.MapStatusChanged;
            if (tmpEvent != null)
            {
                tmpEvent(this, args);
            }
        }

        /// <summary>
        /// Close map control and free all map related resources
        /// </summary>
        public void Close()
        {
            Tracer.Trace();

            // Hidden first so the teardown below is not seen.
            RootControl.Visibility = Visibility.Collapsed;

            if (MapControl != null && _currentLocationIcon != null)
            {
                MapControl.Children.Remove(_currentLocationIcon);
            }

            if (MapControl != null && _lastSeenControl != null)
            {
                MapControl.Children.Remove(_lastSeenControl);
            }

            // Dropping the locator means the next Open creates a new one and subscribes again.
            if (_locator != null)
            {
                _locator.StatusChanged -= OnLocatorStatusChanged;
                _locator.PositionChanged -= OnLocatorPositionChanged;
                _locator = null;
            }

            // Setting LastSeenInfo to null also fires LastSeenInfoChanged, whose null branch
            // clears MapControl.MapElements; MapControl still exists at this point.
            if (LastSeenInfo != null)
            {
                LastSeenInfo.PropertyChanged -= LastSeenInfo_PropertyChanged;
                if (_lastSeenControl != null)
                {
                    _lastSeenControl.Cleanup();
                }
                LastSeenInfo = null;
            }

            // This order matters: ClearRootGrid returns at once when MapControl is null, so it has
            // to run before CleanMapControl drops the control.
            ClearRootGrid();
            CleanMapControl();
        }

        /// <summary>
        /// Detaches all map children and the control itself, forgets the overlays tied to it and
        /// resets _accessoryIconSet so SetAccessoryIcon attaches the icon tree to the next control.
        /// The root and icon grids are emptied but kept for reuse.
        /// </summary>
        public void CleanMapControl()
        {
            if (MapControl != null)
            {
                MapControl.Children.Clear();
                this.RootControl.Children.Remove(MapControl);
                MapControl.DataContext = null;

                MapControl = null;

                _accessoryIconSet = false;
                _currentLocationIcon = null;
                _lastSeenControl = null;
                if (_accessoryRootGrid != null)
                {
                    _accessoryRootGrid.Children.Clear();
                }
                if (_accessoryIconGrid != null)
                {
                    _accessoryIconGrid.Children.Clear();
                }
            }

            // Forces a full collection, waits for finalizers, then collects again so objects
            // released by those finalizers are reclaimed too.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Removes icon parts that sit directly in MapControl.Children rather than inside
        /// _accessoryRootGrid, clears their fill or source and forgets them, then takes
        /// _accessoryRootGrid off the map. Parts held inside the root grid stay where they are and
        /// are kept.
        /// </summary>
        private void ClearRootGrid()
        {
            Tracer.Trace();

            if (MapControl == null)
            {
                return;
            }

            if (_accessorySignal != null && !_accessoryRootGrid.Children.Contains(_accessorySignal))
            {
                ((Ellipse)_accessorySignal).Fill = null;
                MapControl.Children.Remove(_accessorySignal);
                _accessorySignal = null;
            }

            if (_accessorySignalCopy != null && !_accessoryRootGrid.Children.Contains(_accessorySignalCopy))
            {
                ((Ellipse)_accessorySignalCopy).Fill = null;
                MapControl.Children.Remove(_accessorySignalCopy);
                _accessorySignalCopy = null;
            }

            if (_accessoryBackground != null && !_accessoryRootGrid.Children.Contains(_accessoryBackground))
            {
                ((Ellipse)_accessoryBackground).Fill = null;
                MapControl.Children.Remove(_accessoryBackground);
                _accessoryBackground = null;
            }

            if (_accessoryIconGrid != null && !_accessoryRootGrid.Children.Contains(_accessoryIconGrid))
            {
                MapControl.Children.Remove(_accessoryIconGrid);
            }

            if (_accessoryIcon != null && !_accessoryRootGrid.Children.Contains(_accessoryIcon))
            {
                ((Image)_accessoryIcon).Source = null;
                MapControl.Children.Remove(_accessoryIcon); 
                _accessoryIcon = null;
            }

            if (_reminderImage != null && !_accessoryRootGrid.Children.Contains(_reminderImage))
            {
                ((Image)_reminderImage).Source = null;
                MapControl.Children.Remove(_reminderImage);
                _reminderImage = null;
            }

            if (_accessoryRootGrid != null && MapControl.Children.Contains(_accessoryRootGrid))
            {
                MapControl.Children.Remove(_accessoryRootGrid);           
            }
        }

        /// <summary>
        /// Keeps only the latitude and longitude of the new position, passes them through
        /// ChinaRegion.GetAdjustedBasicGeoposition, then refreshes through SetCurrentLocation,
        /// which may query the position again if IsCurrentLocationNeeded says so.
        /// </summary>
        private void OnLocatorPositionChanged(Geolocator sender, PositionChangedEventArgs args)
        {
            Tracer.Trace();

            var currentLocation = new BasicGeoposition()
            {
                Latitude = args.Position.Coordinate.Point.Position.Latitude,
                Longitude = args.Position.Coordinate.Point.Position.Longitude
            };

            _currentLocation = ChinaRegion.GetAdjustedBasicGeoposition(currentLocation);

            SetCurrentLocation(MapAnimationKind.None);
        }

        /// <summary>
        /// Maps each listed AccessoryId to a packaged image; any other id falls back on
        /// DeviceClass. DeviceMinor is compared as text with the enum member names, so it must hold
        /// the exact name. Example: an unlisted id whose DeviceMinor equals the hands-free member
        /// name gets the with-mic image.
        /// </summary>
        private ImageSource GetDeviceImageSource()
        {
            Tracer.Trace();

            string uri;

            switch (this.AccessoryId)
            {
                case AccessoryId.Amanda:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Amanda.png";
                    break;
                case AccessoryId.Angel:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Angel.png";
                    break;
                case AccessoryId.Guru:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Guru.png";
                    break;
                case AccessoryId.JblPlayUp:
                    uri = "ms-appx:///Assets/VisualAssets/Find_JPBPlayUp.png";
                    break;
                case AccessoryId.JblPowerUp:
                    uri = "ms-appx:///Assets/VisualAssets/Find_JPBPowerUp.png";
                    break;
                case AccessoryId.Peltori:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Peltori.png";
                    break;
                case AccessoryId.Kuikka:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Kuikka.png";
                    break;
                case AccessoryId.Myrsky:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Myrsky.png";
                    break;
                case AccessoryId.TreasureTag:
                    uri = "ms-appx:///Assets/VisualAssets/Find_TreasureTag.png";
                    break;
                case AccessoryId.TreasureTagMini:
                    uri = "ms-appx:///Assets/VisualAssets/Find_TreasureTagMini.png";
                    break;
                case AccessoryId.Valora:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Valora.png";
                    break;
                case AccessoryId.Lulu:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Lulu.png";
                    break;
                case AccessoryId.Pisa:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Pisa.png";
                    break;
                case AccessoryId.Munchkin:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Munchkin.png";
                    break;
                case AccessoryId.GenericAudioNoMic:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Generic_AudioNoMic.png";
                    break;
                case AccessoryId.GenericAudioWithMic:
                    uri = "ms-appx:///Assets/VisualAssets/Find_Generic_AudioWithMic.png";
                    break;
                default:
                    // Unknown paired accessory. Fallback to defaults
                    if (this.DeviceClass != null)
                    {
                        // A hands-free audio device uses the with-mic image and a headset the
                        // no-mic image (their audio minor classes). Any other class uses the
                        // generic image.
                        if (DeviceClass.DeviceMinor == nameof(ClassOfDevice.ClassOfDeviceMinorAudioType.COD_AUDIO_MINOR_HANDS_FREE))
                        {
                            uri = "ms-appx:///Assets/VisualAssets/Find_Generic_AudioWithMic.png";
                        }
                        else if (DeviceClass.DeviceMinor == nameof(ClassOfDevice.ClassOfDeviceMinorAudioType.COD_AUDIO_MINOR_HEADSET))
                        {
                            uri = "ms-appx:///Assets/VisualAssets/Find_Generic_AudioNoMic.png";
                        }
                        else
                        {
                            uri = "ms-appx:///Assets/VisualAssets/Find_Generic_Bluetooth.png";
                        }
                    }
                    else
                    {
                        // This is our last solution so it come here only if device class or service information wasn't provided
                        uri = "ms-appx:///Assets/VisualAssets/Find_Generic_Bluetooth.png";
                    }
                    break;
            }

            // Every branch sets an absolute ms-appx URI, so UriKind.Absolute holds; a new
            // BitmapImage is built on each call.
            var imageUri = new Uri(uri, UriKind.Absolute);
            var imageSource = new BitmapImage(imageUri);

            return imageSource;
        }

        /// <summary>
        /// Places the last seen view on the map and refreshes the icons.
        /// </summary>
        private void AddLastSeenInfo()
        {
            Tracer.Trace();

            // Requires LastSeenInfo and MapControl to be non-null.
            var tempMapLastSeenView = _lastSeenControl;

            // Unsubscribing before subscribing keeps a single handler even though this runs for
            // every new last-seen value.
            LastSeenInfo.PropertyChanged -= LastSeenInfo_PropertyChanged;
            LastSeenInfo.PropertyChanged += LastSeenInfo_PropertyChanged;

            if (_accessoryLocation != null)
            {
                MapControl.SetLocation(tempMapLastSeenView, _accessoryLocation);
                // Anchor (0.5, 1) pins the bottom centre of the view to the accessory point, so
                // the view sits above it; ZIndex 100 draws it over siblings with a lower ZIndex.
                MapControl.SetNormalizedAnchorPoint(tempMapLastSeenView, new Point(0.5, 1));
                Canvas.SetZIndex(tempMapLastSeenView, 100);

                // Both branches refresh the device position the same way; only the placement of
                // the view depends on a known accessory location.
                SetCurrentLocation(MapAnimationKind.Bow);
            }
            else
            {
                SetCurrentLocation(MapAnimationKind.Bow);
            }

            SetAccessoryIcon();
        }

        /// <summary>
        /// Anchors the icon tree by its centre at the accessory point when known; otherwise, for a
        /// connected accessory with a device position, at that position; otherwise the position is
        /// left unchanged. Does nothing before SetAccessoryIcon has created _accessoryRootGrid.
        /// </summary>
        private void SetAccessoryIconLocation()
        {
            Tracer.Trace();

            if (_accessoryRootGrid == null)
            {
                return;
            }
           
            if (IsAccessoryLocationAvailable())
            {

                var accLoc = new BasicGeoposition()
                {
                    Latitude = _accessoryLocation.Position.Latitude,
                    Longitude = _accessoryLocation.Position.Longitude
                };

                MapControl.SetNormalizedAnchorPoint(_accessoryRootGrid, new Point(0.5, 0.5));
                MapControl.SetLocation(_accessoryRootGrid, new Geopoint(accLoc));
            }
            else if (IsConnected && IsCurrentLocationAvailable)
            {
                var curLoc = new BasicGeoposition()
                {
                    Latitude = _currentLocation.Latitude,
                    Longitude = _currentLocation.Longitude
                };

                MapControl.SetNormalizedAnchorPoint(_accessoryRootGrid, new Point(0.5, 0.5));
                MapControl.SetLocation(_accessoryRootGrid, new Geopoint(curLoc));
            }
        }

        /// <summary>
        /// Derives the UI state. No brush gives Unknown. Connected gives ConnectedMap when either
        /// location is available, else ConnectedNoMap. Disconnected gives DisconnectedMap only with
        /// an accessory location, else DisconnectedNoMap. A disabled locator overrides all of this
        /// and hides the map. Visuals are restyled only when the state changes, and the icon is
        /// then anchored again.
        /// </summary>
        private void RefreshAccessoryIcon()
        {
            Tracer.Trace();

            // Returns until SetAccessoryIcon has built the circles, since every branch below
            // touches them.
            if (_accessorySignal == null)
            {
                return;
            }

            // Stays Unknown when BackgroundBrush is null.
            var newMapUiState = MapUIState.Unknown;

            if (BackgroundBrush != null)
            {
                if (IsConnected)
                {
                    if (_accessoryLocation != null || this.IsCurrentLocationAvailable)
                    {
                        // Show map when connected and Accessory location is available
                        newMapUiState = MapUIState.ConnectedMap;
                    }
                    else
                    {
                        // Map is not available but we show the signal circle centered
                        newMapUiState = MapUIState.ConnectedNoMap;
                    }
                }
                else
                {
                    // Show map if we have Accessory location available
                    if (IsAccessoryLocationAvailable())
                    {
                        newMapUiState = MapUIState.DisconnectedMap;
                    }
                    else
                    {
                        newMapUiState = MapUIState.DisconnectedNoMap;
                    }
                }
            }

            // Checked after the state is computed but before it is stored: while location is
            // Disabled, every refresh hides the map and shows MapOffGrid, and _mapUiState keeps
            // its last value.
            if (_locator != null && _locator.LocationStatus == PositionStatus.Disabled)
            {
                //NOTE. Do not change ui state here, or location disabling does not work anymore!
                IsMapEnabled = false;
                MapControl.Opacity = 0;
                MapOffGrid.Visibility = Visibility.Visible;
                return;
            }

            // An Unknown result never overwrites the stored state.
            if (_mapUiState != newMapUiState && newMapUiState != MapUIState.Unknown)
            {
                Tracer.Trace(string.Format("Update map ui from {0} to {1}", _mapUiState.ToString(), newMapUiState.ToString()));
                _mapUiState = newMapUiState;

                switch (_mapUiState)
                {
                    // Small 88-pixel marker with a 72-pixel translucent circle and a visible
                    // signal ring, over the visible map.
                    case MapUIState.ConnectedMap:
                        IsMapEnabled = true;
                        MapControl.Opacity = 1;
                        MapOffGrid.Visibility = Visibility.Collapsed;

                        _accessorySignal.Visibility = Visibility.Visible;
                        _accessorySignal.Fill = BackgroundBrush;
                        _accessoryBackground.Visibility = Visibility.Visible;
                        _accessoryBackground.Opacity = 0.6;
                        _accessoryBackground.Height = 72;
                        _accessoryBackground.Width = 72;
                        _accessoryBackground.Fill = BackgroundBrush;
                        _accessoryBackground.StrokeThickness = 0;

                        _accessoryRootGrid.Visibility = Visibility.Visible;
                        _accessoryRootGrid.Height = 88;
                        _accessoryRootGrid.Width = 88;
                        _accessoryRootGrid.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                        _accessoryRootGrid.VerticalAlignment = VerticalAlignment.Center;
                        _accessoryRootGrid.Background = new SolidColorBrush(Colors.Transparent);
                        break;
                    // Large 210-pixel dark disc on a black root grid as wide as the window;
                    // whether the map shows is decided by the test below.
                    case MapUIState.ConnectedNoMap:
                        IsMapEnabled = false;

                        _accessorySignal.Visibility = Visibility.Collapsed;
                        _accessoryBackground.Visibility = Visibility.Visible;
                        _accessoryBackground.Opacity = 1;
                        _accessoryBackground.Height = 210;
                        _accessoryBackground.Width = 210;
                        _accessoryBackground.Fill = new SolidColorBrush(Color.FromArgb(0xFF, 0x1f, 0x1f, 0x1f));
                        _accessoryBackground.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x33, 0x33));
                        _accessoryBackground.StrokeThickness = 3;

                        // When physically disconnected, use touch enabled.
                        // When locally disconnected with location info available, use touch enabled.
                        // Otherwise use non-touch enabled.

                        if (TouchEnabled && !IsAccessoryLocationAvailable())
                        {
                            _accessoryRootGrid.Visibility = Visibility.Collapsed;
                            MapControl.Opacity = 0;
                            MapOffGrid.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            _accessoryRootGrid.Visibility = Visibility.Visible;
                            MapControl.Opacity = 1;
                            MapOffGrid.Visibility = Visibility.Collapsed;
                        }

                        // Height follows this control's Height property and width the window
                        // bounds, so the black backdrop spans the full window width.
                        _accessoryRootGrid.Height = this.Height;
                        _accessoryRootGrid.Width = Window.Current.Bounds.Width;
                        _accessoryRootGrid.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                        _accessoryRootGrid.VerticalAlignment = VerticalAlignment.Stretch;
                        _accessoryRootGrid.Background = new SolidColorBrush(Colors.Black);
                        break;
                    // Same marker layout as ConnectedMap but without the signal ring.
                    case MapUIState.DisconnectedMap:
                        IsMapEnabled = true;
                        MapControl.Opacity = 1;
                        MapOffGrid.Visibility = Visibility.Collapsed;

                        _accessorySignal.Visibility = Visibility.Collapsed;
                        _accessoryBackground.Visibility = Visibility.Visible;
                        _accessoryBackground.Opacity = 0.6;
                        _accessoryBackground.Height = 72;
                        _accessoryBackground.Width = 72;
                        _accessoryBackground.Fill = BackgroundBrush;
                        _accessoryBackground.StrokeThickness = 0;

                        _accessoryRootGrid.Visibility = Visibility.Visible;
                        _accessoryRootGrid.Height = 88;
                        _accessoryRootGrid.Width = 88;
                        _accessoryRootGrid.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                        _accessoryRootGrid.VerticalAlignment = VerticalAlignment.Center;
                        _accessoryRootGrid.Background = new SolidColorBrush(Colors.Transparent);
                        break;
                    // Map hidden and MapOffGrid shown, with the same full-width dark disc as
                    // ConnectedNoMap.
                    case MapUIState.DisconnectedNoMap:
                        IsMapEnabled = false;
                        MapControl.Opacity = 0;
                        MapOffGrid.Visibility = Visibility.Visible;

                        _accessorySignal.Visibility = Visibility.Collapsed;
                        _accessoryBackground.Visibility = Visibility.Visible;
                        _accessoryBackground.Opacity = 1;
                        _accessoryBackground.Height = 210;
                        _accessoryBackground.Width = 210;
                        _accessoryBackground.Fill = new SolidColorBrush(Color.FromArgb(0xFF, 0x1f, 0x1f, 0x1f));
                        _accessoryBackground.Stroke = new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x33, 0x33));
                        _accessoryBackground.StrokeThickness = 3;

                        _accessoryRootGrid.Visibility = Visibility.Visible;

                        _accessoryRootGrid.Height = this.Height;
                        _accessoryRootGrid.Width = Window.Current.Bounds.Width;
                        _accessoryRootGrid.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                        _accessoryRootGrid.VerticalAlignment = VerticalAlignment.Stretch;
                        _accessoryRootGrid.Background = new SolidColorBrush(Colors.Black);
                        break;
                }
                // Sizes and alignment may have changed, so the tree is anchored to its position
                // again.
                SetAccessoryIconLocation();
            }
        }

        /// <summary>
        /// Set and initialize the Accessory icon
        /// </summary>
        private void SetAccessoryIcon(bool reminderIconChanged = false)
        {
            Tracer.Trace();

            // Make sure map object are created and added to the map control
            Open();

            // Nothing is built without a BackgroundBrush. After Open, it creates the circles and
            // grids once and the accessory image once. It creates or replaces the reminder image
            // for tag accessories and attaches the tree once per map control. On a tag icon change
            // it swaps the reminder source, then refreshes the UI state.
            if (BackgroundBrush != null)
            {

                // The circles are created together with the root grid, so they exist whenever
                // _accessoryRootGrid does; their Names are what AnimateTagRinging's storyboards
                // target.
                if (_accessoryRootGrid == null)
                {
                    _accessoryRootGrid = new Grid();
                    _accessoryRootGrid.Height = 88;         // Default for the max size of the Icon  
                    _accessoryRootGrid.Width = 88;

                    _accessorySignal = new Ellipse();
                    _accessorySignal.Opacity = 0.2;
                    _accessorySignal.Height = 88;           // Default for the max size of the Icon
                    _accessorySignal.Width = 88;            // Default for the max size of the Icon
                    _accessorySignal.VerticalAlignment = VerticalAlignment.Center;
                    _accessorySignal.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                    _accessorySignal.Name = "AccessorySignal";

                    _accessorySignalCopy = new Ellipse();
                    _accessorySignalCopy.Opacity = 1;
                    _accessorySignalCopy.Height = 88;       // Default for the max size of the Icon
                    _accessorySignalCopy.Width = 88;        // Default for the max size of the Icon
                    _accessorySignalCopy.VerticalAlignment = VerticalAlignment.Center;
                    _accessorySignalCopy.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                    _accessorySignalCopy.Name = "AccessorySignalCopy";
                    _accessorySignalCopy.Fill = new SolidColorBrush(Colors.Transparent);

                    _accessoryBackground = new Ellipse();
                    _accessoryBackground.VerticalAlignment = VerticalAlignment.Center;
                    _accessoryBackground.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                    _accessoryBackground.Name = "AccessoryBackground";
                }

                if (_accessoryIconGrid == null)
                {
                    _accessoryIconGrid = new Grid();
                    _accessoryIconGrid.Height = 88;         // Default for the max size of the Icon 
                    _accessoryIconGrid.Width = 88;
                    _accessoryIconGrid.Name = "AccessoryIconGrid";
                }

                if (_accessoryIcon == null)
                {
                    // The accessory image is created only once, so later AccessoryId or
                    // DeviceClass changes do not replace it; AccessoryImage receives the same
                    // picture through its own BitmapImage.
                    if (this.AccessoryId != AccessoryId.None || this.DeviceClass != null)
                    {
                        Tracer.Trace("Create accessory icon");

                        AccessoryImage.Source = this.DeviceImageSource;

                        _accessoryIcon = new Image();
                        _accessoryIcon.Source = this.DeviceImageSource;
                        _accessoryIcon.Height = 72;             // Set the size with text, description, etc
                        _accessoryIcon.Width = 72;
                        _accessoryIcon.VerticalAlignment = VerticalAlignment.Center;
                        _accessoryIcon.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                        _accessoryIcon.RenderTransformOrigin = new Point(0.5, 0.5);
                    }
                    else
                    {
                        // If we are here, just return as we don't want to show anything if accessory type and class are not specified.
                        return;
                    }
                }

                if (AccessoryInfo.IsTreasureTag(this.AccessoryId))
                {
                    // Replaced on every tag icon change; when the tree is already attached, the
                    // new Image is not added, and the loop below updates the attached one instead.
                    if (_reminderImage == null || reminderIconChanged)
                    {
                        AccessoryTagImage.Source = this.TagIconSource;
                        _reminderImage = new Image();
                        _reminderImage.Source = this.TagIconSource;
                        _reminderImage.Height = 14;             // Size of the small icon.
                        _reminderImage.Width = 14;
                        _reminderImage.VerticalAlignment = VerticalAlignment.Center;
                        _reminderImage.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                        _reminderImage.RenderTransformOrigin = new Point(0.5, 0.5);
                    }
                }

                // All parts must exist and the tree must not be attached yet; stray parts left
                // directly on the map are removed first.
                if (!_accessoryIconSet
                    && _accessorySignal != null
                    && _accessorySignalCopy != null
                    && _accessoryRootGrid != null
                    && _accessoryBackground != null
                    && _accessoryIcon != null
                    && _accessoryIconGrid != null)
                {
                    _accessoryIconSet = true;
                    ClearAccessoryIconChilds();

                    // The root grid goes on the map before its children are added; the child order
                    // sets the drawing order, circles first and the icon grid last.
                    MapControl.Children.Add(_accessoryRootGrid);

                    _accessoryRootGrid.Children.Add(_accessorySignal);
                    _accessoryRootGrid.Children.Add(_accessorySignalCopy);
                    _accessoryRootGrid.Children.Add(_accessoryBackground);

                    _accessoryRootGrid.Children.Add(_accessoryIconGrid);
                    _accessoryIconGrid.Children.Add(_accessoryIcon);

                    if (_reminderImage != null)
                    {
                        _accessoryIconGrid.Children.Add(_reminderImage);
                    }
                }

                // If icon has changed, update icon without re-creating whole icon stucture
                if (reminderIconChanged)
                {
                    // Finds the attached image whose URI contains Ic_UseFindConfigure and gives it
                    // the new tag source; images with other URIs, including the accessory image,
                    // are left alone, and only the first match changes.
                    foreach (UIElement child in _accessoryIconGrid.Children)
                    {
                        var childImage = child as Image;
                        if (childImage != null)
                        {
                            var bitmap = childImage.Source as BitmapImage;
                            if (bitmap != null && bitmap.UriSource.AbsoluteUri.Contains("Ic_UseFindConfigure"))
                            {
                                childImage.Source = this.TagIconSource;
                                break;
                            }
                        }
                    }
                }

                RefreshAccessoryIcon();
            }
        }

        /// <summary>
        /// Detaches icon parts that sit directly in MapControl.Children, and the root grid itself,
        /// without clearing fields, fills or sources, so they can be added again right after; parts
        /// held inside _accessoryRootGrid stay with it.
        /// </summary>
        private void ClearAccessoryIconChilds()
        {
            Tracer.Trace();

            if (_accessorySignal != null && !_accessoryRootGrid.Children.Contains(_accessorySignal))
            {
                MapControl.Children.Remove(_accessorySignal);
            }

            if (_accessorySignalCopy != null && !_accessoryRootGrid.Children.Contains(_accessorySignalCopy))
            {
                MapControl.Children.Remove(_accessorySignalCopy);
            }

            if (_accessoryBackground != null && !_accessoryRootGrid.Children.Contains(_accessoryBackground))
            {
                MapControl.Children.Remove(_accessoryBackground);
            }

            if (_accessoryIconGrid != null && !_accessoryRootGrid.Children.Contains(_accessoryIconGrid))
            {
                MapControl.Children.Remove(_accessoryIconGrid);
            }

            if (_accessoryIcon != null && !_accessoryRootGrid.Children.Contains(_accessoryIcon))
            {
                MapControl.Children.Remove(_accessoryIcon);
            }

            if (_reminderImage != null && !_accessoryRootGrid.Children.Contains(_reminderImage))
            {
                MapControl.Children.Remove(_reminderImage);
            }

            if (_accessoryRootGrid != null && MapControl.Children.Contains(_accessoryRootGrid))
            {
                MapControl.Children.Remove(_accessoryRootGrid);
            }
        }

        /// <summary>
        /// Handles changes raised by the current LastSeenInfo object; only Geopoint and
        /// LastSeenInfoText are acted on.
        /// </summary>
        private void LastSeenInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Tracer.Trace(string.Format("PropertyName: {0}", e.PropertyName));

            switch (e.PropertyName)
            {
                case "Geopoint":
                    {
                        // Updating _accessoryLocation has to be throughout here (not the below LastSeenInfo.Geopoint). 
                        // This is because SetCurrentLocation() is still needed afterwards.
                        if (this.LastSeenInfo != null && this.LastSeenInfo.Geopoint != null)
                        {
                            // A different Geopoint instance counts as a move because the
                            // comparison is by reference, and Open(true) recentres even after the
                            // initial centering.
                            if (_accessoryLocation != this.LastSeenInfo.Geopoint)
                            {
                                _accessoryLocation = this.LastSeenInfo.Geopoint;
                                Tracer.Trace(string.Format("Accessory location changed. Lat:{0} Lon:{1}", 
                                    _accessoryLocation.Position.Latitude, 
                                    _accessoryLocation.Position.Longitude));

                                Tracer.Trace("Open");
                                Open(true);
                            }
                        }

                        // Runs whether or not the point changed, so the device position and the
                        // icon are refreshed on every Geopoint notification.
                        SetCurrentLocation(MapAnimationKind.Bow);
                        SetAccessoryIcon();
                    }
                    break;

                case "LastSeenInfoText":
                    {
                        if (LastSeenInfo != null)
                        {
                            Tracer.Trace(string.Format("text: {0}", LastSeenInfo.LastSeenInfoText));
                        }
                    }

                    // Open, placement and icon refresh run for every text change, even when
                    // LastSeenInfo is null.
                    Tracer.Trace("Open");
                    Open();

                    // With a known point the map is shown and the last-seen view is pinned again
                    // by its bottom centre; this requires Open to have created _lastSeenControl.
                    if (_accessoryLocation != null)
                    {
                        MapControl.Opacity = 1;
                        MapOffGrid.Visibility = Visibility.Collapsed;
                        MapControl.SetLocation(_lastSeenControl, _accessoryLocation);
                        MapControl.SetNormalizedAnchorPoint(_lastSeenControl, new Point(0.5, 1));
                    }
                    SetAccessoryIcon();

                    if (_lastSeenControl != null && LastSeenInfo != null)
                    {
                        _lastSeenControl.AccessoryName = LastSeenInfo.Name;
                        _lastSeenControl.LastSeenInformation = LastSeenInfo;
                    }
                    break;
            }
        }

        /// <summary>
        /// If mapControl has already lastSeenInfo info clear it.
        /// </summary>
        public void RemoveLastSeenInfo()
        {
            Tracer.Trace();
            // Requires MapControl; clears every entry in MapElements, not only last-seen ones.
            this.MapControl.MapElements.Clear();
        }

        /// <summary>
        /// Sets Map transformation origin. TransformOrigin affects the point around which zooming will take place.
        /// </summary>
        /// <param name="transformOrigin"></param>
        public void SetTransformOrigin(Point transformOrigin)
        {
            Tracer.Trace();
            // Requires MapControl to exist; TransformOriginChanged calls this directly.
            this.MapControl.TransformOrigin = transformOrigin;
        }

        /// <summary>
        /// Set the current location (device location).
        /// </summary>
        public void SetCurrentLocation(MapAnimationKind animation = MapAnimationKind.Bow)
        {
            Tracer.Trace();

            // Queued through Execute.OnUiThread, so the caller returns before the position is
            // fetched or the map moves.
            Execute.OnUiThread(async () =>
            {
                try
                {
                    // Queries the device only when IsCurrentLocationNeeded allows. Unauthorized
                    // access resets to (0,0), which IsCurrentLocationAvailable then reads as no
                    // position. A null location keeps the previous position.
                    if (IsCurrentLocationNeeded())
                    {
                        var locationResult = await Helper.GetCurrentLocation();
                        if (locationResult.IsUnauthorizedAccess)
                        {
                            _currentLocation = new BasicGeoposition();
                        }
                        else  if (locationResult.Location != null)
                        {
                            var currentLocation = new BasicGeoposition()
                            {
                                Latitude = locationResult.Location.Coordinate.Point.Position.Latitude,
                                Longitude = locationResult.Location.Coordinate.Point.Position.Longitude
                            };

                            // Stored only after ChinaRegion.GetAdjustedBasicGeoposition, as in
                            // OnLocatorPositionChanged, so both paths treat coordinates the same
                            // way.
                            this._currentLocation = ChinaRegion.GetAdjustedBasicGeoposition(currentLocation);

                            Tracer.Trace(string.Format("Current location. Longitude:{0} Latitude:{1}",
                                _currentLocation.Longitude, _currentLocation.Latitude));
                        }
                    }

                    // Both run after the position is stored so the state and the icon position use
                    // it; RefreshAccessoryIcon only anchors the icon on a state change, hence the
                    // explicit call.
                    this.RefreshAccessoryIcon();
                    this.SetAccessoryIconLocation();

                    // With touch on, the marker is placed at the stored position, which is (0,0)
                    // when none has been obtained.
                    if (this.TouchEnabled)
                    {
                        // Set icons
                        MapControl.SetLocation(_currentLocationIcon, new Geopoint(_currentLocation));
                        MapControl.SetNormalizedAnchorPoint(_currentLocationIcon, new Point(0.5, 0.5));
                        _currentLocationIcon.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        _currentLocationIcon.Visibility = Visibility.Collapsed;
                    }

                    // Recentres on every call until CenterMap frames both points and sets
                    // _middlePointCenteredDone.
                    if (!_middlePointCenteredDone)
                    {
                        // Always show middle point of last known and current position
                        Tracer.Trace("Center map");
                        await CenterMap();
                    }
                }
                catch (Exception e) { }
            });
        }

        /// <summary>
        /// Distance in kilometers between two positions.
        /// </summary>
        /// <param name="bg1"></param>
        /// <param name="bg2"></param>
        /// <returns></returns>
        public static double Distance(BasicGeoposition bg1, BasicGeoposition bg2)
        {
            Tracer.Trace();

            // Haversine formula on a 6371 km sphere; Math.Min keeps rounding from pushing the Asin
            // argument above 1. Example: (0,0) to (0,1) gives dLongitude 0.017453, a 7.615e-5, c
            // 0.017453, and a distance of about 111.2 km.
            var dLatitude = ToRadian(bg2.Latitude - bg1.Latitude);
            var dLongitude = ToRadian(bg2.Longitude - bg1.Longitude);

            var a = Math.Sin(dLatitude / 2) * Math.Sin(dLatitude / 2) +
                    Math.Cos(ToRadian(bg1.Latitude)) * Math.Cos(ToRadian(bg2.Latitude)) *
                    Math.Sin(dLongitude / 2) * Math.Sin(dLongitude / 2);

            var c = 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));

            var dDistance = 6371 * c;

            return dDistance;
        }

        /// <summary>
        /// Example: 180 gives π, and 90 gives π/2.
        /// </summary>
        private static double ToRadian(double val)
        {
            Tracer.Trace();

            // convert degrees to radians
            return (Math.PI / 180) * val;
        }

        /// <summary>
        /// Middle point between two positions.
        /// </summary>
        /// <param name="bg1"></param>
        /// <param name="bg2"></param>
        private static Geopoint MiddlePoint(BasicGeoposition bg1, BasicGeoposition bg2)
        {
            Tracer.Trace();

            // Both branches compute the plain average of each coordinate, counted down from the
            // larger value. Example: latitudes 60 and 62 give 62 − (2 / 2) = 61; longitudes 24 and
            // 25 give 24.5.
            var middleLatitude = 0d;
            var middleLongitude = 0d;

            if (bg1.Latitude < bg2.Latitude)
            {
                middleLatitude = bg2.Latitude - ((bg2.Latitude - bg1.Latitude) / 2);
            }
            else
            {
                middleLatitude = bg1.Latitude - ((bg1.Latitude - bg2.Latitude) / 2);
            }

            if (bg1.Longitude < bg2.Longitude)
            {
                middleLongitude = bg2.Longitude - ((bg2.Longitude - bg1.Longitude) / 2);
            }
            else
            {
                middleLongitude = bg1.Longitude - ((bg1.Longitude - bg2.Longitude) / 2);
            }

            Geopoint middlepoint = new Geopoint(new BasicGeoposition() { Latitude = middleLatitude, Longitude = middleLongitude });

            return middlepoint;
        }

        /// <summary>
        /// Set center of the map
        /// </summary>
        public async Task CenterMap()
        {
            // Picks a view from what is known. With no accessory point it centres on the device
            // position: zoom 15 animated with touch, a plain jump without. Touch with a device
            // position frames both points, by bounding box when over 100 m apart, otherwise at
            // their midpoint. Otherwise it jumps to the accessory point.
            Tracer.Trace(">>>");

            // Pixel margins for TrySetViewBoundsAsync; top and bottom always use 135, and one side
            // gets 135 while the other gets 40.
            const int bbMarginLeft = 135;
            const int bbMarginTop = 135;

            if (this.MapControl == null)
            {
                Tracer.Trace("MapControl is null, exiting.");
                Tracer.Trace("<<<");
                return;
            }

            if (IsAccessoryLocationAvailable() == false)
            {
                Tracer.Trace("Accessory location not available. Center map to current location.");

                if (TouchEnabled)
                {
                    await this.MapControl.TrySetViewAsync(new Geopoint(_currentLocation), 15, 0, 0, MapAnimationKind.Bow);
                }
                else
                {
                    this.MapControl.Center = new Geopoint(_currentLocation);
                }
            }
            else
            {
                if (TouchEnabled && IsCurrentLocationAvailable)
                {
                    // Distance is in kilometres, so 0.100 is 100 m. Example: points 1 km apart
                    // take the bounding-box path, and points 50 m apart take the midpoint path.
                    if (Distance(_accessoryLocation.Position, _currentLocation) > 0.100 && IsCurrentLocationAvailable) // 100 meters
                    {
                        Tracer.Trace("Center to middle position. Use bounding box.");
                        if (this.IsCurrentLocationAvailable)
                        {
                            this._middlePointCenteredDone = true;
                        }

                        // The box is computed from the device position and LastSeenInfo.Geopoint,
                        // which LastSeenInfoChanged also copies into _accessoryLocation.
                        List<BasicGeoposition> gp = new List<BasicGeoposition>();
                        gp.Add(this._currentLocation);
                        gp.Add(this.LastSeenInfo.Geopoint.Position);

                        GeoboundingBox bb = GeoboundingBox.TryCompute(gp);


                        var leftMargin = bbMarginLeft; 
                        var topMargin = bbMarginTop; 

                        // The 135-pixel side margin goes on the left when the device is east of
                        // the accessory and on the right otherwise; the latitude test does not
                        // change the margins.
                        if (this._currentLocation.Longitude > this.LastSeenInfo.Geopoint.Position.Longitude)
                        {
                            if (this._currentLocation.Latitude < this.LastSeenInfo.Geopoint.Position.Latitude)
                            {
                                await this.MapControl.TrySetViewBoundsAsync(bb,
                                    new Thickness(leftMargin, topMargin, 40, topMargin), 
                                    MapAnimationKind.Bow);
                            }
                            else
                            {
                                await this.MapControl.TrySetViewBoundsAsync(bb, 
                                    new Thickness(leftMargin, topMargin, 40, topMargin), 
                                    MapAnimationKind.Bow);
                            }
                        }
                        else
                        {
                            if (this._currentLocation.Latitude < this.LastSeenInfo.Geopoint.Position.Latitude)
                            {
                                await this.MapControl.TrySetViewBoundsAsync(bb,
                                    new Thickness(40, topMargin, leftMargin, topMargin), 
                                    MapAnimationKind.Bow);
                            }
                            else
                            {
                                await this.MapControl.TrySetViewBoundsAsync(bb, 
                                    new Thickness(40, topMargin, leftMargin, topMargin), 
                                    MapAnimationKind.Bow);
                            }
                        }
                    }
                    else
                    {
                        Tracer.Trace("Center to middle position.");
                        if (this.IsCurrentLocationAvailable)
                        {
                            this._middlePointCenteredDone = true;
                        }
                        // Midpoint of LastSeenInfo.Location and the device position at zoom 15,
                        // with no heading or pitch.
                        await this.MapControl.TrySetViewAsync(MiddlePoint(this.LastSeenInfo.Location, this._currentLocation),
                              15,
                              0,
                              0,
                              MapAnimationKind.Bow);
                    }
                }
                else if (_accessoryLocation != null)
                {
                    Tracer.Trace(string.Format("Center to last seen position. Lat:{0} Lon:{1}",
                        _accessoryLocation.Position.Latitude,
                        _accessoryLocation.Position.Longitude));
                    // Cleared so the next SetCurrentLocation calls CenterMap again and can switch
                    // to framing both points once a device position is available.
                    this._middlePointCenteredDone = false;
                    this.MapControl.Center = new Geopoint(_accessoryLocation.Position);
                }
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Hover feedback: the sender is treated as a Grid and dims to half opacity until
        /// OnPointerExited restores it.
        /// </summary>
        private void OnPointerEntered(object sender, PointerRoutedEventArgs e)
        {
            Tracer.Trace();

            var grid = sender as Grid;
            grid.Opacity = 0.5;
        }

        private void OnPointerExited(object sender, PointerRoutedEventArgs e)
        {
            Tracer.Trace();

            var grid = sender as Grid;
            grid.Opacity = 1;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Only checks for null; unlike the device position, a (0,0) accessory point counts as
        /// available.
        /// </summary>
        private bool IsAccessoryLocationAvailable()
        {
            Tracer.Trace();

            if (_accessoryLocation == null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Animations
        /// <summary>
        /// Runs one ring: fills the copy circle and stops the four storyboards, then retargets them
        /// by element name. Each target gets a new CompositeTransform centred on the element,
        /// one-shot completion handlers are hooked, and all four start. Expects the circles and
        /// icon grid from SetAccessoryIcon to exist.
        /// </summary>
        private void AnimateTagRinging()
        {
            if (BackgroundBrush == null)
            {
                return;
            }

            ((Ellipse)_accessorySignalCopy).Fill = BackgroundBrush;

            // Stop animations if needed
            AccessoryBackground_Ring.Stop();
            // Stopped before retargeting so each storyboard starts again from its beginning on its
            // new target.
            TreasureTag_Ring.Stop();
            Signal_Ring.Stop();
            SignalCopy_Ring.Stop();

            // Add element for animation
            if (!string.IsNullOrEmpty(_accessoryIconGrid.Name))
            {
                // The tag ring animates MapOffGrid while the map is off and the icon grid
                // otherwise, whichever of the two is on screen.
                if (this.MapOffGrid.Visibility == Visibility.Visible)
                {
                    Storyboard.SetTargetName(TreasureTag_Ring, MapOffGrid.Name);

                    MapOffGrid.RenderTransform = new CompositeTransform();
                    MapOffGrid.RenderTransformOrigin = new Point(0.5, 0.5);
                }
                else
                {
                    Storyboard.SetTargetName(TreasureTag_Ring, _accessoryIconGrid.Name);

                    _accessoryIconGrid.RenderTransform = new CompositeTransform();
                    _accessoryIconGrid.RenderTransformOrigin = new Point(0.5, 0.5);
                }
            }
            Storyboard.SetTargetName(Signal_Ring, _accessorySignal.Name);
            Storyboard.SetTargetName(SignalCopy_Ring, _accessorySignalCopy.Name);
            Storyboard.SetTargetName(AccessoryBackground_Ring, _accessoryBackground.Name);

            _accessorySignal.RenderTransform = new CompositeTransform();
            _accessorySignalCopy.RenderTransform = new CompositeTransform();
            _accessoryBackground.RenderTransform = new CompositeTransform();

            _accessorySignal.RenderTransformOrigin = new Point(0.5, 0.5);
            _accessorySignalCopy.RenderTransformOrigin = new Point(0.5, 0.5);
            _accessoryBackground.RenderTransformOrigin = new Point(0.5, 0.5);

            // Add completed handlers
            AccessoryBackground_Ring.Completed += AccessoryBackground_Ring_Completed;
            // Each completion handler removes itself, so it runs once per ring; removing before
            // adding keeps a single subscription if a ring restarts before finishing.
            TreasureTag_Ring.Completed -= OnTreasureTagRingCompleted;
            TreasureTag_Ring.Completed += OnTreasureTagRingCompleted;
            Signal_Ring.Completed -= OnSignalRingCompleted;
            Signal_Ring.Completed += OnSignalRingCompleted;
            SignalCopy_Ring.Completed -= OnSignalCopyRingCompleted;
            SignalCopy_Ring.Completed += OnSignalCopyRingCompleted;


            // Start animations
            AccessoryBackground_Ring.Begin();
            TreasureTag_Ring.Begin();
            Signal_Ring.Begin();
            SignalCopy_Ring.Begin();
        }

        /// <summary>
        /// Only unsubscribes itself.
        /// </summary>
        private void AccessoryBackground_Ring_Completed(object sender, object e)
        {
            AccessoryBackground_Ring.Completed -= AccessoryBackground_Ring_Completed; // To avoid repeating
        }

        /// <summary>
        /// Returns the copy circle to transparent so it disappears between rings.
        /// </summary>
        private void OnSignalCopyRingCompleted(object sender, object e)
        {
            SignalCopy_Ring.Completed -= OnSignalCopyRingCompleted; // To avoid repeating
            ((Ellipse)_accessorySignalCopy).Fill = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Restores the ring circle's resting opacity of 0.2, the value set when it was created.
        /// </summary>
        private void OnSignalRingCompleted(object sender, object e)
        {
            ((Ellipse)_accessorySignal).Opacity = 0.2;
            Signal_Ring.Completed -= OnSignalRingCompleted; // To avoid repeating
        }

        private void OnTreasureTagRingCompleted(object sender, object e)
        {
            TreasureTag_Ring.Completed -= OnTreasureTagRingCompleted; // To avoid repeating
        }
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name; the handler is copied to a local
        /// before the null check.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string callerMemberName = "")
        {
            Tracer.Trace();

            var tempEvent = this.PropertyChanged;
            if (tempEvent != null)
            {
                tempEvent(this, new PropertyChangedEventArgs(callerMemberName));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Builds a new BitmapImage on each read from TagIconData.GetTagIconPath(TagIcon, true);
        /// the path must be an absolute URI, because the Uri(string) constructor rejects relative
        /// ones.
        /// </summary>
        public ImageSource TagIconSource
        {
            get
            {
                Tracer.Trace();

                var tagPath = TagIconData.GetTagIconPath(TagIcon, true);
                var tagSource = new Uri(tagPath);
                var tagBitmap = new BitmapImage(tagSource);

                return tagBitmap;
            }
        }

        /// <summary>
        /// Set by RefreshAccessoryIcon; only an actual change raises MapEnabledChanged.
        /// </summary>
        public bool IsMapEnabled
        {
            get
            {
                Tracer.Trace();
                return _isMapEnabled;
            }
            set
            {
                Tracer.Trace();
                if (_isMapEnabled != value)
                {
                    _isMapEnabled = value;

                    var tempEvent = MapEnabledChanged;
                    if (tempEvent != null)
                    {
                        tempEvent(this, new EventArgs());
                    }
                }
            }
        }
        #endregion
    }
}
