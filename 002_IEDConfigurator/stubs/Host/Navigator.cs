// Stands in for the PCM engineering framework (host): the navigator with the project's structures (trees)
// and their nodes. A node shows a data object in one structure; the same data object can have a node in
// several structures (InsertObject). A node's GuidValue is its data object's id, so GetObject(Guid) finds
// the object's node in any structure.

using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public interface IPCMNavigator
    {
        IPCMNavigatorStructure ActiveStructure { get; }

        IPCMNavigatorStructure[] GetStructures();

        IPCMNavigatorStructure GetStructure(DataStructureType structureType);
    }

    /// <summary>One structure (tree) of the project.</summary>
    public interface IPCMNavigatorStructure
    {
        DataStructureType StructureType { get; }

        IPCMNavigatorStructureObject SelectedObject { get; }

        IPCMNavigatorStructureObject GetRoot();

        /// <summary>The node of the object with that id, null if the object is not in this structure.</summary>
        IPCMNavigatorStructureObject GetObject(Guid guidValue);

        /// <summary>The node of that data object, null if the object is not in this structure.</summary>
        IPCMNavigatorStructureObject GetObject(IDataStructureObject dso);

        /// <summary>Creates an object of a registered object type below parent (calls the ObjectCreate hooks).</summary>
        IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName);

        /// <summary>Puts the object of nso (from any structure) into this structure below parent.</summary>
        IPCMNavigatorStructureObject InsertObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject parent);

        /// <summary>Removes the node and its subtree from this structure.</summary>
        void DeleteObject(IPCMNavigatorStructureObject nso);
    }

    /// <summary>A node of a structure.</summary>
    public interface IPCMNavigatorStructureObject
    {
        IPCMKernel Kernel { get; }

        IDataStructureObject Dso { get; }

        IPCMObjectType PCMObjectType { get; }

        string Caption { get; }

        Guid GuidValue { get; }

        DataStructureType StructureType { get; }

        IPCMNavigatorStructureObject GetParent();

        /// <summary>The child nodes of the node.</summary>
        IPCMNavigatorStructureObject[] GetAllNodesOnObject();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Implementations
{
    public class PCMNavigator : IPCMNavigator
    {
        private readonly List<PCMNavigatorStructure> structures = new List<PCMNavigatorStructure>();

        /// <summary>A project has one structure of every DataStructureType; the first is active.</summary>
        public PCMNavigator(PCMKernel kernel)
        {
            foreach (DataStructureType type in Enum.GetValues(typeof(DataStructureType)))
                structures.Add(new PCMNavigatorStructure(kernel, type));
            ActiveStructure = structures[0];
        }

        public IPCMNavigatorStructure ActiveStructure { get; set; }

        public IPCMNavigatorStructure[] GetStructures()
        {
            return structures.ToArray();
        }

        public IPCMNavigatorStructure GetStructure(DataStructureType structureType)
        {
            // List.Find gives null when no structure has that type; the constructor adds one per
            // value the enum defines.
            return structures.Find(s => s.StructureType == structureType);
        }
    }

    public class PCMNavigatorStructure : IPCMNavigatorStructure
    {
        private readonly PCMKernel kernel;
        /// <summary>
        /// SetRoot in the constructor sets this, so every structure has a root from then on; the
        /// loader may later swap it for another through SetRoot.
        /// </summary>
        private PCMNavigatorStructureObject root;

        public PCMNavigatorStructure(PCMKernel kernel, DataStructureType structureType)
        {
            this.kernel = kernel;
            StructureType = structureType;
            // A fresh structure is a single CONTAINER root whose type name is the structure type's
            // name.
            SetRoot(new DataStructureObject(structureType.ToString(), DataStructureObjectType.CONTAINER));
        }

        public DataStructureType StructureType { get; private set; }

        public IPCMNavigatorStructureObject SelectedObject { get; set; }

        internal PCMKernel Kernel
        {
            get { return kernel; }
        }

        public IPCMNavigatorStructureObject GetRoot()
        {
            return root;
        }

        public IPCMNavigatorStructureObject GetObject(Guid guidValue)
        {
            // A pre-order depth-first search from the root that returns the first node whose data
            // object has that id.
            return Find(root, n => n.GuidValue == guidValue);
        }

        public IPCMNavigatorStructureObject GetObject(IDataStructureObject dso)
        {
            return Find(root, n => n.Dso == dso);
        }

        public IPCMNavigatorStructureObject CreateObject(IPCMNavigatorStructureObject parent, string objectTypeName)
        {
            // The type must be registered before anything else happens; an unknown name throws
            // before the parent is checked.
            IPCMObjectType objectType = kernel.GetObjectTypeDescriptorInstance(objectTypeName);
            if (objectType == null)
                throw new ArgumentException("Object type '" + objectTypeName + "' is not registered.");
            // Throws unless parent is a node of this structure that is still reachable from its
            // root.
            PCMNavigatorStructureObject parentNode = OwnNode(parent);

            DataStructureObject dso = new DataStructureObject(objectTypeName, objectType.Type);
            // The new object gets the properties defined for its type name before any hook sees
            // it.
            kernel.AddDefinedProperties(dso);
            PCMNavigatorStructureObject node = new PCMNavigatorStructureObject(this, dso);

            // Hooks are optional. In the PreDoWork call the node has no parent yet and is not in
            // the tree; in the PostDoWork call it is attached and registered.
            IPCMStructureHooks hooks = objectType as IPCMStructureHooks;
            if (hooks != null)
                hooks.ObjectCreate(parentNode, node, HookPhase.PreDoWork);
            Attach(node, parentNode);
            if (hooks != null)
                hooks.ObjectCreate(parentNode, node, HookPhase.PostDoWork);
            return node;
        }

        public IPCMNavigatorStructureObject InsertObject(IPCMNavigatorStructureObject nso, IPCMNavigatorStructureObject parent)
        {
            PCMNavigatorStructureObject parentNode = OwnNode(parent);
            // A data object keeps at most one node here through this method: if it already has
            // one, that node and its subtree are moved instead of a second node being made.
            PCMNavigatorStructureObject node = (PCMNavigatorStructureObject)GetObject(nso.Dso);
            if (node == null)
            {
                node = new PCMNavigatorStructureObject(this, (DataStructureObject)nso.Dso);
            }
            else
            {
                // IsInSubtree walks up from the new parent. Moving A below its child B reaches A
                // from B and throws, because the move would cut the subtree off into a cycle.
                if (node == root || IsInSubtree(parentNode, node))
                    throw new ArgumentException("An object cannot be moved below itself.");
                // A moved node stays in this structure, so it is only detached and not forgotten;
                // its data object keeps the structure in its type collection.
                node.Parent.Children.Remove(node);
            }
            Attach(node, parentNode);
            return node;
        }

        public void DeleteObject(IPCMNavigatorStructureObject nso)
        {
            PCMNavigatorStructureObject node = OwnNode(nso);
            if (node == root)
                throw new ArgumentException("The root of a structure cannot be deleted.");
            // Detaching comes before Forget, so the GetObject search inside Forget no longer finds
            // the removed subtree.
            node.Parent.Children.Remove(node);
            Forget(node);
        }

        /// <summary>Adds a node for dso below parent (the loader builds the structures with it).</summary>
        internal PCMNavigatorStructureObject Add(DataStructureObject dso, PCMNavigatorStructureObject parent)
        {
            // Unlike CreateObject and InsertObject, this checks neither the parent's ownership nor
            // duplicates and calls no hooks.
            PCMNavigatorStructureObject node = new PCMNavigatorStructureObject(this, dso);
            Attach(node, parent);
            return node;
        }

        /// <summary>Makes dso the root of the (then empty) structure.</summary>
        internal PCMNavigatorStructureObject SetRoot(DataStructureObject dso)
        {
            PCMNavigatorStructureObject old = root;
            // The new root is set before the old tree is forgotten, so Forget searches only the
            // new tree. An old object is untagged unless it is the new root's data object.
            root = new PCMNavigatorStructureObject(this, dso);
            Register(dso);
            if (old != null)
                Forget(old);
            // Clearing the selection also drops a selection that pointed into the replaced tree.
            SelectedObject = null;
            return root;
        }

        private void Attach(PCMNavigatorStructureObject node, PCMNavigatorStructureObject parent)
        {
            node.Parent = parent;
            parent.Children.Add(node);
            // Registering tags the data object with this structure and binds it to the kernel's
            // property value set.
            Register((DataStructureObject)node.Dso);
        }

        private void Register(DataStructureObject dso)
        {
            // A data object shown several times in this structure is still listed under it only
            // once.
            if (!dso.DataStructureTypeCollection.Contains(StructureType))
                dso.DataStructureTypeCollection.Add(StructureType);
            dso.PropertyValueSet = kernel.PropertyValueSet;
        }

        private void Forget(PCMNavigatorStructureObject node)
        {
            // Children come first, so every node of the removed subtree is cleared from the
            // selection and untagged.
            foreach (PCMNavigatorStructureObject child in node.Children)
                Forget(child);
            if (SelectedObject == node)
                SelectedObject = null;
            // A data object that still has another node in this structure keeps the structure in
            // its collection.
            if (GetObject(node.Dso) == null)
                ((DataStructureObject)node.Dso).DataStructureTypeCollection.Remove(StructureType);
        }

        private PCMNavigatorStructureObject OwnNode(IPCMNavigatorStructureObject nso)
        {
            PCMNavigatorStructureObject node = nso as PCMNavigatorStructureObject;
            // Rejects other implementations of the interface, nodes of other structures, and nodes
            // that are no longer reachable from the root, such as deleted ones or old roots. The
            // root itself is accepted without a search.
            if (node == null || node.Structure != this || (node != root && Find(root, n => n == node) == null))
                throw new ArgumentException("The node is not in the " + StructureType + " structure.");
            return node;
        }

        private static bool IsInSubtree(PCMNavigatorStructureObject candidate, PCMNavigatorStructureObject top)
        {
            // Follows the Parent chain from candidate up to the root. The result is true when top
            // is candidate itself or one of its ancestors.
            for (PCMNavigatorStructureObject n = candidate; n != null; n = n.Parent)
            {
                if (n == top)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Recursive pre-order search, so the recursion is as deep as the tree.
        /// </summary>
        private static PCMNavigatorStructureObject Find(PCMNavigatorStructureObject node, Predicate<PCMNavigatorStructureObject> match)
        {
            if (match(node))
                return node;
            foreach (PCMNavigatorStructureObject child in node.Children)
            {
                PCMNavigatorStructureObject found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class PCMNavigatorStructureObject : IPCMNavigatorStructureObject
    {
        private readonly DataStructureObject dso;
        /// <summary>
        /// The fallback type is built once, from the data object's type name and kind at the node's
        /// creation.
        /// </summary>
        private readonly PlainObjectType ownType;

        internal PCMNavigatorStructureObject(PCMNavigatorStructure structure, DataStructureObject dso)
        {
            Structure = structure;
            this.dso = dso;
            ownType = new PlainObjectType(dso.ObjectTypeName, dso.DataStructureObjectType);
            Children = new List<PCMNavigatorStructureObject>();
        }

        internal PCMNavigatorStructure Structure { get; private set; }

        internal PCMNavigatorStructureObject Parent { get; set; }

        internal List<PCMNavigatorStructureObject> Children { get; private set; }

        public IPCMKernel Kernel
        {
            get { return Structure.Kernel; }
        }

        public IDataStructureObject Dso
        {
            get { return dso; }
        }

        /// <summary>The registered object type of the object's type name; a plain one while none is registered.</summary>
        public IPCMObjectType PCMObjectType
        {
            // The lookup runs on every read, so an object type registered after the node was made
            // takes effect at once.
            get { return Structure.Kernel.GetObjectTypeDescriptorInstance(dso.ObjectTypeName) ?? ownType; }
        }

        public string Caption
        {
            get { return dso.Caption; }
        }

        public Guid GuidValue
        {
            get { return dso.GuidValue; }
        }

        public DataStructureType StructureType
        {
            get { return Structure.StructureType; }
        }

        public IPCMNavigatorStructureObject GetParent()
        {
            return Parent;
        }

        public IPCMNavigatorStructureObject[] GetAllNodesOnObject()
        {
            // Returns a copy of the direct children only; changing the array does not change the
            // tree.
            return Children.ToArray();
        }

        public override string ToString()
        {
            return dso + " in " + StructureType;
        }
    }
}
