// Stands in for Hammock's Hammock.RestRequest as the engine builds it: path, method, parameters
// (query string for GET/DELETE, url-encoded body for POST), multipart fields and files, headers,
// credentials, encoding and the compat decompression setting.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Hammock.Authentication;
using Hammock.Silverlight.Compat;
using Hammock.Web;

namespace Hammock
{
    public class RestRequest
    {
        private readonly WebParameterCollection _parameters = new WebParameterCollection();
        internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
        internal readonly List<HttpPostFile> Files = new List<HttpPostFile>();
        internal readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

        public RestRequest()
        {
            Method = WebMethod.Get;
            Encoding = Encoding.UTF8;
        }

        public string Path { get; set; }
        public WebMethod Method { get; set; }
        public Encoding Encoding { get; set; }
        public DecompressionMethods DecompressionMethods { get; set; }
        public IWebCredentials Credentials { get; set; }

        public WebParameterCollection Parameters
        {
            get { return _parameters; }
        }

        public void AddParameter(string name, string value)
        {
            _parameters.Add(name, value);
        }

        public void AddField(string name, string value)
        {
            Fields.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddFile(string name, string fileName, string filePath)
        {
            AddFile(name, fileName, filePath, "application/octet-stream");
        }

        public void AddFile(string name, string fileName, string filePath, string contentType)
        {
            Files.Add(new HttpPostFile { Name = name, FileName = fileName, FilePath = filePath, ContentType = contentType });
        }

        public void AddFile(string name, string fileName, Stream stream)
        {
            Files.Add(new HttpPostFile { Name = name, FileName = fileName, Stream = stream, ContentType = "application/octet-stream" });
        }

        public void AddHeader(string name, string value)
        {
            Headers.Add(new KeyValuePair<string, string>(name, value));
        }

        internal class HttpPostFile
        {
            public string Name;
            public string FileName;
            public string FilePath;
            public Stream Stream;
            public string ContentType;
        }
    }
}
