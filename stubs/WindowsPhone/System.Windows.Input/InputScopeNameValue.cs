// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.InputScopeNameValue.
namespace System.Windows.Input
{
    public enum InputScopeNameValue
    {
        Default = 0, Url = 1, FullFilePath = 2, FileName = 3, EmailUserName = 4, EmailSmtpAddress = 5, LogOnName = 6,
        PersonalFullName = 7, Number = 29, Password = 31, TelephoneNumber = 32, Search = 50, Chat = 60, Text = 61,
        NameOrPhoneNumber = 62, EmailNameOrAddress = 63
    }
}
