// Stands in for Hammock's Hammock.Web.WebParameterCollection: the request's parameters in the order added.
using System.Collections.ObjectModel;

namespace Hammock.Web
{
    public class WebParameterCollection : Collection<WebParameter>
    {
        public void Add(string name, string value)
        {
            Add(new WebParameter(name, value));
        }
    }
}
