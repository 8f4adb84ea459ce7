/*
 * Tests drive the add-in's find-and-replace dialog as a user does. Each test writes a source file,
 * starts the host on it, then sets combo boxes, check boxes or the selection and clicks the
 * dialog's buttons. Assertions check the active document's selection, top line and content, and
 * the status label. A setting written with SetSetting only applies if it is written before the
 * Start it should affect.
 */
using System.Drawing;
using System.Windows.Forms;
using VsStandIn;
using Xunit;

namespace VisualTeefy.Tests
{
    /// <summary>
    /// The rules that Find and Replace rest on.
    /// </summary>
    public class RuleTests : TeefyTest
    {
        /// <summary>
        /// Selects the find-what category before any click, so the first Find Next searches only
        /// that category.
        /// </summary>
        private StandInDocument StartWith(string sFindWhat, string sCode)
        {
            StandInDocument doc = Start(Write("a.cpp", sCode));
            Control<ComboBox>("CbFindWhat").SelectedItem = sFindWhat;
            return doc;
        }

        [Fact]
        public void CommentsAreSkippedOnlyWhenSkipCommentsIsOn()
        {
            string sCode = "/* char in a block\n   char */\nx = 1; // char after code\nchar c;\n";
            StandInDocument doc = StartWith("All", sCode);
            Click("BtnFindNext");
            Assert.Equal(4, doc.TopLine);

            // The base constructor deletes the settings key, so skipping was on by default above.
            // Writing 0 before the next Start turns it off.
            SetSetting("SkipComments", 0);
            doc = StartWith("All", sCode);
            Click("BtnFindNext");
            Assert.Equal(1, doc.TopLine);
        }

        [Fact]
        public void WideLiteralsAndIncludePragmaExternLinesAreLeftAlone()
        {
            StandInDocument doc = StartWith("Literals",
                "s = _T(\"a\"); t = TEXT(\"b\"); u = OLESTR(\"c\"); v = L\"d\";\n#include \"e.h\"\n#pragma comment(lib, \"f.lib\")\nextern \"C\" int g;\nw = \"h\";\n");

            Click("BtnFindNext");

            Assert.Equal("\"h\"", doc.Text);
        }

        [Fact]
        public void EscapedQuotesStayInsideTheirLiteral()
        {
            // The first literal holds an escaped quote. The second ends in an escaped backslash,
            // so its closing quote is real and "y" is a separate literal.
            StandInDocument doc = StartWith("Literals", "s = \"a\\\"b\";\nt = \"x\\\\\"; u = \"y\";\n");

            Click("BtnFindNext");
            // Wraps the first literal in _T(...), as the final StartsWith checks.
            Click("BtnReplace");
            Click("BtnFindNext");
            Assert.Equal("\"x\\\\\"", doc.Text);
            Click("BtnFindNext");
            Assert.Equal("\"y\"", doc.Text);
            Assert.StartsWith("s = _T(\"a\\\"b\");\n", doc.Content);
        }

        [Fact]
        public void ThisFileLinesAndRemoveMethodCallsAreSkipped()
        {
            // Only the bare remove(x) call is a match: the THIS_FILE line and the member, pointer
            // and qualified calls are skipped.
            StandInDocument doc = StartWith("All", "static char THIS_FILE[] = __FILE__;\nlist.remove(1);\np->remove(2);\nBase::remove(3);\nremove(x);\n");

            Click("BtnFindNext");
            Click("BtnReplace");

            Assert.EndsWith("\n_tremove(x);\n", doc.Content);
            Assert.StartsWith("static char THIS_FILE[] = __FILE__;\n", doc.Content);
        }

        [Fact]
        public void ManualFixShowsItsHintAndReplaceLeavesIt()
        {
            StandInDocument doc = StartWith("Functions", "p = malloc(10);\nstrcpy(a, b);\n");

            Click("BtnFindNext");
            Assert.Equal("malloc", doc.Text);
            Assert.Equal("Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", Status);
            Assert.Equal(Color.Red, Control<Label>("LabelStatus").ForeColor);
            Click("BtnReplace");
            Click("BtnFindNext");
            // Moving the selection's start one character past the match means Replace has nothing
            // to act on, so the content stays unchanged.
            doc.Select(doc.Top + 1, doc.Bottom);
            Click("BtnReplace");

            Assert.Equal("p = malloc(10);\nstrcpy(a, b);\n", doc.Content);
        }

        [Fact]
        public void HeidiFilesAndPublicHeadersHaveTheirOwnTables()
        {
            // Each case is a path, its input and the expected output. The path's folders choose
            // the replacement table.
            string[][] aCases = {
                new string[] { "develop\\global\\src\\heidi\\a.cpp", "char c;\nf(\"x\");\n", "HT_TCHAR c;\nf(HT_T(\"x\"));\n" },
                new string[] { "global\\inc\\arxsdk\\a.h", "LPCSTR p;\nf(\"x\");\n", "const ACHAR* p;\nf(ACRX_T(\"x\"));\n" } };
            foreach (string[] aCase in aCases)
            {
                StandInDocument doc = Start(Write(aCase[0], aCase[1]));
                for (int i = 0; i < 2; i++)
                {
                    Click("BtnFindNext");
                    Click("BtnReplace");
                }
                Assert.Equal(aCase[2], doc.Content);
            }
        }

        [Fact]
        public void ReplaceCharWithPicksTheTable()
        {
            StandInDocument doc = Start(Write("a.cpp", "char a;\nchar b;\nchar c;\n"));

            for (int i = 0; i < 3; i++)
            {
                // Indexes 0, 1 and 2 give TCHAR, ACHAR and char_CHANGE_ME, one per line in turn.
                Control<ComboBox>("CbReplaceCharWith").SelectedIndex = i;
                Click("BtnFindNext");
                Click("BtnReplace");
            }

            Assert.Equal("TCHAR a;\nACHAR b;\nchar_CHANGE_ME c;\n", doc.Content);
        }

        [Fact]
        public void SearchUpWalksBackAndWrapsToTheEnd()
        {
            StandInDocument doc = Start(Write("a.cpp", "char a;\nint x;\nchar b;\n"));
            Control<CheckBox>("BtnSearchUp").Checked = true;
            doc.Select(12, 12);

            Click("BtnFindNext");
            Assert.Equal(1, doc.TopLine);
            Click("BtnFindNext");
            Assert.Equal(3, doc.TopLine);
            Assert.Equal("char", doc.Text);
        }

        [Fact]
        public void WrappingRoundToSkippedMatchesIsNoMatch()
        {
            StandInDocument doc = Start(Write("a.cpp", "// char one\nint x;\n// char two\n"));
            // Offsets 12–15 select "int". Both matches are in comments, so the wrapped search
            // finds nothing and the selection stays.
            doc.Select(12, 15);

            Click("BtnFindNext");

            Assert.Equal("No match found", Status);
            Assert.Equal("int", doc.Text);
        }

        [Fact]
        public void ReplaceAllAsksNothingWhenConfirmReplaceAllIsOff()
        {
            SetSetting("ConfirmReplaceAll", 0);
            StandInDocument doc = Start(Write("a.cpp", "char a;\nLPSTR b;\n"));

            Click("BtnReplaceAll");

            Assert.Equal("TCHAR a;\nLPTSTR b;\n", doc.Content);
            // An empty list means no modal form opened.
            Assert.Empty(mAnswered);
        }
    }
}
