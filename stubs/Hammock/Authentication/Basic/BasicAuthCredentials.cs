// Stands in for Hammock's Hammock.Authentication.Basic.BasicAuthCredentials: sends
// "Authorization: Basic base64(Username:Password)", also when both are empty.
using System;
using System.Text;

namespace Hammock.Authentication.Basic
{
    public class BasicAuthCredentials : IWebCredentials
    {
        public string Username { get; set; }
        public string Password { get; set; }

        internal string GetAuthorizationHeader()
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((Username ?? "") + ":" + (Password ?? "")));
        }
    }
}
