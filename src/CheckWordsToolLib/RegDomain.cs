/*
 * Offers only the local machine root, valued as RegistryHive so it casts back directly.
 */
using Microsoft.Win32;

namespace CheckWordsToolLib
{
    /// <summary>
    /// 注册表根键
    /// </summary>
    public enum RegDomain
    {
        LocalMachine = RegistryHive.LocalMachine
    }
}
