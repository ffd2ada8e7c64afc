// Stands in for Hammock's Hammock.Web.WebMethod (the methods the engine sets).
namespace Hammock.Web
{
    public enum WebMethod
    {
        Get,
        Post,
        Delete
    }
}
