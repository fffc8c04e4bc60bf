// Stand-in for the host's API (Revit): the built-in categories and parameters that the add-in names.
using System;
namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Lists only the categories and built-in parameters the add-in names, and BuiltInParameters
    /// answers a few of those parameters from an element's own state, giving null where the element
    /// has no such value. The numbers are this stub's own sequence and are not Revit's values, so
    /// an integer category id taken from a real model does not map to the same member here.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_AnalysisDisplayStyle = -2000000,
        OST_Assemblies = -2000001,
        OST_CableTray = -2000002,
        OST_CableTrayFitting = -2000003,
        OST_CableTrayRun = -2000004,
        OST_Cameras = -2000005,
        OST_Ceilings = -2000006,
        OST_Columns = -2000007,
        OST_Conduit = -2000008,
        OST_ConduitFitting = -2000009,
        OST_ConduitRun = -2000010,
        OST_DetailComponents = -2000011,
        OST_Doors = -2000012,
        OST_DuctAccessory = -2000013,
        OST_DuctCurves = -2000014,
        OST_DuctFitting = -2000015,
        OST_DuctInsulations = -2000016,
        OST_DuctSystem = -2000017,
        OST_DuctTerminal = -2000018,
        OST_FabricReinforcement = -2000019,
        OST_FabricReinforcementWire = -2000020,
        OST_FabricationContainment = -2000021,
        OST_FabricationDuctwork = -2000022,
        OST_FabricationHangerHostRods = -2000023,
        OST_FabricationHangerInSystem = -2000024,
        OST_FabricationHangers = -2000025,
        OST_FabricationPipework = -2000026,
        OST_FlexDuctCurves = -2000027,
        OST_FlexPipeCurves = -2000028,
        OST_Floors = -2000029,
        OST_GenericAnnotation = -2000030,
        OST_GenericModel = -2000031,
        OST_Grids = -2000032,
        OST_IOSModelGroups = -2000033,
        OST_Levels = -2000034,
        OST_Lines = -2000035,
        OST_Materials = -2000036,
        OST_MechanicalEquipment = -2000037,
        OST_MultiCategoryTags = -2000038,
        OST_ParameterElements = -2000039,
        OST_PipeAccessory = -2000040,
        OST_PipeColumns = -2000041,
        OST_PipeCurves = -2000042,
        OST_PipeFitting = -2000043,
        OST_PipeInsulations = -2000044,
        OST_PipeSegments = -2000045,
        OST_PipingSystem = -2000046,
        OST_ProjectBasePoint = -2000047,
        OST_ProjectInformation = -2000048,
        OST_Ramps = -2000049,
        OST_RasterImages = -2000050,
        OST_Rebar = -2000051,
        OST_RebarHostedSubElems = -2000052,
        OST_RebarShape = -2000053,
        OST_RoofSoffit = -2000054,
        OST_Roofs = -2000055,
        OST_ScheduleGraphics = -2000056,
        OST_Schedules = -2000057,
        OST_SectionBox = -2000058,
        OST_SharedBasePoint = -2000059,
        OST_Sheets = -2000060,
        OST_Sprinklers = -2000061,
        OST_Stairs = -2000062,
        OST_StructConnections = -2000063,
        OST_StructuralColumns = -2000064,
        OST_StructuralFoundation = -2000065,
        OST_StructuralFraming = -2000066,
        OST_StructuralFramingOther = -2000067,
        OST_StructuralFramingSystem = -2000068,
        OST_StructuralTruss = -2000069,
        OST_Tags = -2000070,
        OST_TextNotes = -2000071,
        OST_TitleBlocks = -2000072,
        OST_Truss = -2000073,
        OST_Viewports = -2000074,
        OST_Views = -2000075,
        OST_VolumeOfInterest = -2000076,
        OST_Walls = -2000077,
        OST_Windows = -2000078,
        OST_CableTrayFittingTags = -2000079,
        OST_CableTrayTags = -2000080,
        OST_ConduitFittingTags = -2000081,
        OST_ConduitTags = -2000082,
        OST_DuctAccessoryTags = -2000083,
        OST_DuctFittingTags = -2000084,
        OST_DuctTags = -2000085,
        OST_FabricationContainmentTags = -2000086,
        OST_FabricationDuctworkTags = -2000087,
        OST_FabricationHangerTags = -2000088,
        OST_FabricationPipeworkTags = -2000089,
        OST_GenericModelTags = -2000090,
        OST_MechanicalEquipmentTags = -2000091,
        OST_PipeAccessoryTags = -2000092,
        OST_PipeFittingTags = -2000093,
        OST_PipeTags = -2000094,
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// As with the categories, these numbers are this stub's own sequence rather than Revit's
    /// parameter ids, and the list holds far fewer members than Revit's.
    /// </summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        ALL_MODEL_MARK = -1001000,
        ELEM_TYPE_PARAM = -1001001,
        ELEM_FAMILY_AND_TYPE_PARAM = -1001002,
        INSTANCE_REFERENCE_LEVEL_PARAM = -1001003,
        MATERIAL_ID_PARAM = -1001004,
        SHEET_NUMBER = -1001005,
        SHEET_WIDTH = -1001006,
        SHEET_HEIGHT = -1001007,
        BASEPOINT_EASTWEST_PARAM = -1001008,
        BASEPOINT_NORTHSOUTH_PARAM = -1001009,
        BASEPOINT_ELEVATION_PARAM = -1001010,
        BASEPOINT_ANGLETON_PARAM = -1001011,
        ELEM_FAMILY_PARAM = -1001012,
        ALL_MODEL_INSTANCE_COMMENTS = -1001013,
        INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM = -1001014,
        CURVE_ELEM_LENGTH = -1001015,
        RBS_PIPE_DIAMETER_PARAM = -1001016,
        RBS_PIPE_OUTER_DIAMETER = -1001017,
        RBS_CURVE_WIDTH_PARAM = -1001018,
        RBS_CURVE_HEIGHT_PARAM = -1001019,
        RBS_CURVE_DIAMETER_PARAM = -1001020,
        RBS_CONDUIT_DIAMETER_PARAM = -1001021,
        RBS_CONDUIT_OUTER_DIAM_PARAM = -1001022,
        RBS_CABLETRAY_WIDTH_PARAM = -1001023,
        RBS_CABLETRAY_HEIGHT_PARAM = -1001024,
    }

    /// <summary>The built-in parameters that an element answers from its own state.</summary>
    static class BuiltInParameters
    {
        internal static string NameOf(BuiltInParameter p)
        {
            switch (p)
            {
                case BuiltInParameter.ALL_MODEL_MARK: return "Mark";
                case BuiltInParameter.ELEM_TYPE_PARAM: return "Type";
                case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM: return "Family and Type";
                case BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM: return "Reference Level";
                case BuiltInParameter.MATERIAL_ID_PARAM: return "Material";
                case BuiltInParameter.SHEET_NUMBER: return "Sheet Number";
                case BuiltInParameter.SHEET_WIDTH: return "Sheet Width";
                case BuiltInParameter.SHEET_HEIGHT: return "Sheet Height";
                case BuiltInParameter.BASEPOINT_EASTWEST_PARAM: return "E/W";
                case BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM: return "N/S";
                case BuiltInParameter.BASEPOINT_ELEVATION_PARAM: return "Elev";
                case BuiltInParameter.BASEPOINT_ANGLETON_PARAM: return "Angle to True North";
                case BuiltInParameter.ELEM_FAMILY_PARAM: return "Family";
                case BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS: return "Comments";
                case BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM: return "Schedule Level";
                case BuiltInParameter.CURVE_ELEM_LENGTH: return "Length";
                case BuiltInParameter.RBS_PIPE_DIAMETER_PARAM: case BuiltInParameter.RBS_CURVE_DIAMETER_PARAM: return "Diameter";
                case BuiltInParameter.RBS_PIPE_OUTER_DIAMETER: case BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM: return "Outside Diameter";
                case BuiltInParameter.RBS_CURVE_WIDTH_PARAM: case BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM: return "Width";
                case BuiltInParameter.RBS_CURVE_HEIGHT_PARAM: case BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM: return "Height";
                case BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM: return "Diameter(Trade Size)";
                default: return p.ToString();
            }
        }

        internal static Parameter Computed(Element e, BuiltInParameter bip, StorageType st, Func<object> get, Func<object, bool> set = null, Func<string> text = null, ForgeTypeId spec = null) =>
            new Parameter(e, new InternalDefinition(NameOf(bip), spec ?? Parameter.DefaultSpec(st), bip), st, null) { getter = get, setter = set, valueString = text };

        internal static Parameter Make(Element e, BuiltInParameter bip)
        {
            switch (bip)
            {
                case BuiltInParameter.ALL_MODEL_MARK:
                case BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS:
                    return e.Category?.CategoryType == CategoryType.Model && !(e is ElementType) ? e.AddBuiltIn(bip, StorageType.String, "") : null;
                case BuiltInParameter.ELEM_TYPE_PARAM:
                case BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM:
                    if (e.GetTypeId() == ElementId.InvalidElementId) return null;
                    return Computed(e, bip, StorageType.ElementId, () => e.GetTypeId(), v => { e.ChangeTypeId((ElementId)v); return true; }, () =>
                    {
                        var t = e.Document?.GetElement(e.GetTypeId()) as ElementType;
                        return t == null ? null : bip == BuiltInParameter.ELEM_TYPE_PARAM || string.IsNullOrEmpty(t.FamilyName) ? t.Name : t.FamilyName + ": " + t.Name;
                    });
                case BuiltInParameter.ELEM_FAMILY_PARAM:
                    if (!(e.Document?.GetElement(e.GetTypeId()) is ElementType type)) return null;
                    return Computed(e, bip, StorageType.ElementId, () => (type as FamilySymbol)?.familyId ?? ElementId.InvalidElementId, text: () => type.FamilyName);
                case BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM:
                case BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM:
                    if (!(e is FamilyInstance || e is MEPCurve)) return null;
                    return Computed(e, bip, StorageType.ElementId, () => e.LevelId, v => { var o = e.LevelId; e.LevelId = (ElementId)v; e.Document?.LogUndo(() => e.LevelId = o); return true; });
                case BuiltInParameter.SHEET_NUMBER:
                    if (e is ViewSheet vs) return Computed(e, bip, StorageType.String, () => vs.SheetNumber, v => { vs.SheetNumber = (string)v; return true; });
                    if (e is FamilyInstance && e.Category?.BuiltInCategory == BuiltInCategory.OST_TitleBlocks && e.Document?.GetElement(e.OwnerViewId) is ViewSheet owner)
                        return Computed(e, bip, StorageType.String, () => owner.SheetNumber);
                    return null;
                default: return null;
            }
        }
    }
}
