/*
 * Holds the folder list as the raw text of one box, read and written through Folders; the browse
 * button appends each chosen folder and puts a semicolon before it unless the box is blank.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualTeefy
{
    /// <summary>
    /// Asks for the folders to work on, as a semicolon-separated list.
    /// </summary>
    public class FoldersDialog : Form
    {
        private Label label1;
        private TextBox TxtFolders;
        private Button BtnBrowse;
        private Button BtnOK;
        private Button BtnCancel;

        public FoldersDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gives the text exactly as typed: nothing here splits it, trims it or checks that the
        /// folders exist.
        /// </summary>
        public string Folders
        {
            get { return this.TxtFolders.Text; }
            set { this.TxtFolders.Text = value; }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.TxtFolders = new System.Windows.Forms.TextBox();
            this.BtnBrowse = new System.Windows.Forms.Button();
            this.BtnOK = new System.Windows.Forms.Button();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(356, 20);
            this.label1.Text = "&Folders (separated by ;):";
            // 
            // TxtFolders
            // 
            this.TxtFolders.Location = new System.Drawing.Point(12, 36);
            this.TxtFolders.Name = "TxtFolders";
            this.TxtFolders.Size = new System.Drawing.Size(320, 20);
            // 
            // BtnBrowse
            // 
            this.BtnBrowse.Location = new System.Drawing.Point(338, 34);
            this.BtnBrowse.Name = "BtnBrowse";
            this.BtnBrowse.Size = new System.Drawing.Size(30, 23);
            this.BtnBrowse.Text = "...";
            this.BtnBrowse.Click += new System.EventHandler(this.BtnBrowse_Click);
            // 
            // BtnOK
            // 
            this.BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOK.Location = new System.Drawing.Point(212, 70);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(75, 23);
            this.BtnOK.Text = "OK";
            // 
            // BtnCancel
            // 
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.Location = new System.Drawing.Point(293, 70);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(75, 23);
            this.BtnCancel.Text = "Cancel";
            // 
            // FoldersDialog
            // 
            this.AcceptButton = this.BtnOK;
            this.CancelButton = this.BtnCancel;
            this.ClientSize = new System.Drawing.Size(380, 105);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TxtFolders);
            this.Controls.Add(this.BtnBrowse);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FoldersDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Folders";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void BtnBrowse_Click(object sender, System.EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;

            // the picked folder is appended to the list
            if (this.TxtFolders.Text.Trim().Length > 0)
                this.TxtFolders.Text += ";";
            this.TxtFolders.Text += dlg.SelectedPath;
        }
    }
}
