using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using VsStandIn;
using Xunit;

namespace VisualTeefy.Tests
{
    /// <summary>
    /// One test for each job of the dialog, started where the user starts it.
    /// </summary>
    public class JobTests : TeefyTest
    {
        private const string msCode = "#include \"x.h\"\n// char in a comment\nchar szName[20];\nLPSTR pName;\nvoid f()\n{\n    strcpy(szName, \"hello\");\n    p = malloc(10);\n}\n";

        [Fact]
        public void OpenDialogRestoresItsSettings()
        {
            // Settings are stored before Start so the dialog reads them as it opens: FindWhat 3
            // must come back as the Literals entry, and Backwards 1 as Search up checked.
            SetSetting("FindWhat", 3);
            SetSetting("Backwards", 1);
            Start(Write("a.cpp", msCode));

            Assert.True(Dialog.Visible);
            Assert.Equal("VisualTeefy", mHost.ToolsMenu.MenuItems[0].Text);
            Assert.Equal("Literals", Control<ComboBox>("CbFindWhat").Text);
            Assert.True(Control<CheckBox>("BtnSearchUp").Checked);
        }

        [Fact]
        public void FindNextSelectsTheNextMatchPastIncludesAndComments()
        {
            StandInDocument doc = Start(Write("a.cpp", msCode));

            Click("BtnFindNext");
            Assert.Equal("char", doc.Text);
            Assert.Equal(3, doc.TopLine);
            Click("BtnFindNext");
            Assert.Equal("LPSTR", doc.Text);

            Control<ComboBox>("CbFindWhat").SelectedItem = "Literals";
            // The caret goes back to the top so that the Literals search starts again. The "x.h"
            // in the include is still passed over, so the first literal found is "hello" with its
            // quotes.
            doc.Select(0, 0);
            Click("BtnFindNext");
            Assert.Equal("\"hello\"", doc.Text);
        }

        [Fact]
        public void ReplaceWritesTheTableFormAndWrapsLiterals()
        {
            StandInDocument doc = Start(Write("a.cpp", "char c;\nf(/* name */ \"b\");\n"));

            Click("BtnFindNext");
            Click("BtnReplace");
            Click("BtnFindNext");
            Click("BtnReplace");

            Assert.Equal("TCHAR c;\nf(_T(/* name */ \"b\"));\n", doc.Content);
            // The replacements change only the open document, which stays unsaved.
            Assert.False(doc.Saved);
        }

        [Fact]
        public void ReplaceAndFindSelectsTheNextMatch()
        {
            StandInDocument doc = Start(Write("a.cpp", msCode));

            Click("BtnFindNext");
            Click("BtnReplaceAndFind");

            Assert.StartsWith("#include \"x.h\"\n// char in a comment\nTCHAR szName[20];\nLPSTR", doc.Content);
            Assert.Equal("LPSTR", doc.Text);
        }

        [Fact]
        public void ReplaceAllAsksThenReplacesEveryMatchInOneUndoStep()
        {
            string sPath = Write("a.cpp", msCode);
            StandInDocument doc = Start(sPath);

            // Cancel on the confirmation must leave the text exactly as written.
            Answer("Cancel");
            Click("BtnReplaceAll");
            Assert.Equal(msCode, doc.Content);

            Answer("OK");
            Click("BtnReplaceAll");
            Assert.Equal("#include \"x.h\"\n// char in a comment\nTCHAR szName[20];\nLPTSTR pName;\nvoid f()\n{\n    _tcscpy(szName, _T(\"hello\"));\n    p = malloc(10);\n}\n", doc.Content);
            // All four replacements must count as one undo step.
            Assert.Equal(1, mHost.Dte.UndoSteps);
            Assert.Contains("Task: " + sPath + "(8): Manual fix is required. Multiply by sizeof(TCHAR) if it is char buffer.", mHost.Dte.TaskList.Tasks);
            // Two prompts were answered: the Cancel and the OK confirmations.
            Assert.Equal(2, mAnswered.Count);
        }

        [Fact]
        public void FindAllListsEveryMatchWhereverLookInPoints()
        {
            string sA = Write("a.cpp", "char a;\n");
            string sB = Write("b.cpp", "int b;\nLPSTR b2;\n");
            string sC = Write("c.cpp", "LPCSTR c;\n");
            Write("p.vcproj", "<VisualStudioProject><Files><File RelativePath=\".\\c.cpp\"/></Files></VisualStudioProject>");
            // The last file given to Start becomes active, so doc is b.cpp.
            StandInDocument doc = Start(sA, sB);

            LookIn("Current Project");
            Click("BtnFindAll");
            Assert.Equal("No current project.", Status);
            LookIn("Current Selection");
            Click("BtnFindAll");
            Assert.Equal("No current selection. Please select text first.", Status);
            doc.Select(7, 12);
            Click("BtnFindAll");
            // mOutput keeps growing from here on, so the later checks use EndsWith.
            Assert.Equal(sB + "(2): LPSTR b2;\nTotal found: 1\n", mOutput.ToString());

            mHost.Dte.TheSolution.AddFromFile(Path.Combine(msDir, "p.vcproj"), false);
            LookIn("Current Project");
            Click("BtnFindAll");
            // c.cpp is not open; it is searched only because p.vcproj lists it by its relative
            // path.
            Assert.EndsWith(sC + "(1): LPCSTR c;\nTotal found: 1\n", mOutput.ToString());
            LookIn("All Searchable Items");
            Click("BtnFindAll");
            // The project's files come first and the open documents after them, for three matches
            // in all.
            Assert.EndsWith(sC + "(1): LPCSTR c;\n" + sA + "(1): char a;\n" + sB + "(2): LPSTR b2;\nTotal found: 3\n", mOutput.ToString());

            // Every document is closed without saving, so the last two scopes have nothing to
            // search.
            mHost.Dte.OpenDocuments.ToList().ForEach(d => d.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo));
            LookIn("All Open Documents");
            Click("BtnFindAll");
            Assert.Equal("No documents to search.", Status);
            LookIn("Current Document");
            Click("BtnFindAll");
            Assert.Equal("No active document", Status);
        }

        [Fact]
        public void BookmarkAllMarksEveryMatchingLine()
        {
            string sPath = Write("a.cpp", msCode);
            StandInDocument doc = Start(sPath);

            Click("BtnBookmarkAll");

            Assert.Equal(new int[] { 1, 2, 3, 4, 7, 8 }, doc.Bookmarks.ToArray());
            Assert.Contains("Bookmark: " + sPath + "(7)", mOutput.ToString());
        }

        [Fact]
        public void ChosenFoldersAreLookedInWithTheFilesOfType()
        {
            string sSrc = Path.Combine(msDir, "src");
            string sLib = Path.Combine(sSrc, "lib");
            string sCpp = Write("src/lib/a.cpp", "char a;\n");
            Write("src/lib/a.txt", "char t;\n");
            Start(Write("b.cpp", ""));
            ComboBox cbLookIn = Control<ComboBox>("CbLookIn");

            AnswerFolders(sLib);
            Click("BtnBrowseDir");
            Assert.Equal(sLib, cbLookIn.Text);
            AnswerFolders(sSrc);
            Click("BtnBrowseDir");
            Assert.Equal(sSrc, cbLookIn.Text);
            // Seven items: the five fixed scopes used in these tests, plus the two chosen folders.
            Assert.Equal(7, cbLookIn.Items.Count);

            Click("BtnFindAll");
            // a.cpp lies one folder below src and is found, while a.txt is left out by the
            // files-of-type filter.
            Assert.Equal(sCpp + "(1): char a;\nTotal found: 1\n", mOutput.ToString());
        }

        [Fact]
        public void ReplaceInFilesConvertsTheFilesOfTypeUnderTheFolders()
        {
            string sA = Write("d/a.cpp", "char a;\n");
            string sB = Write("d/sub/b.h", "int b;\n");
            string sT = Write("d/t.txt", "char t;\n");
            string sR = Write("d/r.cpp", "char r;\n");
            // A read-only file must not be written on disk. Its conversion is expected in an
            // opened document instead.
            File.SetAttributes(sR, FileAttributes.ReadOnly);
            Start();

            AnswerFolders(Path.Combine(msDir, "d"));
            Click("BtnReplaceInFiles");

            Assert.Equal("TCHAR a;\n", File.ReadAllText(sA));
            // b.h holds no match, so it is unchanged.
            Assert.Equal("int b;\n", File.ReadAllText(sB));
            Assert.Equal("char t;\n", File.ReadAllText(sT));
            Assert.Equal("char r;\n", File.ReadAllText(sR));
            Assert.Equal(new string[] { sR }, mHost.Dte.OpenDocuments.Select(d => d.FullName).ToArray());
            // r.cpp is the only document opened, and its conversion stays in the editor.
            Assert.Equal("TCHAR r;\n", mHost.Dte.ActiveDocument.Content);
        }

        [Fact]
        public void CommentGoesAboveTheCaretLineAtItsIndent()
        {
            StandInDocument doc = Start(Write("a.cpp", "void f()\n{\n\tstrcpy(a, b);\n}\n"));
            // Index 1 of CbComments is the entry that adds a UNICODE comment above the line.
            Control<ComboBox>("CbComments").SelectedIndex = 1;

            doc.Select(12, 12);
            Click("BtnComment");

            // The comment goes above the caret line, and its indent is written as four spaces even
            // though the line itself starts with a tab.
            Assert.Equal("void f()\n{\n    // UNICODE: Manual fix is required. Ensure that Ansi string is passed.\n\tstrcpy(a, b);\n}\n", doc.Content);
        }

        [Fact]
        public void SaveAndCloseWritesAndClosesTheDocument()
        {
            string sPath = Write("a.cpp", "char c;\n");
            Start(sPath);

            Click("BtnFindNext");
            Click("BtnReplace");
            // The replaced text must reach the file, and afterwards no document is active.
            Click("BtnSaveAndClose");

            Assert.Equal("TCHAR c;\n", File.ReadAllText(sPath));
            Assert.Null(mHost.Dte.ActiveDocument);
        }

        [Fact]
        public void OnlyCurrentDocumentEnablesTheSingleStepButtons()
        {
            Start(Write("a.cpp", msCode));
            string[] aButtons = { "BtnFindNext", "BtnReplace", "BtnReplaceAndFind", "BtnBookmarkAll", "BtnSearchUp", "BtnReplaceAll" };

            LookIn("All Open Documents");
            // With All Open Documents chosen, each single-document button is disabled, but Find
            // All stays enabled.
            Assert.All(aButtons, s => Assert.False(Dialog.Controls[s].Enabled));
            Assert.True(Control<Button>("BtnFindAll").Enabled);
            LookIn("Current Document");
            Assert.All(aButtons, s => Assert.True(Dialog.Controls[s].Enabled));
        }

        [Fact]
        public void OptionsApplyOnOkAndNotOnCancel()
        {
            StandInDocument doc = Start(Write("a.cpp", msCode));
            MenuItem options = Dialog.Menu.MenuItems[1].MenuItems[2];
            // Keep on top is expected to be on before any options are changed.
            Assert.True(Dialog.TopMost);

            // The excluded keyword set under Cancel must have no effect, so char is still found.
            Answer("Cancel", f => f.Controls["TxtExcludeKeywords"].Text = "char");
            options.PerformClick();
            Click("BtnFindNext");
            Assert.Equal("char", doc.Text);

            Answer("OK", f =>
            {
                ((CheckBox)f.Controls["ChkKeepOnTop"]).Checked = false;
                ((CheckBox)f.Controls["ChkSkipComments"]).Checked = false;
                f.Controls["TxtExcludeKeywords"].Text = "LPSTR, strcpy";
            });
            options.PerformClick();
            Assert.False(Dialog.TopMost);
            doc.Select(0, 0);
            Click("BtnFindNext");
            Assert.Equal(2, doc.TopLine);
            Click("BtnFindNext");
            Click("BtnFindNext");
            Click("BtnFindNext");
            Assert.Equal("malloc", doc.Text);
        }

        [Fact]
        public void AboutShowsTheAboutBox()
        {
            Start();

            Answer("OK");
            Dialog.Menu.MenuItems[2].MenuItems[0].PerformClick();

            // Opening the About box is recorded as one answered form named AboutBox.
            Assert.Equal(new string[] { "AboutBox" }, mAnswered);
        }

        [Fact]
        public void ExitAndCloseHideTheDialogAndSaveItsSettings()
        {
            Start();
            Form dialog = Dialog;
            Control<ComboBox>("CbFindWhat").SelectedIndex = 2;

            dialog.Menu.MenuItems[0].MenuItems[0].PerformClick();
            Assert.False(dialog.Visible);
            // Exit only hides the dialog, and it must have saved FindWhat under msKey by then.
            Assert.Equal(2, Registry.CurrentUser.OpenSubKey(msKey).GetValue("FindWhat"));

            mHost.ToolsMenu.MenuItems[0].PerformClick();
            // The Tools menu shows the same dialog instance again instead of making a new one.
            Assert.Same(dialog, Dialog);
            Assert.True(dialog.Visible);
            Control<CheckBox>("BtnSearchUp").Checked = true;
            dialog.Close();
            // Closing the window also hides it rather than disposing of it, and saves Backwards.
            Assert.False(dialog.IsDisposed || dialog.Visible);
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(msKey).GetValue("Backwards"));
        }

        /// <summary>
        /// One Debug|Win32 configuration in multibyte form: CharacterSet 2, RuntimeLibrary 3, _MBCS
        /// and _CRT_SECURE_NO_DEPRECATE among the defines, and a linker tool with three libraries.
        /// </summary>
        private const string msVcproj =
            "<VisualStudioProject><Platforms><Platform Name=\"Win32\"/></Platforms><Configurations>" +
            "<Configuration Name=\"Debug|Win32\" CharacterSet=\"2\">" +
            "<Tool Name=\"VCCLCompilerTool\" RuntimeLibrary=\"3\" PreprocessorDefinitions=\"WIN32;_DEBUG;_MBCS;_CRT_SECURE_NO_DEPRECATE\"/>" +
            "<Tool Name=\"VCLinkerTool\" AdditionalDependencies=\"rxapi.lib acad17.lib acedapi.lib\" OutputFile=\"x.arx\"/>" +
            "</Configuration></Configurations></VisualStudioProject>";

        [Fact]
        public void ConvertProjectSetsEveryVcConfigurationToUnicode()
        {
            string sProject = Write("p.vcproj", msVcproj);
            Start(sProject);
            // A C# project is added as well, so that the conversion meets a project it must skip.
            mHost.Dte.TheSolution.AddFromFile(Write("q.csproj", "<Project/>"), false);
            MenuItem convert = Dialog.Menu.MenuItems[1].MenuItems[0];

            // The answers go to the prompts in the order they appear. The second answer decides
            // whether _CRT_SECURE_NO_DEPRECATE stays: No leaves it out here.
            Answer("Yes");
            Answer("No");
            Answer("OK");
            convert.PerformClick();

            XElement config = XDocument.Load(sProject).Descendants("Configuration").Single();
            XElement[] tools = config.Elements("Tool").ToArray();
            // CharacterSet goes from 2 to 1 and RuntimeLibrary from 3 to 2. _MBCS is replaced by
            // UNICODE, _UNICODE and AD_UNICODE.
            Assert.Equal("1", (string)config.Attribute("CharacterSet"));
            Assert.Equal("true", (string)tools[0].Attribute("RuntimeTypeInfo"));
            Assert.Equal("true", (string)tools[0].Attribute("TreatWChar_tAsBuiltInType"));
            Assert.Equal("2", (string)tools[0].Attribute("RuntimeLibrary"));
            Assert.Equal("WIN32;_DEBUG;UNICODE;_UNICODE;AD_UNICODE", (string)tools[0].Attribute("PreprocessorDefinitions"));
            // The expected library string is exact, including its double space and trailing space.
            Assert.Equal("rxapi.lib accore.lib ac1st19.lib  acad19.lib ", (string)tools[1].Attribute("AdditionalDependencies"));
            // The third prompt reports the C# project as skipped, and an InfoForm is left open.
            Assert.Equal("Project " + Path.Combine(msDir, "q.csproj") + " is not a VC++ project, skipping...", mAnswered[2]);
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is InfoForm);

            Answer("Yes");
            Answer("Yes");
            Answer("OK");
            convert.PerformClick();
            // On the second run, Yes puts _CRT_SECURE_NO_DEPRECATE back, at the end of the already
            // converted defines.
            Assert.Equal("WIN32;_DEBUG;UNICODE;_UNICODE;AD_UNICODE;_CRT_SECURE_NO_DEPRECATE",
                (string)XDocument.Load(sProject).Descendants("Tool").First().Attribute("PreprocessorDefinitions"));
        }

        [Fact]
        public void TimeStampFilesTouchesOnlyTheFilesWithAMatch()
        {
            DateTime old = new DateTime(2000, 1, 1);
            string sA = Write("d/a.cpp", "char a;\n");
            string sB = Write("d/b.cpp", "int b;\n");
            File.SetLastWriteTime(sA, old);
            File.SetLastWriteTime(sB, old);
            // Advanced 1 is stored so that the dialog has the context menu that these last tests
            // use.
            SetSetting("Advanced", 1);
            Start();

            AnswerFolders(Path.Combine(msDir, "d"));
            Dialog.ContextMenu.MenuItems[0].PerformClick();

            // a.cpp holds a match, so its write time moves past the old date while its text stays
            // the same.
            Assert.True(File.GetLastWriteTime(sA) > old);
            Assert.Equal("char a;\n", File.ReadAllText(sA));
            Assert.Equal(old, File.GetLastWriteTime(sB));
            // b.cpp has no match and keeps its old time, and no document is opened on the way.
            Assert.Empty(mHost.Dte.OpenDocuments);
        }

        [Fact]
        public void CloseDocumentsWithNoMatchKeepsTheOthers()
        {
            string sA = Write("a.cpp", "int a;\n");
            string sB = Write("b.cpp", "int b;\n");
            string sC = Write("c.cpp", "char c;\n");
            string sD = Write("d.cpp", "int d;\n");
            SetSetting("Advanced", 1);
            Start(sA, sB, sC, sD);

            Dialog.ContextMenu.MenuItems[1].PerformClick();

            // Only c.cpp contains a match, so it is the only document left open.
            Assert.Equal(new string[] { sC }, mHost.Dte.OpenDocuments.Select(d => d.FullName).ToArray());
        }

        [Fact]
        public void AddProjectsAddsEveryVcprojUnderTheFolders()
        {
            Write("d/p.vcproj", "<VisualStudioProject/>");
            Write("d/sub/q.vcproj", "<VisualStudioProject/>");
            Write("d/r.csproj", "<Project/>");
            SetSetting("Advanced", 1);
            Start();

            AnswerFolders(Path.Combine(msDir, "d"));
            Answer("OK");
            Dialog.ContextMenu.MenuItems[3].PerformClick();

            // Both .vcproj files are added, the one in the subfolder first, and r.csproj is left
            // out.
            Assert.Equal(new string[] { "q.vcproj", "p.vcproj" }, mHost.Dte.TheSolution.ProjectList.Select(p => Path.GetFileName(p.FullName)).ToArray());
            Assert.Equal("2 project(s) added to the solution.", mAnswered[1]);
        }
    }
}
