/*
 * Static helpers that move text between GBK and UTF-8 forms with the .NET Encoding conversions,
 * used around the native calls.
 */
using System;
using System.Text;

namespace NewwcttjNet
{
    /// <summary>
    /// 编码转码
    /// </summary>
    public class SysEncoding
    {
        /// <summary>
        /// UTF8转GBK
        /// </summary>
        /// <param name="sentence"></param>
        /// <returns></returns>
        public static string UTF8ConvertToGBK(string sentence)
        {
            // Text is encoded as UTF-8, converted to GBK bytes and decoded as GBK, so the result
            // is again a .NET string. Characters that GBK cannot represent come back as
            // replacement characters.
            byte[] srcBytes = Encoding.UTF8.GetBytes(sentence);
            byte[] gbkBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("GBK"), srcBytes);
            return Encoding.GetEncoding("GBK").GetString(gbkBytes);
        }

        /// <summary>
        /// GBK转UTF8
        /// </summary>
        /// <returns></returns>
        public static string GBKConvertToUTF8(char[] text)
        {
            // Takes a fixed-size char buffer, so NUL padding passes through unchanged and callers
            // trim it.
            byte[] srcBytes = Encoding.GetEncoding("GBK").GetBytes(text);
            byte[] utf8Bytes = Encoding.Convert(Encoding.GetEncoding("GBK"), Encoding.UTF8, srcBytes);
            return Encoding.UTF8.GetString(utf8Bytes);
        }
    }
}
