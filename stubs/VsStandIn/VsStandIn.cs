// Stands in for the host, Visual Studio: opens the files it is given, creates the add-in and
// connects it the way the host does, and shows a main window with a Tools menu and the active
// document.
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using VisualTeefy;

namespace VsStandIn
{
    public class VsStandIn : Form
    {
        public StandInDte Dte = new StandInDte();
        public VisualTeefyApp AddIn = new VisualTeefyApp();
        public MenuItem ToolsMenu;

        private TextBox TxtDocument;
        private int mnShownVersion = -1;

        [STAThread]
        public static int Main(string[] args)
        {
            Application.Run(Start(args));
            return 0;
        }

        /// <summary>
        /// Opens the files (a .vcproj into the solution, the last file active) and connects the
        /// add-in; the main window is not shown yet.
        /// </summary>
        public static VsStandIn Start(string[] files)
        {
            VsStandIn host = new VsStandIn();
            foreach (string sFile in files)
            {
                if (Path.GetExtension(sFile).ToLower() == ".vcproj")
                    host.Dte.TheSolution.AddFromFile(sFile, false);
                else
                    host.Dte.Open(sFile, "Text", false);
            }

            Array custom = new object[0];
            host.AddIn.OnConnection(StandInProxy.For<DTE2>(host.Dte), ext_ConnectMode.ext_cm_Startup,
                StandInProxy.For<EnvDTE.AddIn>(new StandInAddIn("VisualTeefy.VisualTeefyApp", host.AddIn)), ref custom);
            host.AddIn.OnStartupComplete(ref custom);

            // each named command is an item of the Tools menu that calls the add-in's Exec
            foreach (string[] command in host.Dte.NamedCommands)
            {
                string sCommand = command[1];
                host.ToolsMenu.MenuItems.Add(command[0], delegate
                {
                    object oIn = null, oOut = null;
                    bool bHandled = false;
                    ((IDTCommandTarget)host.Dte.TheAddIn.Object).Exec(sCommand,
                        vsCommandExecOption.vsCommandExecOptionDoDefault, ref oIn, ref oOut, ref bHandled);
                });
            }
            return host;
        }

        public VsStandIn()
        {
            this.ToolsMenu = new MenuItem("&Tools");
            this.Menu = new MainMenu(new MenuItem[] { this.ToolsMenu });
            this.TxtDocument = new TextBox();
            this.TxtDocument.Dock = DockStyle.Fill;
            this.TxtDocument.Font = new Font(FontFamily.GenericMonospace, 10);
            this.TxtDocument.HideSelection = false;
            this.TxtDocument.Multiline = true;
            this.TxtDocument.ReadOnly = true;
            this.TxtDocument.ScrollBars = ScrollBars.Both;
            this.TxtDocument.WordWrap = false;
            this.TxtDocument.MouseUp += new MouseEventHandler(this.TxtDocument_MouseUp);
            this.Controls.Add(this.TxtDocument);
            this.ClientSize = new Size(640, 480);
            this.Text = "VsStandIn";
            Application.Idle += new EventHandler(this.ShowDocument);
        }

        /// <summary>
        /// Shows the active document with its selection once it has changed.
        /// </summary>
        private void ShowDocument(object sender, EventArgs e)
        {
            if (mnShownVersion == Dte.Version)
                return;
            mnShownVersion = Dte.Version;
            StandInDocument doc = Dte.ActiveDocument;
            this.Text = (doc == null) ? "VsStandIn" : doc.FullName + " - VsStandIn";
            this.TxtDocument.Text = (doc == null) ? "" : doc.Content;
            if (doc != null)
                this.TxtDocument.Select(doc.Top, doc.Bottom - doc.Top);
        }

        private void TxtDocument_MouseUp(object sender, MouseEventArgs e)
        {
            if (Dte.ActiveDocument != null)
                Dte.ActiveDocument.Select(this.TxtDocument.SelectionStart, this.TxtDocument.SelectionStart + this.TxtDocument.SelectionLength);
        }

        protected override void OnClosed(EventArgs e)
        {
            Application.Idle -= new EventHandler(this.ShowDocument);
            Array custom = new object[0];
            AddIn.OnBeginShutdown(ref custom);
            AddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            base.OnClosed(e);
        }
    }
}
