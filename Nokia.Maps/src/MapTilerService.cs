using System.Collections.Generic;
using System.Linq;

namespace Nokia.Maps
{
    /// <summary>
    /// What the map-tile service offers, from its information and copyright replies: the zoom
    /// range, the supported modes (schemes) in the service's order, and the copyright notices of
    /// each mode by area and zoom level.
    /// </summary>
    public class MapTilerService
    {
        private readonly Dictionary<string, MapTilerCopyrightResponseInformation[]> copyrights;

        internal MapTilerService(MapTilerInformationResponse information, Dictionary<string, MapTilerCopyrightResponseInformation[]> copyrights)
        {
            MinZoomLevel = information.Response.ZoomLevels.Min;
            MaxZoomLevel = information.Response.ZoomLevels.Max;
            SupportedModes = information.Response.Schemes.Schemes.Select(x => x.Id).ToList();
            this.copyrights = copyrights;
        }

        public int MinZoomLevel { get; private set; }

        public int MaxZoomLevel { get; private set; }

        public IEnumerable<string> SupportedModes { get; private set; }

        /// <summary>
        /// The labels of the mode's notices whose level range holds zoomLevel and which have no
        /// boxes or a box that meets the given one, in reply order and without repeats, joined by
        /// ", ". An unknown mode gives an empty string.
        /// </summary>
        public string GetCopyrightString(string mode, GeoBoundingBox box, int zoomLevel)
        {
            MapTilerCopyrightResponseInformation[] notices;
            if (!copyrights.TryGetValue(mode, out notices))
            {
                return string.Empty;
            }

            var labels = notices
                .Where(x => x.MinLevel <= zoomLevel && zoomLevel <= x.MaxLevel)
                .Where(x => x.Boxes == null || x.Boxes.Any(b => b.Intersects(box)))
                .Select(x => x.Label)
                .Distinct();
            return string.Join(", ", labels);
        }
    }
}
