// Stand-in for Visual Studio's automation object (EnvDTE._DTE), not part of the library: Visual
// Studio can't run here. It serves one project from a folder on disk, answering only what the
// cursor resource dialog asks: Solution.Projects, a Project's Name, FullName and ProjectItems, and
// a ProjectItem's Name, Document and ProjectItems. Files are items with a Document; folders are
// items with ProjectItems and no Document. Each object is a RealProxy over its EnvDTE interface.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ExtCursors.Stubs
{
    public sealed class DteStandIn : RealProxy
    {
        private readonly Dictionary<string, Func<object>> _Members;

        private DteStandIn(Type type, Dictionary<string, Func<object>> members)
            : base(type)
        {
            _Members = members;
        }

        /// <summary>The automation object of a solution holding one project, named projectName,
        /// whose items are the files and folders of projectFolder.</summary>
        public static EnvDTE._DTE Create(string projectName, string projectFolder)
        {
            EnvDTE.Project project = Make<EnvDTE.Project>(new Members {
                { "get_Name", () => projectName },
                { "get_FullName", () => Path.Combine(projectFolder, projectName + ".csproj") },
                { "get_ProjectItems", () => Items(projectFolder) } });
            EnvDTE.Projects projects = Make<EnvDTE.Projects>(new Members { { "GetEnumerator", () => new object[] { project }.GetEnumerator() } });
            EnvDTE.Solution solution = Make<EnvDTE.Solution>(new Members { { "get_Projects", () => projects } });
            return Make<EnvDTE._DTE>(new Members { { "get_Solution", () => solution } });
        }

        private static EnvDTE.ProjectItems Items(string folder)
        {
            return Make<EnvDTE.ProjectItems>(new Members { { "GetEnumerator", () =>
            {
                List<object> items = new List<object>();
                foreach (string path in Directory.GetFileSystemEntries(folder))
                {
                    bool isFolder = Directory.Exists(path);
                    items.Add(Make<EnvDTE.ProjectItem>(new Members {
                        { "get_Name", () => Path.GetFileName(path) },
                        { "get_Document", () => isFolder ? null : Make<EnvDTE.Document>(new Members()) },
                        { "get_ProjectItems", () => isFolder ? Items(path) : null } }));
                }
                return items.GetEnumerator();
            } } });
        }

        private sealed class Members : Dictionary<string, Func<object>>
        {
        }

        /// <summary>A proxy of type T answering the given members, by their method names.</summary>
        private static T Make<T>(Members members)
        {
            return (T)new DteStandIn(typeof(T), members).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            Func<object> member;
            if (!_Members.TryGetValue(call.MethodName, out member))
            {
                return new ReturnMessage(new NotImplementedException(call.MethodName + " is not served by the stand-in."), call);
            }
            return new ReturnMessage(member(), null, 0, call.LogicalCallContext, call);
        }
    }
}
