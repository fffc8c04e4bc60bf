/*
 * Base type for report grid column definitions, each exposing an identifier and a header text that
 * subclasses supply.
 */
using System.Xml.Serialization;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.PropertyData;
using BradeLia.Logging;
using ObroLix.HELPERS;
using Autodesk.Revit.DB;

namespace FieldPoints
{
    public abstract class IPointReportingColDef
    {
        public abstract string Id { get; set; }
        public abstract string Header { get; set; }
    }
}
