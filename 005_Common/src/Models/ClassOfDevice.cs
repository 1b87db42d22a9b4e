namespace Common.Models
{
    using System;
    using Utils;

    /// <summary>
    /// Splits a 24-bit Bluetooth class-of-device value into service, minor and major parts.
    /// </summary>
    public class ClassOfDevice
    {
        #region Enum

        public enum ClassOfDeviceMajorType
        {
            Miscellaneous = 0x00,       // Miscellaneous
            Computer = 0x01,            // Computer
            Phone = 0x02,               // Phone (cellular, cordless, pay phone, modem)
            AccessPoint = 0x03,         // LAN, Network Access Point
            AudioVideo = 0x04,          // Audio/Video (headset, speaker, stereo, video display, VCR)
            Peripheral = 0x05,          // Peripheral (mouse, joystick, keyboards)
            Imaging = 0x06,             // Imaging (printing, scanner, camera, display)
            Wearable = 0x07,	        // Wearable */
            Toy = 0x08,	                // Toy */
            Health = 0x9,	            // Health */
            Uncategorized = 0x1f	    // Uncategorized: device code not specified */
        };

        [Flags]
        public enum ClassOfServiceMajorType
        {
            LimitedDiscoverableMode = 0x0001,   // Limited Discoverable Mode
            Positioning = 0x0008,               // Positioning (location identification) */
            Networking = 0x0010,                // Networking (LAN, Ad hoc)  */
            Rendering = 0x0020,                 // Rendering (Printing, Speaker) */
            Capturing = 0x0040,                 // Capturing (Scanner, Microphone) */
            ObjectTransfer = 0x0080,            // Object Transfer (v-Inbox, v-Folder) */
            Audio = 0x0100,                     // Audio (Speaker, Microphone, Headset service) */
            Telephony = 0x0200,                 // Telephony (Cordless telephony, Modem, Headset service) */
            Information = 0x400,                // Information (WEB-server, WAP-server) */
        };

        public enum ClassOfDeviceMinorHealthType
        {
            COD_HEALTH_MINOR_BLOOD_PRESSURE_MONITOR = 0x01,  // Health Blood Pressure Monitor Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_THERMOMETER = 0x02,             // Health Thermometer Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_WEIGHING_SCALE = 0x3,           // Health Weighing Scale Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_GLUCOSE_METER = 0x4,            // Health Glucose Meter Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_PULSE_OXIMETER = 0x5,           // Health Pulse Oximeter Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_HEART_PULSE_MONITOR = 0x6,      // Health Heart/Pulse Rate Monitor Class (BD_ADDR)
            COD_HEALTH_MINOR_HEALTH_DATA_DISPLAY = 0x7,          // Health Health Data Display Minor Device Class (BD_ADDR)
            COD_HEALTH_MINOR_STEP_COUNTER = 0x8  // updated from Health Step Counter (this is a typo)
        };

        public enum ClassOfDeviceMinorPeripheralType
        {
            /* Keyboard and Pointing */
            COD_PERIPHERAL_MINOR_KEYBOARD_MASK = 0x10, // Peripheral Keyboard Mask
            COD_PERIPHERAL_MINOR_POINTER_MASK = 0x20, // Peripheral Pointer Device Mask
            COD_PERIPHERAL_MINOR_NO_CATEGORY = 0x0, // Peripheral No category Class (BD_ADDR)
            COD_PERIPHERAL_MINOR_JOYSTICK = 0x1,   // Peripheral Joystick Minor Device Class (BD_ADDR)
            COD_PERIPHERAL_MINOR_GAMEPAD = 0x2,   // Peripheral Gamepad Minor Device Class (BD_ADDR)
            COD_PERIPHERAL_MINOR_REMOTE_CONTROL = 0x3,   // Peripheral Remote Control Minor Device Class (BD_ADDR)
            COD_PERIPHERAL_MINOR_SENSING = 0x4 // Peripheral Sensing Minor Device Class (BD_ADDR)
        };

        // computer type

        public enum ClassOfDeviceMinorComputerType
        {
            COD_COMPUTER_MINOR_UNCLASSIFIED = 0x00,   // Computer Uncategorized Class
            COD_COMPUTER_MINOR_DESKTOP = 0x01,   // Computer Desktop Minor Device Class (BD_ADDR)
            COD_COMPUTER_MINOR_SERVER = 0x02,   // Computer Server Minor Device Class (BD_ADDR)
            COD_COMPUTER_MINOR_LAPTOP = 0x03,   // Computer Laptop Minor Device Class (BD_ADDR)
            COD_COMPUTER_MINOR_HANDHELD = 0x04,  // Computer Handheld Minor Device Class (BD_ADDR)
            COD_COMPUTER_MINOR_PALM = 0x05,      // Computer Palm Minor Device Class (BD_ADDR)
            COD_COMPUTER_MINOR_WEARABLE = 0x06 // Computer Wearable Minor Device Class (BD_ADDR)
        };

        // phone types

        public enum ClassOfDeviceMinorPhoneType
        {
            COD_PHONE_MINOR_UNCLASSIFIED = 0x00,      // Phone Uncategorized Minor Device Class (BD_ADDR)
            COD_PHONE_MINOR_CELLULAR = 0x01,		// Phone Cellular Minor Device Class (BD_ADDR)
            COD_PHONE_MINOR_CORDLESS = 0x02,		// Phone Cordless Minor Device Class (BD_ADDR)
            COD_PHONE_MINOR_SMART = 0x03,		// Phone Smart Minor Device Class (BD_ADDR)
            COD_PHONE_MINOR_WIRED_MODEM = 0x04		// Phone Modem/Gateway Minor Device Class (BD_ADDR)
        };

        // audio types
        public enum ClassOfDeviceMinorAudioType
        {
            COD_AUDIO_MINOR_UNCLASSIFIED = 0x00,   //Audio Uncategorized Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_HEADSET = 0x01,   // Audio Headset Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_HANDS_FREE = 0x02,   // Audio Hands-free Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_HEADSET_HANDS_FREE = 0x03,  // combo of headset and hands free
            COD_AUDIO_MINOR_MICROPHONE = 0x04,   // Audio Microphone Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_LOUDSPEAKER = 0x05,   // Audio Loudspeaker Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_HEADPHONES = 0x06,   // Audio Headphones Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_PORTABLE_AUDIO = 0x07,   // Audio Portable Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_CAR_AUDIO = 0x08,   // Audio Car audio Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_SET_TOP_BOX = 0x09,   // Audio Set-top box Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_HIFI_AUDIO = 0x0A,   // Audio HiFi Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_VCR = 0x0B,   // Audio VCR Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_VIDEO_CAMERA = 0x0C,   // Audio Video camera Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_CAMCORDER = 0x0D,   // Audio Camcoder Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_VIDEO_MONITOR = 0x0E,   // Audio Video monitor Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_VIDEO_DISPLAY_LOUDSPEAKER = 0x0F,   // Audio Video display loudspeaker Minor Device Class (BD_ADDR)
            COD_AUDIO_MINOR_VIDEO_DISPLAY_CONFERENCING = 0x10,   // Audio Video display conferencing Minor Device Class (BD_ADDR)
            //COD_AUDIO_MINOR_GAMING_TOY is removed from the BT4.0 spec, it is defined in MajorClass=TOY
            COD_AUDIO_MINOR_GAMING_TOY = 0x12   // Audio Gaming/Toy Minor Device Class (BD_ADDR)
        };

        //Device Class Imaging
        public enum ClassOfDeviceMinorImagingType
        {
            COD_IMAGING_MINOR_DISPLAY_MASK = 0x4,         //Device Class Image Display Mask (MinorClass)
            COD_IMAGING_MINOR_CAMERA_MASK = 0x8,         //Device Class Image Camera Mask (MinorClass)
            COD_IMAGING_MINOR_SCANNER_MASK = 0x10,        //Device Class Image Scanner Mask (MinorClass)
            COD_IMAGING_MINOR_PRINTER_MASK = 0x20         //Device Class Image Printer Mask (MinorClass)
        };

        //Device Class Toy -- definitions in 4.0 spec, please see $23 in ref [4].
        public enum ClassOfDeviceMinorToyType
        {
            COD_TOY_MINOR_ROBOT = 0x1,            // Toy Robot Minor Device Class (BD_ADDR)
            COD_TOY_MINOR_VEHICLE = 0x2,            // Toy Vehicle Minor Device Class (BD_ADDR)
            COD_TOY_MINOR_DOLL_ACTION_FIGURE = 0x3,            // Toy Doll/Action Figure Minor Device Class (BD_ADDR)
            COD_TOY_MINOR_CONTROLLER = 0x4,            // Toy Controller Minor Device Class (BD_ADDR)
            COD_TOY_MINOR_GAME = 0x5             // Toy Game Minor Device Class (BD_ADDR)
        };

        //* Device Class Wearable -- definitions in 4.0 spec, please see $23 in ref [4].
        public enum ClassOfDeviceMinorWearableType
        {
            COD_WEARABLE_MINOR_WRIST_WATCH = 0x1,             // Wearable Wrist Watch Minor Device Class (BD_ADDR)
            COD_WEARABLE_MINOR_PAGER = 0x2,             // Wearable Pager Minor Device Class (BD_ADDR)
            COD_WEARABLE_MINOR_JACKET = 0x3,             // Wearable Jacket Minor Device Class (BD_ADDR)
            COD_WEARABLE_MINOR_HELMET = 0x4,             // Wearable Helmet Minor Device Class (BD_ADDR)
            COD_WEARABLE_MINOR_GLASSES = 0x5              // Wearable Glasses Minor Device Class (BD_ADDR)
        };
        #endregion

        readonly int _minor;

        /// <summary>
        /// Takes the class as a decimal string. Example: 2360324 is hex 240404, giving service
        /// 0x24, minor 0x04 and major 0x04.
        /// </summary>
        public static ClassOfDevice Parse(string descriptor)
        {
            var decimalColor = 0;
            var hexColor = string.Empty;
            // Returned unchanged when parsing throws, so bad input yields an all-zero class
            // instead of an exception.
            var classOfDevice = new ClassOfDevice(0,0,0);
            try
            {
                //descriptor is in decimal format 2360324
                decimalColor = int.Parse(descriptor);

                // if the valus is 0, we cant convert to hex , as we do below.
                if (decimalColor == 0)
                {
                    return new ClassOfDevice(0,0,0);
                }
                // convert to hex digit as string
                hexColor = decimalColor.ToString("X");
                // Padding to six hex digits keeps the fixed two-character slices below aligned for
                // small values.
                while(hexColor.Length < 6)
                {
                    hexColor="0"+hexColor; // sometimes ToString("X") misses out on the leading 0.
                }
                
                //classOfDevice is a 3byte class of device . Apparenrly the hex value is calculates as Byte0-Byte1-Byte2, and the value in decimal is Byte0 x 65536 + Byte1x256+ Byte2. Eg: 2360324= 36 x 65536 + 4 x 256 + 4
                // convert back to parts
                var serviceMajor = hexColor.Substring(0, 2);
                var minor = hexColor.Substring(2, 2);
                var deviceMajor = hexColor.Substring(4, 2);

                //hex digit has be to converted into decimal for further manipulation to match enums.
                int serviceMajorValue;
                // TryParse leaves zero on failure, so a bad pair becomes value 0 without an error.
                int.TryParse(serviceMajor, System.Globalization.NumberStyles.HexNumber, null, out serviceMajorValue);

                int minorValue;
                int.TryParse(minor, System.Globalization.NumberStyles.HexNumber, null, out minorValue);

                int majorValue;
                int.TryParse(deviceMajor, System.Globalization.NumberStyles.HexNumber, null, out majorValue);
                // Constructor order is (major, minor, serviceMajor), so the variables are passed
                // in that order, not in byte order.
                classOfDevice = new ClassOfDevice(minorValue, majorValue , serviceMajorValue);
            }
            catch(Exception e)
            {
                Tracer.Trace("Parsing failed. Exception: "+ e, TRACE_ZONE.EXCEPTION);
                // The formatted text is discarded; only the trace above records the failure.
                string.Format("decimalstring is {0} hexstring is {1}", decimalColor, hexColor);
            }

            return classOfDevice;
        }  
        
        #region Properties

        /// <summary>
        /// The raw service byte is cast without checking, so it can hold bit combinations not named
        /// in the flags enum.
        /// </summary>
        public ClassOfServiceMajorType ServiceMajor { get; set; }

        public ClassOfDeviceMajorType DeviceMajor { get; set; }

        /// <summary>
        /// Returns the minor type's enum name for the current major, or an empty string when none
        /// applies.
        /// </summary>
        public string DeviceMinor
        {
            get
            {
                return deviceMinor;
            }
        }
        
        #endregion

        #region Public Functions

        // We are using COD as corresponds to 3 bytes in the BTcomDevice,
        // which has the ulDeviceClass which is uint32.
        public ClassOfDevice(int major, int minor, int serviceMajor) 
        {
            this.DeviceMajor = (ClassOfDeviceMajorType) major;
            this._minor = minor;
            this.ServiceMajor = (ClassOfServiceMajorType) serviceMajor;
        }
        #endregion

        #region Private functions

        private string deviceMinor
        {
            get
            {
                // Enum.GetName returns null for an unnamed value, so a known major with an unknown
                // minor gives null, not an empty string.
                String type = "";
                switch (this.DeviceMajor)
                {
                    case ClassOfDeviceMajorType.Computer: //COMPUTER
                        type = Enum.GetName(typeof(ClassOfDeviceMinorComputerType), _minor);    
                        break;

                    case ClassOfDeviceMajorType.Phone:    //PHONE
                        type = Enum.GetName(typeof(ClassOfDeviceMinorPhoneType), _minor);
                        break;

                    case ClassOfDeviceMajorType.AudioVideo:   //AUDIO/VIDEO
                        type = Enum.GetName(typeof(ClassOfDeviceMinorAudioType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Health:    //HEALTH
                        type = Enum.GetName(typeof(ClassOfDeviceMinorHealthType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Imaging:  //IMAGING
                        // The imaging and keyboard/pointer values are masks, so combined bits have
                        // no name and resolve to null.
                        type = Enum.GetName(typeof(ClassOfDeviceMinorImagingType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Peripheral:   //PERIPHERAL
                        type = Enum.GetName(typeof(ClassOfDeviceMinorPeripheralType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Toy:  //TOY
                        type = Enum.GetName(typeof(ClassOfDeviceMinorToyType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Wearable: //WEARABLE
                        type = Enum.GetName(typeof(ClassOfDeviceMinorWearableType), _minor);
                        break;

                    case ClassOfDeviceMajorType.Miscellaneous:    //MISCELLANEOUS
                    case ClassOfDeviceMajorType.Uncategorized:    //UNCATEGORIZED
                    default:
                        type = "";
                        break;
                }

                return type;
            }
        }
        #endregion Private functions
    }
}
