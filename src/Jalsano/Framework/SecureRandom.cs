/*
 * Builds a 32-character key from 16 bytes of the cryptographic random generator, written as
 * uppercase hex once BitConverter's dashes are removed.
 */
using System;
using System.Security.Cryptography;

namespace Jalsano.Framework
{
    /// <summary>
    /// Random keys from the cryptographic random number generator.
    /// </summary>
    public class SecureRandom
    {
        public string GetRandomKey()
        {
            byte[] bytes = new byte[16];
            using (RNGCryptoServiceProvider generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
