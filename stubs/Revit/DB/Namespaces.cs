// Stand-in for the host's API (Revit): the host has these namespaces; the add-in names them in usings but calls nothing in them yet.
namespace Autodesk.Revit.DB.IFC { static class ExporterIFCUtils { } }
namespace Autodesk.Revit.DB.Visual { static class AssetPropertyTypes { } }
