using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ObjectTypes.FI.PST
{
    /// <summary>
    /// A menu of the parameter setting tool: a menu holding menus, or (with a linked parameter)
    /// the entry of one parameter.
    /// </summary>
    public class ParameterMenu : IParameterMenu
    {
        private readonly string name;
        private string caption = "";
        private string linkedParameter = null;
        private IParameterMenu parent = null;
        private readonly List<IParameterMenu> menus = new List<IParameterMenu>();

        /// <summary>
        /// Creates an empty menu.
        /// </summary>
        /// <param name="name">Name (id) of the menu</param>
        public ParameterMenu(string name)
        {
            this.name = name;
        }

        /// <summary>Name (id) of the menu.</summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>Caption shown for the menu; empty when none is known.</summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>Native name of the parameter the menu shows, null for a menu holding menus.</summary>
        public string LinkedParameter
        {
            get { return linkedParameter; }
            set { linkedParameter = value; }
        }

        /// <summary>Menu holding this menu, null for a root menu.</summary>
        public IParameterMenu Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>Menus held by this menu, in order.</summary>
        public IParameterMenu[] Menus
        {
            get { return menus.ToArray(); }
        }

        /// <summary>
        /// Appends a menu to the menus held by this one (its Parent is left as it is).
        /// </summary>
        /// <param name="menu">Menu to append</param>
        public void addMenu(IParameterMenu menu)
        {
            menus.Add(menu);
        }
    }
}
