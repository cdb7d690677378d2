/*
 * Runs the service checks and the native punctuation checks once over one text and prints each
 * result. The service is opened before any call and closed last. The native library is loaded on
 * its own and freed before the repeated-sentence memory is released.
 */
using CheckWordsModel;
using System;
using System.Collections.Generic;

namespace NewwcttjNet.Example
{
    /// <summary>
    /// 示例：检查一段文字（命令行参数，或标准输入）
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Arguments are joined by spaces; with none, this waits for standard input to end.
            string text = args.Length > 0 ? string.Join(" ", args) : Console.In.ReadToEnd();
            NewwcttjService.OpenSDK();
            Console.WriteLine("CALLS4ReadType: " + NewwcttjService.CALLS4ReadType());
            Console.WriteLine("GetWordsCount: " + NewwcttjService.GetWordsCount());
            Print("CheckSentence", NewwcttjService.CheckSentence(text, 0, 1, new CheckExtendInfo { Needsug = 1 }));
            Print("CheckLeaderSort", NewwcttjService.CheckLeaderSort(text, 0));
            // GetAppPath ends with a separator, so the file name can be appended directly.
            CheckWordsNative native = new CheckWordsNative(CheckWordsToolLib.SystemHelper.GetAppPath() + "newwcttj.dll");
            Console.WriteLine("IsMatchDots: " + native.IsMatchDots(text));
            Console.WriteLine("IsLegalMatchDots: " + native.IsLegalMatchDots(text));
            native.FreeDLL();
            Console.WriteLine("FreeRepeatSentence: " + NewwcttjService.FreeRepeatSentence());
            NewwcttjService.CloseSDK();
        }

        /// <summary>
        /// 输出检查结果
        /// </summary>
        private static void Print(string name, List<CheckResult> results)
        {
            Console.WriteLine(name + ": " + results.Count);
            foreach (CheckResult r in results)
            {
                // A null suggestion list prints as empty text instead of throwing.
                Console.WriteLine("  CheckType {0}, Pos {1}, ErrWord {2}, NewErrWord {3}, HeadAdd {4}, EndAdd {5}, CorWord {6}",
                    r.CheckType, r.Pos, r.ErrWord, r.NewErrWord, r.HeadAdd, r.EndAdd,
                    r.CorWord == null ? "" : string.Join("|", r.CorWord));
            }
        }
    }
}
