using System;
using System.Security.Cryptography;
using System.Text;

namespace SimpleControls
{
    /// <summary>
    /// Random password of ASCII letters and digits, whose length lies between Minimum and Maximum.
    /// </summary>
    public class SimplePassword
    {
        private const string PasswordChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private int _minimum = 8;
        private int _maximum = 12;

        public int Minimum { get { return _minimum; } set { _minimum = value; } }
        public int Maximum { get { return _maximum; } set { _maximum = value; } }

        public string Generate()
        {
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                int length = _minimum + Next(rng, _maximum - _minimum + 1);
                StringBuilder sb = new StringBuilder(length);
                for (int i = 0; i < length; i++)
                    sb.Append(PasswordChars[Next(rng, PasswordChars.Length)]);

                return sb.ToString();
            }
        }

        /// <summary>
        /// A random number from 0 up to, but not including, max.
        /// </summary>
        private static int Next(RandomNumberGenerator rng, int max)
        {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)max);
        }
    }
}
