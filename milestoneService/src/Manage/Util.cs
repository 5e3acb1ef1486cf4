/*
 * Stateless helpers: a case-insensitive lookup of a configuration item's property, conversion of
 * an XmlDocument to indented text, and a test of whether a string parses as XML.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using System.IO;
namespace milestoneService.Manage
{
    static class Util
    {
        internal static VideoOS.ConfigurationAPI.Property GetProperty(VideoOS.ConfigurationAPI.ConfigurationItem item, string key)
        {
            // Returns null when no key matches; when keys differ only by case, the first one in
            // list order wins.
            return item.Properties.Where(p => string.Compare(p.Key, key, StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
        }

        internal static string ConvertXmlToString(XmlDocument xmlDoc)
        {
            // Convert XmlDocument to a string. Used to pass Xml through SOAP
            MemoryStream stm = new MemoryStream();
            XmlTextWriter xtw = new XmlTextWriter(stm, null);
            xtw.Formatting = Formatting.Indented;
            xmlDoc.Save(xtw);
            StreamReader sr = new StreamReader(stm, Encoding.UTF8);
            // Rewind so the reader starts at the saved XML rather than at the end, where Save left
            // the stream.
            stm.Position = 0;
            string str = sr.ReadToEnd();
            sr.Close();
            stm.Close();
            return str;
        }


        public static bool isXML(string value)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // Any exception from parsing, including one for empty text, yields false.
                xmldoc.LoadXml(value);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }
    }
}
