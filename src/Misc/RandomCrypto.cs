/*
 * Returns a random int in a range, seeding an ordinary Random with four bytes drawn from the
 * cryptographic generator.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace Multi_Lang_Blaster.Misc
{
    public static class RandomCrypto
    {
        /// <summary>
        /// returns a value between min(inclusive) and max(exclusive).
        /// </summary>
        public static int NextInt(int min, int max)
        {
            var buffer = new byte[4];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(buffer);
            int result = BitConverter.ToInt32(buffer, 0);

            // Random.Next throws when min exceeds max, and returns min when the two are equal.
            return new Random(result).Next(min, max);
        }
    }
}
