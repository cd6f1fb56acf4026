/*
 * Wraps one ResX file of a project and lists the cursor files it references. The constructor
 * splits the file's folder path into parts. The first read of CursorResources parses the ResX XML
 * once, keeping only file references to .ani or .cur files stored as byte arrays, and resolves
 * each relative path against those parts. Parse errors are swallowed, so a bad file gives an empty
 * list and a bad entry is simply left out.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using System.Xml;
using System.IO;

namespace ExtCursors.Design
{
    internal class ProjectResourceHolder
    {
        internal ProjectItem ProjectItem;
        internal string FilePath;
        internal string Filename;
        internal string NSPath;

        private string[] PathBits;
        private List<DesignCursorResources> _CursorResources;
        internal int _SelectedIndex = -1;

        internal ProjectResourceHolder(ProjectItem pProjectItem, string pFilename, string pNSPath, string pPath)
        {
            this.ProjectItem = pProjectItem;
            this.Filename = pFilename;
            // For example, pNSPath MyApp.Properties and Filename Resources.resx give
            // MyApp.Properties.Resources.
            this.NSPath = pNSPath + "." + System.IO.Path.GetFileNameWithoutExtension(this.Filename);
            this.FilePath = pPath;

            // A double backslash, as at the start of a network path, becomes ";" before splitting
            // so it stays inside one part instead of producing empty parts. ResolveRelativePath
            // turns it back into a double backslash.
            this.PathBits = this.FilePath.Replace('/', '\\').Replace("\\\\", ";").Split('\\');
        }

        private void BuildCursorResources()
        {
            // Ignore errors - just don't do anything

            if (this._CursorResources == null)
            {
                this._CursorResources = new List<DesignCursorResources>();

                try
                {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.Load(this.FilePath + "\\" + this.Filename);

                    // The XPath keeps only data elements whose type attribute begins with the
                    // ResXFileRef type name, that is, entries pointing to an external file.
                    XmlNodeList xNodes = xDoc.SelectNodes("/root/data[starts-with(@type,'System.Resources.ResXFileRef,')]");

                    string Name,
                           FilenameCheckWhole,
                           ResType,
                           NS,
                           VSVersion,
                           Culture,
                           PublicKeyToken;
                    XmlNode xNodeVal;
                    string strVal;
                    string[] strVals;

                    foreach (XmlElement xEle in xNodes)
                    {
                        try
                        {
                            Name = xEle.Attributes["name"].Value;
                            xNodeVal = xEle.SelectSingleNode("value/text()");
                            strVal = xNodeVal.Value;
                            // The value text holds the relative file path, then ";", then the
                            // stored type and its assembly details separated by commas. An entry
                            // with fewer parts throws when indexed and is skipped by the inner
                            // catch.
                            strVals = strVal.Split(';');
                            FilenameCheckWhole = this.ResolveRelativePath(strVals[0]);
                            strVal = strVals[1];
                            strVals = strVal.Split(',');
                            ResType = strVals[0].Trim();
                            NS = strVals[1].Trim();
                            VSVersion = strVals[2].Trim();
                            Culture = strVals[3].Trim();
                            PublicKeyToken = strVals[4].Trim();

                            string ext = System.IO.Path.GetExtension(FilenameCheckWhole).ToLower();
                            if (ext == ".ani" || ext == ".cur")
                            {
                                if (ResType.ToLower() == "system.byte[]")
                                {
                                    this._CursorResources.Add(new DesignCursorResources(Name, FilenameCheckWhole, ResType, NS, VSVersion, Culture, PublicKeyToken));
                                }
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            }
        }

        private string ResolveRelativePath(string RelPath)
        {
            string Path = RelPath.Replace('/', '\\');
            int _PathCount = this.PathBits.Length;

            // Each leading ..\ drops one trailing folder part. With FilePath C:\Proj\Res (parts
            // C:, Proj, Res) and ..\Cursors\a.cur, one part is dropped, giving
            // C:\Proj\Cursors\a.cur.
            while (Path.StartsWith("..\\"))
            {
                Path = Path.Substring(3);
                _PathCount--;
            }

            string NewPath = "";
            for (int iP = 0; iP < _PathCount; iP++)
            {
                NewPath = NewPath + this.PathBits[iP].Replace(";", "\\\\") + "\\";
            }

            return NewPath + Path;
        }

        internal List<DesignCursorResources> CursorResources
        {
            get
            {
                // Builds the list on first access only; later reads return the same list object.
                this.BuildCursorResources();
                return this._CursorResources;
            }
        }

        public override string ToString()
        {
            return Filename + " (" + this.NSPath + ")";
        }
    }
}
