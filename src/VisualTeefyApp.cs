/*
 * Serves as the host's entry point: OnConnection keeps the automation object in a static field and
 * registers one named command, and QueryStatus and Exec answer only for that command's full name.
 * Exec creates the dialog on first use and shows it without blocking. The other connection
 * callbacks do nothing.
 */
using System;
using EnvDTE;
using EnvDTE80;
using Extensibility;

namespace VisualTeefy
{
    /// <summary>
    /// The add-in's connect class: the host creates it, connects it and routes its command here.
    /// </summary>
    public class VisualTeefyApp : IDTExtensibility2, IDTCommandTarget
    {
        /// <summary>
        /// Null until OnConnection runs; public and static, so any class can read it.
        /// </summary>
        public static DTE2 DTEApplication;
        public static string AppName = "VisualTeefy";

        private static string msCommandName = "VisualTeefy";
        private AddIn mAddIn;
        private TeefyDialog mTeefyDialog;

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            DTEApplication = (DTE2)application;
            mAddIn = (AddIn)addInInst;

            // one named command opens the dialog
            object[] contextGUIDS = new object[] { };
            // The two status flags are separate bits, 1 and 2, so adding them gives 3, the same as
            // combining them with |.
            DTEApplication.Commands.AddNamedCommand(mAddIn, msCommandName, AppName,
                "Converts C/C++ code to Unicode", true, 59, ref contextGUIDS,
                (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }

        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // The host passes the full name, ProgID plus a dot plus the command name; for any
            // other command, status is left as it came in.
            if (commandName == mAddIn.ProgID + "." + msCommandName)
                status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            if (commandName != mAddIn.ProgID + "." + msCommandName)
                return;

            // the dialog only hides itself when closed, so the one instance is shown again
            if (mTeefyDialog == null)
                mTeefyDialog = new TeefyDialog();
            mTeefyDialog.Show();
            handled = true;
        }
    }
}
