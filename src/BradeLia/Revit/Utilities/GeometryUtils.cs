using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Elements;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.VectorMath;
using static BradeLia.Revit.Traversal.Selections;

namespace BradeLia.Revit.Utilities
{
    internal static class GeometryUtils
    {
        /// <summary>
        /// Combines the bounding boxes of all elements in an assembly
        /// </summary>
        /// <param name="assembly"></param>
        /// <returns>A bounding box for all the elements in an assembly</returns>
        public static BoundingBoxXYZ GetAssemblyElementsBBox(this AssemblyInstance assembly)
        {
            List<Element> elements = new List<Element>();

            foreach (ElementId assemblyId in assembly.GetMemberIds())
            {
                Element element = assembly.Document.GetElement(assemblyId);
                elements.Add(element);
            }

            return GetElementsBBox(elements);
        }

        public static XYZ GetBBoxCenter(BoundingBoxXYZ bBox)
        {
            try
            {
                // A null box makes this throw; the error is logged and null returned.
                return (bBox.Min.Add(bBox.Max)).Divide(2.0);
            }
            catch (System.Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return null;
        }

        public static XYZ GetCenter(this Element element, FormType formType)
        {
            // Boxes are taken in model space; a null box is only handled for single-direction
            // forms.
            BoundingBoxXYZ BBox = element.get_BoundingBox(null);

            if (formType.IsMultiDirection() == false)
            {
                if (BBox == null)
                {
                    // Without a box, a curve-located element uses its normalized midpoint and a
                    // point-located element its point.
                    if (element.Location is LocationCurve loc)
                        return loc.Curve.Evaluate(0.5, true);

                    if (element.Location is LocationPoint loc2)
                        return loc2.Point;

                    return null;
                }

                return GetBBoxCenter(BBox);
            }

            // Multi-direction forms use the connector-based fitting centre instead of the box.
            return getMultiDirectionCenter();

            XYZ getMultiDirectionCenter()
            {
                if (!(element is FabricationPart fab))
                {
                    if (!(element is FamilyInstance fitting))
                        return null;

                    return CalculateFittingCenterCoordinate(fitting);
                }

                // Null when the fitting has no point geometry or no end faces, since
                // GetFittingCenter then returns null.
                return GetFittingCenter(fab)?.Coord;
            }
        }

        public static BoundingBoxXYZ GetElementsBBox(Document doc, IEnumerable<ElementId> elementIds)
        {
            return GetElementsBBox(ElementSelections.GetElements(doc, elementIds, false));
        }

        public static BoundingBoxXYZ GetElementsBBox(this IEnumerable<Element> elements)
        {
            List<BoundingBoxXYZ> bBoxes = new List<BoundingBoxXYZ>();

            foreach (Element element in elements)
            {
                // Cameras are excluded because their boxes would stretch the combined extent far
                // beyond the model.
                if (element.Category is null || element.Category.Id.IntegerValue != (int) BuiltInCategory.OST_Cameras)
                {
                    BoundingBoxXYZ myBBox = null;

                    // Assemblies are measured through their members, since the assembly box itself
                    // may not enclose them.
                    if (element is AssemblyInstance assembly)
                    {
                        myBBox = GetAssemblyElementsBBox(assembly);
                    }
                    else
                    {
                        myBBox = element.get_BoundingBox(null);
                    }

                    if (myBBox != null)
                    {
                        bBoxes.Add(myBBox);
                    }
                }
            }

            return MergeBBoxes(bBoxes);
        }

        public static BoundingBoxXYZ GetElementsBBox(IEnumerable<Element> elements, View view)
        {
            List<BoundingBoxXYZ> bBoxes = new List<BoundingBoxXYZ>();

            foreach (Element element in elements)
            {
                if (element.Category is null || element.Category.Id.IntegerValue != (int) BuiltInCategory.OST_Cameras)
                {
                    BoundingBoxXYZ myBBox = null;

                    if (element is AssemblyInstance assembly)
                    {
                        myBBox = GetAssemblyElementsBBox(assembly);
                    }
                    else
                    {
                        // Boxes are taken with respect to the view; a null result is added and
                        // left for MergeBBoxes to skip.
                        myBBox = element.get_BoundingBox(view);
                    }

                    bBoxes.Add(myBBox);
                }
            }

            return MergeBBoxes(bBoxes);
        }

        public static BoundingBoxXYZ GetModelBBox(Document doc)
        {
            // Only view-independent instance elements are used, so annotation and types do not
            // widen the model box.
            return GetElementsBBox(new FilteredElementCollector(doc).WhereElementIsNotElementType().
                                       WhereElementIsViewIndependent().ToList());
        }

        public static BoundingBoxXYZ GetEnlargedBBox(this Element source, Length enlargeDistance)
        {
            // The length is converted to decimal feet, Revit's internal unit, before enlarging.
            return GetEnlargedBBox(source.get_BoundingBox(null), enlargeDistance[LengthUnits.DecimalFeet]);
        }

        /// <summary>
        /// Half the distance is added on each side, so each dimension grows by the full distance;
        /// enlarging 1 ft wide by 2 gives 3 ft.
        /// </summary>
        public static BoundingBoxXYZ GetEnlargedBBox(this BoundingBoxXYZ source, double enlargeDistance)
        {
            return new BoundingBoxXYZ
            {
                Min = new XYZ(source.Min.X - 0.5 * enlargeDistance, source.Min.Y - 0.5 * enlargeDistance,
                    source.Min.Z - 0.5 * enlargeDistance),
                Max = new XYZ(source.Max.X + 0.5 * enlargeDistance, source.Max.Y + 0.5 * enlargeDistance,
                    source.Max.Z + 0.5 * enlargeDistance)
            };
        }

        public static BoundingBoxXYZ MergeBBoxes(IEnumerable<BoundingBoxXYZ> bBoxes)
        {
            // Seeds are ten million feet, so merging no boxes (or only nulls) returns an inverted
            // box with Min at +1e7 and Max at -1e7; callers must treat that as empty.
            double minX = 10000000;
            double minY = 10000000;
            double minZ = 10000000;
            double maxX = -10000000;
            double maxY = -10000000;
            double maxZ = -10000000;

            foreach (BoundingBoxXYZ bBox in bBoxes)
            {
                // Null boxes are skipped, which is what lets the view-based overload add every
                // result unchecked.
                if (bBox == null) continue;

                if (bBox.Min.X < minX)
                {
                    minX = bBox.Min.X;
                }

                if (bBox.Min.Y < minY)
                {
                    minY = bBox.Min.Y;
                }

                if (bBox.Min.Z < minZ)
                {
                    minZ = bBox.Min.Z;
                }

                if (bBox.Max.X > maxX)
                {
                    maxX = bBox.Max.X;
                }

                if (bBox.Max.Y > maxY)
                {
                    maxY = bBox.Max.Y;
                }

                if (bBox.Max.Z > maxZ)
                {
                    maxZ = bBox.Max.Z;
                }
            }

            return new BoundingBoxXYZ { Min = new XYZ(minX, minY, minZ), Max = new XYZ(maxX, maxY, maxZ) };
        }

        internal static Solid CreateRectangularPrism(XYZ origin, XYZ heightDirection,
            XYZ facingDirection, double xLength, double yLength, double zHeight)
        {
            //Initialize relative local Coordinates
            //This can be positive or negative
            var main = facingDirection.CrossProduct(heightDirection);
            // The profile is centred on the origin at the base plane; the zero height term keeps
            // it there.
            var myPoint_A = origin.Add(facingDirection.Multiply(-xLength / 2))
                .Add(main.Multiply(-yLength / 2)).Add(heightDirection.Multiply(0));
            var myPoint_B = origin.Add(facingDirection.Multiply(-xLength / 2))
                .Add(main.Multiply(yLength / 2)).Add(heightDirection.Multiply(0));
            var myPoint_C = origin.Add(facingDirection.Multiply(xLength / 2))
                .Add(main.Multiply(yLength / 2)).Add(heightDirection.Multiply(0));
            var myPoint_D = origin.Add(facingDirection.Multiply(xLength / 2))
                .Add(main.Multiply(-yLength / 2)).Add(heightDirection.Multiply(0));

            List<Curve> profile = new List<Curve>();
            profile.Add(Line.CreateBound(myPoint_A, myPoint_B));
            profile.Add(Line.CreateBound(myPoint_B, myPoint_C));
            profile.Add(Line.CreateBound(myPoint_C, myPoint_D));
            profile.Add(Line.CreateBound(myPoint_D, myPoint_A));

            // The closed four-line loop is extruded along the height direction by zHeight.
            return projectAsSolid(heightDirection, zHeight, profile);
        }

        private static Solid projectAsSolid(XYZ direction, double zHeight, List<Curve> _profile)
        {
            CurveLoop currentLoop = CurveLoop.Create(_profile);
            // Invalid material and style ids leave the solid with no material or graphics style.
            SolidOptions options = new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { currentLoop }, direction, zHeight, options);
        }

        internal static List<Line> ConvertCoordsToLines(List<XYZ> coordinates, double shortCurveTolerance)
        {
            var lines = new List<Line>();

            foreach (var vec1 in coordinates)
            {
                foreach (var vec2 in coordinates)
                {
                    // Pairs closer than the short curve tolerance are skipped because
                    // Line.CreateBound rejects them; each surviving pair is added in both
                    // directions.
                    if (vec1.IsAlmostEqualTo(vec2) || vec1.DistanceTo(vec2) <= shortCurveTolerance)
                        continue;

                    lines.Add(Line.CreateBound(vec1, vec2));
                }
            }

            return lines;
        }

        public static Edge GetClosestParallelEdge(MEPCurve mepCurve, XYZ coord, XYZ direction)
        {
            List<Edge> edges = GetEdges(mepCurve).ToList();
            List<Edge> parallelEdges = new List<Edge>();

            foreach (Edge edge in edges)
            {
                if (!(edge.AsCurve() is Line line))
                    continue;

                // Edges match in either orientation, which is why the negated direction is also
                // tested; the direction is expected to be normalised.
                if (line.Direction.IsAlmostEqualTo(direction) || line.Direction.IsAlmostEqualTo(direction.Negate()))
                {
                    parallelEdges.Add(edge);
                }
            }

            if (parallelEdges.Count == 0)
            {
                return null;
            }

            if (parallelEdges.Count == 1)
            {
                return parallelEdges.First();
            }

            Edge closest = null;

            foreach (Edge edge in parallelEdges)
            {
                if (closest == null)
                {
                    closest = edge;
                    continue;
                }

                // Projected points are moved to the query's height, so only plan distance picks
                // the edge.
                XYZ a = ((edge.AsCurve() as Line).Project(coord)).XYZPoint;
                XYZ a2 = new XYZ(a.X, a.Y, coord.Z);
                XYZ b = ((closest.AsCurve() as Line).Project(coord)).XYZPoint;
                XYZ b2 = new XYZ(b.X, b.Y, coord.Z);

                if (a2.DistanceTo(coord) < b2.DistanceTo(coord))
                {
                    closest = edge;
                }
            }

            return closest;
        }

        public static Autodesk.Revit.DB.Point GetClosestPoint(FabricationPart part, XYZ coord)
        {
            Autodesk.Revit.DB.Point closest = null;

            foreach (Autodesk.Revit.DB.Point point in GetPoints(part))
            {
                if (closest == null)
                {
                    closest = point;
                    continue;
                }

                // Only plan distance decides; Z differences between points are ignored.
                XYZ a2 = new XYZ(point.Coord.X, point.Coord.Y, coord.Z);
                XYZ b2 = new XYZ(closest.Coord.X, closest.Coord.Y, coord.Z);

                if (a2.DistanceTo(coord) < b2.DistanceTo(coord))
                {
                    closest = point;
                }
            }

            return closest;
        }

        /// <summary>
        /// Retrieves the coordinates by applying geometry to the object. Either Hanger Line geometry inherent to a fabrication part,
        /// or geometry of an MEPCurve, or a Family Instance (such as Plate Click. both which initially had all geometry to be valid but
        /// getting valid geometry requires out of the box code to remove unneeded geometry)
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static List<XYZ> GetCoordsByGeometry(ITraversable_Revit element)
        {
            List<XYZ> coords = new List<XYZ>();

            if (element.Element is FabricationPart fabPart)
            {
                coords = GetCoordsByGeometry(fabPart, element.FormType);
            }
            else if (element.Element is MEPCurve mepCurve)
            {
                coords = GetCoordsByGeometry(mepCurve);
            }
            else if (element.Element is FamilyInstance fitting)
            {
                coords = GetCoordsByGeometry(fitting);
            }

            return coords;
        }

        public static List<XYZ> GetCoordsByGeometry(FabricationPart fabPart, FormType formType)
        {
            var coords = new List<XYZ>();

            try
            {
                var geoObjects = GetGeometryObjects(fabPart);

                //If we are a single straight part, just take the first curve as our trace coordinate.
                if (formType.IsStraight())
                {
                    // Along with this we need to also make sure we cover
                    // all faces of the component. We find all coordinates
                    // along the duct's top or bottom face and check to see
                    // which is different from the initial on
                    Document doc = fabPart.Document;
                    Curve _lineSource = ((LocationCurve)fabPart.Location).Curve;

                    var _coords = GetCoordsFromGeometry(new List<Curve>() { _lineSource });

                    //Retrieve all points of the duct along the top Face,am assuming that x.z for a point will be the same as hanger
                    var _faceCoords = GetClosestFaceByCoord(fabPart, _lineSource.GetEndPoint(0)).Triangulate().Vertices.ToList();

                    int i = 0;

                    foreach (XYZ coord in _coords)
                    {
                        var _newCoords = new List<XYZ>();

                        // The first sample contributes the face vertices unshifted; every later
                        // sample contributes a translated copy of them.
                        if (i == 0)
                        {
                            _newCoords = _faceCoords;
                        }
                        else
                        {
                            // Samples closer than the short curve tolerance to the first would
                            // make Line.CreateBound throw, so they are skipped before building the
                            // offset line.
                            if (coord.DistanceTo(_coords.First()) < doc.Application.ShortCurveTolerance)
                            {
                                continue;
                            }

                            //This is a line that creates the vectors between _coords and _coords.First used earlier in the function
                            var _line = Line.CreateBound(coord, _coords.First());

                            foreach (XYZ faceCoord in _faceCoords)
                            {
                                // Shifts each face vertex by the offset from the first sample to
                                // this one, i.e. copies the face outline along the location line;
                                // with a 1 ft line this yields the face plus six shifted copies at
                                // 2 inch steps.
                                XYZ newCoord = faceCoord.Add(_line.Direction.Negate().Multiply(_line.Length));
                                _newCoords.Add(newCoord);
                            }
                        }

                        coords.AddRange(_newCoords);

                        i++;
                    }
                }
                else if (formType.IsTeeOrWye() || formType == FormType.Cross || formType == FormType.CrossCoupling)
                {
                    foreach (Curve curve in geoObjects.OfType<Curve>())
                    {
                        Document doc = fabPart.Document;
                        var _coords = GetCoordsFromGeometry(new List<Curve>() { curve });

                        //Get which of the hanger's face is closer to the line itself and assume that the respective half of the duct is the hanger
                        var _hangerFace = GetClosestFaceByCoord(fabPart, curve.GetEndPoint(0)) as Face;
                        // Branch curves with no nearby planar face are skipped rather than
                        // aborting the whole part.
                        if (_hangerFace is null) continue;
                        
                        //Retrieve all points of the duct along the top Face, am assuming that x.z for a point will be the same as hanger
                        var _faceCoords = _hangerFace.Triangulate().Vertices.ToList();

                        int i = 0;

                        foreach (XYZ coord in _coords)
                        {
                            var _newCoords = new List<XYZ>();

                            if (i == 0)
                            {
                                _newCoords = _faceCoords;
                            }
                            else
                            {
                                if (coord.DistanceTo(_coords.First()) < doc.Application.ShortCurveTolerance)
                                {
                                    continue;
                                }

                                //This is a line that creates the vectors between _coords and _coords.First used earlier in the function
                                var _line = Line.CreateBound(coord, _coords.First());

                                foreach (XYZ faceCoord in _faceCoords)
                                {
                                    XYZ newCoord = faceCoord.Add(_line.Direction.Negate().Multiply(_line.Length));
                                    _newCoords.Add(newCoord);
                                }
                            }

                            coords.AddRange(_newCoords);
                            i++;
                        }
                    }
                }
                else
                {
                    coords.AddRange(getCoordsFromGeometry(geoObjects.OfType<Mesh>()));

                    if (formType == FormType.Valve)
                        coords.AddRange(GetCoordsFromGeometry(geoObjects.OfType<Curve>()));

                    //If we find no geometry, we should be able to afford using solids to get coordinates
                    //    This is a last resort solution
                    if (coords.Count == 0)
                    {
                        foreach (var solid in geoObjects.OfType<Solid>())
                        {
                            foreach (Face face in solid.Faces)
                            {
                                var _mesh = face.Triangulate();
                                if (_mesh == null)
                                    continue;

                                coords.AddRange(_mesh.Vertices);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return coords;
        }

        public static List<XYZ> GetCoordsByGeometry(MEPCurve mepCurve)
        {
            var coords = new List<XYZ>();

            var geoObjects = GetGeometryObjects(mepCurve);

            if ((mepCurve.Location as LocationCurve)?.Curve is Curve _lineSource)
            {
                Document doc = mepCurve.Document;
                var _coords = GetCoordsFromGeometry(new List<Curve>() { _lineSource });

                //Retrieve all points of the duct along the top Face, am assuming that x.z for a point will be the same as hanger
                var _faceCoords = GetClosestFaceByCoord(mepCurve, _lineSource.GetEndPoint(0)).Triangulate().Vertices.ToList();

                int i = 0;

                foreach (XYZ coord in _coords)
                {
                    var _newCoords = new List<XYZ>();
                    //We should have our face before the coordinates are stored
                    //when i equals 0
                    if (i == 0)
                    {
                        _newCoords = _faceCoords;
                    }
                    else
                    {
                        // Same tolerance guard as the fabrication overload; Line.CreateBound
                        // cannot take a degenerate segment.
                        if (coord.DistanceTo(_coords.First()) < doc.Application.ShortCurveTolerance)
                        {
                            continue;
                        }

                        //This is a line that creates the vectors between _coords and _coords.First used earlier in the function
                        var _line = Line.CreateBound(coord, _coords.First());

                        foreach (XYZ faceCoord in _faceCoords)
                        {
                            XYZ newCoord = faceCoord.Add(_line.Direction.Negate().Multiply(_line.Length));
                            _newCoords.Add(newCoord);
                        }
                    }

                    coords.AddRange(_newCoords);
                    i++;
                }
            }

            return coords;
        }

        public static List<XYZ> GetCoordsByGeometry(FamilyInstance familyInstance)
        {
            var coords = new List<XYZ>();

            var geoObjects = GetGeometryObjects(familyInstance);

            coords.AddRange(getCoordsFromGeometry(geoObjects.OfType<Autodesk.Revit.DB.Point>()));
            coords.AddRange(GetCoordsFromGeometry(geoObjects.OfType<Curve>()));
            coords.AddRange(getCoordsFromGeometry(geoObjects.OfType<Solid>()));

            return coords;
        }

        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Autodesk.Revit.DB.Point> points)
        {
            List<XYZ> coords = new List<XYZ>();

            foreach (Autodesk.Revit.DB.Point point in points)
            {
                coords.Add(point.Coord);
            }

            return coords;
        }

        internal static List<XYZ> GetCoordsFromGeometry(IEnumerable<Curve> curves)
        {
            var coords = new List<XYZ>();
            foreach (Curve curve in curves)
            {
                // Samples every 2 inches (1/6 ft) of length from the curve start; the far end
                // is only included when the length is an exact multiple, so a 0.5 ft curve yields
                // samples at 0, 0.1667, 0.3333 and 0.5 while a 0.4 ft curve stops at 0.3333.
                for (double length = 0; length <= curve.Length; length += .16666666666666666)
                {
                    var coord = curve.Evaluate(length / curve.Length, true);
                    coords.Add(coord);
                }
            }

            return coords;
        }

        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Mesh> meshes)
        {
            var coords = new List<XYZ>();

            foreach (Mesh mesh in meshes)
            {
                foreach (XYZ vertex in mesh.Vertices)
                {
                    coords.Add(vertex);
                }
            }

            return coords;
        }

        private static List<XYZ> getCoordsFromGeometry(IEnumerable<Solid> solids)
        {
            var coords = new List<XYZ>();

            foreach (Solid solid in solids)
            {
                foreach (Face face in solid.Faces)
                {
                    var mesh = face.Triangulate();
                    if (mesh == null)
                        continue;

                    foreach (XYZ vertex in mesh.Vertices)
                    {
                        coords.Add(vertex);
                    }
                }
            }

            return coords;
        }

        public static IEnumerable<Edge> GetEdges(Element element)
        {
            List<Edge> edges = new List<Edge>();

            foreach (Solid solid in GetSolids(element))
            {
                edges.AddRange(solid.Edges.Cast<Edge>());
            }

            return edges;
        }

        public static PlanarFace GetClosestFaceByCoord(Element element, XYZ coordinate)
        {
            return GetClosestFaceByCoord(GetPlanarFaces(element), coordinate);
        }

        public static PlanarFace GetClosestFaceByCoord(IEnumerable<Solid> geometry, XYZ coordinate)
        {
            if (geometry.Count() == 0)
                return null;

            List<PlanarFace> planarFaces = new List<PlanarFace>();

            foreach (Solid solid in geometry)
            {
                foreach (Face face in solid.Faces)
                {
                    if (face is PlanarFace planarFace)
                    {
                        planarFaces.Add(planarFace);
                    }
                }
            }

            return GetClosestFaceByCoord(planarFaces, coordinate);
        }

        public static PlanarFace GetClosestFaceByCoord(IEnumerable<PlanarFace> geometry, XYZ coordinate)
        {
            if (geometry.Count() == 0)
                return null;

            foreach (PlanarFace face in geometry)
            {
                // An exact origin match short-circuits the distance search and returns the first
                // such face.
                if (face.Origin.IsAlmostEqualTo(coordinate))
                {
                    return face;
                }
            }

            // Nulls are removed here, but the origin loop above has already dereferenced every
            // face.
            List<PlanarFace> planarFaces = geometry.Where(p => p != null).Cast<PlanarFace>().ToList();

            PlanarFace closest = planarFaces.FirstOrDefault();

            foreach (PlanarFace face in planarFaces)
            {
                // Ties keep the earlier face, so the result depends on the enumeration order of
                // the solids.
                if (face.Origin.DistanceTo(coordinate) < closest.Origin.DistanceTo(coordinate))
                {
                    closest = face;
                }
            }

            return closest;
        }

        public static List<PlanarFace> GetFacesByCoords(Element element, List<XYZ> coordinates)
        {
            List<PlanarFace> closestFaces = new List<PlanarFace>();

            IEnumerable<PlanarFace> planarFaces = GetPlanarFaces(element);

            foreach (XYZ coordinate in coordinates)
            {
                PlanarFace closestFace = GetClosestFaceByCoord(planarFaces, coordinate);
                if (closestFace != null)
                {
                    closestFaces.Add(closestFace);
                }
            }

            return closestFaces;
        }

        /// <summary>
        /// Conditionally gets the geometry objects of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IEnumerable<GeometryObject> GetGeometryObjects(Element element)
        {
            return GetGeometryObjects(element, ViewDetailLevel.Fine);
        }

        /// <summary>
        /// Conditionally gets the geometry objects of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IEnumerable<GeometryObject> GetGeometryObjects(Element element, ViewDetailLevel viewDetailLevel)
        {
            /* Iterating through the whole geometryElement is as terrible
            idea... Why?
            - It consists of abstract class objects.
            - Worse, many sub-level objects are class instances as well,
              which simply do not provide any real geometry objects,
              but access to symbol and/or instance geometry.
            - Lastly, it is not possible to get the type of the geometry
              element except by a trial and error approch as a general
              solution. The GeometryObject can be Point, Curve,
              Surface, and Solid, and that certainly cannot be
              accessed using a general accessor method.  */

            List<GeometryObject> geoObjects = new List<GeometryObject>();
            try
            {
                // Only visible and complex geometry is kept; objects flagged invisible are dropped
                // even though IncludeNonVisibleObjects asks Revit for them.
                var _validVisibilities = new HashSet<Visibility>() { Visibility.Visible, Visibility.Complex };

                var opts = new Options();
                opts.DetailLevel = viewDetailLevel;
                // References are computed so the returned faces and edges can be used for
                // dimensions and placement.
                opts.ComputeReferences = true;
                opts.IncludeNonVisibleObjects = true;
                var geometryElement = element.get_Geometry(opts);

                if (geometryElement == null)
                {
                    return geoObjects;
                }

                //Copy removes iterator lock on the Collection so its altering can occur.
                foreach (var go in geometryElement.ToList().Where(p => _validVisibilities.Contains(p.Visibility)))
                {
                    // Instances are flattened into model coordinates through GetInstanceGeometry,
                    // so nested symbol geometry comes back already transformed.
                    if (go is GeometryInstance instance)
                    {
                        foreach (var giGeo in instance.GetInstanceGeometry().ToList().
                                     Where(p => _validVisibilities.Contains(p.Visibility)).ToList())
                        {
                            geoObjects.Add(giGeo);
                        }

                        continue;
                    }

                    geoObjects.Add(go);
                }
            }
            catch (SEHException e)
            {
                BradeLia.Logging.Log.Instance.Error(e, "GetGeometryObjects SEHException");
            }
            catch (System.Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return geoObjects;
        }

        /// <summary>
        /// Conditionally gets the geometry objects of an element with respect to a given view.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IEnumerable<GeometryObject> GetGeometryObjects(View view, Element element)
        {
            /* Iterating through the whole geometryElement is as terrible
            idea... Why?
            - It consists of abstract class objects.
            - Worse, many sub-level objects are class instances as well,
              which simply do not provide any real geometry objects,
              but access to symbol and/or instance geometry.
            - Lastly, it is not possible to get the type of the geometry
              element except by a trial and error approch as a general
              solution. The GeometryObject can be Point, Curve,
              Surface, and Solid, and that certainly cannot be
              accessed using a general accessor method.  */

            List<GeometryObject> geoObjects = new List<GeometryObject>();

            Options opt = new Options();
            opt.View = view;
            opt.ComputeReferences = true;
            opt.IncludeNonVisibleObjects = true;

            GeometryElement geoEl = element.get_Geometry(opt);

            if (geoEl == null)
            {
                return geoObjects;
            }

            // Unlike the detail-level overload, this view-based walk neither filters by visibility
            // nor catches exceptions.
            foreach (GeometryObject go in geoEl)
            {
                if (go is GeometryInstance instance)
                {
                    foreach (GeometryObject geo_instance in instance.GetInstanceGeometry())
                    {
                        geoObjects.Add(geo_instance);
                    }

                    continue;
                }

                geoObjects.Add(go);
            }

            return geoObjects;
        }

        public static Line GetLineByEndCoord(Element element, XYZ coordinate, bool requireExactMatch)
        {
            IEnumerable<Line> lines = null;

            if (element is FabricationPart fabPart)
            {
                lines = GetLines(element);
            }
            else
            {
                lines = GetLines(element);
            }

            return GetLineByEndCoord(lines, coordinate, requireExactMatch);
        }

        public static Line GetLineByEndCoord(IEnumerable<Line> geometry, XYZ coordinate, bool requireExactMatch)
        {
            Line lineByEndCoord = null;

            foreach (Line line in geometry)
            {
                if (line.GetEndPoint(0).IsAlmostEqualTo(coordinate, 0.0001) ||
                    line.GetEndPoint(1).IsAlmostEqualTo(coordinate, 0.0001))
                {
                    lineByEndCoord = line;
                    break;
                }
            }

            if (lineByEndCoord == null && !requireExactMatch)
            {
                // The fallback extends each bound line 100 ft both ways around its start and
                // accepts a coordinate within 1e-9 ft of that extension, so a point past the end
                // of a collinear line still matches.
                foreach (Line line in geometry.Where(p => p.IsBound))
                {
                    Line theLine = Line.CreateBound(line.GetEndPoint(0)
                            .Add(line.Direction.Multiply(100)),
                        line.GetEndPoint(0)
                            .Subtract(line.Direction.Multiply(100)));

                    if (theLine.Distance(coordinate) <= 0.000000001)
                    {
                        lineByEndCoord = line;
                        break;
                    }
                }
            }

            return lineByEndCoord;
        }
        /// <summary>
        /// It is a temporary override. Use this only in Hanger Reporting.
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="coordinate"></param>
        /// <param name="requireExactMatch"></param>
        /// <returns></returns>
        [System.Obsolete("It is a temporary fix for duplicate hanger cuts on Hanger Reporting")]
        public static Line GetLineByEndCoord_Temporary(IEnumerable<Line> geometry, XYZ coordinate, bool requireExactMatch)
        {
            Line lineByEndCoord = null;

            foreach (Line line in geometry)
            {
                // Points are converted with nine decimals before comparison, so both sides are
                // compared after the same rounding.
                if (line.GetEndPoint(0).AsVector3(9).IsAlmostEqualTo_Point(coordinate.AsVector3(9), 0.0001) ||
                    line.GetEndPoint(1).AsVector3(9).IsAlmostEqualTo_Point(coordinate.AsVector3(9), 0.0001))
                {
                    lineByEndCoord = line;
                    break;
                }
            }

            if (lineByEndCoord == null && !requireExactMatch)
            {
                foreach (Line line in geometry.Where(p => p.IsBound))
                {
                    Line theLine = Line.CreateBound(line.GetEndPoint(0)
                            .Add(line.Direction.Multiply(100)),
                        line.GetEndPoint(0)
                            .Subtract(line.Direction.Multiply(100)));

                    if (theLine.Distance(coordinate) <= 0.000000001)
                    {
                        lineByEndCoord = line;
                        break;
                    }
                }
            }

            return lineByEndCoord;
        }

        /// <summary>
        /// Conditionally gets the lines of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IEnumerable<Line> GetLines(Element element)
        {
            return GetGeometryObjects(element).Where(go => go is Line).Cast<Line>();
        }

        /// <summary>
        /// Conditionally gets the lines of an element with respect to a given view.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="view"></param>
        /// <returns></returns>
        public static IEnumerable<Line> GetLines(View view, Element element)
        {
            return GetGeometryObjects(view, element).Where(go => go is Line).Cast<Line>();
        }

        /// <summary>
        /// Conditionally gets the meshes of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IEnumerable<Mesh> GetMeshes(Element element)
        {
            return GetGeometryObjects(element).Where(go => go is Mesh).Cast<Mesh>();
        }

        public static IEnumerable<PlanarFace> GetPlanarFaces(Element element)
        {
            List<PlanarFace> faces = new List<PlanarFace>();

            foreach (Solid solid in GetSolids(element))
            {
                foreach (Face face in solid.Faces)
                {
                    if (face is PlanarFace planarFace)
                    {
                        faces.Add(planarFace);
                    }
                }
            }

            return faces;
        }

        public static Autodesk.Revit.DB.Point GetClosestPointByCoord(Element element, XYZ coordinate)
        {
            return GetClosestPointByCoord(GetPoints(element), coordinate);
        }

        public static Autodesk.Revit.DB.Point GetClosestPointByCoord(IEnumerable<Autodesk.Revit.DB.Point> geometry, XYZ coordinate)
        {
            if (geometry.Count() == 0)
                return null;

            Autodesk.Revit.DB.Point closest = geometry.First();

            foreach (Autodesk.Revit.DB.Point point in geometry)
            {
                if (coordinate.DistanceTo(point.Coord) < closest.Coord.DistanceTo(coordinate))
                {
                    closest = point;
                }
            }

            return closest;
        }

        public static IEnumerable<Autodesk.Revit.DB.Point> GetPoints(Element element)
        {
            return GetGeometryObjects(element).Where(go => go is Autodesk.Revit.DB.Point).Cast<Autodesk.Revit.DB.Point>();
        }

        /// <summary>
        /// Conditionally gets the solids of an element.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static IEnumerable<Solid> GetSolids(this Element element)
        {
            try
            {
                // The catch only covers building the query; errors raised later while it is
                // enumerated are not logged here.
                return GetGeometryObjects(element).Where(go => go is Solid).Cast<Solid>();
            }
            catch (System.Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                // Failures yield an empty sequence so callers can enumerate without null checks.
                return new List<Solid>();
            }
        }

        public static XYZ CalculateFittingCenterCoordinate(Element fitting)
        {
            ConnectorManager connectorManager = fitting.GetConnectorManager();
            BoundingBoxXYZ boundingBox = fitting.get_BoundingBox(null);
            // Elements without connectors fall back to the box centre.
            if (connectorManager == null)
            {
                return GetBBoxCenter(boundingBox);
            }

            List<Connector> connectors = connectorManager.GetConnectorsSortedById(true);
            if (connectors.Count < 2)
            {
                return GetBBoxCenter(boundingBox);
            }

            List<Line> lines = new List<Line>();
            foreach (Connector connector in connectors)
            {
                XYZ _direction = connector.CoordinateSystem.BasisZ;
                // Connectors whose axis is within one degree (0.01745 rad) of an already stored
                // line are skipped, so a straight-through pair on a tee contributes only one line.
                if (lines.Any(p => p.Direction.IsParallelTo(_direction, Maths.Constants.OneDegree_Radians)))
                {
                    continue;
                }

                // Each connector axis is stretched 100 ft either way so the bound lines behave
                // like unbounded ones when intersected.
                var line = Line.CreateBound(connector.Origin.Add(_direction.Multiply(100)),
                    connector.Origin.Subtract(_direction.Multiply(100)));
                lines.Add(line);
            }

            if (lines.Count < 2)
            {
                return GetBBoxCenter(boundingBox);
            }

            XYZ intersection = null;

            Line firstLine = lines.First();

            // Every later line is intersected with the first; the last hit wins, so with three or
            // more distinct axes the result depends on connector id order.
            foreach (Line line in lines.Except(new List<Line>() { firstLine }))
            {
                IntersectionResultArray results = null;

                firstLine.Intersect(line, out results);

                if (results != null && results.Size > 0)
                {
                    //We have found our intersection for the most part!
                    intersection = results[0].XYZPoint;
                }
            }

            // Falls back to the bounding box centre when no axes cross, which can still be null if
            // the fitting has no bounding box.
            if (intersection == null)
                return GetBBoxCenter(boundingBox);

            return intersection;
        }

        /// <summary>
        /// Calculates a point that represents the center of the assumed center of the fitting.
        /// This most often will be entered as the start and end coordinates of a hanger for
        /// user convenience with support tools (dimensions, cut finding, etc.)
        /// </summary>
        /// <param name="fitting"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Point GetFittingCenter(FabricationPart fitting)
        {
            var _connectorManager = fitting.GetConnectorManager();
            var _fittingConnectorCoords = new List<XYZ>();

            foreach (Connector connector in _connectorManager.GetConnectorsSortedById(true))
            {
                _fittingConnectorCoords.Add(connector.Origin);
            }

            var _faceCoords = GetFacesByCoords(fitting, _fittingConnectorCoords);
            var _fittingEndGeometries = new List<FittingEndGeometry>();

            foreach (PlanarFace face in _faceCoords)
            {
                // Each end face normal is extended 500 ft each way to form a line through the face
                // origin.
                var _lineExtension = face.FaceNormal.Multiply(500);

                var _faceLine = Line.CreateBound(face.Origin.Subtract(_lineExtension), face.Origin.Add(_lineExtension));

                // A face whose normal line already passes within 0.00001 ft of a stored origin is
                // treated as the same end, so opposite coaxial ends collapse into one entry.
                if (_fittingEndGeometries.Any(otherThing => _faceLine.Distance(otherThing.Origin) <= 0.00001))
                {
                    continue;
                }

                var _fittingEndgeometry = new FittingEndGeometry()
                {
                    Origin = face.Origin,
                    Line = _faceLine,
                    PlanarFace = face
                };

                _fittingEndGeometries.Add(_fittingEndgeometry);
            }

            // With a single end the geometry point nearest that end is returned instead of an
            // intersection.
            if (_fittingEndGeometries.Count == 1)
            {
                return GetClosestPointByCoord(fitting, _fittingEndGeometries[0].Origin);
            }

            if (_fittingEndGeometries.Count < 2)
            {
                return null;
            }

            FittingEndGeometry first = _fittingEndGeometries.First();
            XYZ intersection = null;

            foreach (FittingEndGeometry otherGeometry in _fittingEndGeometries)
            {
                if (_fittingEndGeometries.IndexOf(otherGeometry) != 0)
                {
                    IntersectionResultArray results = null;

                    // Only the first end line is intersected with the others, and the first
                    // crossing found is used.
                    first.Line.Intersect(otherGeometry.Line, out results);

                    //There should theoretically always be an intersection, but incase we use an origin anyways.
                    if (results != null && results.Size > 0)
                    {
                        intersection = results[0].XYZPoint;
                        break;
                    }
                }
            }

            if (intersection == null)
            {
                //Since intersection did not succeed (it shouldnt, but rarely it could
                //we return the origin of our first point, to free up time, then get
                //our closest point. This is irrespective to the fitting.
                intersection = first.Origin;
            }

            //This is a valid coordinate for the fitting. Get the closest POINT
            //for the hanger. This is because we need the fitting's center rather
            //than just a NEW point that was calculated.
            return GetClosestPointByCoord(fitting, intersection);
        }

        /// <summary>
        /// Returns a XYZPoint along a face
        /// </summary>
        /// <param name="flange"></param>
        /// <param name="otherEndCoord"></param>
        /// <returns></returns>
        public static Autodesk.Revit.DB.Point GetFlangeFacePoint(FabricationPart flange, XYZ otherEndCoord)
        {
            ConnectorManager _connectorManager = flange.GetConnectorManager();
            //The first connector of a flange will always be a male connector.
            Connector maleConnector = flange.GetClosestConnector(otherEndCoord);
            if (maleConnector == null)
            {
                maleConnector = _connectorManager.Lookup(0);
            }

            if (maleConnector == null)
            {
                return null;
            }

            return GetClosestPointByCoord(flange, maleConnector.Origin);
        }

        public static FamilyInstance CreateReferencePoint(FamilySymbol referencePointSymbol, XYZ coord)
        {
            try
            {
                return referencePointSymbol.Document.Create.
                    NewFamilyInstance(coord, referencePointSymbol, StructuralType.NonStructural);
            }
            catch (System.Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return null;
        }

        public static Line GetReferencePointLine(FamilyInstance center)
        {
            // Throws when the instance is not point-located, since the cast yields null.
            XYZ xyz = (center.Location as LocationPoint).Point;
            // Non-exact matching is allowed so a line passing through the location point is
            // accepted even when it does not end there.
            return GetLineByEndCoord(center, xyz, false);
        }

        #region Structs And Classes

        /// <summary>
        /// Pairs one distinct fitting end with its face origin, normal line and face.
        /// </summary>
        public struct FittingEndGeometry
        {
            public Line Line { get; set; }
            public XYZ Origin { get; set; }
            public PlanarFace PlanarFace { get; set; }
        }

        internal class Point
        {
            #region Constructors

            public Point(double x = 0, double y = 0, double z = 0)
            {
                X = x;
                Y = y;
                Z = z;
            }

            public Point(Point duplicate)
            {
                X = duplicate.X;
                Y = duplicate.Y;
                Z = duplicate.Z;
            }

            #endregion
            public double X;
            public double Y;
            public double Z;

            public double Length()                              // Length
                => System.Math.Sqrt(X * X + Y * Y + Z * Z);

            public double Length2()                             // Length * Length
                => X * X + Y * Y + Z * Z;

            public double Dot(Point p)                          // Dot Product
                => X * p.X + Y * p.Y + Z * p.Z;

            public double Distance(Point p)                     // Robust Distance
                => (this - p).Length();

            public Point ClosestPointOnLine(Point a, Point b)   // Closest Point On Line
            {
                Point D = b - a;
                double len = D.Length();

                if (len == 0)
                    return a;

                // t is the projection length along AB; dividing by length again below turns it
                // into a fraction of AB.
                double t = (this - a).Dot(D) / len;
                if (t <= 0) return a;
                // The result is clamped to the segment ends.
                if (t >= len) return b;  // Limit Line
                return a + D * (t / len);
            }
            public bool IsBetweenPoints(Point st, Point end)
            {
                // The direction is built from st minus end; IsOnLine normalises both arguments in
                // place, so the temporary vector is altered, not the points.
                if (!this.IsOnLine(st, st - end))
                    return false;

                double distanceToSt = (this - st).Length();
                double distanceToEnd = (this - end).Length();
                // A point on the segment splits it exactly, so the length minus both parts is near
                // zero; beyond an end it grows by twice the overshoot.
                double possibleError = Math.Abs((st - end).Length() - distanceToSt - distanceToEnd);
                return possibleError < Point.Fuzzyzero;
            }

            public Point ClosestPointOnUnboundedLine(Point a, Point b)   // Closest Point On unbounded Line
            {
                Point D = b - a;
                double len = D.Length();

                if (len == 0)
                    return a;

                // Same as the bounded version but without clamping, so points beyond the ends are
                // allowed.
                double t = (this - a).Dot(D) / len;
                return a + D * (t / len);
            }

            public double Distance2(Point loc)                  // Robust square length
                => (this - loc).Length2();

            /// <summary>
            /// Returns NaN when either vector has zero length.
            /// </summary>
            public double AcuteAngle(Point vec)                 // Acute angle
                => System.Math.Acos(this.Dot(vec) / (this.Length() * vec.Length()));

            public void Normalize(double len = 1)               // Divide by length and optionally adjust
            {
                double curLen = Length();
                // Zero vectors are left as they are instead of producing NaN.
                if (curLen == 0) return;      // Empty Vector

                if (curLen != 1) len /= curLen;
                if (len != 1)
                {
                    X *= len;
                    Y *= len;
                    Z *= len;
                }
            }


            public bool AlmostEquals(Point p, double tolerance = 0.00001) // This is more relaxed than EXACT Equal.  It is less than fuzzy equals
            {
                if (p == null)
                    return false;

                if (System.Math.Abs(this.X - p.X) < tolerance
                    && System.Math.Abs(this.Y - p.Y) < tolerance
                    && System.Math.Abs(this.Z - p.Z) < tolerance)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public bool Equals(Point p)
            {
                if (p == null)
                    return false;

                if (System.Math.Abs(this.X - p.X) < Point.Fuzzyzero
                    && System.Math.Abs(this.Y - p.Y) < Point.Fuzzyzero
                    && System.Math.Abs(this.Z - p.Z) < Point.Fuzzyzero)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public override bool Equals(object obj)
            {
                if (obj == null)
                    return false;

                Point p = obj as Point;
                if ((object)p == null)
                    return false;

                if (System.Math.Abs(this.X - p.X) < Point.Fuzzyzero
                    && System.Math.Abs(this.Y - p.Y) < Point.Fuzzyzero
                    && System.Math.Abs(this.Z - p.Z) < Point.Fuzzyzero)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public override int GetHashCode()
            {
                // Points that are Equals within Fuzzyzero can still hash differently, so hashed
                // collections only merge exact duplicates.
                return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Z.GetHashCode();
            }

            public static double Fuzzyzero = 0.00001;   // Small Tolerance for an almost zero number (For floating point noise)

            public bool IsZero() // Epsilon Zero
            {
                if (System.Math.Abs(this.X) > Point.Fuzzyzero)
                    return false; // Not Zero

                if (System.Math.Abs(this.Y) > Point.Fuzzyzero)
                    return false; // Not Zero

                if (System.Math.Abs(this.Z) > Point.Fuzzyzero)
                    return false; // Not Zero

                return true;
            }

            public static Point operator -(Point p) // Negative
            {
                return new Point(-p.X, -p.Y, -p.Z);
            }

            public static Point operator -(Point p1, Point p2) // Subtract
            {
                return new Point(p1.X - p2.X, p1.Y - p2.Y, p1.Z - p2.Z);
            }

            public static Point operator +(Point p1, Point p2) // Add
            {
                return new Point(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
            }

            /// <summary>
            /// Scaling by zero returns a fresh zero point.
            /// </summary>
            public static Point operator *(Point p, double r) // Multiply Point by Scalar
            {
                if (r == 0)
                    return new Point(0, 0, 0);

                return new Point(p.X * r, p.Y * r, p.Z * r);
            }

            public static Point operator /(Point p, double r)
            {
                // Dividing by zero throws instead of producing infinities.
                if (r == 0)
                    throw new DivideByZeroException();

                return new Point(p.X / r, p.Y / r, p.Z / r);
            }

            public static Point operator *(double r, Point p) // Multiply Point by Scalar
            {
                return p * r;
            }

            public override string ToString()
            {
                return "(" + X.ToString("0.0000000000000000") + ", " +
                    Y.ToString("0.0000000000000000") + ", " +
                    Z.ToString("0.0000000000000000") + ")";
            }

            public Point CrossProd(Point p)
            {
                // a x b = (y_1 z_2 − y_2 z_1, (x_1 z_2 − x_2 z_1)*-1, x_1 y_2 − x_2 y_1)
                double x = Y * p.Z - p.Y * Z;
                // Negating here gives the usual middle term Z*p.X - X*p.Z.
                double y = (X * p.Z - p.X * Z) * -1;
                double z = X * p.Y - p.X * Y;
                return new Point(x, y, z);
            }

            /// <summary>
            /// Both this point and the line vector are compared after normalising; line is
            /// normalised in place, so the caller's vector changes.
            /// </summary>
            public bool IsOnLine(Point point, Point line)
            {
                Point vector = this - point;
                vector.Normalize();
                line.Normalize();

                return vector.AlmostEquals(line) || vector.AlmostEquals(-line);
            }

            public bool IsColinear(Point unitVec)
            {
                // unitVec and this must both be unit length; the test passes for parallel and
                // anti-parallel directions.
                return Math.Abs(Math.Abs(Dot(unitVec)) - 1.0) <= Fuzzyzero;
            }

            public double Length_2D() // Length in two dimensions (X and Y, but never Z)
            {
                return System.Math.Sqrt(X * X + Y * Y);
            }

            public double ArcTangent_2D()
            {
                double fpTheta;
                // Axis-aligned cases are snapped so noise near zero does not swing the angle
                // between pi and -pi.
                if (System.Math.Abs(Y) < Fuzzyzero)
                {
                    if (X >= -Fuzzyzero)
                        fpTheta = 0.0;
                    else
                        fpTheta = System.Math.PI;
                }
                else if (Math.Abs(X) < Fuzzyzero)
                {
                    if (Y >= -Fuzzyzero)
                        fpTheta = System.Math.PI * 0.5;
                    else
                        fpTheta = -System.Math.PI * 0.5;
                }
                else
                    fpTheta = System.Math.Atan2(this.Y, this.X);

                return fpTheta;
            }

            public double PolarIncline() // Incline of a point in polar coordinates as measured from the origin
            {
                // Plan length becomes X and height becomes Y, so the angle is the elevation above
                // the XY plane.
                GeometryUtils.Point DeflectionXZ = new GeometryUtils.Point
                {
                    X = this.Length_2D(),
                    Y = this.Z
                };

                return DeflectionXZ.ArcTangent_2D();
            }

            public static bool Intersects(Point a, Point b, Point c, Point d, out Point intersection, bool includeEndpoints = false)
            {
                // Touching, shared or contained endpoints count as intersections before the
                // crossing test.
                if (includeEndpoints)
                {
                    if (c.IsBetweenPoints(a, b) || c.AlmostEquals(a) || c.AlmostEquals(b))
                    {
                        //This is an endpoint intersection.
                        intersection = c;
                        return true;
                    }
                    else if (d.IsBetweenPoints(a, b) || d.AlmostEquals(a) || d.AlmostEquals(b))
                    {
                        //This is an endpoint intersection
                        intersection = d;
                        return true;
                    }
                    else if (a.IsBetweenPoints(c, d) || a.AlmostEquals(c) || a.AlmostEquals(d))
                    {
                        //This is an endpoint intersection
                        intersection = a;
                        return true;
                    }
                    else if (b.IsBetweenPoints(c, d) || b.AlmostEquals(c) || b.AlmostEquals(d))
                    {
                        //This is an endpoint intersection
                        intersection = b;
                        return true;
                    }
                }

                // The crossing test works in plan only; Z is dropped.
                Point vector1 = new Point(c.X - a.X, c.Y - a.Y, 0.0);
                Point vector2 = new Point(b.X - a.X, b.Y - a.Y, 0.0);
                Point vector3 = new Point(d.X - c.X, d.Y - c.Y, 0.0);
                double cross_1_2 = (vector1.X) * (vector2.Y) - (vector1.Y) * (vector2.X);
                double cross_1_3 = (vector1.X) * (vector3.Y) - (vector1.Y) * (vector3.X);
                double cross_2_3 = (vector2.X) * (vector3.Y) - (vector2.Y) * (vector3.X);

                // Exact zero checks; nearly parallel segments fall through to the division.
                if (cross_1_2 == 0)
                {
                    intersection = new Point(0, 0, 0);
                    return false; // No intersection; AB and CD are parallel
                }

                if (cross_2_3 == 0)
                {
                    intersection = new Point(0, 0, 0);
                    return false; // No intersection; AB and CD are colinear
                }

                double inv_cross = 1.0 / cross_2_3;
                double s = cross_1_3 * inv_cross;
                double p = cross_1_2 * inv_cross;
                intersection = a + s * vector2;
                // Strict bounds exclude the ends, so touching segments only count when
                // includeEndpoints is true.
                return ((s > 0) && (s < 1) && (p > 0) && (p < 1));
            }

            public static bool IsInPolygon(Point point, Point[] edges, bool includeEdgesAndCorners = false)
            {
                //We simply need to find out if a point is within a polygon. Luckily, this first part can be pretty simple, amortized
                //over 2 noodling functions. It is so, that we need to find the X distance of ANY closed polygon. When we have
                // this distance, we simply create a line of that length in the X direction from our point.
                var _extents = GetExtents(edges.ToList());
                // The ray length is the diagonal of the polygon extents, enough to leave the
                // polygon from any inside point.
                double _xDistance = _extents.Item2.Distance(_extents.Item1);

                //Set up our line
                Point _pointOutsideExt = point + new Point(_xDistance, 0, 0);

                Point weintersectedhere = null;

                //This is the counter that lets us know how large of a distance our line has to travel to the edge of the slab
                int intersectedcount = 0;

                Point _edge1, _edge2;

                Point[] _test = new Point[4];

                _test[0] = point;
                _test[1] = _pointOutsideExt;

                //-1 Because we iterate through it 1 earlier and handle the last part of the cycle AFTER this for loop
                for (int i = 0; i < edges.Length - 1; i++)
                {
                    //Keep a reference for later. 
                    _edge1 = edges[i];
                    //We do not need i + 2, because i will be the previous (i+1)
                    _edge2 = edges[i + 1];

                    _test[2] = _edge1;
                    _test[3] = _edge2;

                    // Crossings with edges collinear to the ray are not counted.
                    if (GeometryUtils.Point.Intersects(point, _pointOutsideExt, _edge1, _edge2, out weintersectedhere)
                        && !GeometryUtils.Point.AreColinear(_test.ToList()))
                    {
                        intersectedcount++;
                    }

                    if (includeEdgesAndCorners)
                    {
                        //Sorry for the clunkiness. I know its bad but trying to help with self-documenting code
                        if (point.IsBetweenPoints(_edge1, _edge2) || point.AlmostEquals(_edge1) || point.AlmostEquals(_edge2))
                        {
                            return true;
                        }
                    }
                }

                //Complete cycle between last and first point.
                _edge1 = edges[edges.Length - 1];
                _edge2 = edges[0];

                _test[2] = _edge1;
                _test[3] = _edge2;

                if (GeometryUtils.Point.Intersects(point, _pointOutsideExt, _edge1, _edge2, out weintersectedhere)
                    && !GeometryUtils.Point.AreColinear(_test.ToList()))
                {
                    intersectedcount++;
                }

                if (includeEdgesAndCorners)
                {
                    //Sorry for the clunkiness. I know its bad but trying to help with self-documenting code
                    if (point.IsBetweenPoints(_edge1, _edge2) || point.AlmostEquals(_edge1) || point.AlmostEquals(_edge2))
                    {
                        return true;
                    }
                }

                // An odd crossing count means the point is inside.
                return intersectedcount % 2 != 0;
            }

            public static bool AreColinear(List<Point> lPoints)
            {
                //Checking to make sure we are NOT dealing with
                //a single line.
                if (lPoints.Count < 3)
                    return true;

                //Get our first point
                Point first = lPoints.First();

                //Get our second point.
                Point firstOther = lPoints[1];

                //Get our direction vector
                Point polar = first - firstOther;

                //Normalize our direction vector
                polar.Normalize(1.0);

                //Start at index2
                for (int i = 2; i < lPoints.Count; i++)
                {
                    // A null entry makes the set non-collinear rather than throwing.
                    if (lPoints[i] == null)
                    {
                        return false;
                    }

                    // Directions are taken from the second point; points equal to it are skipped.
                    Point _noodle = lPoints[i] - firstOther;
                    if (_noodle.AlmostEquals(new Point(0.0, 0.0, 0.0)))
                    {
                        continue;
                    }
                    _noodle.Normalize();

                    if (!_noodle.IsColinear(polar))
                    {
                        return false;
                    }
                }
                return true;
            }

            public static bool Sort(ref List<Point> lPoints)
            {
                //We need our points to be fairly close to organized, first of all. 
                //Second of all, we need to make sure that we aren't sorting a list
                //that is too small. Sorting will always handle sorting lists equal to or less than 3 points, with simply the
                //difference dependent on the point furthest from the starting point. You cannot sort a single line.
                if (!AreColinear(lPoints) || lPoints.Count < 2)
                {
                    return false;
                }

                //We need to decide which point is furthest from the origin!
                //This helps decide the direction we sort in.
                bool zAxisSort = (Math.Abs(lPoints[0].Z - lPoints[1].Z) < Fuzzyzero);
                // The start is chosen by X, else Z, else Y, based only on the first two points.
                bool xAxisSort = (Math.Abs(lPoints[0].X - lPoints[1].X) < Fuzzyzero);

                Point firstPoint = null;

                //Order points by x (the point with the smallest X value from origin will start our sort)
                if (!xAxisSort)
                {
                    foreach (Point point in lPoints)
                    {
                        if (firstPoint == null || point.X < firstPoint.X)
                        {
                            firstPoint = point;
                        }
                    }
                }
                else if (!zAxisSort)
                {
                    //We need to order points by z.
                    foreach (Point point in lPoints)
                    {
                        if (firstPoint == null || point.Z < firstPoint.Z)
                        {
                            firstPoint = point;
                        }
                    }
                }
                else
                {
                    //We need to order points by Y
                    foreach (Point point in lPoints)
                    {
                        if (firstPoint == null || point.Y < firstPoint.Y)
                        {
                            firstPoint = point;
                        }
                    }
                }

                lPoints.Remove(firstPoint);
                lPoints.Insert(0, firstPoint);

                //Now we do additional sorts for the remainder of the lines.
                //Go up to Count -1 because we start at index 1 in the inner loop
                for (int i = 0; i < lPoints.Count - 1; i++)
                {
                    double compareDist = double.MaxValue;
                    int compareIndex = -1;

                    // Each position takes the nearest remaining point, which orders collinear
                    // points from the chosen start.
                    for (int j = i + 1; j < lPoints.Count; j++)
                    {
                        double _deviance = Math.Abs(lPoints[i].Distance(lPoints[j]));

                        if (_deviance < compareDist)
                        {
                            compareDist = _deviance; compareIndex = j;
                        }
                    }

                    var myPoint = lPoints[compareIndex];
                    lPoints.Remove(myPoint);
                    lPoints.Insert(i + 1, myPoint);
                }

                return true;
            }

            public static Point Midpoint(Point point1, Point point2)
            {
                double x = (point1.X + point2.X) / 2;
                double y = (point1.Y + point2.Y) / 2;
                double z = (point1.Z + point2.Z) / 2;

                return new Point(x, y, z);
            }

            public static Tuple<Point, Point> GetExtents(List<Point> points)
            {
                Point _start = new Point(double.MaxValue, double.MaxValue, double.MaxValue);
                Point _stop = new Point(double.MinValue, double.MinValue, double.MinValue);

                foreach (Point point in points)
                {
                    if (point.X < _start.X)
                    {
                        _start.X = point.X;
                    }

                    if (point.Y < _start.Y)
                    {
                        _start.Y = point.Y;
                    }

                    if (point.Z < _start.Z)
                    {
                        _start.Z = point.Z;
                    }

                    if (point.X > _stop.X)
                    {
                        _stop.X = point.X;
                    }

                    if (point.Y > _stop.Y)
                    {
                        _stop.Y = point.Y;
                    }

                    if (point.Z > _stop.Z)
                    {
                        _stop.Z = point.Z;
                    }
                }

                return new Tuple<Point, Point>(_start, _stop);
            }

            public static bool IsPointAlmostInExtents(Point point, Point min, Point max)
            {
                return ((point.X >= min.X - Point.Fuzzyzero) && (point.Y >= min.Y - Point.Fuzzyzero) &&
                (point.Z >= min.Z - Point.Fuzzyzero) && (point.X <= max.X + Point.Fuzzyzero) &&
                (point.Y <= max.Y + Point.Fuzzyzero) && (point.Z <= max.Z + Point.Fuzzyzero));
            }

            /// <summary>
            /// The pattern matches the spacing ToString writes, signs included.
            /// </summary>
            private static string _parsePattern = @"\((?<x>-?[0-9\.]+?), (?<y>-?[0-9\.]+?), (?<z>-?[0-9\.]+?)\)";
            private static System.Text.RegularExpressions.Regex _parseRegex =
        new System.Text.RegularExpressions.Regex(_parsePattern);

            public static bool TryParse(string s, out Point result)
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    result = null;
                    return false;
                }
                else
                {
                    var match = _parseRegex.Match(s);
                    if (!match.Success)
                    {
                        result = null;
                        return false;
                    }
                    else
                    {

                        // Parsing uses the current culture, so a comma decimal culture can misread
                        // the values.
                        bool xSuccess = Double.TryParse(match.Groups["x"].Value, out double x);
                        bool ySuccess = Double.TryParse(match.Groups["y"].Value, out double y);
                        bool zSuccess = Double.TryParse(match.Groups["z"].Value, out double z);
                        if (!xSuccess || !ySuccess || !zSuccess)
                        {
                            result = null;
                            return false;
                        }
                        else
                        {
                            result = new Point(x, y, z);
                            return true;
                        }
                    }
                }
            }
        }

        internal class RevitDecimalInches
        {
            /// <summary>
            /// Fractions of an inch in decimal feet; one inch is 1/12 ft.
            /// </summary>
            public const double OneTwohundredfiftysixths = 0.0003255208;
            public const double OneOnehundredtwentyeighths = 0.0006510416;
            public const double OneSixtyfourth = 0.0013020833;
            public const double OneThirtysecond = 0.0026041667;
            public const double OneSixteenth = 0.0052083333;
            public const double OneEighth = 0.0104166667;
            public const double OneQuarter = 0.0208333333;
            public const double OneHalf = 0.0416666667;
            public const double OneInch = 0.0833333333;
            public const double OneFoot = 1.0000000000;
        }
        #endregion
    }
}
