/*
 * Groups, for one item type, a list of grid columns, named actions and the objects they act on.
 */
using System;
using System.Collections.Generic;

namespace CydeVio
{
    public interface ICommandSet<T>
    {
        List<IManagedDataGridColumn> ColumnNames { get; set; }

        Dictionary<string, Action> Commands { get; set; }

        List<T> Objects { get; set; }
    }
}
