/*
 * Holds the version details reported for an accessory and derives display text, numeric protocol
 * and version parts, and feature flags from them. Setters store raw values, and every derived
 * property recomputes from them on each read. Text formatting and the feature gates call
 * Dfu.FormatVersion and Dfu.VersionIsLower. The constructor calls Reset, so a new instance starts
 * with an undefined location, empty strings and a zero software version.
 */
using System;
using System.Text;


namespace Common.Utils
{
    /// <summary>
    /// Detailed Accessory Version Information
    /// </summary>
    public class AccQueryResult
    {
        public MunchkinContent SwLocation { get; set; }

        public string SwLocationText
        {
            get
            {
                switch (SwLocation)
                {
                    case MunchkinContent.Low:
                        return "low";
                    case MunchkinContent.High:
                        return "high";
                    default:
                        return "undefined";
                }
            }
        }

        public string ProtocolVersion { get; set; }

        public int ProtocolVersionInt
        {
            get
            {
                // Maps the version string to 10 or 11. Null, "1.0" and "1" give 10, and every
                // other string gives 11. Reset sets an empty string, so a fresh instance reads as
                // 11.
                if (ProtocolVersion == null)
                    return 10;

                if (ProtocolVersion.Equals("1.0") ||
                    ProtocolVersion.Equals("1"))
                {
                    return 10;
                }
                else if (ProtocolVersion.Equals("1.1"))
                {
                    return 11;
                }

                return 11;
            }
        }

        public uint SwVersion { get; set; }

        /// <summary>
        /// X of version X.Y.Z
        /// </summary>
        public int SwVersionMajor
        {
            get
            {
                try
                {
                    // The byte order follows the machine's endianness. On a little-endian machine,
                    // b[0] is the lowest byte, b[1] the next and b[2] the third. The highest byte
                    // is never read.
                    byte[] b = BitConverter.GetBytes(SwVersion);
                    // Formatting with D2 and parsing it back gives the byte's own value. For
                    // example, byte 0x0B becomes "11", which parses to 11.
                    return int.Parse(b[2].ToString("D2"));
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// Y of version X.Y.Z
        /// </summary>
        public int SwVersionMinor
        {
            get
            {
                try
                {
                    byte[] b = BitConverter.GetBytes(SwVersion);
                    return int.Parse(b[1].ToString("D2"));
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        /// <summary>
        /// Z of version X.Y.Z
        /// </summary>
        public int SwVersionBuild
        {
            get
            {
                try
                {
                    byte[] b = BitConverter.GetBytes(SwVersion);
                    return int.Parse(b[0].ToString("D2"));
                }
                catch (Exception)
                {
                }
                return 0;
            }
        }

        public string SwVersionText
        {
            get
            {
                // A zero version is shown as "unknown" and is not passed to the formatter.
                if (SwVersion == 0)
                {
                    return "unknown";
                }
                return Dfu.FormatVersion(SwVersion);
            }
        }

        public string HwVersion { get; set; }

        public string Type { get; set; }

        public uint ANX7737FWVersion { get; set; }

        public uint ANX7750FWVersion { get; set; }

        public uint PDVersion { get; set; }

        public string PDVersionText
        {
            get
            {
                if (PDVersion == 0)
                {
                    return "unknown";
                }
                return Dfu.FormatVersion(PDVersion);
            }
        }

        public string ANX7737FWVersionText
        {
            get
            {
                // Unlike SwVersionText and PDVersionText, this has no zero check, so a zero value
                // is still passed to the formatter.
                return Dfu.FormatVersion(ANX7737FWVersion);
            }
        }

        public string ANX7750FWVersionText
        {
            get
            {
                return Dfu.FormatVersion(ANX7750FWVersion);
            }
        }

        public bool SupportsANXFWVersion
        {
            get
            {
                // Each Supports flag is true unless Dfu.VersionIsLower reports SwVersion below
                // that flag's threshold. After Reset, SwVersion is 0, and the result then depends
                // on how VersionIsLower treats zero.
                return !Dfu.VersionIsLower(SwVersion, "0.11.10");
            }
        }

        public bool SupportsANXFWUpdate
        {
            get
            {
                return !Dfu.VersionIsLower(SwVersion, "0.12.1");
            }
        }
        public bool SupportsPDDownload
        {
            get
            {
                if (Dfu.VersionIsLower(SwVersion, "0.6.5"))
                {
                    return false;
                }
                return true;
            }
        }  

        public bool SupportsEncryptedUpdate
        {
            get 
            { 
                return !Dfu.VersionIsLower(SwVersion,"0.13.16");
            }
        }

        public bool SupportsReboot
        {
            get
            {
                if (!Dfu.VersionIsLower(SwVersion, "0.10.2"))
                    return true;

                return false;
            }
        }

        public bool SupportsInterrupts
        {
            get
            {
                if (!Dfu.VersionIsLower(SwVersion, "0.8.5"))
                    return true;

                return false;
            }
        }

        public AccQueryResult()
        {
            Reset();
        }

        /// <summary>
        /// Clears only the location, protocol, software version, hardware version and type.
        /// PDVersion and both ANX firmware versions keep their previous values.
        /// </summary>
        public void Reset()
        {
            SwLocation = MunchkinContent.Undefined;
            ProtocolVersion = string.Empty;
            SwVersion = 0;
            HwVersion = string.Empty;
            Type = string.Empty;
        }
    }
}
