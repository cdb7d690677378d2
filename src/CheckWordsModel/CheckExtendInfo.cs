/*
 * Holds the integer switches and the user library file for a general check. Per the summary, the
 * values are passed in the order they are declared, so the order of the properties matters.
 */
namespace CheckWordsModel
{
    /// <summary>
    /// 通用检查的扩展参数，按顺序传给检查函数
    /// </summary>
    public class CheckExtendInfo
    {
        /// <summary>
        /// Every switch that is not set stays 0.
        /// </summary>
        public int ChkEng { get; set; }
        public int UserErr { get; set; }
        public int Weight { get; set; }
        public int TaiWan { get; set; }
        public int FanTi { get; set; }
        public int Leader { get; set; }
        public int ProfType { get; set; }
        /// <summary>
        /// 用户词库文件
        /// </summary>
        public string UserLibrary { get; set; }
        /// <summary>
        /// 0 不需要建议词
        /// </summary>
        public int Needsug { get; set; }
        /// <summary>
        /// 非0时检查重复句（bak1）
        /// </summary>
        public int RepeatSentence { get; set; }
        /// <summary>
        /// bak2
        /// </summary>
        public int Calculate { get; set; }
    }
}
