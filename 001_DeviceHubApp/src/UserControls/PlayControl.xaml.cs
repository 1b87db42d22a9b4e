/*
 * Play/stop toggle for an accessory. When IsEnabled is true, a tap starts playback and a
 * three-second DispatcherTimer, and a second tap or the timer's tick ends playback. Starting and
 * ending call the optional PlayingStartedAction and PlayingCompletedAction callbacks. Both paths
 * raise change notifications for BackgroundColor and CommandText, which the XAML reads through the
 * DataContext set in the constructor. Those computed properties are derived from the state held in
 * _isPlaying and _playCount.
 */
using System;
using System.Text;
using System.ComponentModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Markup;
using Common.Utils;
using Utils;

namespace DeviceHub.App.UserControls
{
    public sealed partial class PlayControl : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Defaults to false, so taps do nothing until a caller sets IsEnabled to true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
          DependencyProperty.Register(
            "IsEnabled",
            typeof(bool),
            typeof(PlayControl),
            new PropertyMetadata(false));

        bool _isPlaying;
        public Action PlayingStartedAction { get; set; }
        public Action PlayingCompletedAction {get;set;}
        global::Common.AccessoryId _accessoryId;
        /// <summary>
        /// Counts started plays and only ever increases; after the first play, a PartyPuck
        /// accessory shows the play-loud text instead of the plain play text.
        /// </summary>
        int _playCount;

        public event PropertyChangedEventHandler PropertyChanged;
        DispatcherTimer _timer = new DispatcherTimer();

        public string BackgroundColor
        {
            get
            {
                if (_isPlaying)
                    return "#424242";
                else
                    return "#393939";
            }
        }

        public string CommandText
        {
            get
            {
                // Playing takes precedence over everything else; for example, PartyPuck with
                // _playCount 2 shows the play-loud key only while idle.
                if (_isPlaying)
                    return LocalizationManager.GetString("NLDevicehubPlayingtagText");
                if (_playCount > 0 && _accessoryId == global::Common.AccessoryId.PartyPuck)
                {
                    return LocalizationManager.GetString("NLDevicehubPlayloudtagText");
                }
                else
                    return LocalizationManager.GetString("NLDevicehubPlaytagText");
            }
        }

        public PlayControl()
        {
            this.InitializeComponent();
            // Bindings under RootControl resolve against this control, so OnPropertyChanged
            // refreshes them.
            RootControl.DataContext = this;
        }

        public global::Common.AccessoryId AccessoryId
        {
            get
            {

                return _accessoryId;
            }
            set
            {
                _accessoryId = value;
                OnPropertyChanged("AccessoryId");
                OnPropertyChanged("CommandText"); // need to update text as well
            }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { 
                // Because of the equality check, setting the current value again raises no
                // notification.
                if (((bool)GetValue(IsEnabledProperty)) != value)
                {
                    SetValue(IsEnabledProperty, value);
                    
                    OnPropertyChanged("IsEnabled");
                    
                }
            }
        }

        private void OnPlayStopTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            if (IsEnabled)
            {
                if (_isPlaying)
                {
                    _isPlaying = false;
                    // The tick handler is detached on every stop, so the += on the next start
                    // leaves exactly one subscription.
                    _timer.Tick -= OnTimerTick;
                    _timer.Stop();

                   if( PlayingCompletedAction != null)
                       PlayingCompletedAction();
                }
                else
                {
                    ++_playCount;
                    _isPlaying = true;
                    // The interval is set on each start, so every play ends three seconds after
                    // the tap unless it is stopped earlier.
                    _timer.Interval = TimeSpan.FromSeconds(3);

                    _timer.Tick += OnTimerTick;
                    _timer.Start();

                    if (PlayingStartedAction != null)
                        PlayingStartedAction();
                }

                OnPropertyChanged("BackgroundColor"); // so that the background changes when we play
                OnPropertyChanged("CommandText");
            }
        }

        private void OnTimerTick(object sender, object e)
        {
            Tracer.Trace("_timer_Tick");
            // Tick would otherwise fire again on every interval; detaching and stopping makes each
            // playback end once.
            _timer.Tick -= OnTimerTick;
            _timer.Stop();

            _isPlaying = false;

            if (PlayingCompletedAction != null)
                PlayingCompletedAction();

            OnPropertyChanged("BackgroundColor");
            OnPropertyChanged("CommandText");
        }

        /// <summary>
        /// Raised directly on the calling thread, with no dispatch to the UI thread.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
