/*
 * Keeps the last known location in a LocalSettings container named LastKnown, so it persists
 * between runs, and exposes it as one Geopoint property. Both accessors lazily create the
 * container under a shared lock, so the first get or set on any thread does the setup once.
 * Reading before any write returns fixed default coordinates.
 */
using Windows.Devices.Geolocation;
using Windows.UI.Popups;

namespace Common.Utils
{
    using Windows.Storage;

    public class LastKnown
    {
        #region Constants

        private const string ContainerName = "LastKnown";
        private const string LatitudeKey = "Latitude";
        private const string LongitudeKey = "Longitude";

        #endregion

        #region Attributes

        /// <summary>
        /// Created on first access and reused after that; null until then.
        /// </summary>
        private static ApplicationDataContainer _container;

        #endregion

        #region Properties

        public static Geopoint Location
        {
            get
            {
                lock (_lock)
                {
                    if (_container == null)
                    {
                        _container =
                            ApplicationData.Current.LocalSettings.CreateContainer(ContainerName,
                                                                                  ApplicationDataCreateDisposition.
                                                                                      Always);
                        // Defaults are seeded only when the getter is the one that creates the
                        // container in this process. Values that are already stored are kept.
                        if (!_container.Values.ContainsKey(LatitudeKey))
                        {
                            _container.Values.Add(LatitudeKey, 60.17032);
                        }

                        if (!_container.Values.ContainsKey(LongitudeKey))
                        {
                            _container.Values.Add(LongitudeKey, 24.827882);
                        }
                    }

                    // These direct casts assume both values are stored as doubles, which holds for
                    // everything this class writes.
                    var latitude = (double) _container.Values[LatitudeKey];
                    var longitude = (double) _container.Values[LongitudeKey];

                    var geoPoint = new Geopoint(new BasicGeoposition {Latitude = latitude, Longitude = longitude});

                    return geoPoint;
                }
            }
            set
            {
                lock (_lock)
                {
                    if (_container == null)
                    {
                        _container =
                            ApplicationData.Current.LocalSettings.CreateContainer(ContainerName,
                                                                                  ApplicationDataCreateDisposition.
                                                                                      Always);
                    }

                    // Each key is added when absent and overwritten otherwise, so writing before
                    // any read still leaves both keys present.
                    if (!_container.Values.ContainsKey(LatitudeKey))
                    {
                        _container.Values.Add(LatitudeKey, value.Position.Latitude);
                    }
                    else
                    {
                        _container.Values[LatitudeKey] = value.Position.Latitude;
                    }

                    if (!_container.Values.ContainsKey(LongitudeKey))
                    {
                        _container.Values.Add(LongitudeKey, value.Position.Longitude);
                    }
                    else
                    {
                        _container.Values[LongitudeKey] = value.Position.Longitude;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Shared by the getter and the setter. Because it is a static field initializer, it is set
        /// before either accessor runs.
        /// </summary>
        private static object _lock = new object();
    }
}
