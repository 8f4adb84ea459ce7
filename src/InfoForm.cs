/*
 * Shows a fixed, read-only summary of what a project conversion changes, set in the designer code;
 * Close or Esc closes the form through BtnClose_Click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualTeefy
{
    /// <summary>
    /// Tells, after Convert Project, what the conversion changed in each configuration.
    /// </summary>
    public class InfoForm : Form
    {
        private TextBox TxtInfo;
        private Button BtnClose;

        public InfoForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.TxtInfo = new System.Windows.Forms.TextBox();
            this.BtnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TxtInfo
            // 
            this.TxtInfo.Location = new System.Drawing.Point(12, 12);
            this.TxtInfo.Multiline = true;
            this.TxtInfo.Name = "TxtInfo";
            this.TxtInfo.ReadOnly = true;
            this.TxtInfo.Size = new System.Drawing.Size(456, 200);
            this.TxtInfo.Text = "The projects of the solution were converted. In each configuration:\r\n" +
                "- General: Character Set is Use Unicode Character Set.\r\n" +
                "- C/C++: Enable Run-Time Type Info and Treat wchar_t as Built-in Type are Yes, the " +
                "Runtime Library is Multi-threaded DLL, _MBCS is removed and UNICODE, _UNICODE and " +
                "AD_UNICODE are defined (and _CRT_SECURE_NO_DEPRECATE when Buffer-Overrun checking was " +
                "turned off).\r\n" +
                "- Linker: the library versions are changed to 19, deprecated libraries are removed or " +
                "replaced, and ac1st19.lib, rxapi.lib (and accore.lib for an .arx) are added.\r\n\r\n" +
                "Rebuild all the projects.";
            // 
            // BtnClose
            // 
            this.BtnClose.Location = new System.Drawing.Point(393, 222);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(75, 23);
            this.BtnClose.Text = "Close";
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // InfoForm
            // 
            this.CancelButton = this.BtnClose;
            this.ClientSize = new System.Drawing.Size(480, 257);
            this.Controls.Add(this.TxtInfo);
            this.Controls.Add(this.BtnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoForm";
            this.Text = "Convert Project";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private void BtnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
