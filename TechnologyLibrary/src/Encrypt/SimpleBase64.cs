using System;
using System.Text;

namespace TechnologyLibrary.Encrypt
{
    public static class SimpleBase64
    {
        /// <summary>
        /// Base64 of the UTF-8 text with each letter shifted <paramref name="shift"/> places in its alphabet.
        /// </summary>
        public static string ToSimpleBase64(this string source, int shift)
        {
            var base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(source ?? string.Empty));
            var chars = base64.ToCharArray();
            shift = ((shift % 26) + 26) % 26;
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= 'A' && chars[i] <= 'Z')
                    chars[i] = (char)('A' + (chars[i] - 'A' + shift) % 26);
                else if (chars[i] >= 'a' && chars[i] <= 'z')
                    chars[i] = (char)('a' + (chars[i] - 'a' + shift) % 26);
            }
            return new string(chars);
        }
    }
}
