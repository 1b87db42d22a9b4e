/*
 * Runs a short timed "find" action behind a play/stop button. Tapping the ellipse first invokes
 * FindButtonClickedAction, then flips _isPlaying. Starting arms a three-second DispatcherTimer. If
 * that timer fires first, playback is reset and CompletedAction runs. ButtonIcon and CommandText
 * are computed from _isPlaying, and every state change raises PropertyChanged for both so the
 * bound button refreshes.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Common.Utils;

namespace DeviceHub.App.UserControls.ValueCards
{
    public sealed partial class Find : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Invoked at the start of every tap, whether that tap starts or stops playback.
        /// </summary>
        public System.Action FindButtonClickedAction{ get; set; }
        /// <summary>
        /// Invoked only when the three-second timer expires, not when a tap stops playback early.
        /// </summary>
        public System.Action CompletedAction { get; set; }
        private bool _isPlaying = false;

        public Find()
        {
            this.InitializeComponent();

            // Makes bindings inside ButtonArea read ButtonIcon and CommandText from this control,
            // so the PropertyChanged notifications below refresh them.
            ButtonArea.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string ButtonIcon
        {
            get
            {
                return _isPlaying ? "Stop" : "Play";
            }
        }

        public string CommandText
        {
            get
            {
                return _isPlaying ? LocalizationManager.GetString("NLDevicehubPlayingtagText") : LocalizationManager.GetString("NLDevicehubPlaytagText");
            }
        }

        public string HeaderText
        {
            get
            {
                return string.Empty;
            }
        }

        private void OnPlayStopEllipseTapped(object sender, TappedRoutedEventArgs e)
        {
            Tracer.Trace("OnPlayStopEllipseTapped");
            if (FindButtonClickedAction != null)
            {
                FindButtonClickedAction();
            }
                if (_isPlaying)
                {
                    _isPlaying = false;
                    // Detaching on every stop keeps exactly one Tick subscription per start, so
                    // repeated start/stop taps never stack handlers.
                    _timer.Tick -= OnTimerTick;
                    _timer.Stop();
                }
                else
                {
                    _isPlaying = true;
                    // The interval is set on each start, so every play lasts a fresh three seconds
                    // from the tap.
                    _timer.Interval = TimeSpan.FromSeconds(3);
                    _timer.Tick += OnTimerTick;
                    _timer.Start();
                }

                OnPropertyChanged("ButtonIcon");
                OnPropertyChanged("CommandText");
            

           }

        private DispatcherTimer _timer = new DispatcherTimer();
        private void OnTimerTick(object sender, object e)
        {
            Tracer.Trace("OnTimerTick");
            // Mirrors the stop branch of the tap handler, so an expired timer leaves the control
            // exactly as a stop tap would, and the next tap starts again.
            _isPlaying = false;
            _timer.Tick -= OnTimerTick;
            _timer.Stop();
            OnPropertyChanged("ButtonIcon");
            OnPropertyChanged("CommandText");
            if (CompletedAction != null)
            {
                CompletedAction();
            }
        }

        private void OnPlayStopEllipsePointerEntered(object sender, PointerRoutedEventArgs e)
        {
            PlayStopEllipse.Fill = new SolidColorBrush(Colors.White);
        }

        private void OnPlayStopEllipsePointerExited(object sender, PointerRoutedEventArgs e)
        {
            PlayStopEllipse.Fill = new SolidColorBrush(Colors.Transparent);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
