/*
 * Shows a preview in the active Revit view: one marker family instance per straight element,
 * placed at the end that lies first along a chosen direction. DisplaySelectedEndPrepSide works out
 * one point per straight and hands the list to previewTargetEndPreps. previewTargetEndPreps then
 * deletes the previous markers and places the new ones inside a single transaction. ArrowFamilies
 * holds the markers from the last successful preview, so each call replaces the earlier markers
 * instead of adding to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ObroLix.Annotation.DataModel;
using ObroLix.Hangers;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Vectors;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;

namespace ObroLix.Annotation
{
    internal class RandomsDataModel_Revit : IRandomsDataModel
    {
        private Document _doc;
        private FamilySymbol _missingElementSymbol;

        internal List<ITraversable_Revit> Straights { get; set; }
        internal List<FamilyInstance> ArrowFamilies = new List<FamilyInstance>();

        /// <summary>
        /// The base receives the settings and the view's right and up directions, both negated.
        /// </summary>
        internal RandomsDataModel_Revit(View activeView, List<ITraversable_Revit> straights,
            BradeLia.XMLSettings.SettingsXML<RandomsSettings> settings, FamilySymbol missingElementSymbol) : base(
            settings, activeView.RightDirection.AsVector3().Negate(), activeView.UpDirection.AsVector3().Negate())
        {
            Straights = straights;
            _doc = activeView.Document;
            _missingElementSymbol = missingElementSymbol;
        }

        public override void DisplaySelectedEndPrepSide(Vector3 vectorDirection)
        {
            var points = new List<XYZ>();

            foreach (var straight in Straights)
            {
                // Takes the connector that sorts first along vectorDirection as the starting
                // location for this straight.
                var defaultLocation = straight.ConnectorDatas.SortInDirection(vectorDirection, x => x.VectorCoordinate)
                    .FirstOrDefault().VectorCoordinate.AsXYZ();

                var outerPoints =
                    HangerHelpers.GetOuterPoints(new List<Element> {straight.Element}, defaultLocation,
                        OuterPointsCalcOption.Height);

                // When outer points are found, the highest one by Z replaces the connector
                // location; otherwise the connector location is used.
                if (outerPoints != null && outerPoints.Count > 0)
                    defaultLocation = outerPoints.OrderByDescending(p => p.Z).FirstOrDefault();

                points.Add(defaultLocation);
            }

            previewTargetEndPreps(points);
        }

        private void previewTargetEndPreps(List<XYZ> points)
        {
            using (var tx = new Transaction(_doc, "Preview End Prep Sides"))
            {
                tx.Start();
                try
                {
                    // Revit requires a family symbol to be active before NewFamilyInstance can
                    // place it.
                    if (_missingElementSymbol != null)
                        if (!_missingElementSymbol.IsActive)
                            _missingElementSymbol.Activate();

                    // Removes the markers of the previous preview so only the current set stays
                    // visible.
                    foreach (var fam in ArrowFamilies)
                        _doc.Delete(fam.Id);
                    ArrowFamilies = new List<FamilyInstance>();

                    foreach (var point in points)
                    {
                        var fam = _doc.Create.NewFamilyInstance(point, _missingElementSymbol, StructuralType.NonStructural);

                        ArrowFamilies.Add(fam);
                    }

                    tx.Commit();
                }
                catch (Exception e)
                {
                    // Any failure undoes every delete and placement made in this transaction; the
                    // error is logged and not rethrown.
                    tx.RollBack();
                    Log.Instance.Error(e);
                }
            }
        }
    }
}
