// Stands in for the host, Visual Studio: the automation object (DTE2) with its documents, undo
// context, commands, add-in and Task List, as far as the add-in calls them.
using System;
using System.Collections.Generic;
using System.IO;
using EnvDTE;

namespace VsStandIn
{
    /// <summary>
    /// DTE2, Documents and UndoContext in one object.
    /// </summary>
    public class StandInDte
    {
        public List<StandInDocument> OpenDocuments = new List<StandInDocument>();
        public List<string[]> NamedCommands = new List<string[]>();
        public StandInTaskList TaskList = new StandInTaskList();
        public StandInSolution TheSolution = new StandInSolution();
        public StandInFind TheFind;
        public StandInAddIn TheAddIn;
        // bumped on every edit, selection or active document change, so the main window follows
        public int Version;
        public int UndoSteps;

        private StandInDocument mActiveDocument;
        private bool mbUndoOpen;
        private bool mbUndoEdited;

        public StandInDte()
        {
            TheFind = new StandInFind(this);
        }

        public StandInFind Find { get { return TheFind; } }
        public StandInDocument ActiveDocument { get { return mActiveDocument; } }
        public StandInDocument ActiveWindow { get { return mActiveDocument; } }
        public StandInDte UndoContext { get { return this; } }
        public StandInTaskList Windows { get { return TaskList; } }
        public StandInDte Documents { get { return this; } }
        public StandInSolution Solution { get { return TheSolution; } }
        public StandInDte Commands { get { return this; } }

        // Documents

        public int Count { get { return OpenDocuments.Count; } }

        public StandInDocument Item(object index)
        {
            return OpenDocuments[Convert.ToInt32(index) - 1];
        }

        public StandInDocument Open(string sPath, string sKind, bool bReadOnly)
        {
            string sFullName = Path.GetFullPath(sPath);
            StandInDocument doc = OpenDocuments.Find(d => d.FullName == sFullName);
            if (doc == null)
            {
                doc = new StandInDocument(this, sFullName, File.ReadAllText(sFullName));
                OpenDocuments.Add(doc);
            }
            doc.Activate();
            return doc;
        }

        public void SetActive(StandInDocument doc)
        {
            mActiveDocument = doc;
            Version++;
        }

        public void Remove(StandInDocument doc)
        {
            OpenDocuments.Remove(doc);
            if (mActiveDocument == doc)
                SetActive(OpenDocuments.Count > 0 ? OpenDocuments[OpenDocuments.Count - 1] : null);
        }

        // UndoContext: the edits made while it is open are one undo step

        public bool IsOpen { get { return mbUndoOpen; } }

        public void Open(string sName, bool bStrict)
        {
            mbUndoOpen = true;
            mbUndoEdited = false;
        }

        public void Close()
        {
            if (mbUndoEdited)
                UndoSteps++;
            mbUndoOpen = false;
        }

        public void Edited()
        {
            Version++;
            if (mbUndoOpen)
                mbUndoEdited = true;
            else
                UndoSteps++;
        }

        // Commands: a named command becomes an item of the main window's Tools menu

        public Command AddNamedCommand(StandInAddIn addIn, string sName, string sButtonText, string sTooltip,
            bool bMSOButton, int nBitmap, ref object[] aContextGUIDs, int nDisabledFlags)
        {
            TheAddIn = addIn;
            NamedCommands.Add(new string[] { sButtonText, addIn.ProgID + "." + sName });
            return null;
        }
    }

    /// <summary>
    /// AddIn: the add-in as the host knows it.
    /// </summary>
    public class StandInAddIn
    {
        public StandInAddIn(string sProgID, object oAddIn)
        {
            ProgID = sProgID;
            Object = oAddIn;
        }

        public string ProgID { get; private set; }
        public object Object { get; private set; }
    }

    /// <summary>
    /// Windows, the Task List window, TaskList and TaskItems in one object.
    /// </summary>
    public class StandInTaskList
    {
        public List<string> Tasks = new List<string>();

        public StandInTaskList Item(object kind) { return this; }
        public object Object { get { return StandInProxy.For<TaskList>(this); } }
        public vsWindowType Type { get { return vsWindowType.vsWindowTypeTaskList; } }
        public StandInTaskList TaskItems { get { return this; } }

        public TaskItem Add(string sCategory, string sSubCategory, string sDescription, vsTaskPriority nPriority,
            object oIcon, bool bCheckable, string sFile, int nLine, bool bCanUserDelete, bool bFlushItem)
        {
            string sTask = string.Format("Task: {0}({1}): {2}", sFile, nLine, sDescription);
            Tasks.Add(sTask);
            Console.WriteLine(sTask);
            return null;
        }
    }
}
