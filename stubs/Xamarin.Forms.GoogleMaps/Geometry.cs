// Stand-in for Xamarin.Forms.GoogleMaps: Position, Distance, MapSpan, MapRegion.
namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    /// <summary>
    /// Only Meters and FromKilometers are here; the library's Distance also has FromMeters,
    /// FromMiles, Kilometers and Miles.
    /// </summary>
    public struct Distance
    {
        internal const double MetersPerDegreeLatitude = 111320d;

        public Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000d);
    }

    public sealed class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }

        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public sealed class MapRegion
    {
        public MapRegion(Position nearLeft, Position nearRight, Position farLeft, Position farRight)
        {
            NearLeft = nearLeft;
            NearRight = nearRight;
            FarLeft = farLeft;
            FarRight = farRight;
        }

        public Position NearLeft { get; }

        public Position NearRight { get; }

        public Position FarLeft { get; }

        public Position FarRight { get; }
    }
}
