/*
 * Encrypts and decrypts strings with TripleDES in ECB mode, keyed by the MD5 hash of a class
 * constant. Text goes in as UTF-8 and the ciphertext travels as Base64. Encriptar and Decriptar
 * derive the same key, so each reverses the other.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ValnoNex.Services
{
    public class Encriptador
    {
        private const string Chave = "CHAVE_SECRETA_PLACEHOLDER";

        public static string Encriptar(string texto) => Encrypt(texto, Chave);

        public static string Decriptar(string texto) => Decrypt(texto, Chave);

        private static string Encrypt(string senhaCripto, string chave)
        {
            TripleDESCryptoServiceProvider cryptoProvider = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider mdHasher = new MD5CryptoServiceProvider();

            // MD5 yields 16 bytes, which is a valid two-key TripleDES key. ECB uses no IV, so the
            // same input always encrypts to the same Base64 text.
            var chaveCryptografadaByte = mdHasher.ComputeHash(Encoding.UTF8.GetBytes(chave));

            cryptoProvider.Key = chaveCryptografadaByte;
            cryptoProvider.Mode = CipherMode.ECB;

            byte[] senhaCriptoByte = Encoding.UTF8.GetBytes(senhaCripto);
            // Default PKCS7 padding rounds up to whole 8-byte blocks. For example, a 5-byte input
            // becomes one block, which is 12 Base64 characters.
            return Convert.ToBase64String(cryptoProvider.CreateEncryptor().TransformFinalBlock(senhaCriptoByte, 0, senhaCriptoByte.Length));
        }

        private static string Decrypt(string strCriptografada, string chave)
        {
            TripleDESCryptoServiceProvider cryptoProvider = new TripleDESCryptoServiceProvider();
            MD5CryptoServiceProvider mdHasher = new MD5CryptoServiceProvider(); 
            
            var chaveCriptografadaByte = mdHasher.ComputeHash(Encoding.UTF8.GetBytes(chave));

            cryptoProvider.Key = chaveCriptografadaByte;
            cryptoProvider.Mode = CipherMode.ECB;

            // Malformed Base64 throws FormatException. Bytes not produced with this key may throw
            // CryptographicException or decode to garbled text.
            byte[] strCriptografadaByte = Convert.FromBase64String(strCriptografada);

            return Encoding.UTF8.GetString(cryptoProvider.CreateDecryptor().TransformFinalBlock(strCriptografadaByte, 0, strCriptografadaByte.Length));
        }
    }
}
