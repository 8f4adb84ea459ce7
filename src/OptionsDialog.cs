/*
 * Keeps the search options in private fields and copies them into the controls through
 * ShowOptions, which runs on construction, on each property set and when the form closes. OK
 * copies the controls back into the fields before closing. Cancel copies nothing, so the refresh
 * on close puts the kept values back and the next showing starts from them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualTeefy
{
    /// <summary>
    /// The search options. OK keeps what the controls show; Cancel puts the kept options back.
    /// </summary>
    public class OptionsDialog : Form
    {
        private CheckBox ChkKeepOnTop;
        private CheckBox ChkSkipComments;
        private Label label1;
        private TextBox TxtExcludeKeywords;
        private Label label2;
        /// <summary>
        /// Public, with no matching property: callers read the file patterns from its Text. The
        /// refresh on close resets it to msFilesOfType, so once the dialog has closed it holds the
        /// accepted patterns.
        /// </summary>
        public TextBox FilesOfType;
        private Button BtnOK;
        private Button BtnCancel;

        private bool mbKeepOnTop = true;
        private bool mbSkipComments = true;
        private string msExcludeKeywords = "";
        private string msFilesOfType = "*.c;*.cpp;*.cxx;*.h;*.hpp;*.inl";

        public OptionsDialog()
        {
            InitializeComponent();
            ShowOptions();
        }

        public bool KeepOnTop
        {
            get { return mbKeepOnTop; }
            set { mbKeepOnTop = value; ShowOptions(); }
        }

        public bool SkipComments
        {
            get { return mbSkipComments; }
            set { mbSkipComments = value; ShowOptions(); }
        }

        /// <summary>
        /// Comma-separated names left out of the search; never null.
        /// </summary>
        public string ExcludeKeywords
        {
            get { return msExcludeKeywords; }
            set { msExcludeKeywords = (value == null) ? "" : value; ShowOptions(); }
        }

        private void ShowOptions()
        {
            this.ChkKeepOnTop.Checked = mbKeepOnTop;
            this.ChkSkipComments.Checked = mbSkipComments;
            this.TxtExcludeKeywords.Text = msExcludeKeywords;
            this.FilesOfType.Text = msFilesOfType;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.ChkKeepOnTop = new System.Windows.Forms.CheckBox();
            this.ChkSkipComments = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TxtExcludeKeywords = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.FilesOfType = new System.Windows.Forms.TextBox();
            this.BtnOK = new System.Windows.Forms.Button();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ChkKeepOnTop
            // 
            this.ChkKeepOnTop.Location = new System.Drawing.Point(12, 12);
            this.ChkKeepOnTop.Name = "ChkKeepOnTop";
            this.ChkKeepOnTop.Size = new System.Drawing.Size(200, 20);
            this.ChkKeepOnTop.Text = "&Keep on top";
            // 
            // ChkSkipComments
            // 
            this.ChkSkipComments.Location = new System.Drawing.Point(12, 36);
            this.ChkSkipComments.Name = "ChkSkipComments";
            this.ChkSkipComments.Size = new System.Drawing.Size(200, 20);
            this.ChkSkipComments.Text = "&Skip comments";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 64);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 20);
            this.label1.Text = "&Exclude keywords:";
            // 
            // TxtExcludeKeywords
            // 
            this.TxtExcludeKeywords.Location = new System.Drawing.Point(136, 62);
            this.TxtExcludeKeywords.Name = "TxtExcludeKeywords";
            this.TxtExcludeKeywords.Size = new System.Drawing.Size(232, 20);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 20);
            this.label2.Text = "&Files of type:";
            // 
            // FilesOfType
            // 
            this.FilesOfType.Location = new System.Drawing.Point(136, 90);
            this.FilesOfType.Name = "FilesOfType";
            this.FilesOfType.Size = new System.Drawing.Size(232, 20);
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(212, 124);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(75, 23);
            this.BtnOK.Text = "OK";
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Location = new System.Drawing.Point(293, 124);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(75, 23);
            this.BtnCancel.Text = "Cancel";
            // 
            // OptionsDialog
            // 
            this.AcceptButton = this.BtnOK;
            this.CancelButton = this.BtnCancel;
            this.ClientSize = new System.Drawing.Size(380, 159);
            this.Controls.Add(this.ChkKeepOnTop);
            this.Controls.Add(this.ChkSkipComments);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TxtExcludeKeywords);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.FilesOfType);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.Closed += new System.EventHandler(this.OptionsDialog_Closed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void BtnOK_Click(object sender, System.EventArgs e)
        {
            mbKeepOnTop = this.ChkKeepOnTop.Checked;
            mbSkipComments = this.ChkSkipComments.Checked;
            msExcludeKeywords = this.TxtExcludeKeywords.Text;
            msFilesOfType = this.FilesOfType.Text;
            // BtnOK has no DialogResult of its own, so the fields are copied first and this
            // assignment then closes a modal dialog.
            this.DialogResult = DialogResult.OK;
        }

        private void OptionsDialog_Closed(object sender, System.EventArgs e)
        {
            // after OK this shows the kept options again; after Cancel it drops the edits
            ShowOptions();
        }
    }
}
