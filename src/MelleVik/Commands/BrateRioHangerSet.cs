using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using MelleVik.MepSystems;

namespace MelleVik.Commands
{
    /// <summary>
    /// A hanger and the seismic braces already placed on it.
    /// </summary>
    public class BrateRioHangerSet
    {
        public BrateRioHangerSet(FamilyInstance hanger)
        {
            Hanger = hanger;
            var box = hanger.get_BoundingBox(null);
            var nearby = box == null ? new List<FamilyInstance>() : new FilteredElementCollector(hanger.Document)
                .WherePasses(new BoundingBoxIntersectsFilter(new Outline(box.Min - new XYZ(1, 1, 1), box.Max + new XYZ(1, 1, 1))))
                .OfType<FamilyInstance>().Where(HangerAttachment.IsASeismic).ToList();
            Seismics = HangerAttachment.CalculateSeismicSupports(hanger, nearby, false).Select(s => new BrateRioSeismic(s, hanger)).ToList();
        }

        public FamilyInstance Hanger { get; }

        public List<BrateRioSeismic> Seismics { get; }
    }

    /// <summary>
    /// A placed seismic brace read back as a definition: a Gripple kit is a cable brace, a
    /// BRATERIO support a rigid one; reaching out (along its local X, which the placement turns)
    /// along the hanger's run it is longitudinal, across it lateral, otherwise splayed.
    /// </summary>
    public class BrateRioSeismic
    {
        public BrateRioSeismic(FamilyInstance seismic, FamilyInstance hanger)
        {
            FamilyInstance = seismic;
            var reach = seismic.HandOrientation;
            var configuration = isParallel(reach, hanger.FacingOrientation) ? BraceConfiguration.Longitudinal
                : isParallel(reach, hanger.HandOrientation) ? BraceConfiguration.Lateral
                : BraceConfiguration.Splayed;
            var type = seismic.Symbol.FamilyName == "Gripple Seismic Kit" ? BraceType.Cable : BraceType.Rigid;
            var point = Location?.Point ?? XYZ.Zero;
            Definition = new SeismicSupportDefinition(new Vector3((float)point.X, (float)point.Y, (float)point.Z),
                new Vector3((float)reach.X, (float)reach.Y, (float)reach.Z), type, configuration, hanger);
        }

        static bool isParallel(XYZ a, XYZ b)
        {
            return a.CrossProduct(b).GetLength() < 1e-9;
        }

        public FamilyInstance FamilyInstance { get; }

        public SeismicSupportDefinition Definition { get; }

        public LocationPoint Location
        {
            get { return FamilyInstance.Location as LocationPoint; }
        }
    }
}
