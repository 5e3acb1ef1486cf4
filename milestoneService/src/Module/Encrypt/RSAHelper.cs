using System;
using System.Security.Cryptography;
using System.Text;

namespace milestoneService.Module.Encrypt
{
    /// <summary>RSA keys as XML strings: GenerateKeys gives { private key, public key }.</summary>
    class RSAHelper
    {
        public static string[] GenerateKeys()
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                return new string[] { rsa.ToXmlString(true), rsa.ToXmlString(false) };
        }

        /// <summary>Decrypts Base64 cipher text (PKCS#1 v1.5) to UTF-8 text.</summary>
        public static string DecryptString(string szCipher, string szPrivateKey)
        {
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(szPrivateKey);
                return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(szCipher), false));
            }
        }
    }
}
