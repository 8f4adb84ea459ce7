// Stands in for the host, Visual Studio: the shared Find object, searching the documents, the
// solution's files and folders for real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EnvDTE;

namespace VsStandIn
{
    public class StandInFind
    {
        private StandInDte mDte;

        public StandInFind(StandInDte dte)
        {
            mDte = dte;
            FindWhat = "";
            FilesOfType = "";
            SearchPath = "";
            ReplaceWith = "";
            SearchSubfolders = true;
        }

        public bool Backwards { get; set; }
        public bool MatchCase { get; set; }
        public bool MatchWholeWord { get; set; }
        public bool MatchInHiddenText { get; set; }
        public vsFindTarget Target { get; set; }
        public vsFindPatternSyntax PatternSyntax { get; set; }
        public string FindWhat { get; set; }
        public vsFindAction Action { get; set; }
        public string FilesOfType { get; set; }
        public bool KeepModifiedDocumentsOpen { get; set; }
        public string ReplaceWith { get; set; }
        public vsFindResultsLocation ResultsLocation { get; set; }
        public string SearchPath { get; set; }
        public bool SearchSubfolders { get; set; }

        /// <summary>
        /// FindWhat as a .NET expression: in the editor's syntax \: is a colon and :q a quoted
        /// string; a whole word may not start or end inside a word.
        /// </summary>
        public Regex Expression()
        {
            string sPattern = Regex.Escape(FindWhat);
            if (PatternSyntax == vsFindPatternSyntax.vsFindPatternSyntaxRegExpr)
            {
                // Only \: and :q are translated in this stub; other tokens of Visual Studio's own
                // pattern syntax, such as :b or :i, reach .NET unchanged and keep their .NET
                // meaning.
                sPattern = Regex.Replace(FindWhat, "\\\\.|:q", m => m.Value == "\\:" ? ":"
                    : m.Value == ":q" ? "(?:\"[^\"\\r\\n]*\"|'[^'\\r\\n]*')" : m.Value);
            }
            if (MatchWholeWord)
                sPattern = "(?!(?<=\\w)\\w)(?:" + sPattern + ")(?!(?<=\\w)\\w)";
            return new Regex(sPattern, MatchCase ? RegexOptions.Multiline : RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        public vsFindResult Execute()
        {
            Regex expression = Expression();
            StandInDocument doc = mDte.ActiveDocument;
            if (Action == vsFindAction.vsFindActionFind)
            {
                if (doc == null)
                    return vsFindResult.vsFindResultNotFound;
                // the next match after the selection, or the last one before it, wrapping round
                List<Match> matches = expression.Matches(doc.Content).Cast<Match>().ToList();
                Match found = Backwards ? matches.LastOrDefault(m => m.Index < doc.Top) ?? matches.LastOrDefault()
                                        : expression.Match(doc.Content, doc.Bottom);
                if (!Backwards && !found.Success)
                    found = expression.Match(doc.Content);
                if (found == null || !found.Success)
                    return vsFindResult.vsFindResultNotFound;
                doc.Select(found.Index, found.Index + found.Length);
                return vsFindResult.vsFindResultFound;
            }

            // Every action besides Find lands here, and it only counts, lists or bookmarks
            // matches; Replace All in Visual Studio would also write ReplaceWith into the files,
            // which this stub never does.
            int nFound = 0;
            foreach (string sPath in TargetFiles())
            {
                StandInDocument open = mDte.OpenDocuments.Find(d => d.FullName == sPath);
                string sText = (open != null) ? open.Content : File.ReadAllText(sPath);
                int nFrom = 0, nTo = sText.Length;
                if (Target == vsFindTarget.vsFindTargetCurrentDocumentSelection)
                {
                    nFrom = doc.Top;
                    nTo = doc.Bottom;
                }
                StandInDocument lines = open ?? new StandInDocument(mDte, sPath, sText);
                for (Match m = expression.Match(sText, nFrom); m.Success && m.Index + m.Length <= nTo; m = m.NextMatch())
                {
                    int nLine = lines.LineOf(m.Index);
                    nFound++;
                    if (Action == vsFindAction.vsFindActionBookmarkAll)
                    {
                        if (lines.Bookmarks.Contains(nLine))
                            continue;
                        lines.Bookmarks.Add(nLine);
                        Console.WriteLine("Bookmark: {0}({1})", sPath, nLine);
                    }
                    else
                    {
                        string sLine = sText.Substring(lines.LineStart(nLine), lines.LineEnd(nLine) - lines.LineStart(nLine));
                        // Results go to the console here, where Visual Studio fills a Find Results
                        // window.
                        Console.WriteLine("{0}({1}): {2}", sPath, nLine, sLine);
                    }
                }
            }
            if (Action == vsFindAction.vsFindActionFindAll && ResultsLocation != vsFindResultsLocation.vsFindResultsNone)
                Console.WriteLine("Total found: {0}", nFound);
            return (nFound > 0) ? vsFindResult.vsFindResultFound : vsFindResult.vsFindResultNotFound;
        }

        /// <summary>
        /// The full paths that the Target names.
        /// </summary>
        private IEnumerable<string> TargetFiles()
        {
            List<string> files = new List<string>();
            if (Target == vsFindTarget.vsFindTargetCurrentDocument || Target == vsFindTarget.vsFindTargetCurrentDocumentSelection)
            {
                if (mDte.ActiveDocument != null)
                    files.Add(mDte.ActiveDocument.FullName);
            }
            else if (Target == vsFindTarget.vsFindTargetCurrentProject)
            {
                // The first project of the solution stands in for the current one in this stub,
                // whereas Visual Studio searches the project of the active item.
                if (mDte.TheSolution.Count > 0)
                    files.AddRange(mDte.TheSolution.ProjectList[0].Files());
            }
            else if (Target == vsFindTarget.vsFindTargetFiles)
            {
                SearchOption nOption = SearchSubfolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
                foreach (string sDir in SearchPath.Split(';').Where(s => Directory.Exists(s.Trim())))
                {
                    foreach (string sType in FilesOfType.Split(';'))
                        files.AddRange(Directory.GetFiles(sDir.Trim(), sType.Trim(), nOption).Select(Path.GetFullPath));
                }
            }
            else
            {
                if (Target == vsFindTarget.vsFindTargetSolution)
                    files.AddRange(mDte.TheSolution.ProjectList.SelectMany(p => p.Files()));
                files.AddRange(mDte.OpenDocuments.Select(d => d.FullName));
            }
            return files.Distinct();
        }
    }
}
