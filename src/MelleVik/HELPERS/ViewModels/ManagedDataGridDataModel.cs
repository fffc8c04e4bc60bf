/*
 * Holds the objects shown in a data grid and builds one column per public property of the first
 * object through reflection, naming each column by its DataTableColumnNameAttribute argument or
 * else by the property name, deduplicated and sorted. The column list is shared with the command
 * set, and visibility marks only the requested columns that are not in the always ignored set.
 */
using CydeVio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
namespace MelleVik.HELPERS.ViewModels
{
  public abstract class ManagedDataGridDataModel<T> : INotifyPropertyChanged
  {
    private CydeVio.ICommandSet<T> _commandSet { get; set; }
    /// <summary>
    /// Null when no command set was given.
    /// </summary>
    internal Dictionary<string, Action> Commands { get { return _commandSet?.Commands; } }
    public List<T> Objects { get; set; } = new List<T>();
    public List<IManagedDataGridColumn> ColumnNames { get; private protected set; } = new List<IManagedDataGridColumn>();
    private HashSet<string> _alwaysIgnoredColumns = new HashSet<string>();
    public ManagedDataGridDataModel()
    {
    }
    public ManagedDataGridDataModel(List<T> objects, IEnumerable<string> visibleColumnNames, IEnumerable<string> ignoredColumns, ICommandSet<T> commandSet) : this()
    {
      // Objects and the command set must be assigned before the columns are built, and commandSet
      // must not be null because the column list is stored through it; the ignored set must be
      // filled before visibility is applied.
      Objects = objects;
      _commandSet = commandSet;
      InitializeColumnNames();
      _alwaysIgnoredColumns = new HashSet<string>(ignoredColumns);
      UpdateColumnNameVisibility(new HashSet<string>(visibleColumnNames));
    }
    private void InitializeColumnNames()
    {
      ColumnNames = getColumnNames()
              .Distinct()
              .OrderBy(p => p)
              .Select(p => new ManagedDataGridColumn { Header = p })
              .OfType<IManagedDataGridColumn>()
              .ToList();
      _commandSet.ColumnNames = ColumnNames;
    }
    private List<string> getColumnNames(bool includeProperties = true, bool includeFields = false)
    {
      List<string> allPropertyNames = new List<string>();
      if (includeProperties)
      {
        // Columns come from the runtime type of the first object only, so an empty list gives no
        // columns; fields are left out unless asked for.
        var tObject = Objects.FirstOrDefault();
        var properties = tObject?.GetType().GetProperties().Select(prop => getDataTableAttributeColumnName(prop) ?? prop.Name).Distinct().ToList() ?? new List<string>();
        if (properties.Count > 0)
        {
          allPropertyNames.AddRange(properties);
        }
      }
      if (includeFields)
      {
        var tObject = Objects.FirstOrDefault();
        var fields = tObject?.GetType().GetFields().Select(prop => getDataTableAttributeColumnName(prop) ?? prop.Name).Distinct().ToList() ?? new List<string>();
        if (fields.Count > 0)
        {
          allPropertyNames.AddRange(fields);
        }
      }
      return allPropertyNames;
    }
    private protected string getDataTableAttributeColumnName(MemberInfo prop)
    {
      return prop.CustomAttributes.FirstOrDefault(p => p.AttributeType == typeof(BradeLia.Common.Attributes.DataTableColumnNameAttribute))?.ConstructorArguments.FirstOrDefault().Value.ToString() ?? prop.Name;
    }
    internal void UpdateColumnNameVisibility(HashSet<string> visibleColumnNames = null)
    {
      // A null or empty set hides every column; otherwise a column is shown only if requested and
      // not ignored, so columns A, B, C with visible {A, C} and ignored {C} leave only A shown.
      var columnsToShow = visibleColumnNames == null || visibleColumnNames.Count == 0 ?
                              new List<IManagedDataGridColumn>() :
                              ColumnNames.Where(p => visibleColumnNames.Contains(p.Header) && !_alwaysIgnoredColumns.Contains(p.Header)).ToList();
      var columnsToHide = ColumnNames.Except(columnsToShow).ToList();
      columnsToShow.ForEach(column =>
      {
        column.IsVisible = true;
      });
      columnsToHide.ForEach(p => p.IsVisible = false);
    }
    internal bool GetIsVisible(string columnName)
    {
      // An unknown column name reads as not visible.
      return ColumnNames.FirstOrDefault(p => p.Header == columnName)?.IsVisible ?? false;
    }
    public event PropertyChangedEventHandler PropertyChanged;
    public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
