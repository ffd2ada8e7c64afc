// Stands in for Hammock's Hammock.Web.WebParameter: one name/value pair of a request.
namespace Hammock.Web
{
    public class WebParameter
    {
        public WebParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }
}
