// Stands in for Hammock's Hammock.Authentication.OAuth.OAuthType (the member the engine uses).
namespace Hammock.Authentication.OAuth
{
    public enum OAuthType
    {
        ProtectedResource
    }
}
