/*
 * Returns the application's base directory with a trailing separator, so callers can append a file
 * name straight onto it.
 */
using System;
using System.IO;

namespace CheckWordsToolLib
{
    /// <summary>
    /// 系统帮助
    /// </summary>
    public class SystemHelper
    {
        /// <summary>
        /// 程序所在目录，以分隔符结尾
        /// </summary>
        /// <returns></returns>
        public static string GetAppPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            // For example, "/app" becomes "/app/", while "/app/" is returned unchanged.
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
