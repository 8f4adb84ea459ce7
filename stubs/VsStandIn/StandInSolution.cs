// Stands in for the host, Visual Studio: the solution, its projects and the VC++ project model,
// read from and written back to the .vcproj files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EnvDTE;
using Microsoft.VisualStudio.VCProjectEngine;

namespace VsStandIn
{
    /// <summary>
    /// Solution and its Projects in one object.
    /// </summary>
    public class StandInSolution
    {
        public List<StandInProject> ProjectList = new List<StandInProject>();

        public StandInSolution Projects { get { return this; } }
        public int Count { get { return ProjectList.Count; } }

        public IEnumerator GetEnumerator()
        {
            return ProjectList.Select(p => StandInProxy.For<Project>(p)).GetEnumerator();
        }

        /// <summary>
        /// bExclusive is ignored in this stub, so the project always joins the open solution; in
        /// Visual Studio, true closes the current solution and puts the project in a new one.
        /// </summary>
        public StandInProject AddFromFile(string sPath, bool bExclusive)
        {
            StandInProject project = new StandInProject(Path.GetFullPath(sPath));
            ProjectList.Add(project);
            return project;
        }
    }

    public class StandInProject
    {
        private StandInVcElement mVcProject;

        public StandInProject(string sFullName)
        {
            FullName = sFullName;
            if (Path.GetExtension(sFullName).ToLower() == ".vcproj")
                mVcProject = new StandInVcElement(this, XDocument.Load(sFullName, LoadOptions.PreserveWhitespace).Root);
        }

        public string FullName { get; private set; }

        public object Object
        {
            // A project that is not a .vcproj gives null here in this stub, whereas in Visual
            // Studio Object returns the project's own language object, such as a VSProject for a
            // C# project.
            get { return (mVcProject == null) ? null : StandInProxy.For<VCProject>(mVcProject); }
        }

        public IEnumerable<string> Files()
        {
            if (mVcProject == null)
                return new string[0];
            string sDir = Path.GetDirectoryName(FullName);
            return mVcProject.Element.Descendants("File").Select(f =>
                Path.GetFullPath(Path.Combine(sDir, ((string)f.Attribute("RelativePath")).Replace('\\', '/'))));
        }

        public void Save()
        {
            mVcProject.Element.Document.Save(FullName, SaveOptions.DisableFormatting);
        }
    }

    /// <summary>
    /// VCProject, VCConfiguration, VCPlatform and the tools: one element of the .vcproj file,
    /// whose attributes are the settings.
    /// </summary>
    public class StandInVcElement
    {
        public XElement Element;

        private StandInProject mProject;

        public StandInVcElement(StandInProject project, XElement element)
        {
            mProject = project;
            Element = element;
        }

        public object Configurations
        {
            get { return StandInProxy.For<IVCCollection>(new StandInVcCollection(mProject, Element.Descendants("Configuration"), typeof(VCConfiguration))); }
        }

        public object Tools
        {
            get { return StandInProxy.For<IVCCollection>(new StandInVcCollection(mProject, Element.Elements("Tool"), null)); }
        }

        public object Platform
        {
            get
            {
                string sName = Get("Name").Split('|').Last();
                XElement platform = Element.Document.Descendants("Platform").FirstOrDefault(p => (string)p.Attribute("Name") == sName);
                return (platform == null) ? null : StandInProxy.For<VCPlatform>(new StandInVcElement(mProject, platform));
            }
        }

        public ConfigurationTypes ConfigurationType
        {
            get { return (ConfigurationTypes)GetNumber("ConfigurationType"); }
        }

        public charSet CharacterSet
        {
            get { return (charSet)GetNumber("CharacterSet"); }
            set { Set("CharacterSet", ((int)value).ToString()); }
        }

        public bool RuntimeTypeInfo
        {
            get { return Get("RuntimeTypeInfo") == "true"; }
            set { Set("RuntimeTypeInfo", value ? "true" : "false"); }
        }

        public bool TreatWChar_tAsBuiltInType
        {
            get { return Get("TreatWChar_tAsBuiltInType") == "true"; }
            set { Set("TreatWChar_tAsBuiltInType", value ? "true" : "false"); }
        }

        public runtimeLibraryOption RuntimeLibrary
        {
            get { return (runtimeLibraryOption)GetNumber("RuntimeLibrary"); }
            set { Set("RuntimeLibrary", ((int)value).ToString()); }
        }

        public string PreprocessorDefinitions
        {
            get { return Get("PreprocessorDefinitions"); }
            set { Set("PreprocessorDefinitions", value); }
        }

        public string AdditionalDependencies
        {
            get { return Get("AdditionalDependencies"); }
            set { Set("AdditionalDependencies", value); }
        }

        public string OutputFile
        {
            get { return Get("OutputFile"); }
            set { Set("OutputFile", value); }
        }

        private string Get(string sName)
        {
            return (string)Element.Attribute(sName) ?? "";
        }

        private int GetNumber(string sName)
        {
            return (Get(sName) == "") ? 0 : Convert.ToInt32(Get(sName));
        }

        private void Set(string sName, string sValue)
        {
            Element.SetAttributeValue(sName, sValue);
            // Every setter writes the whole .vcproj to disk at once in this stub, while in Visual
            // Studio a changed setting stays in memory until the project is saved.
            mProject.Save();
        }
    }

    /// <summary>
    /// IVCCollection: by 1-based index or by name.
    /// </summary>
    public class StandInVcCollection
    {
        private List<XElement> mElements;
        private StandInProject mProject;
        private Type mType;

        public StandInVcCollection(StandInProject project, IEnumerable<XElement> elements, Type type)
        {
            mProject = project;
            mElements = elements.ToList();
            mType = type;
        }

        public object Item(object index)
        {
            XElement element = (index is string) ? mElements.FirstOrDefault(e => (string)e.Attribute("Name") == (string)index)
                                                  : mElements[Convert.ToInt32(index) - 1];
            if (element == null)
                return null;
            // a tool is the interface of its name, such as VCCLCompilerTool
            Type type = mType ?? typeof(VCProject).Assembly.GetType(typeof(VCProject).Namespace + "." + (string)element.Attribute("Name"));
            StandInVcElement item = new StandInVcElement(mProject, element);
            return (type == null) ? item : StandInProxy.For(item, type);
        }

        public int Count { get { return mElements.Count; } }
    }
}
