// Stands in for Hammock's Hammock.Authentication.IWebCredentials (marker of a request's credentials).
namespace Hammock.Authentication
{
    public interface IWebCredentials
    {
    }
}
