using System.Security.Cryptography;
using System.Text;

namespace CyroNix.Utility
{
    public static class HashCalculator
    {
        /// <summary>
        /// Lowercase hexadecimal MD5 of the bytes; the data servers publish the same hash for each
        /// file they serve.
        /// </summary>
        public static string CalculateHash(byte[] data)
        {
            byte[] hash = MD5.HashData(data);
            StringBuilder builder = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                builder.Append(b.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
