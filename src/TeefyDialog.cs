/*
 * Provides a find-and-replace tool window for Visual Studio through its automation model (EnvDTE),
 * plus batch commands over folders and a project-conversion command. The Look In text is mapped to
 * a vsFindTarget, and the Find What combo, the Search Up box and the options dialog are copied
 * onto one long-lived Search object whose FindAndReplace does the work, with outcomes shown in the
 * status label. The folder commands walk the chosen folders, open each file whose extension
 * matches as a document, run a search or replace-all on it, then save or close it. Closing only
 * hides the form, saving settings to the current-user registry; Load restores them. A menu command
 * rewrites compiler, linker and character-set settings of every VC++ configuration in the
 * solution.
 */
using EnvDTE;
using EnvDTE80;
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using Microsoft.VisualStudio.VCProjectEngine;
using VCProjectEngine = Microsoft.VisualStudio.VCProjectEngine;

namespace VisualTeefy
{
    /// <summary>
    /// Form that lives on after a close request, because TeefyDialog_Closing cancels it, so
    /// mSearch, mOptionsDialog and the combo contents keep their state between showings.
    /// </summary>
    public class TeefyDialog : Form
    {
        private Button BtnFindNext;
        private Button BtnReplace;
        private Button BtnReplaceAll;
        private Label label1;
        private Button BtnReplaceAndFind;
        private CheckBox BtnSearchUp;
        private Button BtnBookmarkAll;
        private Button BtnFindAll;
        private ComboBox CbFindWhat;
        private Label LabelStatus;
        private Label label2;
        private ComboBox CbLookIn;
        /// <summary>
        /// One Search shared by every search in the form; Find and ProcessDirectories overwrite its
        /// options before each call, and any property not written on a call keeps the value from
        /// the previous one (SearchPath is set only for folder searches).
        /// </summary>
        private Search mSearch;
        /// <summary>
        /// Supplies SkipComments, KeepOnTop, ExcludeKeywords and FilesOfType; they are read fresh
        /// at each search, so edits made in the Options dialog apply to the next one. FilesOfType
        /// is not written to the registry by SaveSettings.
        /// </summary>
        private OptionsDialog mOptionsDialog;
        private Button BtnComment;
        private ComboBox CbComments;
        private Button BtnBrowseDir;
        // 
        // indicates if user needs confirmation for replace all... mostly this is off unless someone
        // does it through regular dlg instead of using this focused dialog
        //
        private bool mbConfirmReplaceAll;
        private Button BtnSaveAndClose;
        private ContextMenu DlgContextMenu;
        private MenuItem CmdCloseDocsWithNoMatch;
        private MenuItem CmdTimeStampFiles;
        private MenuItem CmdAddProjects;
        private MenuItem menuItem1;
        private Button BtnReplaceInFiles;
        private MainMenu mainMenu1;
        private MenuItem menuItem2;
        private MenuItem menuItem5;
        private MenuItem menuItem3;
        private MenuItem menuItem8;
        private MenuItem ConvertProjectMenuItem;
        private MenuItem OptionsMenuItem;
        private MenuItem AboutMenuItem;
        private MenuItem ExitMenuItem;
        /// <summary>
        /// Its SelectedIndex (0 to 2 for the three resource items) is handed to the search as
        /// CharReplaceWith on every Find.
        /// </summary>
        public ComboBox CbReplaceCharWith;
        private Label label3;
        #region Required designer variable.
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// The five strings are both the Look In items and the keys that Find, IsLookInFolders,
        /// BtnReplaceAll_Click and CbLookIn_SelectedIndexChanged compare against; any other Look In
        /// text is treated as a semicolon-separated folder list, so renaming one here changes
        /// display and matching together.
        /// </summary>
        private static string msLookInCurrentSelection = "Current Selection";
        private static string msLookInCurrentDocument = "Current Document";
        private static string msLookInCurrentProject = "Current Project";
        private static string msLookInAllOpenDocuments = "All Open Documents";
        private static string msLookInAllSearchableItems = "All Searchable Items";

        /// <summary>
        /// Search and OptionsDialog are created before InitializeComponent so the later steps can
        /// read them; TopMost is taken from the options dialog's value at construction, before
        /// RestoreSettings runs on Load.
        /// </summary>
        public TeefyDialog()
        {
            mSearch = new Search();
            mOptionsDialog = new OptionsDialog();
            this.mbConfirmReplaceAll = true;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            
            // set the topmost prop
            if (mOptionsDialog.KeepOnTop)
                this.TopMost = true;

            //
            // Basic initialization
            //
            this.CbFindWhat.SelectedIndex = 0;
            // Index 0 requires the items added in InitializeComponent; the combos are
            // DropDownList, so only an existing item can be selected.
            this.CbComments.SelectedIndex = 0;
            this.CbReplaceCharWith.SelectedIndex = 0;

            //
            // Set the lookin combo
            //
            CbLookIn.Items.Add(TeefyDialog.msLookInCurrentSelection);
            CbLookIn.Items.Add(TeefyDialog.msLookInCurrentDocument);
            CbLookIn.Items.Add(TeefyDialog.msLookInCurrentProject);
            CbLookIn.Items.Add(TeefyDialog.msLookInAllOpenDocuments);
            CbLookIn.Items.Add(TeefyDialog.msLookInAllSearchableItems);
            // On a DropDownList combo, setting Text selects the matching item, here index 1, which
            // raises SelectedIndexChanged and so enables the current-document buttons on first
            // display.
            CbLookIn.Text = TeefyDialog.msLookInCurrentDocument;
        }

        /// <summary>
        ///    Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components holds the main menu; disposing it with the form releases the menu as
            // well.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TeefyDialog));
            this.BtnFindNext = new System.Windows.Forms.Button();
            this.BtnReplace = new System.Windows.Forms.Button();
            this.BtnReplaceAll = new System.Windows.Forms.Button();
            this.CbFindWhat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.BtnSearchUp = new System.Windows.Forms.CheckBox();
            this.BtnReplaceAndFind = new System.Windows.Forms.Button();
            this.BtnBookmarkAll = new System.Windows.Forms.Button();
            this.BtnFindAll = new System.Windows.Forms.Button();
            this.LabelStatus = new System.Windows.Forms.Label();
            this.CbLookIn = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.BtnComment = new System.Windows.Forms.Button();
            this.CbComments = new System.Windows.Forms.ComboBox();
            this.BtnBrowseDir = new System.Windows.Forms.Button();
            this.BtnSaveAndClose = new System.Windows.Forms.Button();
            this.DlgContextMenu = new System.Windows.Forms.ContextMenu();
            this.CmdTimeStampFiles = new System.Windows.Forms.MenuItem();
            this.CmdCloseDocsWithNoMatch = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.CmdAddProjects = new System.Windows.Forms.MenuItem();
            this.BtnReplaceInFiles = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.ExitMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.ConvertProjectMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.OptionsMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.AboutMenuItem = new System.Windows.Forms.MenuItem();
            this.CbReplaceCharWith = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BtnFindNext
            // 
            resources.ApplyResources(this.BtnFindNext, "BtnFindNext");
            this.BtnFindNext.Name = "BtnFindNext";
            this.BtnFindNext.Click += new System.EventHandler(this.BtnFindNext_Click);
            // 
            // BtnReplace
            // 
            resources.ApplyResources(this.BtnReplace, "BtnReplace");
            this.BtnReplace.Name = "BtnReplace";
            this.BtnReplace.Click += new System.EventHandler(this.BtnReplace_Click);
            // 
            // BtnReplaceAll
            // 
            resources.ApplyResources(this.BtnReplaceAll, "BtnReplaceAll");
            this.BtnReplaceAll.Name = "BtnReplaceAll";
            this.BtnReplaceAll.Click += new System.EventHandler(this.BtnReplaceAll_Click);
            // 
            // CbFindWhat
            // 
            this.CbFindWhat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbFindWhat.Items.AddRange(new object[] {
            resources.GetString("CbFindWhat.Items"),
            resources.GetString("CbFindWhat.Items1"),
            resources.GetString("CbFindWhat.Items2"),
            resources.GetString("CbFindWhat.Items3"),
            resources.GetString("CbFindWhat.Items4")});
            resources.ApplyResources(this.CbFindWhat, "CbFindWhat");
            this.CbFindWhat.Name = "CbFindWhat";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // BtnSearchUp
            // 
            resources.ApplyResources(this.BtnSearchUp, "BtnSearchUp");
            this.BtnSearchUp.Name = "BtnSearchUp";
            // 
            // BtnReplaceAndFind
            // 
            resources.ApplyResources(this.BtnReplaceAndFind, "BtnReplaceAndFind");
            this.BtnReplaceAndFind.Name = "BtnReplaceAndFind";
            this.BtnReplaceAndFind.Click += new System.EventHandler(this.BtnReplaceAndFind_Click);
            // 
            // BtnBookmarkAll
            // 
            resources.ApplyResources(this.BtnBookmarkAll, "BtnBookmarkAll");
            this.BtnBookmarkAll.Name = "BtnBookmarkAll";
            this.BtnBookmarkAll.Click += new System.EventHandler(this.BtnBookmarkAll_Click);
            // 
            // BtnFindAll
            // 
            resources.ApplyResources(this.BtnFindAll, "BtnFindAll");
            this.BtnFindAll.Name = "BtnFindAll";
            this.BtnFindAll.Click += new System.EventHandler(this.BtnFindAll_Click);
            // 
            // LabelStatus
            // 
            resources.ApplyResources(this.LabelStatus, "LabelStatus");
            this.LabelStatus.Name = "LabelStatus";
            // 
            // CbLookIn
            // 
            this.CbLookIn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbLookIn.DropDownWidth = 216;
            resources.ApplyResources(this.CbLookIn, "CbLookIn");
            this.CbLookIn.Name = "CbLookIn";
            this.CbLookIn.SelectedIndexChanged += new System.EventHandler(this.CbLookIn_SelectedIndexChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // BtnComment
            // 
            resources.ApplyResources(this.BtnComment, "BtnComment");
            this.BtnComment.Name = "BtnComment";
            this.BtnComment.Click += new System.EventHandler(this.BtnComment_Click);
            // 
            // CbComments
            // 
            this.CbComments.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbComments.DropDownWidth = 450;
            this.CbComments.Items.AddRange(new object[] {
            resources.GetString("CbComments.Items"),
            resources.GetString("CbComments.Items1"),
            resources.GetString("CbComments.Items2"),
            resources.GetString("CbComments.Items3"),
            resources.GetString("CbComments.Items4"),
            resources.GetString("CbComments.Items5"),
            resources.GetString("CbComments.Items6"),
            resources.GetString("CbComments.Items7"),
            resources.GetString("CbComments.Items8"),
            resources.GetString("CbComments.Items9"),
            resources.GetString("CbComments.Items10"),
            resources.GetString("CbComments.Items11"),
            resources.GetString("CbComments.Items12")});
            resources.ApplyResources(this.CbComments, "CbComments");
            this.CbComments.Name = "CbComments";
            this.CbComments.SelectedIndexChanged += new System.EventHandler(this.CbComments_SelectedIndexChanged);
            // 
            // BtnBrowseDir
            // 
            resources.ApplyResources(this.BtnBrowseDir, "BtnBrowseDir");
            this.BtnBrowseDir.Name = "BtnBrowseDir";
            this.BtnBrowseDir.Click += new System.EventHandler(this.BtnBrowseDir_Click);
            // 
            // BtnSaveAndClose
            // 
            resources.ApplyResources(this.BtnSaveAndClose, "BtnSaveAndClose");
            this.BtnSaveAndClose.Name = "BtnSaveAndClose";
            this.BtnSaveAndClose.Click += new System.EventHandler(this.BtnSaveAndClose_Click);
            // 
            // DlgContextMenu
            // 
            this.DlgContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.CmdTimeStampFiles,
            this.CmdCloseDocsWithNoMatch,
            this.menuItem1,
            this.CmdAddProjects});
            // 
            // CmdTimeStampFiles
            // 
            this.CmdTimeStampFiles.Index = 0;
            resources.ApplyResources(this.CmdTimeStampFiles, "CmdTimeStampFiles");
            this.CmdTimeStampFiles.Click += new System.EventHandler(this.CmdTimeStampFiles_Click);
            // 
            // CmdCloseDocsWithNoMatch
            // 
            this.CmdCloseDocsWithNoMatch.Index = 1;
            resources.ApplyResources(this.CmdCloseDocsWithNoMatch, "CmdCloseDocsWithNoMatch");
            this.CmdCloseDocsWithNoMatch.Click += new System.EventHandler(this.CmdCloseDocsWithNoMatch_Click);
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 2;
            resources.ApplyResources(this.menuItem1, "menuItem1");
            // 
            // CmdAddProjects
            // 
            this.CmdAddProjects.Index = 3;
            resources.ApplyResources(this.CmdAddProjects, "CmdAddProjects");
            this.CmdAddProjects.Click += new System.EventHandler(this.CmdAddProjects_Click);
            // 
            // BtnReplaceInFiles
            // 
            resources.ApplyResources(this.BtnReplaceInFiles, "BtnReplaceInFiles");
            this.BtnReplaceInFiles.Name = "BtnReplaceInFiles";
            this.BtnReplaceInFiles.Click += new System.EventHandler(this.BtnReplaceInFiles_Click);
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem5,
            this.menuItem8});
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ExitMenuItem});
            resources.ApplyResources(this.menuItem2, "menuItem2");
            // 
            // ExitMenuItem
            // 
            this.ExitMenuItem.Index = 0;
            resources.ApplyResources(this.ExitMenuItem, "ExitMenuItem");
            this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.ConvertProjectMenuItem,
            this.menuItem3,
            this.OptionsMenuItem});
            resources.ApplyResources(this.menuItem5, "menuItem5");
            // 
            // ConvertProjectMenuItem
            // 
            this.ConvertProjectMenuItem.Index = 0;
            resources.ApplyResources(this.ConvertProjectMenuItem, "ConvertProjectMenuItem");
            this.ConvertProjectMenuItem.Click += new System.EventHandler(this.ConvertProjectMenuItem_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 1;
            resources.ApplyResources(this.menuItem3, "menuItem3");
            // 
            // OptionsMenuItem
            // 
            this.OptionsMenuItem.Index = 2;
            resources.ApplyResources(this.OptionsMenuItem, "OptionsMenuItem");
            this.OptionsMenuItem.Click += new System.EventHandler(this.OptionsMenuItem_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 2;
            this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.AboutMenuItem});
            resources.ApplyResources(this.menuItem8, "menuItem8");
            // 
            // AboutMenuItem
            // 
            this.AboutMenuItem.Index = 0;
            resources.ApplyResources(this.AboutMenuItem, "AboutMenuItem");
            this.AboutMenuItem.Click += new System.EventHandler(this.AboutMenuItem_Click);
            // 
            // CbReplaceCharWith
            // 
            this.CbReplaceCharWith.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CbReplaceCharWith.DropDownWidth = 149;
            this.CbReplaceCharWith.Items.AddRange(new object[] {
            resources.GetString("CbReplaceCharWith.Items"),
            resources.GetString("CbReplaceCharWith.Items1"),
            resources.GetString("CbReplaceCharWith.Items2")});
            resources.ApplyResources(this.CbReplaceCharWith, "CbReplaceCharWith");
            this.CbReplaceCharWith.Name = "CbReplaceCharWith";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // TeefyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.CbReplaceCharWith);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.BtnSaveAndClose);
            this.Controls.Add(this.BtnBrowseDir);
            this.Controls.Add(this.LabelStatus);
            this.Controls.Add(this.BtnSearchUp);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.CbFindWhat);
            this.Controls.Add(this.BtnFindNext);
            this.Controls.Add(this.BtnReplace);
            this.Controls.Add(this.BtnReplaceAll);
            this.Controls.Add(this.BtnReplaceAndFind);
            this.Controls.Add(this.BtnBookmarkAll);
            this.Controls.Add(this.BtnFindAll);
            this.Controls.Add(this.CbLookIn);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.BtnComment);
            this.Controls.Add(this.CbComments);
            this.Controls.Add(this.BtnReplaceInFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TeefyDialog";
            this.ShowInTaskbar = false;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.TeefyDialog_Closing);
            this.Load += new System.EventHandler(this.TeefyDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion
        ///////////////////////////////////////////////////////////////////////////
        //  Find any matching string
        //
        //
        private vsFindResult Find(Search.FindAction nAction)
        {
            // Maps the Look In text to a target, then hands over to the two-argument overload.
            // Example: "All Open Documents" gives vsFindTargetOpenDocuments; a folder list such as
            // "src;lib" matches no fixed string and gives vsFindTargetFiles; empty text returns
            // vsFindResultError without touching the status label.
            vsFindTarget nFindTarget = vsFindTarget.vsFindTargetCurrentDocument;

            if (CbLookIn.Text == TeefyDialog.msLookInCurrentSelection)
                nFindTarget = vsFindTarget.vsFindTargetCurrentDocumentSelection;
            else if (CbLookIn.Text == TeefyDialog.msLookInCurrentDocument)
                nFindTarget = vsFindTarget.vsFindTargetCurrentDocument;
            else if (CbLookIn.Text == TeefyDialog.msLookInCurrentProject)
                nFindTarget = vsFindTarget.vsFindTargetCurrentProject;
            else if (CbLookIn.Text == TeefyDialog.msLookInAllOpenDocuments)
                nFindTarget = vsFindTarget.vsFindTargetOpenDocuments;
            else if (CbLookIn.Text == TeefyDialog.msLookInAllSearchableItems)
                nFindTarget = vsFindTarget.vsFindTargetSolution;
            else if (CbLookIn.Text.Length > 0)
                nFindTarget = vsFindTarget.vsFindTargetFiles;
            else
                return vsFindResult.vsFindResultError;

            // The overload validates the target against the current IDE state and configures
            // mSearch before searching.
            return Find(nAction, nFindTarget);
        }//*** end Find()

        ///////////////////////////////////////////////////////////////////////////
        //  Find any matching string
        //
        private vsFindResult Find(Search.FindAction nAction, vsFindTarget nTarget)
        {
            // The checks below test CbLookIn.Text, not nTarget, so when ReplaceAllInFile passes
            // the current-document target while Look In holds a folder list, the active-window
            // checks are skipped. Scope is set only when Find What holds one of the five known
            // texts; otherwise mSearch keeps its previous scope.
            this.ClearStatus();

            // 
            //Determing the appropriate find target
            // 
            if (CbLookIn.Text.Length < 1)
            {
                // Empty Look In text stops here with a status message, before the IDE is queried.
                this.SetStatus("Specify where to look");
                return vsFindResult.vsFindResultError;
            }

            // The active window is required only for the document and selection choices; the other
            // choices validate against the solution or the open documents instead.
            EnvDTE.Window activeWindow = VisualTeefyApp.DTEApplication.ActiveWindow;
            if (CbLookIn.Text == TeefyDialog.msLookInCurrentDocument ||
                CbLookIn.Text == TeefyDialog.msLookInCurrentSelection)
            {
                if ( activeWindow == null)
                {
                    this.SetStatus("No active document");
                    return vsFindResult.vsFindResultError;
                }
            }

            if (CbLookIn.Text == TeefyDialog.msLookInCurrentSelection)
            {
                // A null selection falls through to the search; only a selection with empty text
                // stops it here.
                EnvDTE.TextSelection selection = (EnvDTE.TextSelection)activeWindow.Selection;
                if ( selection != null && selection.Text.Length < 1)
                {
                    this.SetStatus("No current selection. Please select text first.");
                    return vsFindResult.vsFindResultError;
                }
            }
            else if (CbLookIn.Text == TeefyDialog.msLookInCurrentProject)
            {
                // Current Project is rejected only when the solution has no projects at all; which
                // project counts as current is left to the search.
                if (VisualTeefyApp.DTEApplication.Solution.Projects.Count < 1)
                {
                    this.SetStatus("No current project.");
                    return vsFindResult.vsFindResultError;
                }
            }
            else if (CbLookIn.Text == TeefyDialog.msLookInAllOpenDocuments)
            {
                if (VisualTeefyApp.DTEApplication.Documents.Count < 1)
                {
                    this.SetStatus("No documents to search.");
                    return vsFindResult.vsFindResultError;
                }
            }
            else if (CbLookIn.Text == TeefyDialog.msLookInAllSearchableItems)
            {
                // All Searchable Items fails only when there are neither open documents nor
                // projects; either one alone is enough to go on.
                if (VisualTeefyApp.DTEApplication.Documents.Count < 1 &&
                    VisualTeefyApp.DTEApplication.Solution.Projects.Count < 1)
                {
                    this.SetStatus("No files to search.");
                    return vsFindResult.vsFindResultError;
                }
            }

            //
            // determine the scope of the search
            //
            if (this.CbFindWhat.Text == "All")
                mSearch.Scope = SearchData.SearchScope.All;
            else if (this.CbFindWhat.Text == "Variables")
                mSearch.Scope = SearchData.SearchScope.Variables;
            else if (this.CbFindWhat.Text == "Functions")
                mSearch.Scope = SearchData.SearchScope.Functions;
            else if (this.CbFindWhat.Text == "Literals")
                mSearch.Scope = SearchData.SearchScope.Literals;
            else if (this.CbFindWhat.Text == "Functions and Literals")
                mSearch.Scope = SearchData.SearchScope.Functions | SearchData.SearchScope.Literals;
            
            // set the target
            mSearch.Target = nTarget;

            // if files search path
            if (nTarget == vsFindTarget.vsFindTargetFiles)
                mSearch.SearchPath = CbLookIn.Text;

            // set the various search options
            mSearch.SkipComments = mOptionsDialog.SkipComments;
            // Direction comes from this form and the remaining options from the options dialog,
            // and all of them are rewritten on every call, so nothing goes stale between searches.
            mSearch.Backwards = this.BtnSearchUp.Checked;
            mSearch.ExcludeKeywords = mOptionsDialog.ExcludeKeywords;
            mSearch.FilesOfType = mOptionsDialog.FilesOfType.Text;
            // Writes straight into the search data object rather than through a Search property.
            mSearch.mSearchData.CharReplaceWith = this.CbReplaceCharWith.SelectedIndex;

            // This initial value is overwritten by the FindAndReplace result on the next
            // statement.
            vsFindResult nResult = vsFindResult.vsFindResultError;

            // go ahead
            nResult = mSearch.FindAndReplace(nAction);

            // "No match found" is shown only for the document and selection targets; a failed
            // search over projects, open documents or folders leaves the status empty unless the
            // manual help applies. Example: a match in the current document with IsManual set
            // shows the help text in red.
            if (nResult != vsFindResult.vsFindResultFound &&
                (mSearch.Target == vsFindTarget.vsFindTargetCurrentDocument ||
                 mSearch.Target == vsFindTarget.vsFindTargetCurrentDocumentSelection))
            {
                SetStatus("No match found");
            }
            else if (mSearch.IsManual)
            {
                SetStatus(mSearch.ManualHelpText, Color.Red);
            }

            // Callers such as ReplaceAllInFile and CmdCloseDocsWithNoMatch branch on this value,
            // and vsFindResultFound is the only result they treat as a hit.
            return nResult;

        }//*** end Find()

        
        //////////////////////////////////////////////////////////////////////////////
        //  
        private void SaveSettings()
        {
            // Writes under a current-user subkey, creating it on first use. Booleans are stored as
            // 1 or 0, combo selections as their indexes, and ExcludeKeywords as a string, all in
            // the forms RestoreSettings reads back. Any failure is rethrown to the caller,
            // TeefyDialog_Closing or ExitMenuItem_Click.
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey appKey = key.CreateSubKey("Software\\Autodesk\\VisualTeefy");

                // save the location of the window
                string sLocation = string.Format("{0},{1}",
                                                 this.Location.X,
                                                 this.Location.Y);
                // Stored as "X,Y", e.g. "120,45", which RestoreSettings splits on the comma.
                appKey.SetValue("TeefyDialog", sLocation);
                appKey.SetValue("FindWhat", this.CbFindWhat.SelectedIndex);
                appKey.SetValue("Backwards", this.BtnSearchUp.Checked ? 1:0);
                appKey.SetValue("SkipComments", this.mOptionsDialog.SkipComments ? 1 : 0);
                appKey.SetValue("TopMost", this.mOptionsDialog.KeepOnTop ? 1 : 0);
                appKey.SetValue("ExcludeKeywords", this.mOptionsDialog.ExcludeKeywords);
                appKey.SetValue("Comment", this.CbComments.SelectedIndex);
                appKey.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }//*** end SaveSettings()

        //////////////////////////////////////////////////////////////////////////////
        //  
        private void RestoreSettings()
        {
            // Opens the key read-only; when it does not exist every control keeps its constructor
            // default. Values missing from an existing key fall back to the defaults given to
            // GetValue: Search Up off, SkipComments and KeepOnTop on, no exclusions, first
            // comment, confirmation on, advanced off.
            try
            {
                Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
                Microsoft.Win32.RegistryKey appKey = key.OpenSubKey("Software\\Autodesk\\VisualTeefy");
                if (appKey == null)
                    return;

                // retrieve the location of the window
                string sLocation = (string)appKey.GetValue("TeefyDialog", "");
                // A stored value that is not exactly two comma-separated parts leaves the window
                // where it is; "120,45" moves it to (120, 45).
                if (sLocation != null && sLocation != "")
                {
                    string[] coords = sLocation.Split(',');
                    if (coords.Length == 2)
                    {
                        this.Location = new Point(Convert.ToInt32(coords[0]),
                                                  Convert.ToInt32(coords[1]));
                    }
                }

                // The casts expect integer values as SaveSettings writes them; a value of another
                // kind throws and is rethrown below.
                this.CbFindWhat.SelectedIndex = (int)appKey.GetValue("FindWhat", 0);
                this.BtnSearchUp.Checked = (int)appKey.GetValue("Backwards", 0) == 0 ? false : true;
                this.mOptionsDialog.SkipComments = (int)appKey.GetValue("SkipComments", 1) == 0 ? false : true;
                // Only the options dialog is updated; this.TopMost is set from KeepOnTop in the
                // constructor and in OptionsMenuItem_Click.
                this.mOptionsDialog.KeepOnTop = (int)appKey.GetValue("TopMost", 1) == 0 ? false : true;
                this.mOptionsDialog.ExcludeKeywords = (string)appKey.GetValue("ExcludeKeywords", "");
                this.CbComments.SelectedIndex = (int)appKey.GetValue("Comment", 0);
                // ConfirmReplaceAll and Advanced are read here but never written by SaveSettings,
                // so they keep their defaults unless the registry already holds them.
                this.mbConfirmReplaceAll = (int)appKey.GetValue("ConfirmReplaceAll", 1) == 0 ? false : true;
                bool bAdvanced = (int)appKey.GetValue("Advanced", 0) == 0 ? false : true;

                // The context menu, holding the time-stamp, close-without-match and add-projects
                // commands, is attached only when Advanced is non-zero; without it the form offers
                // no way to reach those three commands.
                if (bAdvanced)
                    this.ContextMenu = this.DlgContextMenu;
                appKey.Close();
            }
            catch (Exception e)
            {
                throw e;
            }
        }//*** end RestoreSettings()

        //////////////////////////////////////////////////////////////////////////////
        //  
        private void SetStatus(string sMsg) { this.SetStatus(sMsg, SystemColors.ControlText); }
        /// <summary>
        /// The one-argument overload passes ControlText, so a plain message also resets the red
        /// color left by a previous manual-help message.
        /// </summary>
        private void SetStatus(string sMsg, Color clr)
        {
            this.LabelStatus.Text = sMsg; 
            this.LabelStatus.ForeColor = clr; 
        }//*** end SetStatus()

        //////////////////////////////////////////////////////////////////////////////
        //  
        private void ClearStatus() { this.LabelStatus.Text = ""; }

        /// <summary>
        /// Each button hands its action to the one-argument Find, so the target always follows the
        /// current Look In text.
        /// </summary>
        private void BtnFindNext_Click(object sender, System.EventArgs e)
        {
            this.Find(Search.FindAction.Find);
        }

        private void BtnFindAll_Click(object sender, System.EventArgs e)
        {
            this.Find(Search.FindAction.FindAll);
        }

        private void BtnBookmarkAll_Click(object sender, System.EventArgs e)
        {
            this.Find(Search.FindAction.FindAndBookmarkAll);
        }

        private void BtnReplace_Click(object sender, System.EventArgs e)
        {
            this.Find(Search.FindAction.Replace);
        }

        private void BtnReplaceAndFind_Click(object sender, System.EventArgs e)
        {
            this.Find(Search.FindAction.ReplaceAndFind);
        }
        
        /// <summary>
        /// Replace All is accepted only for the selection and current-document choices; any other
        /// Look In text returns silently, with no status message.
        /// </summary>
        private void BtnReplaceAll_Click(object sender, System.EventArgs e)
        {
            if (!(CbLookIn.Text == TeefyDialog.msLookInCurrentSelection ||
                  CbLookIn.Text == TeefyDialog.msLookInCurrentDocument))
                return;

            if (this.mbConfirmReplaceAll)
            {
                // The position is captured before Hide and put back after Show, so the window
                // returns to the same place once the question is answered.
                Point prev = this.Location;
                this.Hide();

                bool bAbortReplaceAll = false;
                // Any answer other than OK, including closing the box, cancels the whole replace.
                if (MessageBox.Show(null,
                    "Are you sure you want to search and replace all the occurrences",
                    VisualTeefyApp.AppName,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                    bAbortReplaceAll = true;

                this.Show();
                this.Location = prev;

                if (bAbortReplaceAll)
                    return;
            }

            // go ahead with the affair 
            this.Find(Search.FindAction.ReplaceAll);
        }

        private void BtnClose_Click(object sender, System.EventArgs e)
        {
            
        }

        /// <summary>
        /// Cancelling the close keeps the form and its state alive for the next Show; settings are
        /// saved on every close attempt, after the window is hidden.
        /// </summary>
        private void TeefyDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // instead of terminating the dialog, just hide it
            this.Hide();
            this.SaveSettings();
            e.Cancel = true;
        }

        /// <summary>
        /// Load fires on the first showing only, and later closes merely hide the form, so the
        /// registry is read once per form instance.
        /// </summary>
        private void TeefyDialog_Load(object sender, System.EventArgs e)
        {
            this.RestoreSettings();
        }

        private void BtnAbout_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Only Current Document enables the single-document buttons; every other choice, Current
        /// Selection included, disables Find Next, Replace, Replace and Find, Bookmark All, Search
        /// Up and Replace All, while Find All stays usable.
        /// </summary>
        private void CbLookIn_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            this.ClearStatus();

            bool bEnable = CbLookIn.Text == TeefyDialog.msLookInCurrentDocument;
            this.BtnFindNext.Enabled = bEnable;
            this.BtnReplace.Enabled = bEnable;
            this.BtnReplaceAndFind.Enabled = bEnable;
            this.BtnBookmarkAll.Enabled = bEnable;
            this.BtnSearchUp.Enabled = bEnable;
            this.BtnReplaceAll.Enabled = bEnable;            
        }

        private void BtnOptions_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Inserts the chosen comment as a new line above the caret's line, at that line's
        /// indentation, in the active document window.
        /// </summary>
        private void BtnComment_Click(object sender, System.EventArgs e)
        {
            EnvDTE.Window window = VisualTeefyApp.DTEApplication.ActiveWindow;
            if (window == null || window.Type != EnvDTE.vsWindowType.vsWindowTypeDocument)
            {
                this.SetStatus("No active document");
                return;
            }

            EnvDTE.TextSelection selection = (EnvDTE.TextSelection)window.Selection;
            if (selection == null)
                return;

            selection.StartOfLine(vsStartOfLineOptions.vsStartOfLineOptionsFirstText, false);
            // Columns are 1-based, so text starting after eight spaces reports column 9 and yields
            // eight spaces of padding below.
            int nIndent = selection.CurrentColumn;
            
            // Moving to the first column puts the insertion point at the very start of the line,
            // so the new text and its newline land above the existing line.
            selection.StartOfLine(vsStartOfLineOptions.vsStartOfLineOptionsFirstColumn, false);
            string sIndent = "".PadLeft(nIndent-1, ' ');
            string sInsert = sIndent + this.CbComments.Text + "\n";
            selection.Insert(sInsert, (int)vsInsertFlags.vsInsertFlagsInsertAtStart);

            // Collapsing drops the inserted text from the selection before the caret is moved to a
            // line end.
            selection.Collapse();
            selection.EndOfLine(false);

        }

        /// <summary>
        /// When Look In already holds a folder list it pre-fills the folder dialog, so the user can
        /// edit it rather than start over.
        /// </summary>
        private void BtnBrowseDir_Click(object sender, System.EventArgs e)
        {
            FoldersDialog dlg = new FoldersDialog();
            if (this.IsLookInFolders())
            {
                dlg.Folders = this.CbLookIn.Text;
            }

            if (dlg.ShowDialog(this) != System.Windows.Forms.DialogResult.OK )
                return;

            if (dlg.Folders.Length < 1)
                return;

            // An entry is reused only when it holds exactly the chosen folders.
            int nIndex = CbLookIn.FindStringExact(dlg.Folders);
            if (nIndex < 0)
            {
                nIndex = CbLookIn.Items.Add(dlg.Folders);
            }

            // Selecting the folder entry raises SelectedIndexChanged, which disables the
            // single-document buttons because the text is no longer Current Document.
            CbLookIn.SelectedIndex = nIndex;
        }

        /// <summary>
        /// True for any text outside the five fixed choices, empty text included.
        /// </summary>
        private bool IsLookInFolders()
        {
            return !(CbLookIn.Text == TeefyDialog.msLookInCurrentSelection ||
                     CbLookIn.Text == TeefyDialog.msLookInCurrentDocument ||
                     CbLookIn.Text == TeefyDialog.msLookInAllOpenDocuments ||
                     CbLookIn.Text == TeefyDialog.msLookInAllSearchableItems ||
                     CbLookIn.Text == TeefyDialog.msLookInCurrentProject);
        }

        /// <summary>
        /// Shared by the two folder commands: nFlag 1 runs a replace-all in each file and nFlag 2 a
        /// find. Only the option fields are copied here; scope and target are set later by Find for
        /// each file. Example: folders "src; lib" are split on the semicolon and trimmed to "src"
        /// and "lib", and each is walked in turn.
        /// </summary>
        private void ProcessDirectories(int nFlag)
        {
            FoldersDialog dlgFolders = new FoldersDialog();
            if (dlgFolders.ShowDialog(this) != DialogResult.OK)
                return;

            if (dlgFolders.Folders.Length < 1)
                return;

            //
            // initialize the member variables
            //
            mSearch.SkipComments = mOptionsDialog.SkipComments;
            mSearch.Backwards = this.BtnSearchUp.Checked;
            mSearch.ExcludeKeywords = mOptionsDialog.ExcludeKeywords;
            mSearch.FilesOfType = mOptionsDialog.FilesOfType.Text;

            //
            // call the replace function per each path
            //

            string[] sPaths = dlgFolders.Folders.Split(';');
            foreach(string sPath in sPaths)
                this.ReplaceAllInDir(sPath.Trim(), nFlag);
        }

        /// <summary>
        /// Walks depth-first, handling every subfolder before the files in this folder.
        /// mbConfirmReplaceAll is switched off for the walk and restored both on the normal exit
        /// and on the unreadable-folder exit.
        /// </summary>
        private void ReplaceAllInDir(string sDir, int nFlag)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(sDir);
            if (!dirInfo.Exists)
                return;

            //
            // set this to off so that we don't pop-up unnecessary dialogs
            //
            bool bConfirmFlag = mbConfirmReplaceAll;
            mbConfirmReplaceAll = false;

            //
            // first go through the sub-dirs
            //

            DirectoryInfo[] dirs;
            try
            {
                dirs = dirInfo.GetDirectories();
            }
            catch (UnauthorizedAccessException)
            {
                // a folder that can't be read is skipped, as ReplaceAllInFile skips a bad file
                mbConfirmReplaceAll = bConfirmFlag;
                return;
            }
            foreach (DirectoryInfo dir in dirs)
            {
                ReplaceAllInDir(dir.FullName, nFlag);
            }

            //
            // second go through files in this dir
            //

            FileInfo[] files = dirInfo.GetFiles();
            foreach (FileInfo file in files)
            {
                // Each FilesOfType entry has its asterisks removed and is compared
                // case-insensitively with the file's extension; "*.cpp;*.h" gives ".cpp" and ".h",
                // so Main.CPP matches. A file matched by two entries is processed twice.
                string[] sExts = mOptionsDialog.FilesOfType.Text.Split(';');
                foreach (string sExt in sExts)
                {
                    string sExt1 = sExt.Replace("*", "");

                    if (String.Compare(file.Extension, sExt1, true) == 0 )
                    {
                        ReplaceAllInFile(file.FullName, nFlag);
                    }
                }
            }

            // restore it
            mbConfirmReplaceAll = bConfirmFlag;
        }

        /// <summary>
        /// Opens the file as a text document and runs Find with the current-document target, so the
        /// search acts on whichever document is active after Open. Attributes are read first so a
        /// read-only file can be detected. Any exception for this file is swallowed and the folder
        /// walk goes on.
        /// </summary>
        private void ReplaceAllInFile(string sFile, int nFlag)
        {
            try
            {
                FileAttributes attr = File.GetAttributes(sFile);

                // open the corresponding doc
                Document doc = VisualTeefyApp.DTEApplication.Documents.Open(sFile, "Text", false);
                if (doc == null)
                    return;

                // After a replace-all, an unchanged document (Saved still true) is closed without
                // saving; a changed, writable one is saved and closed; a changed read-only one is
                // left open in the editor.
                if (nFlag == 1)
                {
                    this.Find(Search.FindAction.ReplaceAll, vsFindTarget.vsFindTargetCurrentDocument);

                    // see if we made any changes
                    if (doc.Saved)
                    {
                        doc.Close(vsSaveChanges.vsSaveChangesNo);
                    }
                    else if ( (attr & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                    {
                        doc.Close(vsSaveChanges.vsSaveChangesYes);
                    }
                }
                else if (nFlag == 2)
                {
                    // For the find pass, a writable file with a match is closed with a save; a
                    // read-only file with a match stays open; a file without a match is closed
                    // without saving.
                    if (this.Find(Search.FindAction.Find, 
                                 vsFindTarget.vsFindTargetCurrentDocument) == vsFindResult.vsFindResultFound)
                    {
                        if ((attr & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                        {
                            doc.Close(vsSaveChanges.vsSaveChangesYes);
                        }
                    }
                    // close the doc
                    else
                    {
                        doc.Close(vsSaveChanges.vsSaveChangesNo);
                    }
                }
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// A semicolon-separated list is split and each entry handled by a recursive call. A single
        /// folder is then walked subfolders first. Missing or unreadable folders are skipped
        /// silently. An empty or blank list adds nothing.
        /// </summary>
        private void GetFiles(string sDirs, string sFileSpec, bool bRecursive, ArrayList fileInfoArray)
        {
            // trim the spaces
            if (sDirs.Trim().Length < 1)
                return;

            // Example: "a; b" splits into two entries, each trimmed and handled by its own call;
            // "a" alone yields one entry and falls through to the single-folder walk below.
            string[] aryDirs = sDirs.Split(';');
            if (aryDirs.Length > 1)
            {
                // call self recursively
                foreach (string sDir in aryDirs)
                    this.GetFiles(sDir.Trim(), sFileSpec, bRecursive, fileInfoArray);

                // no need to go any further
                return;
            }

            // now we have a single dir here
            DirectoryInfo dirInfo = new DirectoryInfo(aryDirs[0].Trim());
            if (!dirInfo.Exists)
                return;

            // recurse into the sub-dirs
            DirectoryInfo[] dirs;
            try
            {
                dirs = dirInfo.GetDirectories();
            }
            catch (UnauthorizedAccessException)
            {
                // a folder that can't be read is skipped like a missing one
                return;
            }
            // Each subfolder is handed back through this method as a one-entry list, so its files
            // are appended before the files of its parent.
            foreach (DirectoryInfo dir in dirs)
            {
                this.GetFiles(dir.FullName, sFileSpec, bRecursive, fileInfoArray);
            }

            // append all the matching files in this dir
            FileInfo[] files;
            // A null or empty spec collects every file; CmdAddProjects passes "*.vcproj".
            if (sFileSpec != null && sFileSpec.Length > 0)
                files = dirInfo.GetFiles(sFileSpec);
            else
                files = dirInfo.GetFiles();

            fileInfoArray.AddRange(files);
        }

        private void BtnSaveAndClose_Click(object sender, System.EventArgs e)
        {
            // Nothing happens when no document is active; otherwise the active document is saved
            // and closed.
            if (VisualTeefyApp.DTEApplication.ActiveDocument == null)
                return;

            VisualTeefyApp.DTEApplication.ActiveDocument.Close(vsSaveChanges.vsSaveChangesYes);
        }

        private void CmdCloseDocsWithNoMatch_Click(object sender, System.EventArgs e)
        {
            // Indexes run from 1, and Count is read again on each pass; after a close the index
            // steps back so the document that moves into the freed slot is checked next. Example:
            // with three documents, closing the first sends nCount back to 0, so the loop rechecks
            // slot 1, which now holds the former second document.
            for (int nCount=1; nCount <= VisualTeefyApp.DTEApplication.Documents.Count; nCount++)
            {
                try
                {
                    Document doc = VisualTeefyApp.DTEApplication.Documents.Item(nCount);
                    // Activation makes this document the one the Look In target refers to when
                    // Look In is Current Document or Current Selection.
                    doc.Activate();

                    if (this.Find(Search.FindAction.Find) != EnvDTE.vsFindResult.vsFindResultFound)
                    {
                        // The prompt option lets the user decide about unsaved edits before the
                        // document closes.
                        doc.Close(vsSaveChanges.vsSaveChangesPrompt);
                        nCount--;
                    }
                }
                catch(Exception)
                {
                }
            }
        }

        private void CmdTimeStampFiles_Click(object sender, System.EventArgs e)
        {
            // nFlag 2 runs a find in each matching file and saves those with a match.
            this.ProcessDirectories(2);
        }

        /// <summary>
        /// Collects every .vcproj file under the chosen folders and adds each to the open solution;
        /// a file that fails to add is counted and skipped, and the message reports only the number
        /// added.
        /// </summary>
        private void CmdAddProjects_Click(object sender, System.EventArgs e)
        {

            try
            {
                FoldersDialog dlgFolders = new FoldersDialog();
                if (dlgFolders.ShowDialog(this) != DialogResult.OK)
                    return;

                if (dlgFolders.Folders.Length < 1)
                    return;

                //
                // get all files matching filter
                //
                ArrayList aryFileInfo = new ArrayList();
                this.GetFiles(dlgFolders.Folders, "*.vcproj", true, aryFileInfo);

                //
                // loop through each file and add project to solution
                //
                EnvDTE.Solution sln = VisualTeefyApp.DTEApplication.Solution;
                int nFilesAdded = 0, nFilesFailed = 0;
                foreach (FileInfo fileInfo in aryFileInfo)
                {
                    try
                    {
                        // The false argument keeps the projects in the current solution instead of
                        // opening them in a new one.
                        sln.AddFromFile(fileInfo.FullName, false);
                        nFilesAdded++;
                    }
                    catch (Exception)
                    {
                        nFilesFailed++;
                    }
                }
                MessageBox.Show(String.Format("{0} project(s) added to the solution.", nFilesAdded));
            }
            catch( Exception)
            {}
        }

        private void BtnReplaceInFiles_Click(object sender, System.EventArgs e)
        {
            // nFlag 1 runs a replace-all in each matching file and saves the changed, writable
            // ones.
            this.ProcessDirectories(1);
        }

        private void CbComments_SelectedIndexChanged(object sender, System.EventArgs e)
        {
		
        }

        /// <summary>
        /// Asks for confirmation, then asks whether to add _CRT_SECURE_NO_DEPRECATE; answering Yes
        /// sets bBufferCheck false, which FixCompilerSettings uses to append the define. Every
        /// configuration of every project is then passed through the three Fix methods, and the
        /// info form is shown at the end whether or not any project converted.
        /// </summary>
        private void ConvertProjectMenuItem_Click(object sender, System.EventArgs e)
        {
            if ( System.Windows.Forms.MessageBox.Show(null, "Convert all the projects in this solution to support AutoCAD 2013?", 
                 VisualTeefyApp.AppName,
                System.Windows.Forms.MessageBoxButtons.YesNo, 
                 System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                return;

            bool bBufferCheck = true;
            if (System.Windows.Forms.MessageBox.Show(null, "Shall I turn off the default compiler Buffer-Overrun checking? \n\n#define _CRT_SECURE_NO_DEPRECATE?",
                VisualTeefyApp.AppName,
               System.Windows.Forms.MessageBoxButtons.YesNo, 
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                bBufferCheck = false;

            int nConversions = 0;

            // loop through all the projects
            foreach (EnvDTE.Project project in VisualTeefyApp.DTEApplication.Solution.Projects)
            {
                try
                {
                    nConversions = nConversions + 1;

                    // cast to vc project node
                    VCProjectEngine.VCProject vcProjectNode = (VCProject)project.Object;
                    // For a project that is not VC++, the cast of project.Object to VCProject
                    // throws, and the outer catch reports that project and moves on to the next.
                    VCProjectEngine.IVCCollection vcConfigCollection = (IVCCollection)vcProjectNode.Configurations;
                    VCProjectEngine.VCConfiguration vcConfigNode = null;

                    // loop through configurations
                    for (int nCount=1; nCount <= vcConfigCollection.Count; nCount++)
                    {
                        try
                        {
                            // Configurations are numbered from 1; a failure in one configuration
                            // is swallowed so the rest are still converted.
                            vcConfigNode = (VCProjectEngine.VCConfiguration)vcConfigCollection.Item(nCount);
                            this.FixGeneralSettings(vcConfigNode);

                            VCProjectEngine.VCPlatform platform = (VCPlatform)vcConfigNode.Platform;

                            IVCCollection vcToolCollection = (IVCCollection)vcConfigNode.Tools;

                            // Tools are looked up by name; a configuration without a compiler or
                            // linker tool throws here and is skipped by the catch below.
                            VCCLCompilerTool compilerTool = (VCCLCompilerTool)vcToolCollection.Item("VCCLCompilerTool");
                            this.FixCompilerSettings(compilerTool, bBufferCheck);

                            VCLinkerTool linkerTool = (VCLinkerTool)vcToolCollection.Item("VCLinkerTool");
                            this.FixLinkerSettings(linkerTool);
                        }
                        catch (Exception) { }
                    }
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(null, 
                        "Project " + project.FullName + " is not a VC++ project, skipping...", 
                        VisualTeefyApp.AppName,
                       System.Windows.Forms.MessageBoxButtons.OK,
                       System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }

            InfoForm frm = new InfoForm();
            frm.Show();
        }

        /// <summary>
        /// Sets the Unicode character set on the configuration; any exception becomes a false
        /// return.
        /// </summary>
        bool FixGeneralSettings(VCProjectEngine.VCConfiguration generalSettings)
        {
            try
            {
                VCProjectEngine.ConfigurationTypes confType = generalSettings.ConfigurationType;
                generalSettings.CharacterSet = VCProjectEngine.charSet.charSetUnicode;
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Drops the UNICODE-related and _CRT_SECURE_NO_DEPRECATE defines, re-appends the Unicode
        /// ones and, if requested, the CRT one, then strips _MBCS. The removals match only names
        /// preceded by a semicolon, and the presence checks are substring searches. Example:
        /// "WIN32;_MBCS" grows to "WIN32;_MBCS;UNICODE;_UNICODE;AD_UNICODE", and removing _MBCS
        /// plus the ";;" cleanup gives "WIN32;UNICODE;_UNICODE;AD_UNICODE".
        /// </summary>
        bool FixCompilerSettings(VCProjectEngine.VCCLCompilerTool compilerTool, bool bufferOverrun)
        {
            try
            {
                compilerTool.RuntimeTypeInfo = true;
                compilerTool.TreatWChar_tAsBuiltInType = true;
                compilerTool.RuntimeLibrary = runtimeLibraryOption.rtMultiThreadedDLL;

                // remove existing definitions that involve MBCS or UNICODE
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";UNICODE", "");
                // Each removal includes the leading semicolon, so "WIN32;_UNICODE" becomes
                // "WIN32"; a name at the very start of the list has no leading semicolon and is
                // left alone.
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";_UNICODE", "");
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";AD_UNICODE", "");
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";_CRT_SECURE_NO_DEPRECATE", "");

                // add unicode defs if not already there
                if (compilerTool.PreprocessorDefinitions.IndexOf("UNICODE") == -1)
                    compilerTool.PreprocessorDefinitions += ";UNICODE";
                // After ";UNICODE" has been appended, "_UNICODE" is still not a substring, because
                // the appended name is preceded by a semicolon, so this check still appends
                // ";_UNICODE".
                if (compilerTool.PreprocessorDefinitions.IndexOf("_UNICODE") == -1)
                    compilerTool.PreprocessorDefinitions += ";_UNICODE";
                if (compilerTool.PreprocessorDefinitions.IndexOf("AD_UNICODE") == -1)
                    compilerTool.PreprocessorDefinitions += ";AD_UNICODE";
                // The define was removed above, so it ends up present only when the user asked for
                // it, unless it stood first in the list.
                if (!bufferOverrun)
                    compilerTool.PreprocessorDefinitions += ";_CRT_SECURE_NO_DEPRECATE";

                // This removes the _MBCS define. The semicolon around it is left behind.
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace("_MBCS", "");
                // Two passes are needed because one pass on ";;;" leaves ";;". Example: "a;;;b"
                // becomes "a;;b", then "a;b".
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";;", ";");
                compilerTool.PreprocessorDefinitions = compilerTool.PreprocessorDefinitions.Replace(";;", ";");
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the space-separated AdditionalDependencies; when it is null, nothing changes
        /// and true is returned. Example: "acrx18.lib foo.lib" becomes "acrx19.lib foo.lib", loses
        /// acrx19.lib, gains ac1st19.lib in front (and accore.lib when the output file contains
        /// ".arx"), and finally gets rxapi.lib first: "rxapi.lib accore.lib ac1st19.lib  foo.lib".
        /// </summary>
        bool FixLinkerSettings(VCProjectEngine.VCLinkerTool linkerTool)
        {
            try
            {
                if (linkerTool.AdditionalDependencies != null)
                {
                    // replace existing version numbers
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("15", "19");
                    // These are plain substring replacements applied to the whole dependency
                    // string, so every occurrence of the digits changes, not only those inside
                    // library names.
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("16", "19");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("17", "19");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("18", "19");

                    // remove deprecated libraries
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("acedapi.lib", "");
                    // The renumbering above runs first, so names that carried one of the earlier
                    // numbers are also caught by these removals.
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("acrx19.lib", "");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("acutil19.lib", "");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("achapi19.lib", "");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("acsiobj.lib", "acismobj19.lib");
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("axauto19.lib", "axdb.lib");

                    // add ac1st19 lib
                    linkerTool.AdditionalDependencies = "ac1st19.lib " + linkerTool.AdditionalDependencies;
                    // Contains is a substring test on the output path; a null OutputFile throws
                    // here, and the method returns false after the earlier edits were already
                    // assigned.
                    if (linkerTool.OutputFile.Contains(".arx"))
                    {
                        linkerTool.AdditionalDependencies = "accore.lib " + linkerTool.AdditionalDependencies;
                    }

                    // Removing rxapi.lib before prepending it leaves exactly one copy, placed at
                    // the front of the list.
                    linkerTool.AdditionalDependencies = linkerTool.AdditionalDependencies.Replace("rxapi.lib", "");
                    linkerTool.AdditionalDependencies = "rxapi.lib " + linkerTool.AdditionalDependencies;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private void OptionsMenuItem_Click(object sender, System.EventArgs e)
        {
            // KeepOnTop is applied to the form only when the dialog is accepted; Cancel leaves
            // TopMost as it was.
            if (this.mOptionsDialog.ShowDialog(this) == DialogResult.OK)
                this.TopMost = mOptionsDialog.KeepOnTop;
        }

        private void AboutMenuItem_Click(object sender, System.EventArgs e)
        {
            AboutBox dlg = new AboutBox();
            // Shown modally with this form as owner; a new AboutBox is created on each click.
            dlg.ShowDialog(this);
        }

        private void ExitMenuItem_Click(object sender, System.EventArgs e)
        {
            // Hides and saves settings just as TeefyDialog_Closing does, but without raising the
            // Closing event, so the form stays alive for reuse.
            this.Hide();
            this.SaveSettings();
        }
    }
}
