/*
 * Sends HTTP requests with a NetworkCredential, which the framework answers with whatever scheme
 * the server challenges for. The reply body is read back as UTF-8 whether the answer is a success
 * or an error. Two small parsers pull a code and a text out of the top-level elements of an XML
 * reply. HttpRequest is HttpPut without a body: callers pass the method, then parse szResponse.
 * HttpRequestClient builds a multipart/form-data body in memory, part by part in the order the
 * parts were added, and sends it in one POST.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace milestoneService.Module.Http
{
    /// <summary>
    /// ISAPI calls to the devices, with the device account (digest or basic, as the device asks).
    /// Returns 0 when the device answered 200, 1 when it answered with an error status (its reply
    /// text is handed back), 2 when no answer came.
    /// </summary>
    public class HttpClient
    {
        /// <summary>
        /// The method is passed through unchanged, so GET, DELETE and any other verb go out with no
        /// body written.
        /// </summary>
        public int HttpRequest(string szUserName, string szPassword, string szUrl, string szMethod, ref string szResponse)
        {
            return HttpPut(szUserName, szPassword, szUrl, szMethod, null, ref szResponse);
        }

        public int HttpPut(string szUserName, string szPassword, string szUrl, string szMethod, string szBody, ref string szResponse)
        {
            try
            {
                // A URL that cannot be parsed, or one with a non-HTTP scheme, throws here and ends
                // in the general catch with the exception message.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(szUrl);
                request.Method = szMethod;
                request.Credentials = new NetworkCredential(szUserName, szPassword);
                // Five seconds covers waiting for the response and for the request stream. Reading
                // the body afterwards is not covered by this timeout.
                request.Timeout = 5000;
                if (szBody != null)
                {
                    byte[] arrBody = Encoding.UTF8.GetBytes(szBody);
                    // The content length is the UTF-8 byte count, not the character count: "é" is
                    // one character but two bytes.
                    request.ContentLength = arrBody.Length;
                    using (Stream stream = request.GetRequestStream()) stream.Write(arrBody, 0, arrBody.Length);
                }
                using (WebResponse response = request.GetResponse())
                    szResponse = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return 0;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // A WebException that carries a response means the server did answer, for example
                // with 401 or 500. Its body is read the same way as a success body, so the caller
                // can parse the device's error status.
                using (WebResponse response = ex.Response)
                    szResponse = new StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
                return 1;
            }
            catch (Exception ex)
            {
                // Timeouts, refused connections and failed name lookups carry no response, so the
                // reply text becomes the exception message.
                szResponse = ex.Message;
                return 2;
            }
        }

        /// <summary>Reads statusCode and statusString of an ISAPI ResponseStatus reply.</summary>
        public bool ParserResponseStatus(string szXml, ref string szStatusCode, ref string szDescribe)
        {
            return Parse(szXml, "statusCode", "statusString", ref szStatusCode, ref szDescribe);
        }

        /// <summary>Reads statusValue and statusString of an ISAPI userCheck reply.</summary>
        public bool ParserUserCheck(string szXml, ref string szStatusCode, ref string szDescribe)
        {
            return Parse(szXml, "statusValue", "statusString", ref szStatusCode, ref szDescribe);
        }

        /// <summary>
        /// Only direct children of the root are examined, matched by local name, so a namespace on
        /// the reply does not matter. If an element is missing, the caller's value is left
        /// unchanged. If an element repeats, the last one wins. The method returns false only when
        /// the text cannot be loaded as XML.
        /// </summary>
        private static bool Parse(string szXml, string szCodeName, string szTextName, ref string szCode, ref string szText)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.LoadXml(szXml);
                foreach (XmlNode node in document.DocumentElement.ChildNodes)
                {
                    // Example:
                    // <ResponseStatus><statusCode>1</statusCode><statusString>OK</statusString></ResponseStatus>
                    // gives code "1" and text "OK".
                    if (node.LocalName == szCodeName) szCode = node.InnerText;
                    else if (node.LocalName == szTextName) szText = node.InnerText;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>multipart/form-data POST of fields and files.</summary>
    public class HttpRequestClient
    {
        private readonly List<byte[]> m_lstParts = new List<byte[]>();
        /// <summary>
        /// Each instance gets a fresh boundary of four dashes plus 32 hex digits. Part data is not
        /// checked for it.
        /// </summary>
        private readonly string m_szBoundary = "----" + Guid.NewGuid().ToString("N");

        public void SetFieldValue(string szName, string szValue, string szContentType)
        {
            // The value is always encoded as UTF-8, whatever charset szContentType names.
            Add("Content-Disposition: form-data; name=\"" + szName + "\"\r\nContent-Type: " + szContentType, Encoding.UTF8.GetBytes(szValue));
        }

        public void SetFieldValue(string szName, string szFileName, string szContentType, byte[] arrData)
        {
            Add("Content-Disposition: form-data; name=\"" + szName + "\"; filename=\"" + szFileName + "\"\r\nContent-Type: " + szContentType, arrData);
        }

        /// <summary>
        /// Each part adds three buffers: the boundary line with its headers and a blank line, then
        /// the raw data, then the CRLF that closes the part before the next boundary.
        /// </summary>
        private void Add(string szHeaders, byte[] arrData)
        {
            // Example: field "id" with value "7" and type text/plain becomes
            // "--<boundary>\r\nContent-Disposition: form-data; name=\"id\"\r\nContent-Type:
            // text/plain\r\n\r\n7\r\n".
            m_lstParts.Add(Encoding.UTF8.GetBytes("--" + m_szBoundary + "\r\n" + szHeaders + "\r\n\r\n"));
            m_lstParts.Add(arrData);
            m_lstParts.Add(Encoding.UTF8.GetBytes("\r\n"));
        }

        /// <summary>
        /// Parts are never removed, so a second Upload on the same instance sends every part added
        /// so far again.
        /// </summary>
        public bool Upload(ICredentials credentials, string szUrl, out string szResponse)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Credentials = credentials;
                    // The boundary named in the header must be the same one written between the
                    // parts, which is why it is kept per instance.
                    client.Headers.Add("Content-Type", "multipart/form-data; boundary=" + m_szBoundary);
                    MemoryStream body = new MemoryStream();
                    foreach (byte[] part in m_lstParts) body.Write(part, 0, part.Length);
                    // The closing delimiter is the boundary followed by two dashes. Without it,
                    // the receiver cannot tell that the last part has ended.
                    byte[] arrEnd = Encoding.UTF8.GetBytes("--" + m_szBoundary + "--\r\n");
                    body.Write(arrEnd, 0, arrEnd.Length);
                    // UploadData throws on a non-success status, so an error reply ends in the
                    // catch with only the exception message. HttpPut, by contrast, reads the error
                    // body.
                    szResponse = Encoding.UTF8.GetString(client.UploadData(szUrl, "POST", body.ToArray()));
                    return true;
                }
            }
            catch (Exception ex)
            {
                szResponse = ex.Message;
                return false;
            }
        }
    }
}
