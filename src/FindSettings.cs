using System;
using System.Windows.Forms;
using Extensibility;
using EnvDTE;

namespace VisualTeefy
{
  /// <summary>
  /// Snapshot of the shared find dialog settings, restored after the add-in uses the find object.
  /// </summary>
  public class FindSettings
  {
    private bool mbValid;

    private bool mbBackwards;
    private bool mbMatchCase;
    private bool mbMatchWholeWord;
    private bool mbMatchInHiddenText;
    private bool mbKeepModifiedDocumentsOpen;
    private bool mbSearchSubFolders;

    private vsFindAction mnAction;
    private vsFindTarget mnTarget;
    private vsFindPatternSyntax mnPatternSyntax;
    private vsFindResultsLocation mnResultsLocation;
    private string msFilesOfType;
    private string msSearchPath;
    private string msFindString;
    private string msReplaceWith;

    public static FindSettings Current()
    {
      FindSettings oSettings = new FindSettings();
      oSettings.Save();
      return oSettings;
    }

    public FindSettings()
    {
      mbValid = false;
    }

    public void Save()
    {
      EnvDTE.Find oFindData = VisualTeefyApp.DTEApplication.Find;
      mbBackwards = oFindData.Backwards;
      mbMatchCase = oFindData.MatchCase;
      mbMatchWholeWord = oFindData.MatchWholeWord;
      mbMatchInHiddenText = oFindData.MatchInHiddenText;
      mnTarget = oFindData.Target;
      mnPatternSyntax = oFindData.PatternSyntax;
      msFindString = oFindData.FindWhat;
      mnAction = oFindData.Action;
      msFilesOfType = oFindData.FilesOfType;
      mbKeepModifiedDocumentsOpen = oFindData.KeepModifiedDocumentsOpen;
      msReplaceWith = oFindData.ReplaceWith;
      mnResultsLocation = oFindData.ResultsLocation;
      msSearchPath = oFindData.SearchPath;
      mbSearchSubFolders = oFindData.SearchSubfolders;
      mbValid = true;
    }

    public void Restore()
    {
      if ( !mbValid )
        return;

      EnvDTE.Find oFindData = VisualTeefyApp.DTEApplication.Find;
      oFindData.Backwards = mbBackwards;
      oFindData.MatchCase = mbMatchCase;
      oFindData.MatchWholeWord = mbMatchWholeWord;
      oFindData.MatchInHiddenText = mbMatchInHiddenText;
      oFindData.Target = mnTarget;
      oFindData.PatternSyntax = mnPatternSyntax;
      // An empty saved find string is not written back, so the last search text is kept.
      if ( msFindString.Length > 0 )
        oFindData.FindWhat = msFindString;
      oFindData.Action = mnAction;
      oFindData.FilesOfType = msFilesOfType;
      oFindData.KeepModifiedDocumentsOpen = mbKeepModifiedDocumentsOpen;
      oFindData.ReplaceWith = msReplaceWith;
      oFindData.ResultsLocation = mnResultsLocation;
      oFindData.SearchPath = msSearchPath;
      oFindData.SearchSubfolders = mbSearchSubFolders;
    }
  }
}
