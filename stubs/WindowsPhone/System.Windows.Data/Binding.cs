// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Data.Binding.
// The description of a binding; FrameworkElement.SetBinding / BindingOperations.SetBinding make it live.
using System.Globalization;

namespace System.Windows.Data
{
    public partial class Binding
    {
        public Binding() { Mode = BindingMode.OneWay; }

        public Binding(string path) : this()
        {
            if (path != null) Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public CultureInfo ConverterCulture { get; set; }
        public string ElementName { get; set; }
        public object Source { get; set; }
        public RelativeSource RelativeSource { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        public bool NotifyOnValidationError { get; set; }
        public bool ValidatesOnExceptions { get; set; }
    }
}
