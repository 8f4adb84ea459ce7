using System;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;

namespace VisualTeefy
{
  public class Search
  {
    public enum FindAction
    {
      Find,
      FindAll,
      FindAndBookmarkAll,
      Replace,
      ReplaceAndFind,
      ReplaceAll,
	    ReplaceAllInFiles
    }

    public SearchData mSearchData;
    private SearchData.SearchScope mSearchScope;
    private bool mbBackwards;
    private vsFindTarget mnTarget;
    private string msSearchPath;
    private bool mbSkipComments;
    private string msFoundString;
    private bool mbManual;
    private string msHelpText;

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		public static extern int GetAsyncKeyState(int vkey);

		public Search()
    {
      Init();
			mSearchData.CharReplaceWith = 0;
    }

    public SearchData.SearchScope Scope
    {
      get { return mSearchScope; }
      set
      {
        if ( mSearchScope != value )
          Reset();
        mSearchScope = value;
      }
    }

    public vsFindTarget Target
    {
      get { return mnTarget; }
      set
      {
        if ( mnTarget != value )
          Reset();
        mnTarget = value;
      }
    }

    public string SearchPath
    {
	    get { return msSearchPath; }
	    set
	    {
		    if ( msSearchPath != value )
			    Reset();
		    msSearchPath = value;
	    }
    }

    public bool Backwards
    {
      get { return mbBackwards; }
      set { mbBackwards = value; }
    }

    public bool SkipComments
    {
      get { return mbSkipComments; }
      set { mbSkipComments = value; }
    }

		public string ExcludeKeywords
		{
			get { return mSearchData.ExcludeKeywords; }
			set { mSearchData.ExcludeKeywords = value; }
		}

		public string FilesOfType
		{
			get{ return mSearchData.FilesOfType; }
			set{ mSearchData.FilesOfType = value; }
		}

    public bool IsManual
    {
      get { return mbManual; }
    }

    public string ManualHelpText
    {
      get { return msHelpText; }
    }

    public void Init()
    {
      Reset();
      mSearchData = new SearchData();
      mSearchScope = SearchData.SearchScope.Variables;
      mbBackwards = false;
      mbSkipComments = true;
    }

    public void Reset()
    {
      msFoundString = null;
      mbManual = false;
      msHelpText = "";
    }

    public vsFindResult FindAndReplace( FindAction nAction )
    {
      vsFindResult nResult = vsFindResult.vsFindResultError;

      if ( nAction == FindAction.Find || nAction == FindAction.FindAll || nAction == FindAction.FindAndBookmarkAll )
      {
        nResult = Find(nAction);
      }
      else
      {
			  UndoContext oUndoContext = VisualTeefyApp.DTEApplication.UndoContext;
			  bool bUndoContextWasOpen = oUndoContext.IsOpen;

			  // begin an action from the action class, do the replacement
			  if (!bUndoContextWasOpen)
				  oUndoContext.Open("DontKnowWhatToPass", false);

        if ( nAction == FindAction.Replace || nAction == FindAction.ReplaceAndFind )
				  nResult = Replace(nAction);
			  else if ( nAction == FindAction.ReplaceAll )
				  nResult = ReplaceAll();

			  // close the multi-replacement action...that'll show in the macro recorder/visual
			  // studio undo buffer as a single function call
			  if( !bUndoContextWasOpen )
			    oUndoContext.Close();
      }

		  return nResult;
    }

    public vsFindResult Find( FindAction nAction )
    {
 			int nTabSize = 4;
 			Document activeDocument = VisualTeefyApp.DTEApplication.ActiveDocument;
 			if ( activeDocument != null )
 				nTabSize = activeDocument.TabSize;

			Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      msFoundString = null;
      FindSettings oOldFindSettings = FindSettings.Current();
      mSearchData.SetSearchParameters(mSearchScope);

      EnvDTE.Find oFind = VisualTeefyApp.DTEApplication.Find;
      if ( nAction == FindAction.FindAll )
      {
        oFind.Action = vsFindAction.vsFindActionFindAll;
        oFind.ResultsLocation = vsFindResultsLocation.vsFindResults1;
      }
      else if ( nAction == FindAction.FindAndBookmarkAll )
      {
        oFind.Action = vsFindAction.vsFindActionBookmarkAll;
        oFind.ResultsLocation = vsFindResultsLocation.vsFindResultsNone;
      }
      else
      {
        oFind.Action = vsFindAction.vsFindActionFind;
        oFind.ResultsLocation = vsFindResultsLocation.vsFindResultsNone;
      }
      // The direction is read on every call so a backwards search walks up the document; it is not
      // reset by Scope, Target or SearchPath.
      oFind.Backwards = mbBackwards;
      oFind.Target = mnTarget;
			oFind.FilesOfType = FilesOfType;
      if ( mnTarget == vsFindTarget.vsFindTargetFiles )
        oFind.SearchPath = msSearchPath;

      Selection oOriginalSelection = Selection.Current();
      Selection oFirstSkippedSel = null;
      int nLoopCount = 0;
      bool bLeftFirstLine = false;
      vsFindResult nFindResult = vsFindResult.vsFindResultError;
		  int nVK_ESC = 0;
		  try
		  {
			  nVK_ESC = GetAsyncKeyState((int)Keys.Escape) & 0x8000;
		  }
		  catch ( System.Exception ){}
      // The loop keeps searching while the match must be skipped; Escape held down, read once
      // before the loop, stops it from running at all.
      while ( nVK_ESC == 0 )
      {
        TextSelection sel = null;

        // Collapsing the selection to its far end makes the next Execute start past the last match
        // instead of finding it again.
        if ( oActiveWnd != null && mnTarget == vsFindTarget.vsFindTargetCurrentDocument )
        {
          sel = oActiveWnd.Selection as TextSelection;
          if ( sel != null )
          {
            if ( mbBackwards )
              sel.MoveToPoint (sel.TopPoint);
            else
              sel.MoveToPoint (sel.BottomPoint);
          }
        }

        try
        {
          nFindResult = oFind.Execute();
        }
        catch ( System.Exception )
        {
          // User probably requested a cancel during a lengthy find...quit searching.
          oOldFindSettings.Restore();
          return vsFindResult.vsFindResultError;
        }

        // Only current-document searches are filtered; FindAll, bookmarks and file searches return
        // the raw find result.
        if ( nFindResult != vsFindResult.vsFindResultFound ||  mnTarget != vsFindTarget.vsFindTargetCurrentDocument )
          break;

        if ( sel == null )		// no selection, but we obviously found something...hmmmmm...!!!
        {
          oOldFindSettings.Restore();
          return vsFindResult.vsFindResultError;
        }

        bool bIsLiteral = IsLiteral( sel.Text );

				if ( bIsLiteral )
				{
					// we found a double or single quote...make sure its not an escaped quote...the Find
					// tool will treat any quote as a possible match even if it is escaped.
					string sPossibleLit = sel.Text;
					// An escaped quote counts only when preceded by an even number of backslashes,
					// e.g. \\" closes a string but \" does not.
					char cMatch = (sPossibleLit.Length > 0) ? sPossibleLit[0] : '"';
					int nQuoteCount = 0;
					for ( int z = 0; z < sPossibleLit.Length; z++ )
					{
						if ( sPossibleLit[z] == cMatch )
						{
							int zCount = 0;
							for ( int zbs = z - 1; zbs >= 0; zbs-- )
							{
								if ( sPossibleLit[zbs] != '\\' )
									break;
								zCount++;
							}
							// Only include an escape char in the string count for quotes that aren't escaped
							if ( (zCount % 2) == 0 )
								nQuoteCount++;
						}

						// Two unescaped quotes before the end mean the match spans more than one
						// literal, so the selection is cut back to the first one.
						if ( nQuoteCount == 2 && z != sPossibleLit.Length-1 )
						{
							// found the end of the string before the edit point. Move the edit point
							// so the find only looks for quotes within the literal.
							int nStartLine = sel.TopPoint.Line;
							int nStartColumn = sel.TopPoint.DisplayColumn;
							sel.MoveTo( nStartLine, nStartColumn, false );
							sel.MoveToLineAndOffset (nStartLine, sel.TopPoint.LineCharOffset+z+1, true);

							break;
						}
					}

					// if the end of the string wasn't found within the selection, we have to look for
					// it on the next line.
					if ( nQuoteCount < 2 )
					{
						EditPoint edTop = sel.BottomPoint.CreateEditPoint();
						EditPoint edBottom = sel.BottomPoint.CreateEditPoint();
						edBottom.EndOfLine();
						string sSearch = edTop.GetText (edBottom);
						int nQuoteIndex = -1;
						for ( int z = 0; z < sSearch.Length; z++ )
						{
							if ( sSearch[z] == cMatch )
							{
								int zCount = 0;
								for ( int zbs = z - 1; zbs >= 0; zbs-- )
								{
									if ( sSearch[zbs] != '\\' )
										break;
									zCount++;
								}
								// Only include an escape char in the string count for quotes that aren't escaped
								if ( (zCount % 2) == 0 )
								{
									nQuoteIndex = z;
									break;
								}
							}
						}
						if ( nQuoteIndex >= 0 )
						{
							sel.MoveToLineAndOffset(sel.BottomPoint.Line, sel.BottomPoint.LineCharOffset + nQuoteIndex + 1, true);
						}
					}
				}

        Selection oMatchSel = Selection.Current();     // selection on the find string
        int nTopLine = sel.TopPoint.Line;
        int nTopColumn = sel.TopPoint.DisplayColumn;
        bool bFound = false;

		    if ( oActiveWnd.Selection != null )
			    msFoundString = (oActiveWnd.Selection as TextSelection).Text;
		    else
			    msFoundString = "";

        // Each skip check selects the whole line to read it and then restores the match selection,
        // so later checks still see the original match.
        if ( mbSkipComments )
        {
				  // check to see if its a comment...don't want to translate comments...
				  sel.SelectLine();
				  string sLine = sel.Text;
				  // Display columns count tabs as expanded, so they are mapped back to string
				  // indices using the document tab size.
				  int nIndex = DisplayColumnToCharIndex( sLine, nTopColumn, nTabSize );
				  if ( nIndex >= 0 )
				  {
					  bFound = IsInLineComment( sLine, nIndex );
					  if ( !bFound )
					  {
              // search back through the lines for an open comment or a close comment
              //   if the close comment is found first, it is not in our block comment
              //   otherwise in the block comment.
						  sel.MoveTo( nTopLine, nTopColumn );
						  bFound = IsInBlockComment();
					  }
				  }
				  oMatchSel.Restore();
        }

		    // check for strings...don't want to translate #include/import/using
        if ( !bFound )
		    {
			    if ( bIsLiteral || msFoundString == "__FILE__" )
			    {
				    sel.SelectLine();
				    string sLine = sel.Text;
				    int nIndex = DisplayColumnToCharIndex( sLine, nTopColumn, nTabSize );
				    if ( nIndex >= 0 && nIndex < sLine.Length )
				    {
					    int nSubStrIndex = nIndex;
					    // A block comment directly before a literal is stepped over, so a macro
					    // name in front of the comment is still recognised.
					    nSubStrIndex = MatchString( sLine, "*/", nSubStrIndex - 1 , false );
					    if ( nSubStrIndex >= 0 )
					    {
						    nSubStrIndex = sLine.LastIndexOf( "/*", nSubStrIndex );
					    }
					    else
						    nSubStrIndex = nIndex;	// check for close comment failed, assume this is not a comment

					    if ( nSubStrIndex >= 0 )
					    {
						    // A literal already inside _T(, TEXT(, OLESTR( or a similar wrapper is
						    // left alone.
						    int nParanIndex = MatchString( sLine, "(", nSubStrIndex - 1 , false );
						    if ( nParanIndex >= 0 )
						    {
							    if ( MatchString( sLine, "_T", nParanIndex - 1 , false ) >= 0
                     || MatchString( sLine, "_DNT", nParanIndex - 1, false) >= 0
								     || MatchString( sLine, "ACRX_T", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "_TEXT", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "TEXT", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "OLESTR", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "TRACE0", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "TRACE1", nParanIndex - 1, false ) >= 0
								     || MatchString( sLine, "TRACE2", nParanIndex - 1, false ) >= 0 
								     || MatchString( sLine, "TRACE3", nParanIndex - 1, false ) >= 0 )
								     bFound = true;
						    }
						    else
						    {
							    // A literal with an L prefix is already wide and is skipped.
							    if ( nSubStrIndex - 1 >= 0 && sLine[nSubStrIndex-1] == 'L' )
								    bFound = true;	// c++ unicode literal e.g., L"string"
						    }

						    if ( !bFound )
						    {
							    // #pragma lines, #include lines, using lines, import lines
							    if ( (nParanIndex = MatchString( sLine, "include", nSubStrIndex - 1, false )) >= 0
								    || (nParanIndex = MatchString( sLine, "import", nSubStrIndex - 1, false )) >= 0
								    || (nParanIndex = MatchString( sLine, "using", nSubStrIndex - 1, false )) >= 0
								    || (nParanIndex = MatchString( sLine, "error", nSubStrIndex - 1, false )) >= 0
								    || ((nSubStrIndex > 0 && (nParanIndex = sLine.LastIndexOf("pragma",nSubStrIndex-1)) >= 0)) )
							    {
								    if ( (nParanIndex = MatchString( sLine, "#", nParanIndex - 1, false )) >= 0 )
								    {
									    bFound = true;
								    }
							    }
							    if ( !bFound && (nParanIndex = MatchString( sLine, "extern", nSubStrIndex - 1, false )) >= 0 )
							    {
                    bFound = true;	// 'extern' variables are going to be unicode variables, not ansis
							    }
						    }
					    }
				    }
				    oMatchSel.Restore();
			    }
		    }

		    // check for char* THIS_FILE = __FILE__ lines
        if ( !bFound )
		    {
		      // The THIS_FILE check only applies when variables or functions are part of the
		      // scope.
		      if ((mSearchScope & SearchData.SearchScope.Variables) == SearchData.SearchScope.Variables ||
			      (mSearchScope & SearchData.SearchScope.Functions) == SearchData.SearchScope.Functions)
		      {
			      sel.SelectLine();
			      string sLine = sel.Text;
			      if ( msFoundString == "char" || msFoundString == "__FILE__" )
			      {
				      if ( sLine.IndexOf("THIS_FILE[]") >= 0 && sLine.IndexOf("__FILE__") >= 0 )
					      bFound = true;
			      }
			      oMatchSel.Restore();
		      }
        }

		    // check for type.remove(idx, len), type->remove(idx, len) and type::remove(idx, len) calls
        if ( !bFound && msFoundString == "remove" )
		    {
			    sel.SelectLine();
			    string sLine = sel.Text;
			    int nIndex = DisplayColumnToCharIndex( sLine, nTopColumn, nTabSize );
			    if ( nIndex >= 0 && nIndex < sLine.Length )
			    {
				    if( MatchString( sLine, ".", nIndex - 1, false ) >= 0
					    || MatchString( sLine, "->", nIndex - 1, false ) >= 0
					    || MatchString( sLine, "::", nIndex - 1, false ) >= 0 )
				    {
					    bFound = true;
				    }
			    }
			    oMatchSel.Restore();
		    }

        if ( !bFound )
        {
          bool bManual = false;
          string sHelp = "";
          string sReplaceWith = mSearchData.GetTextToReplace(msFoundString, mSearchScope, ref bManual, ref sHelp );
          // In ReplaceAll a manual case is logged to the task list and skipped; in other actions
          // it stops the search so the user sees it.
          bFound = (bManual && nAction == FindAction.ReplaceAll);
					if ( bManual && nAction == FindAction.ReplaceAll )
					{
						string sFullPath = "";
						if ( VisualTeefyApp.DTEApplication.ActiveDocument != null )
							sFullPath = VisualTeefyApp.DTEApplication.ActiveDocument.FullName;

					  Window wndTaskList = VisualTeefyApp.DTEApplication.Windows.Item(Constants.vsWindowKindTaskList);
						TaskList tlTaskList = (TaskList) wndTaskList.Object;
						if ( tlTaskList != null )
						{
							tlTaskList.TaskItems.Add("Unicode conversion", " ", sHelp, vsTaskPriority.vsTaskPriorityHigh,
								vsTaskIcon.vsTaskIconCompile, true, sFullPath, sel.TopLine, true, true );
						}
					}

          if ( !bFound )
          {
            mbManual = bManual;
            msHelpText = sHelp;
          }
        }

        if ( bFound )
        {
          // Meeting the same match twice, or returning to the first line after leaving it, means
          // the search wrapped, so the original selection is restored and NotFound is returned.
          if ( (oFirstSkippedSel != null && oFirstSkippedSel.Compare(oMatchSel))
            || (bLeftFirstLine && oFirstSkippedSel.TopLine == oMatchSel.TopLine ) )
          {
            oOriginalSelection.Restore();
            nFindResult = vsFindResult.vsFindResultNotFound;
            break;
          }
          if ( oFirstSkippedSel == null )
            oFirstSkippedSel = oMatchSel.Clone();
          else if ( oFirstSkippedSel.TopLine != oMatchSel.TopLine )
            bLeftFirstLine = true;

          // Caps the loop at about 3000 skipped matches to guard against endless wrap-around.
          if ( nLoopCount++ > 3000 )
          {
            nFindResult = vsFindResult.vsFindResultError;
            break;
          }

	        continue;
        }
        else
        {
          // hmm...match if we are not supposed to translate
          oMatchSel.Restore();
          break;
        }
      }

      // The user's find dialog settings are put back whatever the outcome.
      oOldFindSettings.Restore();
      return nFindResult;
    }

    public vsFindResult Replace( FindAction nAction )
    {
 			int nTabSize = 4;
 			Document activeDocument = VisualTeefyApp.DTEApplication.ActiveDocument;
 			if ( activeDocument != null )
 				nTabSize = activeDocument.TabSize;

      Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      if (oActiveWnd == null)
        return vsFindResult.vsFindResultError;

			vsFindResult nRepResult = vsFindResult.vsFindResultFound;
			// Replace only acts if the selection still equals the text found last, so a moved
			// cursor replaces nothing.
			if ( msFoundString != null && msFoundString.Length > 0 && oActiveWnd.Type == vsWindowType.vsWindowTypeDocument )
			{
				TextSelection sel = oActiveWnd.Selection as TextSelection;
				if ( sel != null && sel.Text == msFoundString )
				{
					if ( IsLiteral(sel.Text ) )
					{
            Selection oOriginalSelection = Selection.Current();
            {
					    // check for a block comment right before the literal...it is wrapped together with the literal
					    int nTopLine = sel.TopPoint.Line;
					    int nTopColumn = sel.TopPoint.DisplayColumn;
					    int nBotColumn = sel.BottomPoint.DisplayColumn;
					    sel.SelectLine();
					    string sLine = sel.Text;
					    int nIndex = DisplayColumnToCharIndex( sLine, nTopColumn, nTabSize );
					    int nSubStrIndex = -1;
					    if ( nIndex >= 0 && nIndex < sLine.Length )
					    {
						    nSubStrIndex = nIndex;
						    nSubStrIndex = MatchString( sLine, "*/", nSubStrIndex - 1 , false );
						    if ( nSubStrIndex >= 0 )
						    {
							    nSubStrIndex = sLine.LastIndexOf( "/*", nSubStrIndex );
						    }
					    }
					    if ( nSubStrIndex >= 0 )
					    {
						    // When a block comment sits before the literal, the selection is
						    // widened to start at the comment so both go inside the macro.
						    sel.MoveToLineAndOffset (nTopLine, nSubStrIndex+1, false);
						    sel.MoveTo( nTopLine, nBotColumn, true );
					    }
					    else
						    oOriginalSelection.Restore();	// no comment before the literal...restore selection
            }

            if ( mSearchData.IsHeidiFile() )
					    sel.Text = "HT_T(" + sel.Text + ")";
				    else if ( mSearchData.IsPublicHeader() )
					    sel.Text = "ACRX_T(" + sel.Text + ")";
				    else
					    sel.Text = "_T(" + sel.Text + ")";
					}
					else
					{
						bool bManual = false;
						string sHelp = "";
						string sReplace = mSearchData.GetTextToReplace( msFoundString, mSearchScope, ref bManual, ref sHelp );
						if ( sReplace != null )
						{
							// A replacement containing {0} is a format pattern taking the found
							// name; otherwise it replaces the name outright.
							if ( sReplace.IndexOf("{0}") >= 0 )
								sel.Text = String.Format( sReplace, msFoundString );
							else
								sel.Text = sReplace;
						}
					}
				}
			}

      if (nAction == FindAction.ReplaceAndFind || nAction == FindAction.ReplaceAll)
        nRepResult = Find(nAction);

      return nRepResult;
    }

    public vsFindResult ReplaceAll()
    {
      Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      if (oActiveWnd == null)
        return vsFindResult.vsFindResultError;
      if (oActiveWnd.Type != vsWindowType.vsWindowTypeDocument)
        return vsFindResult.vsFindResultError;

      vsFindResult currResult = vsFindResult.vsFindResultNotFound;
      vsFindResult resultOfAll = vsFindResult.vsFindResultNotFound;
      do
      {
        // Each Replace call replaces then finds the next match; the loop ends at the first result
        // other than Found.
        currResult = Replace(FindAction.ReplaceAll);
        if (currResult == vsFindResult.vsFindResultFound)
          resultOfAll = currResult;
      } while (currResult == vsFindResult.vsFindResultFound);

      return resultOfAll;
    }

    private bool IsLiteral(string sText )
    {
      bool bIsLiteral = false;

      // A Literals-only scope treats every match as a literal; mixed scopes need quotes at both
      // ends and at least two characters.
      if ( mSearchScope == SearchData.SearchScope.Literals )
      {
        bIsLiteral = true;
      }
      else if ( (mSearchScope & SearchData.SearchScope.Literals) == SearchData.SearchScope.Literals
           && sText.Length >= 2 )
      {
        char c = sText[0];
        if ( (c == '"' || c == '\'')
          && (sText[sText.Length-1] == '"' || sText[sText.Length-1] == '\''))
        {
          bIsLiteral = true;
        }
      }

      return bIsLiteral;
    }

		/// <summary>
		/// Returns the index just past the character ending at the display column; columns below 2
		/// give 0 and a column beyond the text gives the last index.
		/// </summary>
		private int DisplayColumnToCharIndex( string sText, int nDisplayCol, int nTabSize )
		{
			if ( nDisplayCol < 2 )
				return 0;

			int nLen = sText.Length;
			int nActDispCol = 0;

			for ( int i = 0; i < nLen; i++ )
			{
				if ( nDisplayCol-1 == nActDispCol )
					return i+1;

				if ( sText[i] == '\t' )
				{
					// Tabs advance to the next tab stop, e.g. from column 5 with size 4 they add
					// 3.
					nActDispCol += nTabSize - (nActDispCol % nTabSize);
				}
				else
					nActDispCol++;

				if ( nDisplayCol-1 == nActDispCol )
					return i+1;
			}

			return nLen - 1;
		}

    private int SkipSpaces( string sLine, int nIndex, bool bForward )
    {
      int nInc = (bForward) ? 1 : -1;
      int nCurch = nIndex;
      while ( nCurch >= 0 && nCurch < sLine.Length )
      {
	      if ( !Char.IsWhiteSpace( sLine, nCurch ) )
		      return nCurch;

	      nCurch += nInc;
      }

      return -1;
    }

    /// <summary>
    /// Returns where sSubString starts only when it ends on the first non-whitespace character at
    /// or before nIndex, e.g. "_T  (" at the paren finds _T.
    /// </summary>
    public int MatchString( string sLine, string sSubString, int nIndex, bool bForward )
    {
      int nStrPos = SkipSpaces( sLine, nIndex, bForward );
      if ( nStrPos < 0 )
	      return -1;

      int lastIndex = sLine.LastIndexOf( sSubString, nStrPos );
      if ( lastIndex == (nStrPos - (sSubString.Length-1)) )
        return lastIndex;

      return -1;
    }

    private bool IsInLineComment( string sLine, int nIndex )
    {
      // Any // earlier on the line counts, even one inside a string literal.
      int nCommentIndex = sLine.LastIndexOf( "//" , nIndex );
      return nCommentIndex >= 0;
    }

    private bool IsInBlockComment()
    {
      Window oActiveWnd = VisualTeefyApp.DTEApplication.ActiveWindow;
      TextSelection sel = oActiveWnd.Selection as TextSelection;
      if ( sel == null )
        return false;

      EditPoint edTop = sel.TopPoint.CreateEditPoint();
      EditPoint edBot = sel.TopPoint.CreateEditPoint();
      
      int nSearchLine = sel.TopLine;
      // Only the previous 50 lines are searched for an open block comment.
      nSearchLine -= 50;
      if ( nSearchLine < 1 )
        nSearchLine = 1;
      edBot.MoveToLineAndOffset( nSearchLine, 1 );

      string sSearchText = edTop.GetText( edBot );

      int nOpenCommentIndex = sSearchText.LastIndexOf( "/*" );
      bool bInBlockComment = false;
      while ( nOpenCommentIndex >= 0 )
      {
        int nLastEolnIndex = sSearchText.LastIndexOf( "\n", nOpenCommentIndex );
        int nLineCommentIndex;
        if ( nLastEolnIndex >= 0 )
          nLineCommentIndex = sSearchText.LastIndexOf( "//", nOpenCommentIndex, nOpenCommentIndex - nLastEolnIndex );
        else
          nLineCommentIndex = sSearchText.LastIndexOf( "//", nOpenCommentIndex );

        if ( nLineCommentIndex >= 0 )
        {
          nOpenCommentIndex = sSearchText.LastIndexOf( "/*", nLineCommentIndex );
          continue;
        }

        int nCloseCommentIndex = sSearchText.LastIndexOf( "*/" );
        if ( nCloseCommentIndex >= 0 && nCloseCommentIndex > nOpenCommentIndex )
        {
          bInBlockComment = false;
          break;
        }
        else
        {
          bInBlockComment = true;
          break;
        }
      }

      return bInBlockComment;
    }
  }
}
