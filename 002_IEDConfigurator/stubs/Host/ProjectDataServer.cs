// Stands in for the PCM engineering framework (host): the project data server, which tells the object
// types when a project has been opened or closed.

using System;
using System.Linq;
using DRAVEVIO.PCM.Data.Events;

namespace DRAVEVIO.PCM.Data.Events
{
    public class ProjectOpenedPostEventArgs : EventArgs
    {
        public ProjectOpenedPostEventArgs(string projectName)
        {
            ProjectName = projectName;
        }

        public string ProjectName { get; private set; }
    }

    public class ProjectClosedPostEventArgs : EventArgs
    {
        public ProjectClosedPostEventArgs(string projectName)
        {
            ProjectName = projectName;
        }

        public string ProjectName { get; private set; }
    }

    public delegate void ProjectOpenedPostEventHandler(ProjectOpenedPostEventArgs e);

    public delegate void ProjectClosedPostEventHandler(object sender, ProjectClosedPostEventArgs e);
}

namespace DRAVEVIO.PCM.Data
{
    /// <summary>The project data server (IPCMKernel.ProjectDataServer).</summary>
    public class ProjectDataServer
    {
        public ProjectDataServer(string projectName)
        {
            ProjectName = projectName;
        }

        public string ProjectName { get; private set; }

        /// <summary>Raised after a project has been opened.</summary>
        public event ProjectOpenedPostEventHandler OpenProjectPostEvent;

        /// <summary>Raised after a project has been closed.</summary>
        public event ProjectClosedPostEventHandler CloseProjectPostEvent;

        /// <summary>The handlers subscribed to the open and close events ("Class.Method"), open first.</summary>
        public string[] Subscribers
        {
            get
            {
                Delegate[] open = OpenProjectPostEvent == null ? new Delegate[0] : OpenProjectPostEvent.GetInvocationList();
                Delegate[] close = CloseProjectPostEvent == null ? new Delegate[0] : CloseProjectPostEvent.GetInvocationList();
                return Array.ConvertAll(open.Concat(close).ToArray(), d => d.Method.DeclaringType.Name + "." + d.Method.Name);
            }
        }

        /// <summary>Tells the subscribers that the project has been opened.</summary>
        public void RaiseOpenProjectPost()
        {
            ProjectOpenedPostEventHandler handler = OpenProjectPostEvent;
            if (handler != null)
                handler(new ProjectOpenedPostEventArgs(ProjectName));
        }

        /// <summary>Tells the subscribers that the project has been closed.</summary>
        public void RaiseCloseProjectPost()
        {
            ProjectClosedPostEventHandler handler = CloseProjectPostEvent;
            if (handler != null)
                handler(this, new ProjectClosedPostEventArgs(ProjectName));
        }
    }
}
