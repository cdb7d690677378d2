/*
 * Reads values from one registry subkey under a chosen root. The subkey is reopened on every call
 * and disposed when the call ends.
 */
using Microsoft.Win32;
using System;

namespace CheckWordsToolLib
{
    /// <summary>
    /// 注册表读取
    /// </summary>
    public class Register
    {
        private string _subKey;
        private RegDomain _domain;
        private bool _writable;

        /// <summary>
        /// 注册表项
        /// </summary>
        /// <param name="subKey">子键路径</param>
        /// <param name="domain">根键</param>
        /// <param name="writable">是否以可写方式打开</param>
        public Register(string subKey, RegDomain domain, bool writable)
        {
            _subKey = subKey;
            _domain = domain;
            _writable = writable;
        }

        /// <summary>
        /// 判断子键是否存在
        /// </summary>
        /// <returns></returns>
        public bool IsSubKeyExist()
        {
            // A missing subkey opens as null, which the using statement accepts, so this only
            // reports whether opening worked.
            using (RegistryKey key = OpenSubKey())
            {
                return key != null;
            }
        }

        /// <summary>
        /// 读取键值，不存在时为空字符串
        /// </summary>
        /// <param name="name">键名</param>
        /// <returns></returns>
        public string ReadRegeditKey(string name)
        {
            using (RegistryKey key = OpenSubKey())
            {
                // A missing subkey and a missing value both give an empty string, since
                // Convert.ToString turns null into empty; non-string values come back in their
                // string form.
                return key == null ? string.Empty : Convert.ToString(key.GetValue(name));
            }
        }

        private RegistryKey OpenSubKey()
        {
            // RegistryView.Default follows the process bitness, so a 32-bit process on 64-bit
            // Windows sees the redirected view.
            return RegistryKey.OpenBaseKey((RegistryHive)_domain, RegistryView.Default).OpenSubKey(_subKey, _writable);
        }
    }
}
