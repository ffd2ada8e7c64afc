namespace Nokia.Maps
{
    /// <summary>
    /// The postal address of a Location, as the geocoding service returns it.
    /// </summary>
    public class Address
    {
        public string City { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        public string County { get; set; }

        public string District { get; set; }

        public string Floor { get; set; }

        public string HouseNumber { get; set; }

        public string PostalCode { get; set; }

        public string State { get; set; }

        public string StateCode { get; set; }

        public string Street { get; set; }

        public string Suite { get; set; }
    }
}
