using System.Security.Cryptography;
using System.Text;

namespace TechnologyLibrary.Encrypt
{
    public static class EncryptUtil
    {
        /// <summary>
        /// The middle 16 of the 32 hex digits of the MD5 of <paramref name="source"/> in <paramref name="encoding"/>.
        /// </summary>
        public static string MD5Encrypt16(string source, Encoding encoding)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(encoding.GetBytes(source ?? string.Empty));
                var sb = new StringBuilder();
                for (int i = 4; i < 12; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
