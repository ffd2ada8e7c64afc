/*
 * Data-contract model of a nested JSON geocoding response. Response holds MetaInfo and a list of
 * View entries, and each View holds Result entries that carry a Location with positions, a map
 * view and an address. After a serializer fills the tree, ToLocationList reads the first View's
 * results and builds one Nokia.Maps.Location per result, copying the display position, label, id
 * and address, and adding a bounding box when the map view is tagged as a box. Match data,
 * navigation positions and metadata are deserialized but never read by that conversion. Property
 * names serve as the JSON key names, so they must match the response keys exactly, case included.
 */
using System.Collections.Generic;
using System.ServiceModel.Web;
using System.Device.Location;
using System.Runtime.Serialization;
namespace Nokia.Maps.Services
{
	[System.Runtime.Serialization.DataContractAttribute()]
	internal class GeocodingResultTemplate
	{
		// Methods
		public GeocodingResultTemplate ()
		{
		}

		/// <summary>
		/// Makes one pass over Response.View[0].Result, so it must run only after deserialization
		/// has filled Response. A null Response, an empty View list or a null Result list throws
		/// instead of giving an empty list, while an empty Result list gives an empty list. Views
		/// after the first are ignored, and the output keeps the order of the results.
		/// </summary>
		public List<Nokia.Maps.Location> ToLocationList ()
		{
			Nokia.Maps.Location Location;
			Nokia.Maps.Address Address;
			List<Nokia.Maps.Location> locations = new List<Nokia.Maps.Location> ();
			foreach (Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult result in this.Response.View[0].Result) {
				// A new Location and a new Address are created for each result, so no values carry
				// over between items even though the variables are declared outside the loop.
				Location = new Nokia.Maps.Location ();
				// The coordinate comes only from DisplayPosition, and NavigationPosition is never
				// consulted. For every result, Location, DisplayPosition and Address must be
				// non-null.
				Location.Coordinate = new GeoCoordinate (result.Location.DisplayPosition.Latitude, result.Location.DisplayPosition.Longitude);
				Location.Label = result.Location.Address.Label;
				Location.Id = result.Location.LocationId;
				Address = new Address ();
				Address.City = result.Location.Address.City;
				// The response's Country and State values are stored as CountryCode and StateCode.
				// The full names come from AdditionalData below.
				Address.CountryCode = result.Location.Address.Country;
				Address.County = result.Location.Address.County;
				Address.HouseNumber = result.Location.Address.HouseNumber;
				Address.PostalCode = result.Location.Address.PostalCode;
				Address.StateCode = result.Location.Address.State;
				Address.Street = result.Location.Address.Street;
				Address.District = result.Location.Address.District;
				Address.Floor = result.Location.Address.Floor;
				Address.Suite = result.Location.Address.Suite;
				// Looks for the CountryName and StateName keys using exact, case-sensitive
				// comparison and ignores every other key. If a key repeats, the last value wins,
				// and if neither key appears, Country and State stay null. AdditionalData must be
				// non-null or the foreach throws.
				foreach (Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationAddress.GeocodingResultTemplateViewResultLocationAddressAdditionalData data in result.Location.Address.AdditionalData) {
					if (data.key == "CountryName") {
						Address.Country = data.value;
													
						// Once a pair has matched CountryName, the StateName test is skipped,
						// because one key cannot match both.
						continue;

					}
					if (data.key == "StateName") {
						Address.State = data.value;
					}
				}
				// The bounding box is set only when the map view's _type equals
				// "GeoBoundingBoxType" exactly. For any other tag, BoundingBox is not assigned.
				// MapView must be non-null.
				if (result.Location.MapView._type == "GeoBoundingBoxType") {
					System.Device.Location.GeoCoordinate TopLeft = new System.Device.Location.GeoCoordinate (result.Location.MapView.TopLeft.Latitude, result.Location.MapView.TopLeft.Longitude);
					System.Device.Location.GeoCoordinate BottomRight = new System.Device.Location.GeoCoordinate (result.Location.MapView.BottomRight.Latitude, result.Location.MapView.BottomRight.Longitude);
					// The corners are passed as read, TopLeft first and BottomRight second, with
					// no check that the top latitude is the larger one.
					Location.BoundingBox = new Nokia.Maps.GeoBoundingBox (TopLeft, BottomRight);

				}

				Location.Address = Address;
				locations.Add (Location);
			}

			return locations;
		}


/// <summary>
/// Root of the deserialized tree and the only member ToLocationList reads directly. It stays null
/// when the JSON has no "Response" key.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
		public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse Response {
			get;
			set;
		}

		

		[System.Runtime.Serialization.DataContractAttribute()]
		public class GeocodingResultTemplateResponse
		{
			// Methods
			public GeocodingResultTemplateResponse ()
			{
			}


/// <summary>
/// Holds only a timestamp string, and nothing in this file reads it.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
			public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateMetaInfo MetaInfo {
				get;
				set;
			}

/// <summary>
/// ToLocationList reads only element 0, so the list must contain at least one View.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
			public List<Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView> View {
				get;
				set;
			}

			

			[DataContract()]
			public class GeocodingResultTemplateMetaInfo
			{
				// Methods
				public GeocodingResultTemplateMetaInfo ()
				{
				}


[System.Runtime.Serialization.DataMemberAttribute()]
				public string Timestamp {
					get;
					set;
				}
			}

			[DataContract()]
			public class GeocodingResultTemplateView
			{
				// Methods
				public GeocodingResultTemplateView ()
				{
				}


/// <summary>
/// Type tag from the payload. It is stored but never examined.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
				public string _type {
					get;
					set;
				}

[System.Runtime.Serialization.DataMemberAttribute()]
				public string ViewId {
					get;
					set;
				}

/// <summary>
/// Each entry becomes one output Location, in list order.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
				public List<Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult> Result {
					get;
					set;
				}

				
				[DataContract()]
				public class GeocodingResultTemplateViewResult
				{
					// Methods
					public GeocodingResultTemplateViewResult ()
					{
					}


/// <summary>
/// Relevance, MatchLevel, MatchQuality and MatchType are deserialized but never copied into the
/// output Location.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
					public double Relevance {
						get;
						set;
					}

[System.Runtime.Serialization.DataMemberAttribute()]
					public string MatchLevel {
						get;
						set;
					}

[System.Runtime.Serialization.DataMemberAttribute()]
					public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultMatchQuality MatchQuality {
						get;
						set;
					}

[System.Runtime.Serialization.DataMemberAttribute()]
					public string MatchType {
						get;
						set;
					}

[System.Runtime.Serialization.DataMemberAttribute()]
					public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation Location {
						get;
						set;
					}

					/// <summary>
					/// Quality scores held as doubles per address part. Street alone is a list, so
					/// the JSON must hold an array for it.
					/// </summary>
					[DataContract()]
					public class GeocodingResultTemplateViewResultMatchQuality
					{
						// Methods
						public GeocodingResultTemplateViewResultMatchQuality ()
						{
						}


[System.Runtime.Serialization.DataMemberAttribute()]
						public double Country {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double State {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double County {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double City {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double District {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public List<double> Street {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double HouseNumber {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public double PostalCode {
							get;
							set;
						}
					}

					[DataContract()]
					public class GeocodingResultTemplateViewResultLocation
					{
						// Methods
						public GeocodingResultTemplateViewResultLocation ()
						{
						}


/// <summary>
/// Copied into Location.Id.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
						public string LocationId {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public string LocationType {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationPosition DisplayPosition {
							get;
							set;
						}

/// <summary>
/// Deserialized as a list, but ToLocationList uses DisplayPosition for the coordinate.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
						public List<Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationPosition> NavigationPosition {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationMapView MapView {
							get;
							set;
						}

[System.Runtime.Serialization.DataMemberAttribute()]
						public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationAddress Address {
							get;
							set;
						}

						
						/// <summary>
						/// Latitude/longitude pair used for the display position, the navigation
						/// positions and both map-view corners.
						/// </summary>
						[DataContract()]
						public class GeocodingResultTemplateViewResultLocationPosition
						{
							// Methods
							public GeocodingResultTemplateViewResultLocationPosition ()
							{
							}


							[System.Runtime.Serialization.DataMemberAttribute()]
							public double Latitude
							{
								get;
								set;
							}


							[System.Runtime.Serialization.DataMemberAttribute()]
							public double Longitude
							{
								get;
								set;
							}
						}

						[DataContract()]
						public class GeocodingResultTemplateViewResultLocationMapView
						{
							// Methods
							public GeocodingResultTemplateViewResultLocationMapView ()
							{
							}


/// <summary>
/// Compared with "GeoBoundingBoxType" to decide whether TopLeft and BottomRight are turned into a
/// bounding box.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
							public string _type {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationPosition TopLeft {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationPosition BottomRight {
								get;
								set;
							}
						}

						/// <summary>
						/// Label feeds Location.Label, and Country and State feed the code fields.
						/// City, County, District, Street, HouseNumber, PostalCode, Floor and Suite
						/// each map onto the Address property of the same name.
						/// </summary>
						[DataContract()]
						public class GeocodingResultTemplateViewResultLocationAddress
						{
							// Methods
							public GeocodingResultTemplateViewResultLocationAddress ()
							{
							}


[System.Runtime.Serialization.DataMemberAttribute()]
							public string Label {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string Country {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string State {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string County {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string City {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string District {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string Street {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string HouseNumber {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string PostalCode {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string Floor {
								get;
								set;
							}

[System.Runtime.Serialization.DataMemberAttribute()]
							public string Suite {
								get;
								set;
							}

/// <summary>
/// Free-form key/value pairs. Only the CountryName and StateName entries are read.
/// </summary>
[System.Runtime.Serialization.DataMemberAttribute()]
							public List<Nokia.Maps.Services.GeocodingResultTemplate.GeocodingResultTemplateResponse.GeocodingResultTemplateView.GeocodingResultTemplateViewResult.GeocodingResultTemplateViewResultLocation.GeocodingResultTemplateViewResultLocationAddress.GeocodingResultTemplateViewResultLocationAddressAdditionalData> AdditionalData {
								get;
								set;
							}

							
							[DataContract()]
							public class GeocodingResultTemplateViewResultLocationAddressAdditionalData
							{
								public GeocodingResultTemplateViewResultLocationAddressAdditionalData ()
								{
								}


								/// <summary>
								/// The lower-case property names make the expected JSON keys "key"
								/// and "value".
								/// </summary>
								[System.Runtime.Serialization.DataMemberAttribute()]
								public string key
								{
									get;
									set;
								}


								[System.Runtime.Serialization.DataMemberAttribute()]
								public string value
								{
									get;
									set;
								}
							}
						}
					}
				}
			}
		}
	}
}
