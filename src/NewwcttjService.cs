/*
 * Exposes the native checking library as static methods that split text into chunks, run a general
 * check or a leader-order check on each chunk, and map the native results to CheckResult entries
 * positioned in the caller's text. OpenSDK loads the library once into shared static state,
 * guarded by InitObject, and CloseSDK frees it. CheckSentence and CheckLeaderSort both chunk
 * through GetSentenceArray, call the native function for each chunk, and advance a running offset
 * tCount that starts at the caller's pos. Dongle status in IsExistDog gates the general check:
 * when it is reported missing, the whole result becomes one entry with CheckType -1.
 */
using CheckWordsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NewwcttjNet
{
    public class NewwcttjService
    {
        /// <summary>
        /// Shared wrapper over the loaded library; it is null until OpenSDK succeeds and again
        /// after CloseSDK.
        /// </summary>
        private static CheckWordsNative _DTNewwcttj;
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Serializes dongle queries in CALLS4ReadType.
        /// </summary>
        private static object DogObject = new object();
        /// <summary>
        /// Serializes OpenSDK so that concurrent callers load the library at most once.
        /// </summary>
        private static object InitObject = new object();
        /// <summary>
        /// Set to 1 once the library is loaded and back to 0 by CloseSDK; most entry points return
        /// a default instead of calling native code while it is 0.
        /// </summary>
        private static int IsDllInit = 0;
        /// <summary>
        /// Dongle status: set to 1 on load and overwritten by each CALLS4ReadType call.
        /// GetCheckResultList reads it and skips the native check when it is not positive.
        /// </summary>
        private static int IsExistDog = 0;
        private static string _parentPath = "";
        private static string ParentPath
        {
            get
            {
                // Resolved once and cached, so later reads return the stored value.
                if (string.IsNullOrEmpty(_parentPath))
                {
                    // Reads BaseDir from a LocalMachine registry key when that key exists, and
                    // otherwise falls back to the application path.
                    CheckWordsToolLib.Register reg = new CheckWordsToolLib.Register(@"SOFTWARE\Renrero\GARRINEX-V12", CheckWordsToolLib.RegDomain.LocalMachine, false);
                    if (reg.IsSubKeyExist())
                    {
                        _parentPath = reg.ReadRegeditKey("BaseDir");
                    }
                    else
                    {
                        _parentPath = CheckWordsToolLib.SystemHelper.GetAppPath();
                    }
                }
                return _parentPath;
            }
        }


        public NewwcttjService()
        {

        }

        /// <summary>
        /// 初始化dll
        /// </summary>
        public static void OpenSDK()
        {
            try
            {
                lock (InitObject)
                {
                    if (IsDllInit == 0)
                    {
                        // The path is built by plain concatenation, so ParentPath must end with a
                        // directory separator.
                        string dllPath = ParentPath + "newwcttj.dll";
                        _DTNewwcttj = new CheckWordsNative(dllPath);
                        IsDllInit = 1;
                        IsExistDog = 1;
                        log.Info("newwcttj.dll初始化成功");
                    }
                }
            }
            catch (Exception exp)
            {
                // A failure is only logged. IsDllInit stays 0, so a later call tries again and the
                // other methods keep returning their defaults.
                log.Error("newwcttj.dll初始化失败:" + exp.ToString());
            }
        }

        /// <summary>
        /// 判断加密狗是否存在
        /// </summary>
        /// <returns></returns>
        public static int CALLS4ReadType()
        {
            // Without a loaded library, the cached IsExistDog is returned unchanged.
            if (IsDllInit == 1)
            {
                lock (DogObject)
                {
                    IsExistDog = _DTNewwcttj.CALLS4ReadTypes();
                }
            }
            return IsExistDog;
        }

        /// <summary>
        /// 获取词库版本号
        /// </summary>
        /// <returns></returns>
        public static int GetWordsCount()
        {
            // Returns 0 when the library is not loaded.
            int res = 0;
            if (IsDllInit == 1)
            {
                res = _DTNewwcttj.GetLockLastNumbers();
            }
            return res;
        }

        /// <summary>
        /// 领导排序检查
        /// </summary>
        /// <param name="inputStr">检查内容</param>
        /// <param name="pos">当前检查内容在原文中的起始位置</param>
        public static List<CheckResult> CheckLeaderSort(string inputStr, int pos)
        {
            // Running offset of the current chunk in the caller's text. It starts at pos and grows
            // by each chunk's length.
            int tCount = pos;
            List<CheckResult> checkResultListTemp = new List<CheckResult>();
            try
            {
                string[] strArray = GetSentenceArray(inputStr);
                foreach (var entry in strArray)
                {
                    // Output buffer that the native function fills with records, with a capacity
                    // of 1024.
                    StringBuilder tmpstr = new StringBuilder(1024);//值为执行结果报错信息
                    int v = _DTNewwcttj.CheckLeaderSorts(entry, tmpstr); //调用领导人排序检查动态链接库
                    // A positive return means the buffer holds findings to parse.
                    if (v > 0)
                    {
                        GetCheckLeaderResultList(entry, tmpstr.ToString(), tCount, ref checkResultListTemp);
                    }
                    tCount = tCount + entry.Length;
                }

            }
            catch (Exception)
            {
            }
            // Any exception ends the loop and the findings gathered so far are returned. This
            // includes a null _DTNewwcttj when OpenSDK never succeeded.
            return checkResultListTemp;
        }

        /// <summary>
        /// 通用语法检查
        /// </summary>
        /// <param name="sentence">检查内容</param>
        /// <param name="pos">当前检查内容在原文中的起始位置</param>
        /// <param name="callCode">1通用检查</param>
        /// <returns></returns>
        public static List<CheckResult> CheckSentence(string sentence, int pos, int callCode, CheckExtendInfo checkExtendInfo)
        {
            int tCount = pos;
            // Set by GetCheckResultList for each chunk; false means the native check reported the
            // dongle missing.
            bool isExistDog = true;
            List<CheckResult> checkResultList = new List<CheckResult>();
            try
            {
                string[] strArray = GetSentenceArray(sentence);
                foreach (var item in strArray)
                {
                    List<TagCheckResult> tagCheckResultList = GetCheckResultList(item, callCode, checkExtendInfo, ref isExistDog);
                    if (!isExistDog) //判断加密狗是否存在
                    {
                        // Findings from earlier chunks are discarded, so a missing dongle yields
                        // exactly one result, with CheckType -1.
                        checkResultList = new List<CheckResult>();
                        CheckResult result = new CheckResult();
                        result.CheckType = -1;
                        checkResultList.Add(result);
                        break;
                    }

                    for (int j = 0; j < tagCheckResultList.Count; j++)
                    {
                        CheckResult result = new CheckResult();
                        result.CheckType = 0;
                        result.HeadAdd = 0;
                        result.EndAdd = 0;
                        result.level = tagCheckResultList[j].level;
                        // GetCheckResultList marks a repeated sentence with a single entry whose
                        // Pos is -1, so the whole chunk becomes the error word.
                        if (tagCheckResultList[0].Pos == -1)//重复句
                        {
                            result.Pos = tCount;
                            result.NewPos = tCount;
                            result.ErrWord = item;
                            result.NewErrWord = item;
                            result.CorWord = new List<string> { "<重复句子>" };
                        }
                        else
                        {
                            // Native positions are relative to the chunk, so adding tCount moves
                            // them into the caller's text.
                            result.Pos = tagCheckResultList[j].Pos + tCount;
                            result.NewPos = tagCheckResultList[j].Pos + tCount;
                            result.ErrWord = SysEncoding.GBKConvertToUTF8(tagCheckResultList[j].ErrWord).Trim('\0');
                            result.NewErrWord = result.ErrWord;
                            result.CorWord = new List<string>();
                            // The correction field holds 160 characters, read as five 32-character
                            // slots at offsets 0, 32, 64, 96 and 128.
                            string corWordGBK = SysEncoding.GBKConvertToUTF8(tagCheckResultList[j].CorWord);
                            for (int i = 0; i < 160; i = i + 32)
                            {
                                // Each slot is trimmed of padding NULs and then cut at the first
                                // inner NUL; empty slots are skipped.
                                string suggestion = (corWordGBK.Substring(i, 32).Trim('\0').Length > 0) ? corWordGBK.Substring(i, 32).Trim('\0') : string.Empty;
                                int p = suggestion.IndexOf('\0');
                                if (p > -1) suggestion = suggestion.Substring(0, p);
                                if (!string.IsNullOrEmpty(suggestion)) result.CorWord.Add(suggestion);
                            }

                            // When no slot gives a usable suggestion, the error word itself
                            // becomes the single correction.
                            if (!(result.CorWord.Count > 0)) result.CorWord.Add(result.ErrWord);
                        }

                        // Pos counts from the start of this chunk, which begins at tCount - pos in
                        // sentence.
                        int iPos = tCount - pos + tagCheckResultList[j].Pos;
                        // Index just past the error word in sentence.
                        int endPos = iPos + result.ErrWord.Length;
                        //补充错词往后的罗马文本
                        if (result.NewErrWord.Length < 3)
                        {
                            // NewErrWord is widened to at least three characters, first with up to
                            // two following characters. A space, or a control character other than
                            // \n and \r, stops the widening, and EndAdd counts the added
                            // characters. Example: ErrWord "ab" followed by "cd" becomes "abc"
                            // with EndAdd 1, and the backward step below is then skipped.
                            if (endPos + 1 < sentence.Length && sentence.Substring(endPos, 1) != " "
                                && (sentence[endPos] == '\n' || sentence[endPos] == '\r' || sentence[endPos] >= 33))
                            {
                                result.NewErrWord = result.NewErrWord + sentence.Substring(endPos, 1);
                                result.EndAdd = result.EndAdd + 1;
                                if (result.NewErrWord.Length < 3)
                                {
                                    if (endPos + 2 < sentence.Length && sentence.Substring(endPos + 1, 1) != " "
                                            && (sentence[endPos + 1] == '\n' || sentence[endPos + 1] == '\r' || sentence[endPos + 1] >= 33))
                                    {
                                        result.NewErrWord = result.NewErrWord + sentence.Substring(endPos + 1, 1);
                                        result.EndAdd = result.EndAdd + 1;
                                    }
                                }
                            }
                        }
                        //补充错词往前的罗马文本
                        if (result.NewErrWord.Length < 3)
                        {
                            // If it is still shorter than three, it grows backwards in the same
                            // way, by up to two preceding characters counted in HeadAdd.
                            if (iPos > 0 && sentence.Substring(iPos - 1, 1) != " "
                                && (sentence[iPos - 1] == '\n' || sentence[iPos - 1] == '\r' || sentence[iPos - 1] >= 33))
                            {
                                result.NewErrWord = sentence.Substring(iPos - 1, 1) + result.NewErrWord;
                                result.HeadAdd = result.HeadAdd + 1;
                                if (result.NewErrWord.Length < 3)
                                {
                                    if (iPos > 1 && sentence.Substring(iPos - 2, 1) != " "
                                         && (sentence[iPos - 2] == '\n' || sentence[iPos - 2] == '\r' || sentence[iPos - 2] >= 33))
                                    {
                                        result.NewErrWord = sentence.Substring(iPos - 2, 1) + result.NewErrWord;
                                        result.HeadAdd = result.HeadAdd + 1;
                                    }
                                }
                            }
                        }
                        checkResultList.Add(result);
                    }
                    // Moves the offset to the start of the next chunk.
                    tCount = tCount + item.Length;
                }

            }
            catch (Exception)
            {
            }
            // An exception stops processing, and the results collected so far are returned.
            return checkResultList;
        }

        /// <summary>
        /// 获取算法接口返回的检查数据
        /// </summary>
        /// <returns></returns>
        private static List<TagCheckResult> GetCheckResultList(string checkString, int callCode,
            CheckExtendInfo checkExtendInfo, ref bool isExistDog)
        {
            // Reset so that a value left by an earlier chunk cannot carry over.
            isExistDog = true;
            List<TagCheckResult> checkResultListTemp = new List<TagCheckResult>();
            TagCheckResult emptyResult = new TagCheckResult();
            // One unmanaged buffer of the struct's marshaled size is reused for every fetched
            // result and freed in finally.
            int iStructSize = Marshal.SizeOf(emptyResult);//为该结构分配内存大小
            IntPtr structPtr = Marshal.AllocHGlobal(iStructSize);
            int iNums = 0;//检查出的结果数
            try
            {
                Marshal.StructureToPtr(emptyResult, structPtr, true);
                // When IsExistDog is not positive, the native call is skipped and the chunk is
                // treated as having no dongle.
                if (IsExistDog > 0)//判断检查方式
                {
                    // An empty UserLibrary is replaced by a fixed path before the call.
                    // RepeatSentence and Calculate fill the last two arguments.
                    iNums = _DTNewwcttj.CheckSentences(callCode, checkString, checkExtendInfo.ChkEng, checkExtendInfo.UserErr, checkExtendInfo.Weight
                        , checkExtendInfo.TaiWan, checkExtendInfo.FanTi, checkExtendInfo.Leader, checkExtendInfo.ProfType
                        , string.IsNullOrEmpty(checkExtendInfo.UserLibrary) ? "E:\\1.text" : checkExtendInfo.UserLibrary
                        , checkExtendInfo.Needsug, checkExtendInfo.RepeatSentence, checkExtendInfo.Calculate);
                }
                else
                    iNums = -1;

                // The return code means the following: a negative value is a missing dongle, and
                // 1000 is a repeated sentence. Any other positive value is the number of results,
                // and 0 leaves the list empty.
                if (iNums < 0) //加密狗失效
                {
                    isExistDog = false;
                }
                else if (iNums == 1000) //重复句
                {
                    TagCheckResult result = new TagCheckResult();
                    result.level = 1;
                    result.Pos = -1;
                    checkResultListTemp.Add(result);
                }
                else if (iNums > 0) //有结果
                {
                    // Results are fetched by 1-based index. A fetch returning 0 or less is
                    // skipped, so the list can hold fewer than iNums entries.
                    for (int i = 1; i <= iNums; i++)
                    {
                        //获取每一条检查结果
                        int tmp = _DTNewwcttj.FetchCheckResults(i, structPtr);
                        if (tmp > 0)
                        {
                            var cst = (TagCheckResult)Marshal.PtrToStructure(structPtr, typeof(TagCheckResult));
                            checkResultListTemp.Add(cst);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors go only to the console, and the caller gets whatever was collected.
                Console.WriteLine(exp.ToString());
            }
            finally
            {
                Marshal.FreeHGlobal(structPtr);
            }

            return checkResultListTemp;
        }

        /// <summary>
        /// 获取领导人排序返回数据
        /// </summary>
        /// <param name="sourceStr"></param>
        /// <param name="rchr"></param>
        /// <param name="tCount"></param>
        /// <param name="checkResultListTemp"></param>
        private static void GetCheckLeaderResultList(string sourceStr, string rchr, int tCount, ref List<CheckResult> checkResultListTemp)
        {
            byte[] srcBytes = Encoding.UTF8.GetBytes(sourceStr);
            // GBK bytes of the chunk, used to turn the native byte offsets into character offsets.
            byte[] gbkBytes = Encoding.Convert(Encoding.UTF8, Encoding.GetEncoding("GBK"), srcBytes);
            // The native output is a list of records separated by '.', each split on '^'. Field 1
            // is a GBK byte offset into the chunk, and fields 2 and 3 are the wrong text and the
            // suggested text.
            string[] records = rchr.Split('.');
            foreach (var item in records)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                var fields = item.Split('^');
                int start = Convert.ToInt32(fields[1]);
                string errWord = fields[2];
                string corWord = fields[3];

                CheckResult result = new CheckResult();
                if (start > 0)
                {
                    // Decoding the first start bytes and taking the string length converts bytes
                    // to characters. Example: for "中国a", start 4 covers the two 2-byte GBK
                    // characters, so Pos is tCount + 2.
                    byte[] tmpBytes = new byte[start];
                    Array.Copy(gbkBytes, tmpBytes, start);
                    result.Pos = tCount + Encoding.GetEncoding("GBK").GetString(tmpBytes).Length;
                }
                else
                    result.Pos = tCount;
                result.NewPos = result.Pos;
                result.CheckType = 2;
                result.level = 1;
                result.HeadAdd = 0;
                result.EndAdd = 0;
                result.NewErrWord = errWord;
                result.ErrWord = errWord;
                result.CorWord = new List<string> { corWord };
                checkResultListTemp.Add(result);
            }

            // Assigning through ref replaces the caller's list with one sorted by Pos. This
            // re-sorts the findings from earlier chunks as well.
            checkResultListTemp = checkResultListTemp.OrderBy(u => u.Pos).ToList();
        }

        /// <summary>
        /// 正文分割
        /// </summary>
        /// <param name="sentence"></param>
        /// <returns></returns>
        private static string[] GetSentenceArray(string sentence)
        {
            string[] strArray;
            int iCount = 0;
            // The round trip through GBK still yields a .NET string, so the chunk lengths below
            // are counted in characters.
            string sentenceGBK = SysEncoding.UTF8ConvertToGBK(sentence);
            if (sentenceGBK.Length > 384)
            {
                // The chunk count is the length divided by 384, rounded up. Example: 1000
                // characters give 1000/384 = 2 with remainder 232, so three chunks of 384, 384 and
                // 232. Empty text yields one empty chunk.
                iCount = sentenceGBK.Length / 384 + (sentenceGBK.Length % 384 > 0 ? 1 : 0);
            }
            else iCount = 1;
            strArray = new string[iCount];
            for (int i = 0; i < iCount; i++)
                strArray[i] = sentenceGBK.Substring(i * 384, sentenceGBK.Length - 384 * i > 384 ? 384 : sentenceGBK.Length - 384 * i);
            return strArray;
        }

        /// <summary>
        /// 关闭封闭词典重复句检查模块
        /// </summary>
        /// <returns></returns>
        public static int FreeRepeatSentence()
        {
            // Returns 0 when the library is not loaded.
            int flag = 0;
            if (IsDllInit == 1)
                flag = _DTNewwcttj.FreeRepeatSentences();
            return flag;
        }

        /// <summary>
        /// 关闭接口
        /// </summary>
        public static void CloseSDK()
        {
            // Only a loaded library is freed, so a second call, or one after a failed OpenSDK, does
            // nothing. The wrapper is dropped with it, since its delegates point into the freed
            // library.
            if (IsDllInit == 1)
            {
                _DTNewwcttj.FreeDLL();
                _DTNewwcttj = null;
                // Resetting the flag lets a later OpenSDK load the library again.
                IsDllInit = 0;
            }
        }
    }
}
