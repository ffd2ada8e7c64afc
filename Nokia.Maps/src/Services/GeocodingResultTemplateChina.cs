/*
 * Data-contract model of a JSON response holding a result code, a description, a total and a list
 * of places, each with a title, language, location and address. ToLocationList turns each place
 * into a Nokia.Maps.Location. It uses the position as the coordinate and the title as the label,
 * and copies the address fields. Street data and a bounding box are added only when those optional
 * parts are present, and the box's latitudes are ordered so the larger one is on top. The
 * lower-camel-case property names serve as the JSON keys.
 */
using System.Collections.Generic;
using System.ServiceModel.Web;
using System.Device.Location;
using System.Runtime.Serialization;
namespace Nokia.Maps.Services
{
	[System.Runtime.Serialization.DataContractAttribute()]
	internal class GeocodingResultTemplateChina
	{
		// Methods
		public GeocodingResultTemplateChina ()
		{
		}

		/// <summary>
		/// Walks places in order and returns one Location per place, and an empty list gives an
		/// empty result. A null places list, or a null location, position or address on any place,
		/// throws. Location.Id is never set here.
		/// </summary>
		public List<Nokia.Maps.Location> ToLocationList ()
		{
			Nokia.Maps.Location Location;
			Nokia.Maps.Address Address;
			List<Nokia.Maps.Location> locations = new List<Nokia.Maps.Location> ();
			foreach (Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces Places in this.places) {
				Location = new Nokia.Maps.Location ();
				Location.Coordinate = new System.Device.Location.GeoCoordinate (Places.location.position.latitude, Places.location.position.longitude);
				// The place title becomes the label, and the language field is not used.
				Location.Label = Places.title;
				Address = new Address ();
				Address.Country = Places.address.country;
				Address.City = Places.address.city;
				Address.CountryCode = Places.address.countryCode;
				Address.County = Places.address.county;
				Address.State = Places.address.state;
				Address.PostalCode = Places.address.postCode;
				// Thoroughfare is optional. When it is absent, Street and HouseNumber stay null
				// instead of throwing.
				if (Places.address.thoroughfare != null) {
					Address.Street = Places.address.thoroughfare.name;
					Address.HouseNumber = Places.address.thoroughfare.number;
				}
				Location.Address = Address;
				// The box is optional, and without it BoundingBox is not assigned. When a box is
				// present, both of its corners must be non-null.
				if (Places.location.boundingBox != null) {
					// Puts the larger latitude on the top edge. With topLeft latitude 39.8 and
					// bottomRight latitude 40.1, the test is true, so TopLeft gets 40.1 and
					// BottomRight gets 39.8. Equal latitudes keep the given order. Longitudes are
					// never swapped, so each corner keeps its own.
					bool BottomRight2TopLeftTest = (Places.location.boundingBox.bottomRight.latitude > Places.location.boundingBox.topLeft.latitude);
					System.Device.Location.GeoCoordinate TopLeft = new System.Device.Location.GeoCoordinate ((BottomRight2TopLeftTest ? Places.location.boundingBox.bottomRight.latitude : Places.location.boundingBox.topLeft.latitude), Places.location.boundingBox.topLeft.longitude);
					System.Device.Location.GeoCoordinate BottomRight = new System.Device.Location.GeoCoordinate ((BottomRight2TopLeftTest ? Places.location.boundingBox.topLeft.latitude : Places.location.boundingBox.bottomRight.latitude), Places.location.boundingBox.bottomRight.longitude);
					Location.BoundingBox = new Nokia.Maps.GeoBoundingBox (TopLeft, BottomRight);
				}
				locations.Add (Location);
			}

			return locations;
		}


/// <summary>
/// resultCode, resultDescription and resultsTotal are deserialized but never read by
/// ToLocationList. resultsTotal is a string, not a number.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
		public string resultCode {
			get;
			set;
		}

[System.Runtime.Serialization.DataMemberAttribute()]
		public string resultDescription {
			get;
			set;
		}

[System.Runtime.Serialization.DataMemberAttribute()]
		public string resultsTotal {
			get;
			set;
		}

/// <summary>
/// Source list for ToLocationList, and it must be non-null when that method runs.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
		public List<Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces> places {
			get;
			set;
		}

		

		[System.Runtime.Serialization.DataContractAttribute()]
		public class GeocodingResultTemplatePlaces
		{
			// Methods
			public GeocodingResultTemplatePlaces ()
			{
			}


[System.Runtime.Serialization.DataMemberAttribute()]
			public string title {
				get;
				set;
			}

[System.Runtime.Serialization.DataMemberAttribute()]
			public string language {
				get;
				set;
			}

[System.Runtime.Serialization.DataMemberAttribute()]
			public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesLocation location {
				get;
				set;
			}

[System.Runtime.Serialization.DataMemberAttribute()]
			public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesAddress address {
				get;
				set;
			}

			
			[DataContract()]
			public class GeocodingResultTemplatePlacesLocation
			{
				// Methods
				public GeocodingResultTemplatePlacesLocation ()
				{
				}


[System.Runtime.Serialization.DataMemberAttribute()]
				public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesLocation.GeocodingResultTemplatePlacesLocationPosition position {
					get;
					set;
				}

/// <summary>
/// Optional, and ToLocationList checks it for null before use.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
				public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesLocation.GeocodingResultTemplatePlacesLocationBoundingBox boundingBox {
					get;
					set;
				}

				
				/// <summary>
				/// Latitude/longitude pair used for the place position and for both box corners.
				/// </summary>
				[DataContract()]
				public class GeocodingResultTemplatePlacesLocationPosition
				{
					public GeocodingResultTemplatePlacesLocationPosition ()
					{
					}


					[System.Runtime.Serialization.DataMemberAttribute()]
					public double latitude
					{
						get;
						set;
					}


					[System.Runtime.Serialization.DataMemberAttribute()]
					public double longitude
					{
						get;
						set;
					}
				}
				[DataContract()]
				public class GeocodingResultTemplatePlacesLocationBoundingBox
				{
					public GeocodingResultTemplatePlacesLocationBoundingBox ()
					{
					}


					[System.Runtime.Serialization.DataMemberAttribute()]
					public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesLocation.GeocodingResultTemplatePlacesLocationPosition topLeft
					{
						get;
						set;
					}


					[System.Runtime.Serialization.DataMemberAttribute()]
					public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesLocation.GeocodingResultTemplatePlacesLocationPosition bottomRight
					{
						get;
						set;
					}
				}
			}

			/// <summary>
			/// Each field maps onto the Address property of the same name, except postCode, which
			/// goes to PostalCode.
			/// </summary>
			[DataContract()]
			public class GeocodingResultTemplatePlacesAddress
			{
				// Methods
				public GeocodingResultTemplatePlacesAddress ()
				{
				}


[System.Runtime.Serialization.DataMemberAttribute()]
				public string country {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string countryCode {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string state {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string county {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string city {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string postCode {
					get;
					set;
				}

/// <summary>
/// Optional street part. Its name becomes Street and its number becomes HouseNumber.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
				public Nokia.Maps.Services.GeocodingResultTemplateChina.GeocodingResultTemplatePlaces.GeocodingResultTemplatePlacesAddress.GeocodingResultTemplatePlacesAddressThoroughfare thoroughfare {
					get;
					set;
				}

				
				[DataContract()]
				public class GeocodingResultTemplatePlacesAddressThoroughfare
				{
					// Methods
					public GeocodingResultTemplatePlacesAddressThoroughfare ()
					{
					}


[System.Runtime.Serialization.DataMemberAttribute()]
					public string name {
						get;
						set;
					}

/// <summary>
/// Held as a string, so any text in the response passes through unchanged.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
					public string number {
						get;
						set;
					}
				}
			}
		}
	}
}
