using System;
using System.Collections.Generic;

namespace CydeVio
{
    /// <summary>
    /// A grid's columns, its named command actions and the objects shown in its rows.
    /// </summary>
    public class CommandSet<T> : ICommandSet<T>
    {
        public List<IManagedDataGridColumn> ColumnNames { get; set; } = new List<IManagedDataGridColumn>();

        public Dictionary<string, Action> Commands { get; set; } = new Dictionary<string, Action>();

        public List<T> Objects { get; set; } = new List<T>();
    }
}
