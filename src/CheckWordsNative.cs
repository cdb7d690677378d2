using CheckWordsModel;
using System;
using System.Text;

namespace NewwcttjNet
{
    /// <summary>
    /// Newwcttj.dll调用
    /// </summary>
    #region  Newwcttj.dll    
    #region windows dll
    public class CheckWordsNative
    {
        #region 定义
        /// <summary>
        /// 判断加密狗是否存在
        /// </summary>
        /// <returns></returns>
        public delegate int CALLS4ReadType();
        /// <summary>
        /// 领导人排序函数
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="outputStr"></param>
        /// <returns></returns>
        public delegate int CheckLeaderSort(string inputStr, StringBuilder outputStr);
        /// <summary>
        /// 通用-语法检查函数
        /// </summary>
        /// <param name="callCode"></param>
        /// <param name="checkString"></param>
        /// <param name="chkEng"></param>
        /// <param name="userErr"></param>
        /// <param name="weight"></param>
        /// <param name="taiwan"></param>
        /// <param name="fanTi"></param>
        /// <param name="leader"></param>
        /// <param name="profType"></param>
        /// <param name="userlibname"></param>
        /// <param name="needsug"></param>
        /// <param name="bak1"></param>
        /// <param name="bak2"></param>
        /// <returns></returns>
        public delegate int CheckSentence(int callCode, string checkString, int chkEng, int userErr, int weight, int taiwan,
            int fanTi, int leader, int profType,
            string userlibname,
            int needsug, int bak1, int bak2);

        /// <summary>
        /// 语法检查结果获取
        /// </summary>
        /// <param name="nFetch"></param>
        /// <param name="tagCheckresult"></param>
        /// <returns></returns>
        public delegate int FetchCheckResult(int nFetch, IntPtr tagCheckresult);

        /// <summary>
        /// 关闭封闭词典重复句检查模块
        /// </summary>
        /// <returns></returns>
        public delegate int FreeRepeatSentence();

        /// <summary>
        /// 获取词库版本号
        /// </summary>
        /// <returns></returns>
        public delegate int GetLockLastNumber();
        /// <summary>
        /// 判断是否是合法的标点序列函数
        /// </summary>
        /// <param name="dotStr"></param>
        /// <returns></returns>
        public delegate int IsLegalMatchDot(string dotStr);
        /// <summary>
        /// 判断是否是规范的标点串
        /// </summary>
        /// <param name="dotStr"></param>
        /// <returns></returns>
        public delegate int IsMatchDot(string dotStr);
        #endregion

        /// <summary>
        /// Owns the loaded library. Every delegate below points into it and must not be called
        /// after FreeDLL.
        /// </summary>
        private DllInvoke _dllInvoke;
        //获得词库版本号
        GetLockLastNumber _getLockLastNumber;
        //获取语法检查结果
        FetchCheckResult _fetchCheckResult;
        //语法检查函数
        CheckSentence _checkSentence;
        //领导排序函数
        CheckLeaderSort _checkLeaderSort;
        //判断是否是规范的标点串
        IsMatchDot _isMatchDot;
        //判断是否是合法的标点序列函数
        IsLegalMatchDot _isLegalMatchDot;
        //关闭封闭词典重复句检查模块
        FreeRepeatSentence _freeRepeatSentence;
        //判断加密狗是否存在
        public CALLS4ReadType _CALLS4ReadType;
        /// <summary>
        /// Binds every export once, up front. If any name is absent from the library, the library
        /// is freed again, construction throws and the instance is never created.
        /// </summary>
        public CheckWordsNative(string dllPath)
        {
            _dllInvoke = new DllInvoke(dllPath);
            try
            {
                // Each cast must match the delegate type passed beside it. The signatures declared
                // above have to agree with the native exports, or calls corrupt the stack or the
                // arguments.
                _getLockLastNumber = (GetLockLastNumber)_dllInvoke.Invoke("GetLockLastNumber", typeof(GetLockLastNumber));
                _fetchCheckResult = (FetchCheckResult)_dllInvoke.Invoke("FetchCheckResult", typeof(FetchCheckResult));
                _checkSentence = (CheckSentence)_dllInvoke.Invoke("CheckSentence", typeof(CheckSentence));
                _checkLeaderSort = (CheckLeaderSort)_dllInvoke.Invoke("CheckLeaderSort", typeof(CheckLeaderSort));
                _isMatchDot = (IsMatchDot)_dllInvoke.Invoke("IsMatchDot", typeof(IsMatchDot));
                _isLegalMatchDot = (IsLegalMatchDot)_dllInvoke.Invoke("IsLegalMatchDot", typeof(IsLegalMatchDot));
                _freeRepeatSentence = (FreeRepeatSentence)_dllInvoke.Invoke("FreeRepeatSentence", typeof(FreeRepeatSentence));
                _CALLS4ReadType = (CALLS4ReadType)_dllInvoke.Invoke("CALLS4ReadType", typeof(CALLS4ReadType));
            }
            catch (Exception)
            {
                // No instance is created to call FreeDLL on, so the library is freed here.
                _dllInvoke.FreeDllInvoke();
                throw;
            }
        }

        /// <summary>
        /// 判断加密狗是否存在
        /// </summary>
        /// <returns></returns>
        public int CALLS4ReadTypes()
        {
            // The caller treats a positive result as "dongle present". Zero or below means it is
            // absent.
            return _CALLS4ReadType();
        }
        /// <summary>
        /// 判断是否是合法的标点序列函数
        /// </summary>
        /// <param name="dotStr"></param>
        /// <returns></returns>
        public int IsLegalMatchDots(string dotStr)
        {
            // A thin pass-through. The meaning of the return code is defined by the native
            // library.
            return _isLegalMatchDot(dotStr);
        }
        /// <summary>
        /// 判断是否是规范的标点串
        /// </summary>
        /// <param name="dotStr"></param>
        /// <returns></returns>
        public int IsMatchDots(string dotStr)
        {
            return _isMatchDot(dotStr);
        }
        /// <summary>
        /// 领导人排序函数
        /// </summary>
        /// <param name="inputStr"></param>
        /// <param name="outputStr"></param>
        /// <returns></returns>
        public int CheckLeaderSorts(string inputStr, StringBuilder outputStr)
        {
            // outputStr must be given enough capacity by the caller, because the native side
            // writes into it. The service passes 1024.
            return _checkLeaderSort(inputStr, outputStr);
        }
        /// <summary>
        /// 获取词库版本号
        /// </summary>
        /// <returns></returns>
        public int GetLockLastNumbers()
        {
            return _getLockLastNumber();
        }
        /// <summary>
        /// 语法检查结果获取
        /// </summary>
        /// <param name="nFetch"></param>
        /// <param name="tagCheckresult"></param>
        /// <returns></returns>
        public int FetchCheckResults(int nFetch, IntPtr tagCheckresult)
        {
            // tagCheckresult must point to unmanaged memory at least the size of one
            // TagCheckResult. nFetch is a 1-based index.
            return _fetchCheckResult(nFetch, tagCheckresult);
        }
        /// <summary>
        /// 通用-语法检查函数
        /// </summary>
        /// <param name="callCode"></param>
        /// <param name="checkString"></param>
        /// <param name="chkEng"></param>
        /// <param name="userErr"></param>
        /// <param name="weight"></param>
        /// <param name="taiwan"></param>
        /// <param name="fanTi"></param>
        /// <param name="leader"></param>
        /// <param name="profType"></param>
        /// <param name="userlibname"></param>
        /// <param name="needsug"></param>
        /// <param name="bak1"></param>
        /// <param name="bak2"></param>
        /// <returns></returns>
        public int CheckSentences(int callCode, string checkString, int chkEng, int userErr, int weight, int taiwan,
            int fanTi, int leader, int profType, string userlibname, int needsug, int bak1, int bak2)
        {

            // The return value is the number of results to fetch. The service reads a negative
            // value as a dongle failure and 1000 as a repeated sentence.
            return _checkSentence(callCode, checkString, chkEng, userErr, weight, taiwan, fanTi, leader, profType, userlibname, needsug, bak1, bak2);
        }

        /// <summary>
        /// 关闭封闭词典重复句检查模块
        /// </summary>
        /// <returns></returns>
        public int FreeRepeatSentences()
        {
            return _freeRepeatSentence();
        }
        /// <summary>
        /// 释放DLL
        /// </summary>
        /// <returns></returns>
        public void FreeDLL()
        {
            // After this call every bound delegate is invalid. Create a new instance to use the
            // library again.
            _dllInvoke.FreeDllInvoke();
        }
    }
    #endregion
    #endregion
}
