/*
 * Loads a native library by path through the Windows LoadLibrary call and keeps its module handle
 * in hLib. Invoke turns a named export into a managed delegate of a caller-given delegate type,
 * using GetProcAddress and Marshal.GetDelegateForFunctionPointer. The handle stays open until
 * FreeDllInvoke, and delegates taken from Invoke must not be called after that.
 */
using System;
using System.Runtime.InteropServices;

namespace NewwcttjNet
{
    public class DllInvoke
    {
        [DllImport("Kernel32.dll")]
        private static extern IntPtr LoadLibrary(string path);
        [DllImport("Kernel32")]
        private static extern IntPtr GetProcAddress(IntPtr lib,
                    string funcName);
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        private static extern bool FreeLibrary(IntPtr lib); //导入windowsAPI


        private IntPtr hLib;
        public string errMsg { get; set; }
        /// <summary>
        /// DLL初始化
        /// </summary>
        /// <param name="DLLPath">DLL文件路径与名称</param>
        public DllInvoke(string DLLPath)
        {
            hLib = LoadLibrary(DLLPath);
            // A zero handle means the load failed, so the constructor throws and no instance ever
            // holds a zero handle.
            if (hLib == IntPtr.Zero)
            {
                Console.WriteLine("初始化失败");
                throw new Exception("初始化失败");
            }
        }
        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public void FreeDllInvoke()
        {
            FreeLibrary(hLib);//释放非托管资源      
        }
        /// <summary>
        /// 调用DLL 函数
        /// </summary>
        /// <param name="APIName">API函数名</param>
        /// <param name="t">返回类型</param>
        /// <returns></returns>
        public Delegate Invoke(string APIName, Type t)
        {
            // For a name the library does not export, GetProcAddress returns IntPtr.Zero, and
            // GetDelegateForFunctionPointer then throws.
            IntPtr api = GetProcAddress(hLib, APIName);
            return Marshal.GetDelegateForFunctionPointer(api, t);
        }
    }
}
