// Stand-in for the maker's TS.Common helpers: MD5 of a text (UTF-8), in lower-case hex.
using System;
using System.Security.Cryptography;
using System.Text;

namespace TS.Common.Helper
{
    public static class StringMD5Helper
    {
        public static string CalcMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
