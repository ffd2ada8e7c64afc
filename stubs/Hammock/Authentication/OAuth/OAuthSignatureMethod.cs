// Stands in for Hammock's Hammock.Authentication.OAuth.OAuthSignatureMethod (the member the engine uses).
namespace Hammock.Authentication.OAuth
{
    public enum OAuthSignatureMethod
    {
        HmacSha1
    }
}
