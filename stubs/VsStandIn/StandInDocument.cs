// Stands in for the host, Visual Studio: an open text document with its window and its selection,
// and the text points the add-in reads and moves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using EnvDTE;

namespace VsStandIn
{
    /// <summary>
    /// Document, its Window and its TextSelection in one object. Offsets count characters from
    /// the start of the text; lines and columns are 1-based.
    /// </summary>
    public class StandInDocument
    {
        public List<int> Bookmarks = new List<int>();
        public string Content;
        public int Anchor;
        public int Active;

        private StandInDte mDte;

        public StandInDocument(StandInDte dte, string sFullName, string sContent)
        {
            mDte = dte;
            FullName = sFullName;
            Content = sContent;
            Saved = true;
        }

        // Document

        public string FullName { get; private set; }
        /// <summary>
        /// Fixed at 4 in this stub, so every display column assumes 4-wide tabs; Visual Studio's
        /// editor uses the tab size set in its options.
        /// </summary>
        public int TabSize { get { return 4; } }
        public bool Saved { get; set; }

        public void Activate()
        {
            mDte.SetActive(this);
        }

        public void Close(vsSaveChanges nSave)
        {
            if (nSave == vsSaveChanges.vsSaveChangesPrompt && !Saved)
            {
                DialogResult nAnswer = MessageBox.Show("Save changes to " + FullName + "?", "VsStandIn", MessageBoxButtons.YesNoCancel);
                if (nAnswer == DialogResult.Cancel)
                    return;
                nSave = (nAnswer == DialogResult.Yes) ? vsSaveChanges.vsSaveChangesYes : vsSaveChanges.vsSaveChangesNo;
            }
            if (nSave == vsSaveChanges.vsSaveChangesYes)
                File.WriteAllText(FullName, Content);
            mDte.Remove(this);
        }

        // Window

        public object Selection { get { return StandInProxy.For<TextSelection>(this); } }
        public vsWindowType Type { get { return vsWindowType.vsWindowTypeDocument; } }

        // TextSelection

        public string Text
        {
            get { return Content.Substring(Top, Bottom - Top); }
            set
            {
                int nTop = Top;
                Splice(nTop, Bottom, value);
                Select(nTop + value.Length, nTop + value.Length);
            }
        }

        public int Top { get { return Math.Min(Anchor, Active); } }
        public int Bottom { get { return Math.Max(Anchor, Active); } }
        public StandInPoint TopPoint { get { return new StandInPoint(this, Top); } }
        public StandInPoint BottomPoint { get { return new StandInPoint(this, Bottom); } }
        public int TopLine { get { return LineOf(Top); } }
        public int CurrentColumn { get { return DisplayColumn(Active); } }

        public void Select(int nAnchor, int nActive)
        {
            Anchor = nAnchor;
            Active = nActive;
            mDte.Version++;
        }

        public void MoveToPoint(StandInPoint point, bool bExtend)
        {
            Select(bExtend ? Anchor : point.Offset, point.Offset);
        }

        public void MoveTo(int nLine, int nColumn, bool bExtend)
        {
            // the display column counts a tab up to the next multiple of the tab size
            int nOffset = LineStart(nLine);
            for (int nCol = 1; nOffset < LineEnd(nLine) && nCol < nColumn; nOffset++)
                nCol = DisplayColumn(nOffset + 1);
            Select(bExtend ? Anchor : nOffset, nOffset);
        }

        public void MoveToLineAndOffset(int nLine, int nOffset, bool bExtend)
        {
            int nTo = OffsetOf(nLine, nOffset);
            Select(bExtend ? Anchor : nTo, nTo);
        }

        public void SelectLine()
        {
            int nLine = LineOf(Top);
            Select(LineStart(nLine), LineStart(nLine + 1));
        }

        public void StartOfLine(vsStartOfLineOptions nWhere, bool bExtend)
        {
            int nLine = LineOf(Active);
            int nTo = LineStart(nLine);
            if (nWhere == vsStartOfLineOptions.vsStartOfLineOptionsFirstText)
            {
                while (nTo < LineEnd(nLine) && char.IsWhiteSpace(Content[nTo]))
                    nTo++;
            }
            Select(bExtend ? Anchor : nTo, nTo);
        }

        public void Insert(string sText, int nOptions)
        {
            // 16 puts the text before the selection, which stays on the text it held
            if ((nOptions & (int)vsInsertFlags.vsInsertFlagsInsertAtStart) == 0)
            {
                Text = sText;
                return;
            }
            Splice(Top, Top, sText);
            Select(Anchor + sText.Length, Active + sText.Length);
        }

        /// <summary>
        /// Puts sText in place of the text from nFrom to nTo; the document is then unsaved.
        /// </summary>
        private void Splice(int nFrom, int nTo, string sText)
        {
            Content = Content.Substring(0, nFrom) + sText + Content.Substring(nTo);
            Saved = false;
            mDte.Edited();
        }

        public void Collapse()
        {
            Select(Active, Active);
        }

        public void EndOfLine(bool bExtend)
        {
            int nTo = LineEnd(LineOf(Active));
            Select(bExtend ? Anchor : nTo, nTo);
        }

        // lines and columns

        public int LineOf(int nOffset)
        {
            int nLine = 1;
            for (int i = 0; i < nOffset && i < Content.Length; i++)
            {
                // Only '\n' ends a line in this stub; Visual Studio's editor also counts a lone
                // carriage return as a line break, so such text numbers its lines differently
                // here.
                if (Content[i] == '\n')
                    nLine++;
            }
            return nLine;
        }

        /// <summary>
        /// Where the line starts; past the last line, the end of the text.
        /// </summary>
        public int LineStart(int nLine)
        {
            int nOffset = 0;
            for (int n = 1; n < nLine && nOffset < Content.Length; n++)
            {
                int nBreak = Content.IndexOf('\n', nOffset);
                nOffset = (nBreak < 0) ? Content.Length : nBreak + 1;
            }
            return nOffset;
        }

        /// <summary>
        /// Where the line's text ends, before its line break.
        /// </summary>
        public int LineEnd(int nLine)
        {
            int nEnd = Content.IndexOf('\n', LineStart(nLine));
            if (nEnd < 0)
                return Content.Length;
            return (nEnd > 0 && Content[nEnd - 1] == '\r') ? nEnd - 1 : nEnd;
        }

        public int OffsetOf(int nLine, int nLineCharOffset)
        {
            return Math.Min(LineStart(nLine) + nLineCharOffset - 1, LineEnd(nLine));
        }

        public int DisplayColumn(int nOffset)
        {
            int nCol = 0;
            for (int i = LineStart(LineOf(nOffset)); i < nOffset; i++)
                nCol += (Content[i] == '\t') ? TabSize - nCol % TabSize : 1;
            return nCol + 1;
        }
    }

    /// <summary>
    /// VirtualPoint and EditPoint: a place in a document.
    /// </summary>
    public class StandInPoint
    {
        public int Offset;

        private StandInDocument mDocument;

        public StandInPoint(StandInDocument doc, int nOffset)
        {
            mDocument = doc;
            Offset = nOffset;
        }

        public int Line { get { return mDocument.LineOf(Offset); } }
        public int DisplayColumn { get { return mDocument.DisplayColumn(Offset); } }
        public int LineCharOffset { get { return Offset - mDocument.LineStart(Line) + 1; } }

        public StandInPoint CreateEditPoint()
        {
            return new StandInPoint(mDocument, Offset);
        }

        public void EndOfLine()
        {
            Offset = mDocument.LineEnd(Line);
        }

        public string GetText(object oOther)
        {
            int nOther = ((StandInPoint)oOther).Offset;
            // The argument must be a point here; Visual Studio's EditPoint.GetText also takes a
            // character count, which fails this cast.
            return mDocument.Content.Substring(Math.Min(Offset, nOther), Math.Abs(Offset - nOther));
        }

        public void MoveToLineAndOffset(int nLine, int nOffset)
        {
            Offset = mDocument.OffsetOf(nLine, nOffset);
        }
    }
}
