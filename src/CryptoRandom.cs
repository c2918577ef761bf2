/*
 * Draws one random float from a cryptographic generator when constructed and scales it into the
 * range from min to max.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class CryptoRandom {
    public float randomValue;
    public CryptoRandom(float min, float max) {
        using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
            byte[] bytes = new byte[4];
            rng.GetBytes(bytes);
            double sample = BitConverter.ToUInt32(bytes, 0) / (uint.MaxValue + 1.0);
            // Example: min 2, max 6, sample 0.25 gives 0.25 * 4 + 2 = 3.
            randomValue = ((float)sample) * (max - min) + min;
        }
    }
}
