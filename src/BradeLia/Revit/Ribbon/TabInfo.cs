using System;
using System.Collections.Generic;

namespace BradeLia.Revit.Ribbon
{
    /// <summary>
    /// One ribbon tab: its name, the command base type whose subclasses get its buttons, and its
    /// panels in the order they appear.
    /// </summary>
    public class TabInfo
    {
        public TabInfo(string name, Type commandType, List<string> panels)
        {
            Name = name;
            CommandType = commandType;
            Panels = panels;
        }

        public string Name { get; }
        public Type CommandType { get; }
        public List<string> Panels { get; }
    }
}
