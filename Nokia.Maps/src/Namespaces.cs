// Namespaces that files of this part import without using any of their members: the map's own
// MapCanvas namespace, and the phone SDK's System.ServiceModel.Web (its JSON serializer now lives in
// System.Runtime.Serialization.Json). Declared here so those using lines resolve.
namespace Nokia.Maps.MapCanvas
{
}

namespace System.ServiceModel.Web
{
}
