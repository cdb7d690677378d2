using System;
using System.Runtime.InteropServices;

namespace CheckWordsModel
{
    /// <summary>
    /// 算法接口返回的检查结果，由FetchCheckResult填写。The texts are UTF-16 in native memory. They
    /// are held as ushort arrays, which Mono copies whole, and handed out as char arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TagCheckResult
    {
        public int Pos;
        public int level;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        private ushort[] errWord;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 160)]
        private ushort[] corWord;

        /// <summary>
        /// 错词
        /// </summary>
        public char[] ErrWord
        {
            get { return Array.ConvertAll(errWord, c => (char)c); }
        }
        /// <summary>
        /// 建议词：五个32字的位置，起于0、32、64、96、128
        /// </summary>
        public char[] CorWord
        {
            get { return Array.ConvertAll(corWord, c => (char)c); }
        }
    }
}
