/*
 * Tests the native punctuation checks and the GBK conversion helpers. The native wrapper is built
 * from the library in the test output folder and freed in finally, so a failing assertion still
 * releases it.
 */
using System;
using System.IO;
using Xunit;

namespace NewwcttjNet.Tests
{
    /// <summary>
    /// The punctuation checks through CheckWordsNative, and the GBK round trips of SysEncoding.
    /// </summary>
    public class CheckWordsNativeTests
    {
        [Fact]
        public void IsMatchDots_AndIsLegalMatchDots_CheckThePunctuation()
        {
            CheckWordsNative native = new CheckWordsNative(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "newwcttj.dll"));
            try
            {
                // 1 means the brackets nest properly; the crossed pair on the next line gives 0.
                Assert.Equal(1, native.IsMatchDots("（见《规定》）"));
                Assert.Equal(0, native.IsMatchDots("（见《规定）》"));
                Assert.Equal(1, native.IsLegalMatchDots("好，很好。"));
                Assert.Equal(0, native.IsLegalMatchDots("好，。"));
            }
            finally
            {
                native.FreeDLL();
            }
        }

        [Fact]
        public void SysEncoding_RoundTripsTextThroughGbk()
        {
            Assert.Equal("领导abc", SysEncoding.UTF8ConvertToGBK("领导abc"));
            // Trailing NUL characters survive the conversion from a char array.
            Assert.Equal("领导\0\0", SysEncoding.GBKConvertToUTF8("领导\0\0".ToCharArray()));
        }
    }
}
