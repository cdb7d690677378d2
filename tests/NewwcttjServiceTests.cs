/*
 * Tests the check service through its public calls against the engine library in the test output
 * folder, plus one import that switches the engine's dongle flag. xUnit builds a new instance for
 * each test, so every test starts with OpenSDK. Dispose then turns the dongle off and clears the
 * remembered repeated sentences, so the tests do not depend on run order.
 */
using CheckWordsModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace NewwcttjNet.Tests
{
    /// <summary>
    /// NewwcttjService as a caller uses it, on the engine stand-in that the build puts in the test
    /// output folder. The dongle is off unless a test switches it on.
    /// </summary>
    public class NewwcttjServiceTests : IDisposable
    {
        [DllImport("newwcttj.dll")]
        private static extern void TestSetDongle(int on);

        public NewwcttjServiceTests()
        {
            NewwcttjService.OpenSDK();
        }

        public void Dispose()
        {
            SetDongle(0);
            NewwcttjService.FreeRepeatSentence();
        }

        /// <summary>
        /// Switches the stand-in's dongle and refreshes the service through CALLS4ReadType.
        /// </summary>
        private static void SetDongle(int on)
        {
            TestSetDongle(on);
            NewwcttjService.CALLS4ReadType();
        }

        private static List<CheckResult> Check(string text, int pos = 0, int needsug = 1, int repeatSentence = 0)
        {
            // Every other extension field stays 0, and the third argument is always 1.
            CheckExtendInfo info = new CheckExtendInfo { Needsug = needsug, RepeatSentence = repeatSentence };
            return NewwcttjService.CheckSentence(text, pos, 1, info);
        }

        [Fact]
        public void OpenSDK_LoadsTheEngineFromTheAppFolder_AndCloseSDKFreesIt()
        {
            Assert.True(NewwcttjService.GetWordsCount() > 0);
            SetDongle(1);
            NewwcttjService.CloseSDK();
            // After closing, the count reads 0 and leader sort returns an empty list instead of
            // throwing.
            Assert.Equal(0, NewwcttjService.GetWordsCount());
            Assert.Empty(NewwcttjService.CheckLeaderSort("请部长、主席讲话", 0));
            // This class's own import keeps the stand-in loaded, so a second free would unload it
            // and lose its dongle state.
            NewwcttjService.CloseSDK();
            // Reopening must restore a positive count, and CALLS4ReadType returning 1 shows that
            // the dongle flag set before closing survived.
            NewwcttjService.OpenSDK();
            Assert.True(NewwcttjService.GetWordsCount() > 0);
            Assert.Equal(1, NewwcttjService.CALLS4ReadType());
        }

        [Fact]
        public void EnginePath_ComesFromTheRegistryBaseDir_WhenTheKeyExists()
        {
            // The key is created under the local machine root and deleted in finally together with
            // its parent, so the test needs write access there.
            const string key = @"SOFTWARE\Renrero\GARRINEX-V12";
            PropertyInfo parentPath = typeof(NewwcttjService).GetProperty("ParentPath", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo cache = typeof(NewwcttjService).GetField("_parentPath", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(key))
                {
                    regKey.SetValue("BaseDir", "/opt/newwcttj/");
                }
                // Emptying the private cache makes the assertion depend on ParentPath reading the
                // BaseDir value just written.
                cache.SetValue(null, "");
                Assert.Equal("/opt/newwcttj/", parentPath.GetValue(null));
            }
            finally
            {
                // With false, a key that is already gone raises no error; the child is removed
                // before its parent.
                Registry.LocalMachine.DeleteSubKey(key, false);
                Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Renrero", false);
                cache.SetValue(null, "");
            }
        }

        [Fact]
        public void CALLS4ReadType_AnswersWhetherTheDongleIsThere()
        {
            Assert.Equal(0, NewwcttjService.CALLS4ReadType());
            // The flag is switched here without SetDongle, yet the next read is 1, so each
            // CALLS4ReadType call reads the flag anew.
            TestSetDongle(1);
            Assert.Equal(1, NewwcttjService.CALLS4ReadType());
        }

        [Fact]
        public void GetWordsCount_IsTheWordLibraryVersion()
        {
            Assert.Equal(8, NewwcttjService.GetWordsCount());
        }

        [Fact]
        public void CheckSentence_ReportsEachHitAtItsPlaceInTheWholeText()
        {
            SetDongle(1);
            // The start offset 10 places this text inside a larger document, so the hit at index 2
            // of the text is expected at 12.
            CheckResult result = Assert.Single(Check("我们按装了软件。", 10));
            Assert.Equal(0, result.CheckType);
            Assert.Equal(12, result.Pos);
            Assert.Equal("按装", result.ErrWord);
            Assert.Equal(new[] { "安装" }, result.CorWord);
            Assert.Equal("按装了", result.NewErrWord);
            Assert.Equal(1, result.EndAdd);
        }

        [Fact]
        public void CheckSentence_WithoutTheDongle_ReportsOneResultOfTypeMinusOne()
        {
            SetDongle(0);
            // Without the dongle, a single result of type -1 replaces every hit.
            Assert.Equal(-1, Assert.Single(Check("我们按装了软件。")).CheckType);
        }

        [Fact]
        public void CheckSentence_TakesSuggestionsFromTheSlots_OrElseTheErrorWord()
        {
            SetDongle(1);
            // With suggestions asked for, the two filled slots give two words; with Needsug 0 the
            // list holds just the error word.
            Assert.Equal(new[] { "部署", "布置" }, Assert.Single(Check("布署完成")).CorWord);
            Assert.Equal(new[] { "布署" }, Assert.Single(Check("布署完成", needsug: 0)).CorWord);
        }

        [Fact]
        public void CheckSentence_WidensAShortErrorWordBeforeItWhenNothingFollows_AndNotAcrossSpaces()
        {
            SetDongle(1);
            // Only punctuation follows 按装, so the widening takes 们 from before it: HeadAdd 1,
            // EndAdd 0.
            CheckResult head = Assert.Single(Check("我们按装。"));
            Assert.Equal("们按装", head.NewErrWord);
            Assert.Equal(1, head.HeadAdd);
            Assert.Equal(0, head.EndAdd);
            // Spaces on both sides stop the widening, so NewErrWord equals the error word.
            CheckResult spaced = Assert.Single(Check("我 按装 了"));
            Assert.Equal("按装", spaced.NewErrWord);
            Assert.Equal(0, spaced.HeadAdd + spaced.EndAdd);
        }

        [Fact]
        public void CheckSentence_ChecksLongTextsIn384CharacterChunks()
        {
            SetDongle(1);
            // 2 + 382 = 384 characters fill the first chunk exactly, so the second 按装 sits at 384
            // + 2 = 386 and is still widened within its own chunk.
            List<CheckResult> results = Check("按装" + new string('a', 382) + "我们按装了软件。");
            Assert.Equal(new[] { 0, 386 }, results.Select(r => r.Pos));
            Assert.Equal("按装了", results[1].NewErrWord);
            Assert.Equal(1, results[1].EndAdd);
        }

        [Fact]
        public void FreeRepeatSentence_EndsTheReportOfRepeatedTexts()
        {
            SetDongle(1);
            const string text = "我们按装了软件。";
            Assert.Equal("按装", Assert.Single(Check(text, repeatSentence: 1)).ErrWord);
            // The same text checked again comes back as one result whose error word is the whole
            // text and whose suggestion is the repeat marker.
            CheckResult repeated = Assert.Single(Check(text, repeatSentence: 1));
            Assert.Equal(text, repeated.ErrWord);
            Assert.Equal(new[] { "<重复句子>" }, repeated.CorWord);
            // FreeRepeatSentence returns 1 here, and after it the text is checked as new again.
            Assert.Equal(1, NewwcttjService.FreeRepeatSentence());
            Assert.Equal("按装", Assert.Single(Check(text, repeatSentence: 1)).ErrWord);
        }

        [Fact]
        public void CheckSentence_EmptyText_GivesNoResult()
        {
            SetDongle(1);
            Assert.Empty(Check(""));
        }

        [Fact]
        public void CheckLeaderSort_MapsTheGbkByteOffsetToTheCharacterPosition()
        {
            // In GBK, a and b take one byte each and 请 takes two, so 部 starts at byte 4 but at
            // character 3. With start offset 5 the expected Pos is 8. No dongle is switched on for
            // this check.
            CheckResult result = Assert.Single(NewwcttjService.CheckLeaderSort("ab请部长、主席讲话", 5));
            Assert.Equal(2, result.CheckType);
            Assert.Equal(8, result.Pos);
            Assert.Equal("部长、主席", result.ErrWord);
            Assert.Equal(new[] { "主席、部长" }, result.CorWord);
        }

        [Fact]
        public void CheckLeaderSort_CountsPositionsAcrossChunks_AndFindsNothingWithoutTitles()
        {
            // 5 + 379 = 384 characters make the first chunk, so the second title pair starts the
            // next chunk at 384.
            string text = "处长、局长" + new string('a', 379) + "部长、主席";
            Assert.Equal(new[] { 0, 384 }, NewwcttjService.CheckLeaderSort(text, 0).Select(r => r.Pos));
            Assert.Empty(NewwcttjService.CheckLeaderSort("今天天气很好。", 0));
        }
    }
}
