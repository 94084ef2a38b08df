using System.Text;
using System.Security.Cryptography;

namespace Kindler
{
    public static class StringClassExtensions
    {
        /// <summary>
        /// Hashes the UTF-16LE bytes of the string, so the result differs from an MD5 of its UTF-8
        /// bytes. The 16 hash bytes become 32 lowercase hex characters.
        /// </summary>
        public static string GetMD5Hashcode(this string @this)
        {
            using (MD5 md5Hash = MD5.Create())
            {
                byte[] data = Encoding.Unicode.GetBytes(@this);
                byte[] hash = md5Hash.ComputeHash(data);

                StringBuilder sBuilder = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sBuilder.Append(hash[i].ToString("x2"));
                }

                return sBuilder.ToString();
            }
        }
    }
}
