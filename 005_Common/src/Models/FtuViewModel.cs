using System;
using System.Diagnostics.CodeAnalysis;
using Windows.UI.Xaml.Media;
using Common.Utils;
using Utils;
using DeviceHub.ServiceWrapper;

namespace Common.Models
{
    /// <summary>
    /// Model for the FTU page
    /// </summary>
    public class FtuViewModel : NotifyPropertyChanged
    {
        private bool _isUserExit;
        private ImageSource _backdrop;
        private string _subtitle;
        private string _headerText;
        private int _state;
        private Windows.UI.Xaml.Visibility _locationSettingVisibility;
        
        /// <summary>
        /// Decides two things: the screen PrepareModel starts on, and whether screen 2 may show the
        /// location-settings button.
        /// </summary>
        private bool isWin10;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device">The device receiving the FTU</param>
        public FtuViewModel(Device device)
        {
            Device = device;           
        }

        /// <summary>
        /// Being called before the target viewpage is being navigated
        /// </summary>
        public void PrepareModel()
        {            
            DeviceHubConfig deviceHubConfig = new DeviceHubConfig();
            isWin10 = deviceHubConfig .IsWin10();
            
            int pageCount = 0;                      
            if (isWin10)
                pageCount = 1;
            
            // On Win10 the start is 1, so the title screen (state 0) is skipped on a forward run.
            // Previous from 1 can still reach it.
            State = pageCount;

            // The State setter does not call OnStateChanged, so it has to be called here to fill
            // the first screen's text and backdrop.
            OnStateChanged();
        }

        /// <summary>
        /// The device receiving the FTU
        /// </summary>
        public Device Device { get; private set; }

        /// <summary>
        /// Determines which state the FTU process is currently in
        /// </summary>
        public int State 
        {
            get
            {
                return _state;
            }
            set
            {
                // This always notifies, even when the value is unchanged, and it does not itself
                // update the screen properties.
                _state = value;
                OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Indicates if the user closed the FTU
        /// </summary>
        public bool IsUserExit 
        {
            get
            {
                return _isUserExit;
            }
            protected set
            {
                _isUserExit = value;
                OnPropertyChanged("IsUserExit");
            }
        }

        /// <summary>
        /// The subtitle text
        /// </summary>
        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                OnPropertyChanged("Subtitle");
            }
        }

        /// <summary>
        /// The header for the FTU
        /// </summary>
        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                // An equal value raises no change notification. State 1 and later never set the
                // header, so the title-screen header stays in place.
                if(_headerText != value)
                {
                    _headerText = value;
                    OnPropertyChanged("HeaderText");
                }
            }
        }

        /// <summary>
        /// The backdrop image
        /// </summary>
        public ImageSource Backdrop
        {
            get
            {
                return _backdrop;
            }
            set
            {
                _backdrop = value;
                OnPropertyChanged("Backdrop");
            }
        }

        /// <summary>
        /// Visibility of Location settings button
        /// </summary>
        public Windows.UI.Xaml.Visibility LocationSettingVisibility
        {
            get
            {
                return _locationSettingVisibility;
            }
            private set
            {
                // An equal value raises no change notification.
                if (_locationSettingVisibility != value)
                {
                    _locationSettingVisibility = value;
                    OnPropertyChanged("LocationSettingVisibility");
                }
            }
        }

        /// <summary>
        /// Next state in the FTU process
        /// </summary>
        public void Next()
        {
            // There is no upper bound. Past 3, no case matches, so the properties keep their last
            // values.
            State ++;
            OnStateChanged();
        }

        /// <summary>
        /// Previous state in the FTU process
        /// </summary>
        public void Previous()
        {
            // There is no lower bound. Below 0, no case matches and the screen stays as it was.
            State --;
            OnStateChanged();
        }

        /// <summary>
        /// When the FTU state has changed, update the relevant properties for the UI
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "No point in breaking this up, as it would decrease readability.")]
        protected virtual void OnStateChanged()
        {
            // This is created only for the title screen, because only that case reads the
            // auto-removed flag.
            ApplicationSettings ApplicationSettings; 

            switch (State)
            {                
                // Title screen
                case 0:
                    ApplicationSettings = new ApplicationSettings();
                    if (ApplicationSettings.IsTreasureTagApplicationAutoRemoved)
                    {
                        HeaderText = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewTTappInfoText");                        
                    }
                    else
                    { 
                        HeaderText = LocalizationManager.GetString("NLNokiaDeviceHubGadgetsIsNewDHappInfoText");
                    }

                    // This clears the screen-1 subtitle when stepping back to the title screen.
                    Subtitle = String.Empty;
                    // An empty bitmap clears any backdrop left over from screen 1 when stepping
                    // back.
                    Backdrop = new Windows.UI.Xaml.Media.Imaging.BitmapImage();
                    LocationSettingVisibility = Windows.UI.Xaml.Visibility.Collapsed;
                    break;

                // Service info screen
                case 1:
                    Subtitle = LocalizationManager.GetString("NLNokiaDeviceHubSplash1Text");
                    Backdrop =
                        new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/VisualAssets/DH_FTU_1.png"));
                    LocationSettingVisibility = Windows.UI.Xaml.Visibility.Collapsed;
                    break;
                    
                                  
                // Location screen
                case 2:
                    Subtitle = LocalizationManager.GetString("NLNokiaDeviceHubLocationSharingInfoText");
                    Backdrop =
                        new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri("ms-appx:///Assets/VisualAssets/DH_FTU_2.png"));
                    // On Win10 the visibility is not set here, so it keeps the value it had
                    // before, which is Collapsed whenever screen 1 came first.
                    if (!isWin10)
                        LocationSettingVisibility = Windows.UI.Xaml.Visibility.Visible;
                    break;
                
                // No more screens left, close FTU                                
                case 3:   

                    // Only this flag is set. Header, subtitle and backdrop keep the location
                    // screen's values. The setter raises the notification even when the flag is
                    // already true.
                    IsUserExit = true;
                    break;
                    
            }
        }

        /// <summary>
        /// Steps of a tag's setup, one per State value.
        /// </summary>
        public static class SUWState
        {
            public const int ChangeDisplayName = 0;
            public const int SelectIcon = 1;
            public const int VideoStep1 = 2;
            public const int VideoStep2 = 3;
            public const int VideoStep3 = 4;
        }

        /// <summary>
        /// Steps of the first-time-use flow, one per State value.
        /// </summary>
        public static class FtuState
        {
            public const int Start = 0;
            public const int ChooseIcon = 1;
            public const int TutorialSlideShowStepOne = 2;
            public const int TutorialSlideShowStepTwo = 3;
            public const int LocationSettings = 4;
            public const int TutorialMoreContent = 5;
            public const int Finish = 6;
        }
    }
}
