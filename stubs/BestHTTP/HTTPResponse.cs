// Stand-in for BestHTTP's HTTPResponse (BestHTTP plugin): status, message and body of a finished request.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string m_DataAsText;

        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }

        public string Message { get; private set; }

        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get
            {
                if (m_DataAsText == null)
                {
                    m_DataAsText = Encoding.UTF8.GetString(Data);
                }
                return m_DataAsText;
            }
        }
    }
}
