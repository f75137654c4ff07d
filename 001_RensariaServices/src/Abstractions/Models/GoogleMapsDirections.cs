/*
 * Maps a Google Maps Directions API JSON response using Newtonsoft attributes, so snake_case
 * fields such as overview_polyline bind to PascalCase properties. The data nests from
 * GoogleMapsDirections to routes, from each route to legs, and from each leg to steps. Distances
 * and durations arrive as ValueText pairs of display text and a numeric value. Positions arrive as
 * Location pairs of lat and lng doubles. Bounds frames a route with its north-east and south-west
 * corners.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Rensaria.Services.Abstractions.Models
{
    public class GoogleMapsDirections
    {
        /// <summary>
        /// The API reports the outcome in status, and on a non-OK status routes is typically empty,
        /// so check both before reading the first route.
        /// </summary>
        [JsonProperty("routes")]
        public List<Route> Routes { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class Route
    {
        [JsonProperty("legs")]
        public List<Leg> Legs { get; set; }

        [JsonProperty("overview_polyline")]
        public Polyline OverviewPolyline { get; set; }

        [JsonProperty("summary")]
        public string Summary { get; set; }

        /// <summary>
        /// Warnings and ViaWaypoint use object as their element type, so their items stay loosely
        /// typed JSON values.
        /// </summary>
        [JsonProperty("warnings")]
        public object[] Warnings { get; set; }

        [JsonProperty("bounds")]
        public Bounds Bounds { get; set; }
    }

    public class Leg
    {
        [JsonProperty("distance")]
        public ValueText Distance { get; set; }

        [JsonProperty("duration")]
        public ValueText Duration { get; set; }

        [JsonProperty("end_address")]
        public string EndAddress { get; set; }

        [JsonProperty("start_address")]
        public string StartAddress { get; set; }

        [JsonProperty("start_location")]
        public Location StartLocation { get; set; }

        [JsonProperty("steps")]
        public List<Step> Steps { get; set; }

        [JsonProperty("via_waypoint")]
        public List<object> ViaWaypoint { get; set; }
    }

    public class ValueText
    {
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// In the Directions API, value is in meters for a distance and in seconds for a duration,
        /// and text is the localized display form.
        /// </summary>
        [JsonProperty("value")]
        public long Value { get; set; }
    }

    public class Polyline
    {
        /// <summary>
        /// Points holds an encoded polyline string, which must be decoded into coordinates before
        /// the route can be drawn.
        /// </summary>
        [JsonProperty("points")]
        public string Points { get; set; }
    }

    public class Step
    {
        [JsonProperty("distance")]
        public ValueText Distance { get; set; }

        [JsonProperty("duration")]
        public ValueText Duration { get; set; }

        [JsonProperty("end_location")]
        public Location EndLocation { get; set; }

        /// <summary>
        /// HtmlInstructions contains HTML markup, not plain text.
        /// </summary>
        [JsonProperty("html_instructions")]
        public string HtmlInstructions { get; set; }

        [JsonProperty("polyline")]
        public Polyline Polyline { get; set; }

        [JsonProperty("start_location")]
        public Location StartLocation { get; set; }

        [JsonProperty("travel_mode")]
        public string TravelMode { get; set; }

        [JsonProperty("maneuver")]
        public string Maneuver { get; set; }
    }

    public class Location
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    public class Bounds
    {
        [JsonProperty("northeast")]
        public Location NorthEast { get; set; }

        [JsonProperty("southwest")]
        public Location SouthWest { get; set; }
    }
}
