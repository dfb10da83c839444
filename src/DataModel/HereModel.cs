/*
 * Newtonsoft.Json mapping for a routing response: the root holds routes, each route holds
 * sections, and each section carries its departure and arrival places, a summary of duration,
 * length and base duration, and a transport mode. JsonProperty attributes bind the lower-case JSON
 * names to these properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Braroro.Elvovia.TC.Omnia.HereAdapter.DataModel
{
    public class HereModel
    {
        [JsonProperty("routes")]
        public List<Route> Routes { get; set; }
    }

    public class Route
    {
        /// <summary>
        /// Ids are parsed into Guid, so a route or section id that is not in GUID format makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("sections")]
        public List<Section> Sections { get; set; }
    }

    public class Section
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// Departure is typed as Arrival; both ends share the same time-and-place shape.
        /// </summary>
        [JsonProperty("departure")]
        public Arrival Departure { get; set; }
        [JsonProperty("arrival")]
        public Arrival Arrival { get; set; }
        [JsonProperty("summary")]
        public Summary Summary { get; set; }
        [JsonProperty("transport")]
        public Transport Transport { get; set; }
    }

    public class Arrival
    {
        [JsonProperty("time")]
        public DateTimeOffset Time { get; set; }
        [JsonProperty("place")]
        public Place Place { get; set; }
    }

    public class Place
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("location")]
        public Location Location { get; set; }
        [JsonProperty("originalLocation")]
        public Location OriginalLocation { get; set; }
    }

    public class Location
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }
        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    public class Summary
    {
        /// <summary>
        /// Duration is int while Length and BaseDuration are long, so a duration outside the Int32
        /// range fails to deserialize.
        /// </summary>
        [JsonProperty("duration")]
        public int Duration { get; set; }
        [JsonProperty("length")]
        public long Length { get; set; }
        [JsonProperty("baseDuration")]
        public long BaseDuration { get; set; }
    }

    public class Transport
    {
        [JsonProperty("mode")]
        public string Mode { get; set; }
    }

}
