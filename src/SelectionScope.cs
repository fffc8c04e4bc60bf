/*
 * Scope of a selection: the selection, view or project. None alone lacks a Description label.
 */
using Autodesk.Revit.Attributes;

public enum SelectionScope
{
    None = 0,
    [System.ComponentModel.Description("Selection")]
    Selection = 1,
    [System.ComponentModel.Description("View")]
    View = 2,
    [System.ComponentModel.Description("Project")]
    Project = 3,
}
