using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using VsStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VisualTeefy.Tests
{
    /// <summary>
    /// Starts the host stand-in the way its Main does, on files written to a temporary folder,
    /// opens the dialog with the add-in's Tools menu command and clicks it as a user does.
    /// </summary>
    public abstract class TeefyTest : IDisposable
    {
        protected const string msKey = "Software\\Autodesk\\VisualTeefy";
        protected string msDir;
        protected VsStandIn.VsStandIn mHost;
        protected StringWriter mOutput = new StringWriter();
        // what each answered box said: a message box's text, else the form's name
        protected List<string> mAnswered = new List<string>();

        private TextWriter mOldOutput;
        private Queue<Tuple<string, Action<Form>>> mAnswers = new Queue<Tuple<string, Action<Form>>>();
        private Timer mTimer = new Timer();
        private Form mAnswering;

        protected TeefyTest()
        {
            msDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(msDir);
            Registry.CurrentUser.DeleteSubKeyTree(msKey, false);
            mOldOutput = Console.Out;
            Console.SetOut(mOutput);
            mTimer.Interval = 50;
            mTimer.Tick += new EventHandler(this.AnswerModalForm);
            mTimer.Start();
        }

        public void Dispose()
        {
            mTimer.Dispose();
            Console.SetOut(mOldOutput);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Directory.Delete(msDir, true);
            Assert.Empty(mAnswers);
        }

        protected string Write(string sName, string sText)
        {
            string sPath = Path.Combine(msDir, sName);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
            return sPath;
        }

        protected void SetSetting(string sName, object oValue)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(msKey))
                key.SetValue(sName, oValue);
        }

        /// <summary>
        /// Starts the host on the files and runs the add-in's command; returns the active document.
        /// </summary>
        protected StandInDocument Start(params string[] files)
        {
            mHost = VsStandIn.VsStandIn.Start(files);
            mHost.ToolsMenu.MenuItems[0].PerformClick();
            return mHost.Dte.ActiveDocument;
        }

        protected Form Dialog
        {
            get { return Application.OpenForms.Cast<Form>().Last(f => f.Name == "TeefyDialog"); }
        }

        protected T Control<T>(string sName) where T : Control
        {
            return (T)Dialog.Controls[sName];
        }

        protected void Click(string sButton)
        {
            Control<Button>(sButton).PerformClick();
        }

        protected string Status
        {
            get { return Control<Label>("LabelStatus").Text; }
        }

        protected void LookIn(string sText)
        {
            Control<ComboBox>("CbLookIn").SelectedItem = sText;
        }

        /// <summary>
        /// The next modal form that opens is answered: fill runs on it, then its button is clicked.
        /// </summary>
        protected void Answer(string sButton, Action<Form> fill = null)
        {
            mAnswers.Enqueue(Tuple.Create(sButton, fill));
        }

        protected void AnswerFolders(string sFolders)
        {
            Answer("OK", f => ((FoldersDialog)f).Folders = sFolders);
        }

        private void AnswerModalForm(object sender, EventArgs e)
        {
            if (mAnswering != null)
                return;
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (form == null)
                return;
            // an answered form is left alone until it closes
            mAnswering = form;
            form.VisibleChanged += delegate { mAnswering = null; };
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            mAnswered.Add(text != null ? (string)text.GetValue(form) : form.Name);
            // a form no answer was queued for is closed and shows up in mAnswered
            Tuple<string, Action<Form>> answer = (mAnswers.Count > 0) ? mAnswers.Dequeue() : Tuple.Create("Cancel", (Action<Form>)null);
            if (answer.Item2 != null)
                answer.Item2(form);
            form.Controls.OfType<Button>().Last(b => b.Text.Replace("&", "") == answer.Item1 || answer.Item1 == "Cancel").PerformClick();
        }
    }
}
