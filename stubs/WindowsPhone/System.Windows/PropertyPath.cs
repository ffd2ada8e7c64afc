// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.PropertyPath.
namespace System.Windows
{
    public partial class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; PathParameters = pathParameters; }
        public PropertyPath(object parameter) { PathParameters = new[] { parameter }; var dp = parameter as DependencyProperty; Path = dp != null ? dp.Name : Convert.ToString(parameter); }
        public string Path { get; private set; }
        internal object[] PathParameters { get; private set; }
    }
}
