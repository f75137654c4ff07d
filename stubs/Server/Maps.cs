// Stand-in for the Google Maps web services that the app and the phone reach under /maps
// (directions, place details, place autocomplete, nearby search, reverse geocoding), over a small
// gazetteer of real places in data/places.json. A route runs straight between its two points, as
// long as a drive at the road factor and as slow as the city speed. Keys are accepted and ignored.
using System.Globalization;
using System.Text;
using Rensaria.Services.Abstractions.Models;
using Rensaria.Services.Google.Maps.Geocoding;
using Rensaria.Services.Internals;
using Route = Rensaria.Services.Abstractions.Models.Route;

partial class Backend
{
    /// <summary>How much longer a drive is than the great-circle distance.</summary>
    const double RoadFactor = 1.3;
    /// <summary>How far from a point reverse geocoding still finds a place, in metres.</summary>
    const double GeocodeRadius = 50000;

    public void MapMaps(WebApplication app)
    {
        var places = Load<List<GmsPlaceDetails>>("places.json");
        double Metres(Location point, Result place) =>
            Distance(point.Lat, point.Lng, place.Geometry.Location.Latitude, place.Geometry.Location.Longitude);
        GmsPlaceDetails Nearest(Location point) => places.OrderBy(p => Metres(point, p)).First();
        // The road of the nearest place when it is within a few blocks, otherwise "".
        string RoadNear(Location point) => Metres(point, Nearest(point)) <= 500 ? RouteName(Nearest(point)) : "";
        var maps = app.MapGroup("/maps/api");

        maps.MapGet("directions/json", (HttpRequest request) =>
        {
            var from = ParseLatLng(request.Query["origin"]);
            var to = ParseLatLng(request.Query["destination"]);
            // A missing origin or destination gives ZERO_RESULTS here, while Google answers a
            // request without one with INVALID_REQUEST. Text that is not "lat,lng", such as an
            // address or a place id, which Google accepts as an endpoint, is treated the same way.
            if (from == null || to == null || (from.Lat == to.Lat && from.Lng == to.Lng))
            {
                return Json(new GoogleMapsDirections { Routes = new List<Route>(), Status = "ZERO_RESULTS" });
            }

            var metres = Distance(from.Lat, from.Lng, to.Lat, to.Lng) * RoadFactor;
            var count = Math.Clamp((int)Math.Ceiling(metres / 1000), 2, 20);
            var points = Enumerable.Range(0, count + 1)
                .Select(i => new Location { Lat = from.Lat + (to.Lat - from.Lat) * i / count, Lng = from.Lng + (to.Lng - from.Lng) * i / count })
                .ToList();
            var steps = Enumerable.Range(0, count).Select(i => new Step
            {
                Distance = DistanceText(metres / count),
                Duration = DurationText(metres / count / CitySpeed),
                StartLocation = points[i],
                EndLocation = points[i + 1],
                HtmlInstructions = (i == 0 ? "Head <b>" : "Continue <b>") + Heading(from, to) + "</b>"
                                   + (RoadNear(points[i]) is var road && road != "" ? " on <b>" + road + "</b>" : ""),
                Polyline = new Polyline { Points = Encode(points.Skip(i).Take(2)) },
                TravelMode = "DRIVING"
            }).ToList();

            return Json(new GoogleMapsDirections
            {
                Status = "OK",
                Routes = new List<Route>
                {
                    new Route
                    {
                        Summary = RoadNear(points[count / 2]) is var road && road != "" ? road : RouteName(Nearest(to)),
                        Warnings = new object[0],
                        OverviewPolyline = new Polyline { Points = Encode(points) },
                        Bounds = new Bounds
                        {
                            NorthEast = new Location { Lat = Math.Max(from.Lat, to.Lat), Lng = Math.Max(from.Lng, to.Lng) },
                            SouthWest = new Location { Lat = Math.Min(from.Lat, to.Lat), Lng = Math.Min(from.Lng, to.Lng) }
                        },
                        Legs = new List<Leg>
                        {
                            new Leg
                            {
                                Distance = DistanceText(metres),
                                Duration = DurationText(metres / CitySpeed),
                                StartAddress = Nearest(from).FormattedAddress,
                                EndAddress = Nearest(to).FormattedAddress,
                                StartLocation = from,
                                Steps = steps,
                                ViaWaypoint = new List<object>()
                            }
                        }
                    }
                }
            });
        });

        maps.MapGet("place/details/json", (HttpRequest request) =>
        {
            var place = places.FirstOrDefault(p => p.PlaceId == request.Query["placeid"]);
            return Json(new { result = place, status = place == null ? "NOT_FOUND" : "OK" });
        });

        maps.MapGet("place/autocomplete/json", (HttpRequest request) =>
        {
            var words = Fold(request.Query["input"]).Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            var near = ParseLatLng(request.Query["location"]);
            var radius = ParseNumber(request.Query["radius"]);
            var strict = bool.TryParse(request.Query["strictbounds"], out var bounded) && bounded;
            if (words.Length == 0 || (strict && (near == null || radius == null)))
            {
                return Json(new { predictions = new object[0], status = "INVALID_REQUEST" });
            }

            var found = places
                .Where(p => words.All(Fold(p.Name + " " + p.FormattedAddress).Contains))
                .Where(p => !strict || Metres(near, p) <= radius)
                .OrderBy(p => near == null ? 0 : Metres(near, p))
                .Take(5)
                .Select(Prediction)
                .ToList();
            return Json(new { predictions = found, status = found.Count == 0 ? "ZERO_RESULTS" : "OK" });
        });

        maps.MapGet("place/nearbysearch/json", (HttpRequest request) =>
        {
            var near = ParseLatLng(request.Query["location"]);
            var radius = ParseNumber(request.Query["radius"]);
            if (near == null || radius == null)
            {
                return Json(new { results = new object[0], status = "INVALID_REQUEST" });
            }

            // Every place within the radius comes back at once with no page token, where Google
            // gives at most 20 results per page. Each result is built by Prediction, so it carries
            // no geometry, unlike Google's nearby results.
            var found = places.Where(p => Metres(near, p) <= radius).OrderBy(p => Metres(near, p)).Select(Prediction).ToList();
            return Json(new { results = found, status = found.Count == 0 ? "ZERO_RESULTS" : "OK" });
        });

        maps.MapGet("geocode/json", (HttpRequest request) =>
        {
            // Only the latlng parameter is read, so a forward lookup by address, which Google
            // supports, always gives INVALID_REQUEST here.
            var point = ParseLatLng(request.Query["latlng"]);
            if (point == null)
            {
                return Json(new Response { Results = new Result[0], Status = "INVALID_REQUEST" });
            }

            // The answer is the nearest gazetteer places within GeocodeRadius, up to 5, not an
            // address worked out for the point itself as Google gives. A point farther than that
            // from every place gives ZERO_RESULTS.
            var found = places
                .Where(p => Metres(point, p) <= GeocodeRadius)
                .OrderBy(p => Metres(point, p))
                .Take(5)
                .Select(p => new Result
                {
                    PlaceId = p.PlaceId, FormattedAddress = p.FormattedAddress, AddressComponents = p.AddressComponents,
                    Geometry = p.Geometry, Types = p.Types
                })
                .ToArray();
            return Json(new Response { Results = found, Status = found.Length == 0 ? "ZERO_RESULTS" : "OK" });
        });
    }

    /// <summary>"lat,lng" in the invariant culture, or null.</summary>
    static Location ParseLatLng(string text)
    {
        var parts = (text ?? "").Split(',');
        return parts.Length == 2 && ParseNumber(parts[0]) is double lat && ParseNumber(parts[1]) is double lng
            ? new Location { Lat = lat, Lng = lng }
            : null;
    }

    static double? ParseNumber(string text) =>
        double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

    /// <summary>Lower case without accents, for matching typed text.</summary>
    static string Fold(string text) =>
        string.Concat((text ?? "").Normalize(NormalizationForm.FormD)
            .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)).ToLowerInvariant();

    static string Component(Result place, string type) =>
        place.AddressComponents.FirstOrDefault(c => c.Types.Contains(type))?.LongName;

    static string RouteName(Result place) => Component(place, "route") ?? "";

    /// <summary>A place as an autocomplete prediction or a nearby result: its name over the rest of its address.</summary>
    static GmsPlacePrediction Prediction(GmsPlaceDetails place)
    {
        var secondary = place.FormattedAddress.StartsWith(place.Name + ", ")
            ? place.FormattedAddress.Substring(place.Name.Length + 2)
            : place.FormattedAddress;
        var street = (RouteName(place) + " " + Component(place, "street_number")).Trim();
        return new GmsPlacePrediction
        {
            Description = place.Name + ", " + secondary,
            Id = place.PlaceId,
            PlaceId = place.PlaceId,
            Reference = place.PlaceId,
            Name = place.Name,
            Vicinity = (street == "" ? "" : street + ", ") + Component(place, "locality"),
            Types = place.Types,
            FormattedPrediction = new GsmFormattedPrediction { MainText = place.Name, SecondaryText = secondary }
        };
    }

    /// <summary>Google's encoded polyline: each point as its change from the last, in 1e-5 degrees.</summary>
    static string Encode(IEnumerable<Location> points)
    {
        var text = new StringBuilder();
        long lastLat = 0, lastLng = 0;
        foreach (var point in points)
        {
            long lat = (long)Math.Round(point.Lat * 1e5), lng = (long)Math.Round(point.Lng * 1e5);
            foreach (var delta in new[] { lat - lastLat, lng - lastLng })
            {
                var value = delta < 0 ? ~(delta << 1) : delta << 1;
                while (value >= 0x20)
                {
                    text.Append((char)((0x20 | (value & 0x1f)) + 63));
                    value >>= 5;
                }
                text.Append((char)(value + 63));
            }
            (lastLat, lastLng) = (lat, lng);
        }
        return text.ToString();
    }

    /// <summary>The compass direction from one point to another, in eight words.</summary>
    static string Heading(Location from, Location to)
    {
        var degrees = Math.Atan2((to.Lng - from.Lng) * Math.Cos(from.Lat * Math.PI / 180), to.Lat - from.Lat) * 180 / Math.PI;
        var names = new[] { "north", "northeast", "east", "southeast", "south", "southwest", "west", "northwest" };
        return names[(int)Math.Round((degrees + 360) % 360 / 45) % 8];
    }

    static ValueText DistanceText(double metres) => new ValueText
    {
        Value = (long)Math.Round(metres),
        Text = metres < 1000
            ? (long)Math.Round(metres) + " m"
            : (metres / 1000).ToString(metres < 100000 ? "0.0" : "0", CultureInfo.InvariantCulture) + " km"
    };

    static ValueText DurationText(double seconds)
    {
        var minutes = Math.Max(1, (long)Math.Round(seconds / 60));
        string Count(long n, string unit) => n + " " + unit + (n == 1 ? "" : "s");
        return new ValueText
        {
            Value = (long)Math.Round(seconds),
            Text = minutes < 60 ? Count(minutes, "min") : Count(minutes / 60, "hour") + (minutes % 60 == 0 ? "" : " " + Count(minutes % 60, "min"))
        };
    }
}
