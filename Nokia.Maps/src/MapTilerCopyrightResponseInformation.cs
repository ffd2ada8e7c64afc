using System.Device.Location;
using System.Linq;
using System.ServiceModel.Web;
using System.Runtime.Serialization;

namespace Nokia.Maps
{
    /// <summary>
    /// Additional information about copyrights valid for an area
    /// that is received from the MapTile API.
    /// </summary>
    [DataContract]
    internal class MapTilerCopyrightResponseInformation
    {
        /// <summary>
        /// Runs only after the serializer has filled every data member, so JsonBoxes is already set
        /// when the conversion reads it.
        /// </summary>
        [OnDeserialized]
        public void Deserialized(StreamingContext context)
        {
            if (JsonBoxes != null)
            {
                // Elements 2 and 3 form the first corner and elements 0 and 1 the second, both at
                // altitude 0, so [a, b, c, d] gives GeoBoundingBox((c, d), (a, b)). An inner array
                // with fewer than four values throws.
                Boxes = JsonBoxes
                    .Select(x => new GeoBoundingBox(new GeoCoordinate(x[2], x[3], 0d), new GeoCoordinate(x[0], x[1], 0d)))
                    .ToArray();
                JsonBoxes = null;
            }
        }

        [DataMember(Name="minLevel")]
        public int MinLevel { get; set; }

        [DataMember(Name="maxLevel")]
        public int MaxLevel { get; set; }

        [DataMember(Name="label")]
        public string Label { get; set; }

        [DataMember(Name="alt")]
        public string Alt { get; set; }

        /// <summary>
        /// The getter is private, so other code reads the areas only through Boxes.
        /// </summary>
        [DataMember(Name="boxes")]
        public double[][] JsonBoxes { private get; set; }
        public GeoBoundingBox[] Boxes { get; internal set; }
    }
}
