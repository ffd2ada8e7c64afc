// Stands in for Hammock's Hammock.RestCallback: called on a worker thread when a request ends.
namespace Hammock
{
    public delegate void RestCallback(RestRequest request, RestResponse response, object userState);
}
