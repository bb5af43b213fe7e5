// Stands in for the PCM engineering framework (host): verbs (context menu entries) an object type offers
// on its objects, and the documents it lists for them.

using System;
using System.Collections.ObjectModel;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public class PCMVerbEventArgs : EventArgs
    {
        public PCMVerbEventArgs(IPCMNavigatorStructureObject nso)
        {
            Nso = nso;
        }

        /// <summary>The node the verb was chosen on.</summary>
        public IPCMNavigatorStructureObject Nso { get; private set; }
    }

    public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

    /// <summary>A context menu entry.</summary>
    public class PCMVerb
    {
        public PCMVerb(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }

        public event PCMVerbEventHandler Click;

        /// <summary>Chooses the verb on a node, as the framework does when the user clicks it.</summary>
        public void PerformClick(IPCMNavigatorStructureObject nso)
        {
            PCMVerbEventHandler handler = Click;
            if (handler != null)
                handler(this, new PCMVerbEventArgs(nso));
        }

        public override string ToString()
        {
            return Caption;
        }
    }

    public class PCMVerbCollection : Collection<PCMVerb>
    {
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools
{
    /// <summary>An object type that lists documents for its objects.</summary>
    public interface IPCMDocumentViewer
    {
        PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
    }

    /// <summary>A document entry: its caption and the file to open ("file?arguments" for a program).</summary>
    public class PCMDocumentVerb
    {
        public PCMDocumentVerb(string caption, string path)
        {
            Caption = caption;
            Path = path;
        }

        public string Caption { get; private set; }

        public string Path { get; private set; }

        public override string ToString()
        {
            return Caption + ": " + Path;
        }
    }

    public class PCMDocumentVerbCollection : Collection<PCMDocumentVerb>
    {
    }
}
