/*
 * Plain Json.NET targets for location responses. GEOAddressList unwraps a "geos" array into
 * GEOAddress records, and POILists unwraps a "pois" array into POIInfo records along with the
 * "total_number" count. Every coordinate, distance and count inside the records is declared as
 * string, so callers must parse them before doing arithmetic. JsonProperty names bind the
 * snake_case JSON keys to the PascalCase properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// Geos stays null when the response has no "geos" key.
    /// </summary>
    public class GEOAddressList
    {
        [JsonProperty("geos")]
        public GEOAddress[] Geos { get; set; }
    }
    /// <summary>
    /// Carries the province, city and city_name fields along with the full address text for one
    /// point, and keeps latitude and longitude as text.
    /// </summary>
    public class GEOAddress
    {
       
        [JsonProperty("longitude")]
         public string Longitude { get; set; }        
        [JsonProperty("latitude")]
        public string Latitude { get; set; }        
        [JsonProperty("city")]
         public string City { get; set; }        
        [JsonProperty("province")]
         public string Province { get; set; }        
        [JsonProperty("city_name")]
         public string CityName { get; set; }        
        [JsonProperty("address")]
         public string Address { get; set; }

    }
    public class POILists
    {
         [JsonProperty("total_number")]
        public int Total { get; set; }
         [JsonProperty("pois")]
        public POIInfo[] POIInfos { get; set; }       
    }
    /// <summary>
    /// Coordinates come from the short keys "lat" and "lon", unlike GEOAddress, which reads
    /// "latitude" and "longitude". The check-in, tip and photo counts are strings too.
    /// </summary>
    public class POIInfo
    {
        [JsonProperty("poiid")]
        public string POIId { get; set; } 
        [JsonProperty("lat")]
        public string Latitude { get; set; } 
        [JsonProperty("lon")]
        public string Longitude { get; set; } 
        [JsonProperty("title")]
        public string Title { get; set; } 
        [JsonProperty("category")]
        public string Category { get; set; } 
        [JsonProperty("categorys")]
        public string Categorys { get; set; }
        [JsonProperty("address")]
        public string Address { get; set; } 
        [JsonProperty("distance")]
        public string Distance { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
        [JsonProperty("fromgypsii")]
        public string Fromgypsii { get; set; }
        [JsonProperty("checkin_user_num")]
        public string Checkin_user_num { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("checkin_num")]
        public string Checkin_num { get; set; }
        [JsonProperty("tip_num")]
        public string Tip_num { get; set; }
        [JsonProperty("photo_num")]
        public string Photo_num { get; set; }
    }
}
