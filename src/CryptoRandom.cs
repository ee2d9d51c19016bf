/*
 * Supplies random numbers by overriding Random's methods so that each value comes from
 * RNGCryptoServiceProvider bytes instead of a seeded sequence. Integer and double results are
 * built from four bytes read into one four-byte buffer, which every call reuses.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Multi_Lang_Blaster
{
    public class CryptoRandom : Random
    {

        RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();
        byte[] _uint32Buffer = new byte[4];

        public CryptoRandom()
        {

        }

        /// <summary>
        /// The seed is neither stored nor used.
        /// </summary>
        public CryptoRandom(Int32 ignoredSeed)
        {

        }

        public override Int32 Next()
        {
            Int32 result;
            // Masking the sign bit keeps the result in 0..Int32.MaxValue, and Int32.MaxValue itself
            // is redrawn, as Random.Next returns values below it.
            do
            {
                _rng.GetBytes(_uint32Buffer);
                result = BitConverter.ToInt32(_uint32Buffer, 0) & Int32.MaxValue;
            } while (result == Int32.MaxValue);
            return result;
        }

        public override Int32 Next(Int32 maxValue)
        {
            if (maxValue < 0) throw new ArgumentOutOfRangeException("maxValue");
            return Next(0, maxValue);
        }

        public override Int32 Next(Int32 minValue, Int32 maxValue)
        {
            if (minValue > maxValue) throw new ArgumentOutOfRangeException("minValue");
            if (minValue == maxValue) return minValue;
            // This is computed in Int64 so that a span as wide as Int32.MinValue to Int32.MaxValue
            // does not overflow.
            Int64 diff = (Int64)maxValue - minValue;
            while (true)
            {
                _rng.GetBytes(_uint32Buffer);
                UInt32 rand = BitConverter.ToUInt32(_uint32Buffer, 0);

                // Draws at or above the largest multiple of diff below 2^32 are rejected so that
                // every residue is equally likely. For example, diff 3 gives remainder 1, so only
                // UInt32.MaxValue is redrawn.
                Int64 max = (1 + (Int64)UInt32.MaxValue);
                Int64 remainder = max % diff;
                if (rand < max - remainder)
                {
                    return (Int32)(minValue + (rand % diff));
                }
            }
        }

        public override double NextDouble()
        {
            _rng.GetBytes(_uint32Buffer);
            UInt32 rand = BitConverter.ToUInt32(_uint32Buffer, 0);
            // Dividing by 2^32 rather than by UInt32.MaxValue keeps the result in [0, 1), so it
            // never reaches 1.
            return rand / (1.0 + UInt32.MaxValue);
        }

        public override void NextBytes(byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            _rng.GetBytes(buffer);
        }
    }
}
