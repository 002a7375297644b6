// Stand-in for BestHTTP's BestHTTP.Forms (BestHTTP plugin): the url-encoded form that a request sends as its body.
using System.Collections.Generic;

namespace BestHTTP.Forms
{
    public abstract class HTTPFormBase
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class HTTPUrlEncodedForm : HTTPFormBase
    {
    }
}
