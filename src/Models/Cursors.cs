/*
 * Maps pack cursor JSON onto models. Cursors holds one CursorType under the "normal" key,
 * CursorType holds one file string per cursor role, and CursorInfo wraps a Pack with author
 * details. CursorInfo.FromJson parses with the shared Converter.Settings.
 */
using Newtonsoft.Json;
using System;

namespace CydeTra.Models
{
    public class Cursors
    {
        [JsonProperty("normal")]
        public CursorType Normal { get; set; }
    }

    public class CursorType
    {
        public string Arrow { get; set; }
        public string Hand { get; set; }
        public string IBeam { get; set; }
        public string Help { get; set; }
        public string AppStarting { get; set; }
        public string Wait { get; set; }
        public string Crosshair { get; set; }
        public string NWPen { get; set; }
        public string No { get; set; }
        public string SizeNS { get; set; }
        public string SizeWE { get; set; }
        public string SizeNWSE { get; set; }
        public string SizeNESW { get; set; }
        public string SizeAll { get; set; }
        public string UpArrow { get; set; }

        /// <summary>
        /// Json.NET calls this constructor first and then sets only the properties present in the
        /// JSON. Roles missing from the JSON therefore read as empty strings instead of null.
        /// </summary>
        public CursorType()
        {
            Arrow = string.Empty;
            AppStarting = string.Empty;
            Hand = string.Empty;
            IBeam = string.Empty;
            Help = string.Empty;
            AppStarting = string.Empty;
            Wait = string.Empty;
            Crosshair = string.Empty;
            NWPen = string.Empty;
            No = string.Empty;
            SizeNS = string.Empty;
            SizeWE = string.Empty;
            SizeNWSE = string.Empty;
            SizeNESW = string.Empty;
            SizeAll = string.Empty;
            UpArrow = string.Empty;
        }
    }

    public class CursorInfo
    {
        /// <summary>
        /// Json.NET returns null when the input is the JSON literal null.
        /// </summary>
        public static CursorInfo FromJson(string json) => JsonConvert.DeserializeObject<CursorInfo>(json, Converter.Settings);

        public string PathPack { get; set; }
        public string Author { get; set; }
        public string Website { get; set; }
        public string Email { get; set; }
        public bool IsCydeTra { get; set; }
        public bool IsValid { get; set; }

        public Pack Pack { get; set; }
    }

    internal static class Converter
    {
        /// <summary>
        /// Metadata properties such as $type get no special handling. Date strings are kept raw by
        /// the reader, and the ISO converter then parses DateTime properties, treating values
        /// without an offset as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters =
            {
                new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = System.Globalization.DateTimeStyles.AssumeUniversal }
            },
        };
    }
}
