/*
 * Describes the JSON reply that tells the map client which zoom range, tile schemes and map
 * versions are available. The [DataContract] and [DataMember] attributes map each lower-case JSON
 * key to a property, so the nesting of the classes matches the nesting of the JSON objects: a
 * "response" object holding "zoomLevels", "schemes" and "maps". Keys absent from the reply leave
 * their property at its default value.
 */
using System.Runtime.Serialization;

namespace Nokia.Maps
{
    [DataContract]
    internal class MapTilerInformationResponse
    {
        [DataMember(Name = "response")]
        public MapTilerInformationNestedResponse Response { get; set; }

        [DataContract]
        internal class MapTilerInformationNestedResponse
        {
            [DataMember(Name = "zoomLevels")]
            public MapTilerInformationResponseZomLevels ZoomLevels { get; set; }

            [DataMember(Name = "schemes")]
            public MapTilerInformationResponseSchemes Schemes { get; set; }

            /// <summary>
            /// The "maps" object wraps one more level; its "map" key holds the array of available
            /// map entries.
            /// </summary>
            [DataMember(Name = "maps")]            
            public MapTilerInformationMaps Maps { get; set; }
          
        }

        [DataContract]
        internal class MapTilerInformationMaps
        {
            [DataMember(Name = "map")]
            public MapTilerInformationMap[] Maps { get; set; }
        }

        [DataContract]
        internal class MapTilerInformationMap
        {
            [DataMember(Name = "id")]
            public string Id { get; set; }

            [DataMember(Name = "region")]
            public string Region { get; set; }

            /// <summary>
            /// The "newest" flag marks a map entry.
            /// </summary>
            [DataMember(Name = "newest")]
            public bool Newest { get; set; }
        }       

        [DataContract]
        internal class MapTilerInformationResponseZomLevels
        {
            /// <summary>
            /// "min" and "max" bound the zoom levels offered.
            /// </summary>
            [DataMember(Name = "min")]
            public int Min { get; set; }

            [DataMember(Name = "max")]
            public int Max { get; set; }
        }

        [DataContract]
        internal class MapTilerInformationResponseSchemes
        {
            /// <summary>
            /// Scheme ids arrive as an array under "scheme" inside the "schemes" object.
            /// </summary>
            [DataMember(Name = "scheme")]
            public MapTilerInformationResponseScheme[] Schemes { get; set; }
        }

        [DataContract]
        internal class MapTilerInformationResponseScheme
        {
            [DataMember(Name = "id")]
            public string Id { get; set; }
        }        
    }
}
