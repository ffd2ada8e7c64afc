// Stands in for the map library's outside servers (Nokia.Maps): the map-tile service's information
// and copyright notices, and reverse geocoding against a small table of places, in the JSON shapes of
// the library's reply models. The global and the Chinese server sets have hosts of their own; both
// are reached through the proxy setting like the app's other fixed hosts, as is the static map
// picture of a located post's details.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace StubServer
{
    public static partial class Api
    {
        public const string MapTileHost = "maptile.maps.invalid";
        public const string MapTileHostChina = "maptile.maps-cn.invalid";
        public const string GeocoderHost = "geocoder.maps.invalid";
        public const string GeocoderHostChina = "geocoder.maps-cn.invalid";
        /// <summary>The static-map host of the app's map address (004 ManufacturerConfig.MapUrl).</summary>
        public const string StaticMapHost = "ditu.google.cn";

        /// <summary>The zoom levels the map-tile service describes.</summary>
        public const int MapMinZoom = 0, MapMaxZoom = 17;

        /// <summary>A known address: id, country code and name, state code and name, county, city, district, street, number, postal code, position.</summary>
        public class Place
        {
            public string Id, CountryCode, Country, StateCode, State, County, City, District, Street, Number, PostalCode;
            public double Latitude, Longitude;
        }

        public static readonly List<Place> Places = new List<Place>
        {
            new Place { Id = "pl-1", CountryCode = "CHN", Country = "China", StateCode = "BJ", State = "Beijing", County = "Beijing", City = "Beijing", District = "Dongcheng", Street = "Wangfujing Street", Number = "138", PostalCode = "100006", Latitude = 39.9139, Longitude = 116.4103 },
            new Place { Id = "pl-2", CountryCode = "CHN", Country = "China", StateCode = "BJ", State = "Beijing", County = "Beijing", City = "Beijing", District = "Haidian", Street = "Zhongguancun Street", Number = "27", PostalCode = "100080", Latitude = 39.9834, Longitude = 116.3160 },
            new Place { Id = "pl-3", CountryCode = "CHN", Country = "China", StateCode = "SH", State = "Shanghai", County = "Shanghai", City = "Shanghai", District = "Huangpu", Street = "Nanjing Road East", Number = "100", PostalCode = "200001", Latitude = 31.2363, Longitude = 121.4803 },
            new Place { Id = "pl-4", CountryCode = "CHN", Country = "China", StateCode = "GD", State = "Guangdong", County = "Guangzhou", City = "Guangzhou", District = "Tianhe", Street = "Tianhe Road", Number = "208", PostalCode = "510620", Latitude = 23.1324, Longitude = 113.3245 },
            new Place { Id = "pl-5", CountryCode = "CHN", Country = "China", StateCode = "ZJ", State = "Zhejiang", County = "Hangzhou", City = "Hangzhou", District = "Xihu", Street = "Wensan Road", Number = "90", PostalCode = "310012", Latitude = 30.2774, Longitude = 120.1330 },
            new Place { Id = "pl-6", CountryCode = "CHN", Country = "China", StateCode = "SC", State = "Sichuan", County = "Chengdu", City = "Chengdu", District = "Jinjiang", Street = "Chunxi Road", Number = "9", PostalCode = "610021", Latitude = 30.6552, Longitude = 104.0810 },
        };

        static IEnumerable<Route> MapRoutes()
        {
            foreach (string host in new[] { MapTileHost, MapTileHostChina })
            {
                yield return R("/info", Access.Anyone, r => Credentials(r, MapTileInfo), host);
                yield return R("/copyright", Access.Anyone, r => Credentials(r, MapCopyright), host);
            }
            yield return R("/reversegeocode", Access.Anyone, r => Credentials(r, ReverseGeocode), GeocoderHost);
            yield return R("/geocoder/rgc/2.0", Access.Anyone, r => Credentials(r, ReverseGeocodeChina), GeocoderHostChina);
            yield return R("/staticmap", Access.Anyone, StaticMap, StaticMapHost);
        }

        /// <summary>The static map of a located post's details (size=WxH): a plain picture of that size.</summary>
        static Reply StaticMap(Req r)
        {
            string[] size = (r["size"] ?? "").Split('x');
            if (size.Length != 2 || !int.TryParse(size[0], out int w) || !int.TryParse(size[1], out int h) || w <= 0 || h <= 0)
                return new Reply { Status = 400, ContentType = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes("size is missing") };
            // The picture is plain, of the asked size with no map drawn on it, unlike the real
            // static-map service, which draws the map around the given point.
            return Out.Bytes(Media.Plain(w, h), "image/png");
        }

        /// <summary>The map services refuse a request without its application id and token with HTTP 403.</summary>
        static Reply Credentials(Req r, Func<Req, Reply> handle)
        {
            if (!r.Has("app_id") || !r.Has("token"))
                return new Reply { Status = 403, ContentType = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes("invalid credentials") };
            return handle(r);
        }

        static Reply MapTileInfo(Req r)
        {
            var schemes = new JsonArray();
            foreach (string id in new[] { "normal.day", "hybrid.day", "satellite.day", "terrain.day" })
                schemes.Add(new JsonObject { ["id"] = id });
            return Out.Json(new JsonObject
            {
                ["response"] = new JsonObject
                {
                    ["zoomLevels"] = new JsonObject { ["min"] = MapMinZoom, ["max"] = MapMaxZoom },
                    ["schemes"] = new JsonObject { ["scheme"] = schemes },
                    ["maps"] = new JsonObject { ["map"] = new JsonArray { new JsonObject { ["id"] = "1", ["region"] = "world", ["newest"] = true } } },
                }
            });
        }

        /// <summary>Notices per scheme; a box is [bottom latitude, right longitude, top latitude, left longitude].</summary>
        static Reply MapCopyright(Req r)
        {
            JsonObject Notice(string label, int min, int max, params double[][] boxes)
            {
                var o = new JsonObject { ["label"] = label, ["alt"] = label, ["minLevel"] = min, ["maxLevel"] = max };
                if (boxes.Length > 0) o["boxes"] = new JsonArray(boxes.Select(b => (JsonNode)new JsonArray(b.Select(v => (JsonNode)v).ToArray())).ToArray());
                return o;
            }
            double[] china = { 18.0, 135.0, 54.0, 73.0 };
            var reply = new JsonObject();
            foreach (string scheme in new[] { "normal.day", "hybrid.day", "satellite.day", "terrain.day" })
            {
                var list = new JsonArray { Notice("Map data (c) stub server", MapMinZoom, MapMaxZoom), Notice("China map data (c) stub server", 5, MapMaxZoom, china) };
                if (scheme != "normal.day") list.Add(Notice("Imagery (c) stub server", MapMinZoom, MapMaxZoom));
                reply[scheme] = list;
            }
            return Out.Json(reply);
        }

        /// <summary>Places within 100 km of the point, nearest first, at most max of them.</summary>
        static List<Place> Nearest(double latitude, double longitude, int max)
        {
            // Only the six places in the table can ever be found, and only within 100 km of the
            // point; anywhere else the result list is empty, whereas the real geocoders answer for
            // any address their map data covers.
            return Places.Select(p => new { p, d = Distance(latitude, longitude, p.Latitude, p.Longitude) })
                .Where(x => x.d <= 100000).OrderBy(x => x.d).Take(Math.Max(0, max)).Select(x => x.p).ToList();
        }

        static JsonObject GeoPoint(double latitude, double longitude, string lat = "Latitude", string lon = "Longitude")
        {
            return new JsonObject { [lat] = latitude, [lon] = longitude };
        }

        /// <summary>prox=lat,lon; maxresults. The reply's Country and State are codes; the names come as AdditionalData.</summary>
        static Reply ReverseGeocode(Req r)
        {
            string[] prox = (r["prox"] ?? "").Split(',');
            if (prox.Length < 2 || !double.TryParse(prox[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                || !double.TryParse(prox[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lon))
                return new Reply { Status = 400, ContentType = "text/plain", Body = System.Text.Encoding.UTF8.GetBytes("prox is missing") };
            var results = new JsonArray();
            foreach (Place p in Nearest(lat, lon, (int)(r.Double("maxresults") ?? 20)))
                results.Add(new JsonObject
                {
                    ["Relevance"] = 1.0,
                    ["MatchLevel"] = "houseNumber",
                    ["MatchType"] = "pointAddress",
                    ["Location"] = new JsonObject
                    {
                        ["LocationId"] = p.Id,
                        ["LocationType"] = "address",
                        ["DisplayPosition"] = GeoPoint(p.Latitude, p.Longitude),
                        ["NavigationPosition"] = new JsonArray { GeoPoint(p.Latitude, p.Longitude) },
                        ["MapView"] = new JsonObject { ["_type"] = "GeoBoundingBoxType", ["TopLeft"] = GeoPoint(p.Latitude + 0.01, p.Longitude - 0.01), ["BottomRight"] = GeoPoint(p.Latitude - 0.01, p.Longitude + 0.01) },
                        ["Address"] = new JsonObject
                        {
                            ["Label"] = p.Number + " " + p.Street + ", " + p.District + ", " + p.City + ", " + p.Country,
                            ["Country"] = p.CountryCode, ["State"] = p.StateCode, ["County"] = p.County, ["City"] = p.City,
                            ["District"] = p.District, ["Street"] = p.Street, ["HouseNumber"] = p.Number, ["PostalCode"] = p.PostalCode,
                            ["AdditionalData"] = new JsonArray { new JsonObject { ["key"] = "CountryName", ["value"] = p.Country }, new JsonObject { ["key"] = "StateName", ["value"] = p.State } },
                        },
                    },
                });
            return Out.Json(new JsonObject
            {
                ["Response"] = new JsonObject
                {
                    ["MetaInfo"] = new JsonObject { ["Timestamp"] = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture) },
                    ["View"] = new JsonArray { new JsonObject { ["_type"] = "SearchResultsViewType", ["ViewId"] = "0", ["Result"] = results } },
                }
            });
        }

        /// <summary>lat, long, total: the Chinese server set's place list.</summary>
        static Reply ReverseGeocodeChina(Req r)
        {
            double? lat = r.Double("lat"), lon = r.Double("long");
            if (lat == null || lon == null) return Out.Json(new JsonObject { ["resultCode"] = "1", ["resultDescription"] = "lat and long are required", ["resultsTotal"] = "0", ["places"] = new JsonArray() });
            var places = new JsonArray();
            foreach (Place p in Nearest(lat.Value, lon.Value, (int)(r.Double("total") ?? 20)))
                places.Add(new JsonObject
                {
                    ["title"] = p.Number + " " + p.Street + ", " + p.District + ", " + p.City,
                    ["language"] = r["lg"],
                    ["location"] = new JsonObject
                    {
                        ["position"] = GeoPoint(p.Latitude, p.Longitude, "latitude", "longitude"),
                        ["boundingBox"] = new JsonObject { ["topLeft"] = GeoPoint(p.Latitude + 0.01, p.Longitude - 0.01, "latitude", "longitude"), ["bottomRight"] = GeoPoint(p.Latitude - 0.01, p.Longitude + 0.01, "latitude", "longitude") },
                    },
                    ["address"] = new JsonObject
                    {
                        ["country"] = p.Country, ["countryCode"] = p.CountryCode, ["state"] = p.State, ["county"] = p.County, ["city"] = p.City,
                        ["postCode"] = p.PostalCode, ["thoroughfare"] = new JsonObject { ["name"] = p.Street, ["number"] = p.Number },
                    },
                });
            return Out.Json(new JsonObject { ["resultCode"] = "0", ["resultDescription"] = "OK", ["resultsTotal"] = places.Count.ToString(CultureInfo.InvariantCulture), ["places"] = places });
        }
    }
}
