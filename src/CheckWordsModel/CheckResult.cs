using System.Collections.Generic;

namespace CheckWordsModel
{
    /// <summary>
    /// 检查结果
    /// </summary>
    public class CheckResult
    {
        /// <summary>
        /// 检查类型：0 通用检查，2 领导人排序，-1 加密狗失效
        /// </summary>
        public int CheckType { get; set; }
        /// <summary>
        /// 错词在原文中的位置
        /// </summary>
        public int Pos { get; set; }
        public int NewPos { get; set; }
        /// <summary>
        /// 扩展错词时往前补充的字数
        /// </summary>
        public int HeadAdd { get; set; }
        /// <summary>
        /// 扩展错词时往后补充的字数
        /// </summary>
        public int EndAdd { get; set; }
        public int level { get; set; }
        /// <summary>
        /// 错词
        /// </summary>
        public string ErrWord { get; set; }
        /// <summary>
        /// 扩展后的错词
        /// </summary>
        public string NewErrWord { get; set; }
        /// <summary>
        /// 建议词
        /// </summary>
        public List<string> CorWord { get; set; }
    }
}
