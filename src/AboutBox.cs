/*
 * Shows the add-in's name and the running assembly's version in a fixed-size dialog; OK is both
 * the accept and the cancel button, so Enter and Esc both close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VisualTeefy
{
    /// <summary>
    /// The add-in's name and version.
    /// </summary>
    public class AboutBox : Form
    {
        private Label LabelName;
        private Label LabelVersion;
        private Button BtnOK;

        public AboutBox()
        {
            InitializeComponent();
            this.LabelName.Text = VisualTeefyApp.AppName;
            this.LabelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.LabelName = new System.Windows.Forms.Label();
            this.LabelVersion = new System.Windows.Forms.Label();
            this.BtnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // LabelName
            // 
            this.LabelName.Location = new System.Drawing.Point(12, 12);
            this.LabelName.Name = "LabelName";
            this.LabelName.Size = new System.Drawing.Size(236, 20);
            // 
            // LabelVersion
            // 
            this.LabelVersion.Location = new System.Drawing.Point(12, 36);
            this.LabelVersion.Name = "LabelVersion";
            this.LabelVersion.Size = new System.Drawing.Size(236, 20);
            // 
            // BtnOK
            // 
            this.BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOK.Location = new System.Drawing.Point(173, 66);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(75, 23);
            this.BtnOK.Text = "OK";
            // 
            // AboutBox
            // 
            this.AcceptButton = this.BtnOK;
            this.CancelButton = this.BtnOK;
            this.ClientSize = new System.Drawing.Size(260, 101);
            this.Controls.Add(this.LabelName);
            this.Controls.Add(this.LabelVersion);
            this.Controls.Add(this.BtnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
