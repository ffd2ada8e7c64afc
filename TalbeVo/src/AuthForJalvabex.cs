/*
 * Hammock basic-auth credentials with an added autoSave flag that defaults to false.
 */
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Hammock.Authentication.Basic;
using System.Xml.Serialization;

namespace TalbeVo
{
    public class AuthForJalvabex : BasicAuthCredentials
    {
        public bool autoSave = false;
    }
}
