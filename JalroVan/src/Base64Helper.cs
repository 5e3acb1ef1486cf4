/*
 * Converts between text and Base64 strings, turning text into bytes with a chosen Encoding (UTF-8
 * when none is given) before Base64, and back again after decoding.
 */
using System;
using System.Text;

namespace JalroVan
{
    class Base64Helper
    {
        /// <summary>
        /// base64编码
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(string source)
        {
            // Example: "AB" becomes the UTF-8 bytes 0x41 0x42, which Base64 renders as "QUI=".
            return Base64Encode(Encoding.UTF8, source);
        }

        /// <summary>
        /// base64编码
        /// </summary>
        /// <param name="encodeType">编码类型</param>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string Base64Encode(Encoding encodeType, string source)
        {
            string strRlt = String.Empty;
            byte[] bytes = encodeType.GetBytes(source);
            try
            {
                strRlt = Convert.ToBase64String(bytes);
            }
            catch
            {
                // If the conversion fails, the original text is returned unchanged rather than an
                // empty string.
                strRlt = source;
            }
            return strRlt;
        }

        /// <summary>
        /// base64解码
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }

        /// <summary>
        /// base64解码
        /// </summary>
        /// <param name="encodeType">编码类型</param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string Base64Decode(Encoding encodeType, string result)
        {
            string strRlt = String.Empty;
            // This call sits outside the try, so input that is not valid Base64 throws to the
            // caller. Only a failure in GetString falls back to returning the input.
            byte[] bytes = Convert.FromBase64String(result);
            try
            {
                strRlt = encodeType.GetString(bytes);
            }
            catch
            {
                strRlt = result;
            }
            return strRlt;
        }
    }
}
