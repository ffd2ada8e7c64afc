// Stands in for Hammock's Hammock.Authentication.OAuth.OAuthParameterHandling (the member the engine uses).
namespace Hammock.Authentication.OAuth
{
    public enum OAuthParameterHandling
    {
        HttpAuthorizationHeader
    }
}
