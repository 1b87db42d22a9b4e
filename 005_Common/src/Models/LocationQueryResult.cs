/*
 * Holds a geolocation query result: the position, plus whether access was denied.
 */
using Windows.Devices.Geolocation;

namespace Common.Models
{
    public class LocationQueryResult
    {
        public LocationQueryResult()
        {

        }

        public bool IsUnauthorizedAccess { get; set; }
        public Geoposition Location { get; set; }
    }
}
