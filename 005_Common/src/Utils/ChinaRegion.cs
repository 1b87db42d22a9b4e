using System;
using System.Linq;
using Windows.Devices.Geolocation;
using Windows.Foundation;
using Common;
using Windows.UI.Popups;


namespace Common.Utils
{
    using SecureRouter;

    /// <summary>
    /// Checks geo coordinates for validity within China, and runs shifting logic if neccessary.
    /// </summary>
    public static class ChinaRegion
    {
        /// <summary>
        /// Created lazily on the first shift and then reused for every later call. Nothing here
        /// guards that first creation, so two threads shifting at once could each build an
        /// instance.
        /// </summary>
        private static SRouter securityModule;

        /// <summary>
        /// Precondition: callers have already decided the point needs shifting, because this method
        /// shifts unconditionally. Altitude, altitude reference system and spatial reference id
        /// carry over unchanged, and only latitude and longitude come from the shifting module.
        /// </summary>
        private static Geopoint GetShiftedPosition(Geopoint coordinate)
        {
            // New Lat/Lon check start
            if (securityModule == null)
            {
                securityModule = new SRouter();
            }

            geopt shiftedPosition = new geopt();
            // The shifted result is written into shiftedPosition. A return of zero counts as
            // success, and any other value leaves the caller with the unshifted coordinate.
            int retVal = securityModule.adjustPos(coordinate.Position.Latitude, coordinate.Position.Longitude, coordinate.Position.Altitude, 0, shiftedPosition);

            if (retVal == 0)
            {
                BasicGeoposition shiftedGeoposition = new BasicGeoposition()
                {
                    Latitude = shiftedPosition.getLat(),
                    Longitude = shiftedPosition.getLon(),
                    Altitude = coordinate.Position.Altitude
                };

                // Built as a new Geopoint with the input's reference system and SRID, so the shift
                // never changes which datum the point claims to use.
                Geopoint newpoint = new Geopoint(shiftedGeoposition, coordinate.AltitudeReferenceSystem, coordinate.SpatialReferenceId);

                Tracer.Trace("ChinaRegion.GetShiftedPosition() adjusted location. original coordinates, latitude: " 
                            + coordinate.Position.Latitude + ", longitude: " + coordinate.Position.Longitude
                            + ". adjusted coordinates, latitude: " + newpoint.Position.Latitude + ", longitude: " + newpoint.Position.Longitude);

                return newpoint;
            }
            // New Lat/Lon check end
            else
            {
                // Failure is not reported to the caller. The original coordinate comes back, so a
                // map shows the unshifted point rather than nothing.
                Tracer.Trace("ChinaRegion.GetShiftedPosition() returned error:" + retVal + " original coordinates:" + coordinate);
                return coordinate;
            }
        }
        

        /// <summary>
        /// A null input returns null, and any point outside the shifting region comes back as the
        /// same instance. Unlike GetAdjustedBasicGeoposition, this method does not treat 0,0
        /// specially.
        /// </summary>
        public static Geopoint GetAdjustedGeopoint(Geopoint coordinate)
        {
            if (coordinate == null)
            {
                return null;
            }

            if (ChinaBoundingBoxes.NeedsShifting(coordinate))
            {
                // Location is somewhere in China. Shift it, if required
                return GetShiftedPosition(coordinate);
            }
            return coordinate;
        }

        /// <summary>
        /// Adjusts a Basic geoposition.
        /// </summary>
        /// <param name="geoposition">The geoposition.</param>
        /// <returns>Adjusted BasicGeoposition or the original BasicGeoposition if no shift is needed.</returns>
        public static BasicGeoposition GetAdjustedBasicGeoposition(BasicGeoposition geoposition)
        {
            // The Geopoint is built only so the bounding-box test can take it. The point returned
            // comes from the BasicGeoposition.
            Geopoint coordinate = new Geopoint(geoposition);

            // Check if the current location is within the boundaries of China
            if (IsValidGeoposition(geoposition) && ChinaBoundingBoxes.NeedsShifting(coordinate))
            {
                // Location is somewhere in China. Shift it, if required
                Geopoint shiftedPosition = GetShiftedPosition(coordinate);
                // Altitude is dropped here, so a shifted result always has an altitude of 0. An
                // unshifted input keeps its own altitude.
                BasicGeoposition shiftedGeoposition = new BasicGeoposition() { Latitude = shiftedPosition.Position.Latitude, Longitude = shiftedPosition.Position.Longitude };
                return shiftedGeoposition;
            }
            return geoposition;
        }

        /// <summary>
        /// Ensures the presence of valid latitude and longitude values.
        /// </summary>
        /// <param name="geoposition">The geoposition.</param>
        /// <returns>bool</returns>
        private static bool IsValidGeoposition(BasicGeoposition geoposition) 
        {
            // Exactly 0,0 is read as "no fix yet" rather than a real place. It lies far outside
            // the China boxes anyway, so the check only skips the box test for that one point.
            if (geoposition.Latitude == 0 && geoposition.Longitude == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Defines whether or not a location needs to be shifted in China using the China shifting algorithm.
        /// </summary>
        private static class ChinaBoundingBoxes
        {
            /// <summary>
            /// Boundaries of China mainland (2 parts: 1 rectangle + 5 trapeziums), including the disputed parts between India and Pakistan.
            /// </summary>
            private static readonly GeoboundingBox[] ChinaBox = {   new GeoboundingBox(new BasicGeoposition() { Latitude = 49.2204, Longitude = 79.4462 }, new BasicGeoposition() { Latitude = 42.8899, Longitude = 96.33 }),
                                                                    new GeoboundingBox(new BasicGeoposition() { Latitude = 54.1415, Longitude = 109.6872 }, new BasicGeoposition() { Latitude = 39.3742, Longitude = 135.0002 }),
                                                                    new GeoboundingBox(new BasicGeoposition() { Latitude = 42.8899, Longitude = 73.1246 },new BasicGeoposition() { Latitude = 29.5297, Longitude = 124.143255 }),
                                                                    new GeoboundingBox(new BasicGeoposition() { Latitude = 29.5297, Longitude = 82.9684 }, new BasicGeoposition() { Latitude = 26.7186, Longitude = 97.0352 }),
                                                                    new GeoboundingBox(new BasicGeoposition() { Latitude = 29.5297, Longitude = 97.0253 }, new BasicGeoposition() { Latitude = 20.414096, Longitude = 124.367395 }),
                                                                    new GeoboundingBox(new BasicGeoposition() { Latitude = 20.414096, Longitude = 107.975793 }, new BasicGeoposition() { Latitude = 17.871542, Longitude = 111.744104 })};

            /// <summary>
            /// Boundaries of Taiwan island.
            /// </summary>
            private static readonly GeoboundingBox[] ExcludeFromChinaBox = { new GeoboundingBox(new BasicGeoposition() { Latitude = 25.398623, Longitude = 119.921265 }, new BasicGeoposition() { Latitude = 21.785006, Longitude = 122.497559 }) };

            /// <summary>
            /// Boundaries of Hong Kong, which is excluded from shifting.
            /// </summary>
            private static readonly GeoboundingBox[] HongkongBox = { new GeoboundingBox(new BasicGeoposition() { Latitude = 22.45090552, Longitude = 113.8284907 }, new BasicGeoposition() { Latitude = 22.14845091, Longitude = 114.4805167 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.49964067, Longitude = 113.9585747 }, new BasicGeoposition() { Latitude = 22.45080451, Longitude = 114.4666753 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.52588659, Longitude = 114.0836464 }, new BasicGeoposition() { Latitude = 22.49957361, Longitude = 114.4551916 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.54058115, Longitude = 114.1537998 }, new BasicGeoposition() { Latitude = 22.52584795, Longitude = 114.4551916 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.53166658, Longitude = 114.1209198 }, new BasicGeoposition() { Latitude = 22.52584795, Longitude = 114.1538042 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.53668424, Longitude = 114.1277816 }, new BasicGeoposition() { Latitude = 22.53166222, Longitude = 114.1538042 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.53086787, Longitude = 114.0920149 }, new BasicGeoposition() { Latitude = 22.52584795, Longitude = 114.1146025 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.51113745, Longitude = 114.065116 }, new BasicGeoposition() { Latitude = 22.49958736, Longitude = 114.0837218 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.55790789, Longitude = 114.2525266 }, new BasicGeoposition() { Latitude = 22.54055634, Longitude = 114.4420819 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.54656843, Longitude = 114.2380475 }, new BasicGeoposition() { Latitude = 22.54055634, Longitude = 114.2525504 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.54846567, Longitude = 114.2498246 }, new BasicGeoposition() { Latitude = 22.54654932, Longitude = 114.2525504 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.55062628, Longitude = 114.157038 }, new BasicGeoposition() { Latitude = 22.54055634, Longitude = 114.2254545 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.556331, Longitude = 114.1641617 }, new BasicGeoposition() { Latitude = 22.55059719, Longitude = 114.1823162 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.52824835, Longitude = 114.0846938 }, new BasicGeoposition() { Latitude = 22.52584828, Longitude = 114.0920502 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.53377002, Longitude = 114.0933306 }, new BasicGeoposition() { Latitude = 22.53082981, Longitude = 114.0995904 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.50195215, Longitude = 114.0272844 }, new BasicGeoposition() { Latitude = 22.49958878, Longitude = 114.0511177 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.50653621, Longitude = 114.0619801 }, new BasicGeoposition() { Latitude = 22.4996053, Longitude = 114.0651287 }),
                                                                     new GeoboundingBox(new BasicGeoposition() { Latitude = 22.51369511, Longitude = 114.0679076 }, new BasicGeoposition() { Latitude = 22.51113184, Longitude = 114.0794214 })};
            
            /// <summary>
            /// Evaluates by checking if the provided geo coordinate is located in a specific region of Asia.
            /// </summary>
            /// <param name="coordinate">Geo coordinate to be checked.</param>
            /// <returns>True if the coordinate is within China, otherwise false.</returns>
            public static bool NeedsShifting(Geopoint coordinate)
            {
                // A null coordinate always yields false.
                bool isLocationInChina = false;
                if (coordinate != null)
                {
                    BasicGeoposition position = new BasicGeoposition() { Latitude = coordinate.Position.Latitude, Longitude = coordinate.Position.Longitude };

                    // These three results are computed but never read, because the condition below
                    // repeats each call.
                    bool isPositionWithinChinaBox = IsPositionWithinAreas(position, ChinaBox);
                    bool isPositionWithinHongkongBox = IsPositionWithinAreas(position, HongkongBox);
                    bool isPositionWithinExcludeFromChinaBox = IsPositionWithinAreas(position, ExcludeFromChinaBox);

                    // Confirm the coordinate is within Chinese mainland AND neither in Hong Kong nor in the excluded area
                    if (IsPositionWithinAreas(position, ChinaBox) && !IsPositionWithinAreas(position, HongkongBox) && !IsPositionWithinAreas(position, ExcludeFromChinaBox))
                    {
                        isLocationInChina = true;
                    }
                }
                return isLocationInChina;
            }

            /// <summary>
            /// Evaluates if a provided position lies within boundaries known internally.
            /// </summary>
            /// <param name="position">Position coordinates to be evaluated.</param>
            /// <param name="areas">Array of geographical areas to be checked against.</param>
            /// <returns>True if the passed position lies within passed boundaries, false otherwise</returns>
            private static bool IsPositionWithinAreas(BasicGeoposition position, GeoboundingBox[] areas)
            {
                bool isInAnyArea = false;

                // Stops at the first box that matches. An empty array always gives false.
                foreach (GeoboundingBox area in areas)
                {
                    if (IsPositionWithinArea(position, area))
                    {
                        isInAnyArea = true;
                        break;
                    }
                }
                return isInAnyArea;
            }

            /// <summary>
            /// Evaluates if a provided position lies within boundaries known internally.
            /// </summary>
            /// <param name="position">Position coordinates to be evaluated.</param>
            /// <param name="area">Geographical area to be checked against.</param>
            /// <returns>True if the passed position lies within passed boundaries, false otherwise</returns>
            private static bool IsPositionWithinArea(BasicGeoposition position, GeoboundingBox area)
            {
                bool isInArea = false;

                // Recognize proper boundaries, in order to account for NorthWest-SouthEast and SouthWest-NorthEast polygons.
                // Check Latitude boundaries as straight comparison.
                // Check Longitude boundaries in order to avoid being affected by negative longitudinal values.
                if (area.NorthwestCorner.Latitude >= position.Latitude &&
                    area.SoutheastCorner.Latitude <= position.Latitude &&
                    Math.Max(area.NorthwestCorner.Longitude, area.SoutheastCorner.Longitude) >= position.Longitude &&
                    Math.Min(area.NorthwestCorner.Longitude, area.SoutheastCorner.Longitude) <= position.Longitude)
                {
                    isInArea = true;
                }
                return isInArea;
            }
        }

        
    }
}
