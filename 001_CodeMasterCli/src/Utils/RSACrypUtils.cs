/*
 * Encrypts and decrypts short strings with RSA. The key pair is stored in a named CSP key
 * container, so Decrypt only works where the same container holds the key that Encryption used.
 * Text is converted with Encoding.Default, and both methods return "" on empty input or on any
 * failure.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CodeMasterCli.Utils
{
    //RSA加解密方法
    public class RSACrypUtils
    {
        //加密字符串
        public static string Encryption(string express)
        {
            try
            {
                if (string.IsNullOrEmpty(express))
                {
                    return "";
                }

                CspParameters paras = new CspParameters();
                // Opening the provider with a container name uses the key persisted there, and
                // creates one on first use.
                paras.KeyContainerName = PasswordKeyName;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(paras))
                {
                    byte[] cipherbytes;
                    byte[] keyvalue;
                    keyvalue = System.Text.Encoding.Default.GetBytes(express);
                    // false selects PKCS#1 v1.5 padding. The input must be shorter than the key
                    // size minus 11 bytes, or Encrypt throws, which is logged and gives "".
                    cipherbytes = rsa.Encrypt(keyvalue, false);
                    return Convert.ToBase64String(cipherbytes);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return "";
            }
        }

        ///解密字符串
        public static string Decrypt(string ciphertext)
        {
            if (string.IsNullOrEmpty(ciphertext))
            {
                return "";
            }
            try
            {
                CspParameters paras = new CspParameters();
                paras.KeyContainerName = PasswordKeyName;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(paras))
                {
                    byte[] cipherbytes = Convert.FromBase64String(ciphertext);
                    byte[] keyvalue = rsa.Decrypt(cipherbytes, false);
                    // Decoding must use the same Encoding.Default as Encryption, so that the bytes
                    // map back to the same text.
                    return System.Text.Encoding.Default.GetString(keyvalue);
                }
            }
            catch (Exception ex)
            {
                SingleInstance<Logger>.GetInstance().log.Error(ex);
                return "";
            }
        }
		//密钥容器名称
		private const string PasswordKeyName = "password_key_name";
    }
}
