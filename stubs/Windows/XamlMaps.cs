// Stand-in for the platform's map control (Windows.UI.Xaml.Controls.Maps). No map is drawn and no tiles are
// fetched: the control keeps the view it is given (centre, zoom, the elements placed on it and where) and gives
// it back. A view change succeeds at once.
using System;
using System.Collections.Generic;
using DeviceHub.Stubs;
using Windows.Devices.Geolocation;
using Windows.Foundation;

namespace Windows.UI.Xaml.Controls.Maps
{
    public enum MapAnimationKind
    {
        Default = 0,
        None = 1,
        Bow = 3,
    }

    public class MapElement : DependencyObject
    {
    }

    public sealed class MapControl : Control
    {
        private static readonly DependencyProperty LocationProperty =
            DependencyProperty.Register("Location", typeof(Geopoint), typeof(MapControl), new PropertyMetadata(null));

        private static readonly DependencyProperty NormalizedAnchorPointProperty =
            DependencyProperty.Register("NormalizedAnchorPoint", typeof(Point), typeof(MapControl), new PropertyMetadata(new Point()));

        public MapControl()
        {
            Children = new ChildCollection<DependencyObject>(this);
        }

        internal override IEnumerable<object> XamlChildren => Children;

        /// <summary>The elements placed on the map (each where SetLocation puts it).</summary>
        public IList<DependencyObject> Children { get; }

        public IList<MapElement> MapElements { get; } = new List<MapElement>();

        public Geopoint Center { get; set; }

        public double ZoomLevel { get; set; }

        public string MapServiceToken { get; set; }

        public Point TransformOrigin { get; set; }

        public static void SetLocation(DependencyObject element, Geopoint value) => element.SetValue(LocationProperty, value);

        public static void SetNormalizedAnchorPoint(DependencyObject element, Point value) => element.SetValue(NormalizedAnchorPointProperty, value);

        /// <summary>Centres the map on the point at the zoom level given (the heading and pitch of a flat map stay).</summary>
        public IAsyncOperation<bool> TrySetViewAsync(Geopoint center, double? zoomLevel, double? heading, double? desiredPitch, MapAnimationKind animation)
        {
            Center = center;
            if (zoomLevel.HasValue) ZoomLevel = zoomLevel.Value;
            return AsyncOperation<bool>.FromResult(true);
        }

        /// <summary>Centres the map on the middle of the box.</summary>
        public IAsyncOperation<bool> TrySetViewBoundsAsync(GeoboundingBox bounds, Thickness? margin, MapAnimationKind animation)
        {
            var northwest = bounds.NorthwestCorner;
            var southeast = bounds.SoutheastCorner;
            Center = new Geopoint(new BasicGeoposition
            {
                Latitude = (northwest.Latitude + southeast.Latitude) / 2,
                Longitude = (northwest.Longitude + southeast.Longitude) / 2,
            });
            return AsyncOperation<bool>.FromResult(true);
        }
    }
}
