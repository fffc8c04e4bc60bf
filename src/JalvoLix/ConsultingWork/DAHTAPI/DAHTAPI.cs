/*
 * Finds load-carrying hanger family instances in the host model and in every loaded link, turns
 * each into one or two downward point loads, and maps the load onto the floors of a chosen level
 * as a coloured grid in the active view. Execute drives the flow: GetHangers and
 * ComputeHangerExtents come first, then GetFloors and InitializeDisplayStyle. After that,
 * ComputeSolidGrid runs on every floor solid. It cuts the solid into square columns and sums the
 * hangers whose vertical segment crosses each column's bottom face. It then paints the top face
 * green, yellow or red by the ratio of load per area to the design load. The hanger list is shared
 * state: grid coordinates are written onto its objects each time a floor solid is processed.
 * Point3D and Extents3D are vector and axis-aligned box helpers that work alongside Revit's XYZ
 * and BoundingBoxXYZ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;

using UI = Autodesk.Revit.UI;



namespace JalvoLix.ConsultingWork.DAHTAPI
{
    public class DAHTAPI
    {
        /// <summary>
        /// Pairs an element id with the document it came from, because an ElementId only identifies
        /// an element within one document.
        /// </summary>
        public class DAHTSlab
        {
            ElementId SlabId
            {
                get;
                set;
            }

            Document SlabDocument
            {
                get;
                set;
            }

            public DAHTSlab(ElementId newSlabId, Document newSlabDocument)
            {
                SlabId = newSlabId;
                SlabDocument = newSlabDocument;
            }
        }

        /// <summary>
        /// One downward load point taken from a hanger family instance, in host-model coordinates,
        /// with the vertical reach used to test which floor faces it crosses.
        /// </summary>
        public class DAHTHanger
        {

            /// <summary>
            /// Shared by every hanger: the constructor divides each incoming load by this constant
            /// before storing it.
            /// </summary>
            static double NEWTONSperPOUND = 14.593970526422192;
            public FamilyInstance RevitInstance;
            public Document RevitDocument;
            public Transform RevitTransform;
            /// <summary>
            /// Column and row of the floor grid cell holding this hanger, written by
            /// ComputeHangersGridOffsetAndCullIfNeeded relative to the current floor solid's
            /// minimum corner; they change each time another floor solid is processed.
            /// </summary>
            public int GridCoordinateX;
            public int GridCoordinateY;
            public XYZ Location;
            public double Length;
            public double Elevation;
            public double Load;

            /// <summary>
            /// The Z of newLocation is dropped and replaced by newElevation, so Location is the
            /// hanger's bottom point and Length measures straight up from it.
            /// </summary>
            public DAHTHanger(    FamilyInstance newRevitInstance, 
                                  Document newRevitDocument,
                                  Transform newRevitTransform,
                                  double newLoad,
                                  XYZ newLocation,
                                  double newElevation,
                                  double newLength)
            {
                RevitInstance = newRevitInstance;
                RevitDocument = newRevitDocument;
                RevitTransform = newRevitTransform;
                //Converting from NEWTONS to POUNDS.
                Load = newLoad/NEWTONSperPOUND;
                Location = new XYZ(newLocation.X, newLocation.Y, newElevation);
                Length = newLength;
                Elevation = newElevation;
            }

            /// <summary>
            /// Builds a vertical segment from Location up by Length and counts a hit only when
            /// Revit reports Overlap; every other comparison result gives false. Example:
            /// Location.Z = 10 and Length = 2 give the segment from Z 10 to Z 12, so a horizontal
            /// face at Z 11 is hit when its outline covers the hanger's X and Y.
            /// </summary>
            public bool Intersect(Face face)
            {
                XYZ end = new XYZ(Location.X, Location.Y, Location.Z + Length);
                Line ray = Line.CreateBound(Location, end);
                if (face.Intersect(ray) == SetComparisonResult.Overlap)
                {
                    return true;
                }
                return false;
            }

        }
    
        /// <summary>
        /// Revit model geometry retrieval class using floors.
        /// </summary>
        public class DAHTFloor
        {
            public Floor RevitFloor;
            public Document RevitDocument;
            public Transform RevitTransform;

            public DAHTFloor(Floor newRevitFloor,
                            Document newRevitDocument,
                            Transform newRevitTransform)
            {
                RevitFloor = newRevitFloor;
                RevitDocument = newRevitDocument;
                RevitTransform = newRevitTransform;
            }

            /// <summary>
            /// Returns every solid with at least one face from the floor's fine-detail geometry,
            /// moved by currentTransform, and descends into nested geometry instances. The result
            /// is empty when Revit returns no geometry.
            /// </summary>
            public List<Solid> GetSolids(Transform currentTransform)
            {
                List<Solid> results = new List<Solid>();
                Options opt = new Options();
                opt.DetailLevel = ViewDetailLevel.Fine;
                GeometryElement geometryElement = RevitFloor.get_Geometry(opt);
                GeometryElement geometryTransformed = null;

                // Extract transform from current location and rotation.
                if (geometryElement != null)
                {
                    // Moves the geometry into host coordinates; for host floors GetFloors passes
                    // the identity transform, and for linked floors it passes the link instance
                    // transform.
                    geometryTransformed = geometryElement.GetTransformed(currentTransform);
                }
                if (geometryTransformed != null)
                {
                    IEnumerator<GeometryObject> geoIter = geometryTransformed.GetEnumerator();
                    // Implicit geometryElement iterator (for..each loop) didn't work, so used raw IEnumerator.
                    while (geoIter.MoveNext())
                    {
                        GeometryObject geoObject = geoIter.Current;
                        if (geoObject is Solid)
                        {
                            Solid solid = geoObject as Solid;
                            // A faceless solid isn't a physical solid... it's a line or singularity or wormhole.
                            if (!solid.Faces.IsEmpty)
                            { 
                                results.Add(solid);
                            }

                        }
                        else if (geoObject is GeometryInstance)
                        {
                            // Nested instances add their solids to the same list, so the order
                            // follows the geometry walk.
                            GetSolidsFromInstance(geoObject as GeometryInstance, ref results);
                        }
                    }
                }
                return results;
            }


            /// <summary>
            /// Appends the faced solids of an instance's symbol geometry, placed by that instance's
            /// own transform, to results, and recurses into deeper instances. A null symbol
            /// geometry adds nothing.
            /// </summary>
            public void GetSolidsFromInstance(GeometryInstance instance, ref List<Solid> results)
            {
                GeometryElement geometryElement = instance.SymbolGeometry;
                Transform newTransform = instance.Transform;
                if (geometryElement != null)
                {
                    IEnumerator<GeometryObject> instanceItr = geometryElement.GetTransformed(newTransform).GetEnumerator();
                    while (instanceItr.MoveNext())
                    {
                        GeometryObject geoObject = instanceItr.Current;
                        if (geoObject is Solid)
                        {
                            Solid solid = geoObject as Solid;
                            // A faceless solid isn't a physical solid... it's a line or singularity or wormhole.
                            if (!solid.Faces.IsEmpty)
                            {
                                results.Add(solid);
                            }

                        }
                        else if (geoObject is GeometryInstance)
                        {
                            GetSolidsFromInstance(geoObject as GeometryInstance, ref results);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reads the first parameter with the given name when it stores a double, and returns true.
        /// Otherwise it returns false and value is -1, which replaces whatever the caller had in
        /// the variable, because it is an out argument.
        /// </summary>
        public bool GetDoubleParameter(Element currentElement, string parameterName, out double value)
        {
            value = -1;
            ParameterSet parameters = currentElement.Parameters;
            IList<Parameter> gravityLoadParameters = currentElement.GetParameters(parameterName);
            // Only the first match is read; an element may carry several parameters with the same
            // name. A non-double storage type counts as not found.
            if ((gravityLoadParameters.Count > 0) && (gravityLoadParameters[0].StorageType == StorageType.Double))
            {
                value = gravityLoadParameters[0].AsDouble();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Identity transform handed to AddSpatialFieldPrimitive, so painted faces appear where
        /// their geometry already lies.
        /// </summary>
        static Transform IdentityTransform = Transform.Identity;
        /// <summary>
        /// Appends hangers found in one document to the shared list, moving every coordinate by
        /// currentTransform into the host model. One instance with Anchor 2 Elevation becomes two
        /// hangers; any other instance becomes one.
        /// </summary>
        public void GetHangersInner(Document currentDocument, Transform currentTransform, Level currentLevel, ref List<DAHTHanger> hangers)
        {
            FilteredElementCollector collector = new FilteredElementCollector(currentDocument);
            collector.OfClass(typeof(FamilyInstance));

            IList<Element> instances = collector.ToElements();

            IEnumerator instanceIter = instances.GetEnumerator();
            while (instanceIter.MoveNext())
            {
                Object geoObject = instanceIter.Current;
                FamilyInstance currentInstance = geoObject as FamilyInstance;
                // The name must be at least eight characters long before Substring(0, 8) runs, or it
                // would throw. The prefix match is exact and case-sensitive.
                if ((currentInstance == null) || (currentInstance.Symbol == null) || (currentInstance.Symbol.Family == null) || (currentInstance.Symbol.Family.Name == null) || (currentInstance.Symbol.Family.Name.Length <= 7) || (currentInstance.Symbol.Family.Name.Substring(0, 8) != "BRATERIO"))
                    continue;
                double load;
                // Only instances with a positive Gravity Load are used; a zero, negative or
                // missing value skips the instance.
                if (GetDoubleParameter(currentInstance, "Gravity Load", out load) && (load > 0))
                {
                    double elevation = 0;

                    double height = 0;
                    GetDoubleParameter(currentInstance, "Anchor 1 Elevation", out elevation);

                    double anchor2Elevation;
                    bool anchor2IsPresent = GetDoubleParameter(currentInstance, "Anchor 2 Elevation", out anchor2Elevation);
                    // The vertical range comes from the instance's bounding box in the document's
                    // active view, transformed into host coordinates. It overrides the Anchor 1
                    // Elevation value read just above.
                    BoundingBoxXYZ bb = currentInstance.get_BoundingBox(currentDocument.ActiveView);
                    // bounding box elevations are in a weird paradigm...
                    elevation = currentTransform.OfPoint(bb.Min).Z;
                    height = currentTransform.OfPoint(bb.Max).Z;
                    // Both hangers of a split instance get the same length, from the bottom of the
                    // box to its top.
                    anchor2Elevation = height;
                    // Anchor 2 Elevation only decides whether the instance splits into two anchor
                    // loads; its value is replaced by the box top.
                    if (anchor2IsPresent)
                    {
                        // The instance must have a point location; the cast throws for any other
                        // Location type.
                        XYZ location = currentTransform.OfPoint(((LocationPoint)currentInstance.Location).Point);

                        double hangerRotation = ((LocationPoint)currentInstance.Location).Rotation;

                        double load1 = 0;
                        // Each anchor hanger carries its own tension parameter rather than the
                        // Gravity Load.
                        GetDoubleParameter(currentInstance, "Anchor 1 Tension", out load1);
                        double load2 = 0;
                        GetDoubleParameter(currentInstance, "Anchor 2 Tension", out load2);

                        double supportSpan = 0;
                        GetDoubleParameter(currentInstance, "Support Span", out supportSpan);
                        double supportOffsetOne = 0;
                        GetDoubleParameter(currentInstance, "Support 1 Offset from End of Attachment", out supportOffsetOne);
                        double supportOffsetTwo = 0;
                        GetDoubleParameter(currentInstance, "Support 2 Offset from End of Attachment", out supportOffsetTwo);

                        // Distance from the instance point to each support along the hanger
                        // direction. Example: a Support Span of 10 with offsets 1 and 2 puts
                        // support one 4 units ahead and support two 3 units behind the point.
                        double hangerEdgeDistanceToSupport1 = (supportSpan / 2.0 - supportOffsetOne);
                        double hangerEdgeDistanceToSupport2 = (supportSpan / 2.0 - supportOffsetTwo);
                        // Unit vector of the instance rotation in plan, turned by the transform so
                        // link rotations are included.
                        XYZ hangerDirection = currentTransform.OfVector(new XYZ(Math.Cos(hangerRotation), Math.Sin(hangerRotation), 0));
                        double uy = hangerDirection.Y;
                        double ux = hangerDirection.X;
                        // Both anchor points keep the bottom elevation; one is offset forward
                        // along the direction and the other backward.
                        XYZ loc1 = new XYZ(location.X + hangerEdgeDistanceToSupport1 * ux, location.Y + hangerEdgeDistanceToSupport1 * uy, elevation);
                        XYZ loc2 = new XYZ(location.X - hangerEdgeDistanceToSupport2 * ux, location.Y - hangerEdgeDistanceToSupport2 * uy, elevation);
                        DAHTHanger h1 = new DAHTHanger(currentInstance, currentDocument, currentTransform, load1, loc1, elevation, height - elevation);
                        DAHTHanger h2 = new DAHTHanger(currentInstance, currentDocument, currentTransform, load2, loc2, elevation, anchor2Elevation - elevation);
                        hangers.Add(h1);
                        hangers.Add(h2);
                    }
                    else
                    {
                        // A single hanger sits at the instance point and carries the full Gravity
                        // Load.
                        XYZ location = currentTransform.OfPoint(((LocationPoint)currentInstance.Location).Point);
                        DAHTHanger h = new DAHTHanger(currentInstance, currentDocument, currentTransform, load, location, elevation, height - elevation);
                        hangers.Add(h);
                    }
                }
            }
        }

        /// <summary>
        /// Collects hangers from the host with the identity transform, then from each loaded link
        /// with that link's transform. A document linked twice contributes its hangers twice, once
        /// per instance placement.
        /// </summary>
        public List<DAHTHanger> GetHangers(Document currentDocument, Level currentLevel)
        {
            List<DAHTHanger> results = new List<DAHTHanger>();

            GetHangersInner(currentDocument, Transform.Identity, currentLevel, ref results);
            
            FilteredElementCollector collector2 = new FilteredElementCollector(currentDocument);
            collector2.OfClass(typeof(RevitLinkInstance));
            IList<Element> instances2 = collector2.ToElements();
            IEnumerator instanceIter2 = instances2.GetEnumerator();
            while (instanceIter2.MoveNext())
            {
                Object geoObject = instanceIter2.Current;
                RevitLinkInstance currentInstance = geoObject as RevitLinkInstance;
                // A link that is not loaded has no link document and is skipped.
                if ((currentInstance == null) || (currentInstance.GetLinkDocument() == null))
                    continue;
                
                // Maps the linked model's coordinates into the host model's coordinates.
                Transform currentInstanceTransform = currentInstance.GetTransform();
                Document linkedDocument = currentInstance.GetLinkDocument();
                if (linkedDocument != null)
                {
                    GetHangersInner(linkedDocument, currentInstanceTransform, currentLevel, ref results);
                }
                
            }
        

            return results;
        }

        /// <summary>
        /// Wraps every floor in the document together with the transform that maps it into host
        /// coordinates. The level is filtered later, in Execute.
        /// </summary>
        public void GetFloorsInner(Document currentDocument, Transform currentTransform, ref List<DAHTFloor> floors)
        {
            FilteredElementCollector collector = new FilteredElementCollector(currentDocument);
            collector.OfClass(typeof(Floor));

            IList<Element> instances = collector.ToElements();

            IEnumerator instanceIter = instances.GetEnumerator();
            while (instanceIter.MoveNext())
            {
                Object geoObject = instanceIter.Current;
                if (geoObject is Floor)
                {
                    Floor newFloor = geoObject as Floor;
                    floors.Add(new DAHTFloor(newFloor, currentDocument, currentTransform));
                }
            }
        }

        /// <summary>
        /// Gathers floors from the host and then from each loaded link instance, in the same order
        /// GetHangers uses.
        /// </summary>
        public List<DAHTFloor> GetFloors(Document currentDocument)
        {
            List<DAHTFloor> floors = new List<DAHTFloor>();
            GetFloorsInner(currentDocument, Transform.Identity, ref floors);
            // Identity always works, but we must be in the same model.
            
            FilteredElementCollector collector2 = new FilteredElementCollector(currentDocument);
            collector2.OfClass(typeof(RevitLinkInstance));
            IList<Element> instances2 = collector2.ToElements();
            IEnumerator instanceIter2 = instances2.GetEnumerator();
            while (instanceIter2.MoveNext())
            {
                Object geoObject = instanceIter2.Current;
                RevitLinkInstance currentInstance = geoObject as RevitLinkInstance;
                if ((currentInstance == null) || (currentInstance.GetLinkDocument() == null))
                    continue;
                
                Transform currentInstanceTransform = currentInstance.GetTransform();
                Document linkedDocument = currentInstance.GetLinkDocument();
                if (linkedDocument != null)
                {
                    GetFloorsInner(linkedDocument, currentInstanceTransform, ref floors);
                }
                
            }

            return floors;
        }

        /// <summary>
        /// Mutable 3D vector and point with arithmetic operators; several operations go through
        /// Revit XYZ and convert back.
        /// </summary>
        public class Point3D
        {
            public double X
            {
                get;
                set;
            }
            public double Y
            {
                get;
                set;
            }
            public double Z
            {
                get;
                set;
            }
            public Point3D()
            {
                X = 0; Y = 0; Z = 0;
            }
            public Point3D(double x, double y, double z)
            {
                X = x; Y = y; Z = z;
            }
            /// <summary>
            /// Float coordinates are widened to double.
            /// </summary>
            public Point3D(float x, float y, float z)
            {
                X = x; Y = y; Z = z;
            }
            public Point3D(XYZ point)
            {
                X = point.X; Y = point.Y; Z = point.Z;
            }
            public Point3D(Point3D point)
            {
                X = point.X; Y = point.Y; Z = point.Z;
            }
            /// <summary>
            /// Integer grid coordinates become double coordinates.
            /// </summary>
            public Point3D(Tuple<int, int, int> tuple)
            {
                X = tuple.Item1; Y = tuple.Item2; Z = tuple.Item3;
            }

            public XYZ ToXYZ()
            {
                return new XYZ(X, Y, Z);
            }


            /// <summary>
            /// Explicit so that every conversion from XYZ to Point3D is visible at the call site;
            /// it always creates a new object.
            /// </summary>
            public static explicit operator Point3D (XYZ aPoint)
            {
                return new Point3D(aPoint);
            }

            public static Point3D operator +(Point3D point, Point3D offset)
            {
                return new Point3D(point.X + offset.X, point.Y + offset.Y, point.Z + offset.Z);
            }

            public static Point3D operator -(Point3D point, Point3D offset)
            {
                return new Point3D(point.X - offset.X, point.Y - offset.Y, point.Z - offset.Z);
            }

            public static Point3D operator -(Point3D point)
            {
                return new Point3D(-point.X, -point.Y, -point.Z);
            }

            /// <summary>
            /// The scalar operators add or subtract the same amount on every axis; they are not
            /// vector length changes.
            /// </summary>
            public static Point3D operator -(Point3D point, double lenght)
            {
                return new Point3D(point.X - lenght, point.Y - lenght, point.Z - lenght);
            }

            public static Point3D operator +(Point3D point, double lenght)
            {
                return new Point3D(point.X + lenght, point.Y + lenght, point.Z + lenght);
            }

            public static Point3D operator *(Point3D point, double multiplier)
            {
                return new Point3D(point.X * multiplier, point.Y * multiplier, point.Z * multiplier);
            }
            public static Point3D operator /(Point3D point, double divider)
            {
                return new Point3D(point.X / divider, point.Y / divider, point.Z / divider);
            }

            public double length()
            {
                return Math.Sqrt(X * X + Y * Y + Z * Z);
            }

            /// <summary>
            /// Returns a unit-length copy. The zero vector has no direction, so the same instance
            /// is returned unchanged rather than dividing by zero.
            /// </summary>
            public Point3D normalize()
            {
                if ((X == 0) && (Y == 0) && (Z == 0))
                {
                    return this;
                }
                double lenght = X * X + Y * Y + Z * Z;
                lenght = Math.Sqrt(lenght);
                return new Point3D(X / lenght, Y / lenght, Z / lenght);
            }

            /// <summary>
            /// Builds a fresh array on each read, so changing the array does not change the point.
            /// </summary>
            public double[] Coords
            {
                get
                {
                    return new double[] { X, Y, Z };
                }
            }

            public double Dot(Point3D other)
            {
                return X * other.X + Y * other.Y + Z * other.Z;
            }

            /// <summary>
            /// Same result as the binary minus operator, computed through Revit XYZ subtraction.
            /// </summary>
            public Point3D Minus(Point3D other)
            {
                XYZ pointa = new XYZ(X, Y, Z);
                XYZ pointb = new XYZ(other.X, other.Y, other.Z);
                return new Point3D(pointa - pointb);
            }

            public Point3D Cross(Point3D other)
            {
                XYZ pointa = new XYZ(X, Y, Z);
                XYZ pointb = new XYZ(other.X, other.Y, other.Z);
                return new Point3D(pointa.CrossProduct(pointb));
            }

            public Point3D Cross(XYZ other)
            {
                return new Point3D(new XYZ(X, Y, Z).CrossProduct(other));
            }

            /// <summary>
            /// Delegates to XYZ.AngleTo, giving an unsigned angle in radians.
            /// </summary>
            public double AngleTo(Point3D other)
            {
                XYZ pointa = new XYZ(X, Y, Z);
                XYZ pointb = new XYZ(other.X, other.Y, other.Z);
                return pointa.AngleTo(pointb);
            }


            public double DistanceTo(Point3D other)
            {
                Point3D between = this - other;
                return Math.Sqrt(between.X * between.X + between.Y * between.Y + between.Z * between.Z);
            }


            /// <summary>
            /// Computes the distance from this point to the infinite line through x1 and x2: the
            /// cross product's length is twice the triangle area, and dividing by the base gives
            /// the height. Example: point (0,1,0) with x1 (0,0,0) and x2 (2,0,0) gives cross
            /// (0,0,2), length 2, base 2, distance 1. Equal x1 and x2 give a zero divisor.
            /// </summary>
            public double DistanceToSegment(Point3D x1, Point3D x2)
            {
                //z^2 = (A - P+) Cross (A - Q+)
                //z = closest distance between AB and PQ
                // d = |z / (A - B)|
                //Where A and B are vectors that describe a line segment
                // and P and Q are vectors that are a segment that does not intersect with AB
                //https://www.sciencedirect.com/science/article/pii/0734189X87900330?via%3Dihub
                Point3D cross = (this - x1).Cross((this - x2));
                Point3D final = x2 - x1;
                return Math.Abs(cross.length() / final.length());

            }

            /// <summary>
            /// Unsigned angle between two vectors, in the range 0 to pi, found as atan2 of the
            /// cross product length over the dot product. Example: (1,0,0) and (0,1,0) give
            /// atan2(1, 0) = pi/2.
            /// </summary>
            public double angle(Point3D p1)
            {
                double[] cross = { Y * p1.Z - Z * p1.Y, -(X * p1.Z - Z * p1.X), X * p1.Y - Y * p1.X };
                double Det = Math.Sqrt(cross[0] * cross[0] + cross[1] * cross[1] + cross[2] * cross[2]);
                double dot = X * p1.X + Y * p1.Y + Z * p1.Z;

                return Math.Atan2(Det, dot);
            }


            /// <summary>
            /// Positive on the side the plane normal points to, negative on the other side, zero on
            /// the plane. The normal is taken as given.
            /// </summary>
            public double SignedDistanceTo(Plane plane)
            {
                Point3D v = this - (Point3D)plane.Origin;
                return plane.Normal.DotProduct(v.ToXYZ());
            }

            /// <summary>
            /// Exact comparison, so values that differ only by floating-point rounding count as
            /// unequal; use almostEquals for computed points.
            /// </summary>
            public bool equals(Point3D p1)
            {
                if ((p1.X == X) && (p1.Y == Y) && (p1.Z == Z))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Every axis must lie within 1e-6 of the other point. Example: (1, 2, 3) and
            /// (1.0000005, 2, 3) are almost equal, but (1.00001, 2, 3) is not.
            /// </summary>
            public bool almostEquals(Point3D p1)
            {
                double epsilon = 0.000001;
                if ((Math.Abs(p1.X - X) <= epsilon) && (Math.Abs(p1.Y - Y) <= epsilon) && (Math.Abs(p1.Z - Z) <= epsilon))
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            /// <summary>
            /// Moves the point back along the plane normal by its signed distance, which lands on
            /// the plane when the normal has unit length.
            /// </summary>
            public Point3D ProjectUnto(Plane plane)
            {
                double distance = SignedDistanceTo(plane);
                return this - (((Point3D)plane.Normal) * distance);
            }

            /// <summary>
            /// Requires an exact zero dot product, so nearly perpendicular computed vectors can
            /// report false.
            /// </summary>
            public bool IsPrependicular(Point3D p)
            {
                if (this.Dot(p) == 0)//if the dot product is equal 0 then they are perpendicular
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }


            /// <summary>
            /// Projects the point onto the segment direction and clamps the result to the ends.
            /// Example: segment (0,0,0) to (10,0,0) with point (4,3,0) gives d = 4 and returns
            /// (4,0,0); point (-2,1,0) gives d = -2 and returns segmentStart itself. A zero-length
            /// segment normalizes to zero, so the result is a copy of the start.
            /// </summary>
            public Point3D closestPointOnSegment(Point3D segmentStart, Point3D segmentEnd)
            {

                double length = segmentStart.DistanceTo(segmentEnd);
                Point3D seg = segmentEnd - segmentStart;
                Point3D AP = this - segmentStart;
                Point3D Unit = seg.normalize();
                double d = Unit.Dot(AP);
                Point3D project = Unit * d;

                if (d < 0)
                    return segmentStart;

                if (project.length() > length)
                    return segmentEnd;

                return segmentStart + project;
            }


            /// <summary>
            /// Converts spherical angles to a Cartesian point of radius r: currentAngle is measured
            /// from +Z and newAngle around Z from +X. Example: currentAngle pi/2, newAngle 0 and r
            /// = 2 give (2, 0, 0).
            /// </summary>
            public static Point3D getEndPoint(Point3D startPoint, double currentAngle, double newAngle, double r)
            {
                double x = r * Math.Sin(currentAngle) * Math.Cos(newAngle);
                double y = r * Math.Sin(currentAngle) * Math.Sin(newAngle);
                double z = r * Math.Cos(currentAngle);

                return new Point3D(x, y, z);

            }

            /// <summary>
            /// Numbers are formatted with the current culture, so the decimal separator can differ
            /// between machines.
            /// </summary>
            public string Print()
            {
                return "(" + X.ToString() + " , " + Y.ToString() + " , " + Z.ToString() + ")";
            }
        }

        /// <summary>
        /// Exception thrown in event that Extents3D is incresed, while prohibited.
        /// </summary>
        public class ExtentsIncreasedException : System.Exception
        {
            public ExtentsIncreasedException() : base() { }
        }

        /// <summary> 
        /// A three dimensional coordinates interval. 
        /// Contains minima and macimum values. 
        /// </summary> 
        /// 
        public class Extents3D
        {
            public Point3D minima = new Point3D();
            public Point3D maxima = new Point3D();
            /// <summary>
            /// When false, addExtents throws instead of growing the box; addMinExtents and
            /// addMaxExtents do not check it.
            /// </summary>
            public bool allowIncrease = true;

            /// <summary>
            /// Starts inverted through reset, so the first added point becomes both the minimum and
            /// the maximum, and isPointInside is false for every point until then.
            /// </summary>
            public Extents3D()
            {
                reset();
            }

            /// <summary>
            /// Copies values into the new object's own points, so later changes to either box do
            /// not affect the other. allowIncrease is not copied and stays true.
            /// </summary>
            public Extents3D(Extents3D newValue)
            {
                minima.X = newValue.minima.X;
                minima.Y = newValue.minima.Y;
                minima.Z = newValue.minima.Z;
                maxima.X = newValue.maxima.X;
                maxima.Y = newValue.maxima.Y;
                maxima.Z = newValue.maxima.Z;
            }

            /// <summary> 
            /// Constructor that initializes portal and extents-recording boundaries to be equal boundingbox. 
            /// This removes transform used by default if applyTransformFromBoundingBox is false.
            /// Generally this should be false since extents are local space, and portals are in the same space.
            /// </summary> 
            /// <param name="newValue">The bounding box.</param> 
            public Extents3D(BoundingBoxXYZ newValue)
            {
                // The explicit casts create new Point3D objects, replacing the ones made by the
                // field initializers.
                minima = (Point3D)newValue.Min;
                maxima = (Point3D)newValue.Max;
            }

            /// <summary> 
            /// Constructor that initializes portal and extents-recording boundaries to be equal boundingbox. 
            /// </summary> 
            /// <param name="newValue">The bounding box.</param>
            /// <param name="applyTransformFromBoundingBox">when true, extents are magically renormalized back into space. It is generally much safer to leave untransformed!</param> 
            public Extents3D(BoundingBoxXYZ newValue, bool applyTransformFromBoundingBox)
            {
                minima = (Point3D)newValue.Min;
                maxima = (Point3D)newValue.Max;
                // Only the translation of the box transform is added, and any rotation is ignored.
                // Example: Min (0,0,0) and Max (2,2,1) with a transform origin (10,5,0) become
                // (10,5,0) and (12,7,1).
                if (applyTransformFromBoundingBox)
                {
                    minima.X += newValue.Transform.Origin.X;
                    minima.Y += newValue.Transform.Origin.Y;
                    minima.Z += newValue.Transform.Origin.Z;
                    maxima.X += newValue.Transform.Origin.X;
                    maxima.Y += newValue.Transform.Origin.Y;
                    maxima.Z += newValue.Transform.Origin.Z;
                }
            }

            /// <summary> 
            /// Constructor taking portal coordinates that set initial and base boundaries. 
            /// </summary> 
            /// <param name="newMinima">minimum portal coordinates</param> 
            /// <param name="newMaxima">maximum portal coordinates</param> 
            public Extents3D(Point3D newMinima, Point3D newMaxima)
            {
                // Copies the arguments, so the caller's points are not shared with this box.
                minima = new Point3D(newMinima);
                maxima = new Point3D(newMaxima);
            }

            /// <summary> 
            /// Resets extents tracking. Sets mini coordinates to maximums, and 
            /// maximum coordinates to minimums. 
            /// </summary> 
            public void reset()
            {
                // Inverted limits act as an empty box that any real point expands; every
                // isPointInside call fails until a point is added.
                minima.X = double.MaxValue;
                minima.Y = double.MaxValue;
                minima.Z = double.MaxValue;
                maxima.X = double.MinValue;
                maxima.Y = double.MinValue;
                maxima.Z = double.MinValue;
            }

            /// <summary> 
            /// Compares input point to bounding extents. 
            /// </summary> 
            /// <param name="point">Input coordinates to compare.</param> 
            /// <returns>True if point coordinates are inside bounds.</returns> 
            public bool isPointInside(XYZ point)
            {
                // Inclusive on all six faces, so points on the boundary count as inside.
                if ((point.X >= minima.X) && (point.X <= maxima.X) && (point.Y >= minima.Y) && (point.Y <= maxima.Y) && (point.Z >= minima.Z) && (point.Z <= maxima.Z))
                {
                    return true;
                }
                return false;
            }

            /// <summary> 
            /// Compares input point to bounding extents. 
            /// </summary> 
            /// <param name="point">Input coordinates to compare.</param> 
            /// <returns>True if point coordinates are inside bounds.</returns> 
            public bool isPointInside(Point3D point)
            {
                if ((point.X >= minima.X) && (point.X <= maxima.X) && (point.Y >= minima.Y) && (point.Y <= maxima.Y) && (point.Z >= minima.Z) && (point.Z <= maxima.Z))
                {
                    return true;
                }
                return false;
            }

            /// <summary> 
            /// Compares input point to bounding extents. 
            /// </summary> 
            /// <param name="point">Input coordinates to compare.</param> 
            /// <returns>True if point coordinates are inside bounds.</returns> 
            public bool isPointCompletelyInside(Point3D point)
            {
                // Strict on all six faces, so points on the boundary count as outside.
                if ((point.X > minima.X) && (point.X < maxima.X) && (point.Y > minima.Y) && (point.Y < maxima.Y) && (point.Z > minima.Z) && (point.Z < maxima.Z))
                {
                    return true;
                }
                return false;
            }

            /// <summary> 
            /// Conditionally expands bounding dimensions to include input coordinates. 
            /// </summary> 
            /// <param name="x">X coordinate to compare.</param> 
            /// <param name="y">Y coordinate to compare.</param> 
            /// <param name="z">Z coordinate to compare.</param> 
            public void addExtents( double x, double y, double z )
            {
                // Each axis grows independently. With allowIncrease false, the first coordinate
                // outside the box throws before any field changes, because every assignment sits
                // behind the check.
                if (x < minima.X)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    minima.X = x;
                }
                if (x > maxima.X)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    maxima.X = x;
                }
                if (y < minima.Y)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    minima.Y = y;
                }
                if (y > maxima.Y)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    maxima.Y = y;
                }
                if (z < minima.Z)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    minima.Z = z;
                }

                if (z > maxima.Z)
                {
                    if (!allowIncrease)
                    {
                        throw new ExtentsIncreasedException();
                    }
                    maxima.Z = z;
                }
            }


            /// <summary> 
            /// Overloaded. Conditionally expands bounding dimensions to include input coordinates. 
            /// </summary> 
            /// <param name="point">xyz structure containing X, Y, and Z coordinates to compare.</param> 
            public void addExtents(XYZ point)
            {
                addExtents(point.X, point.Y, point.Z);
            }

            /// <summary> 
            /// Conditionally expands bounding dimensions to include input coordinates. 
            /// </summary> 
            /// <param name="point">DAHT API Point3D.</param> 
            public void addExtents(Point3D point)
            {
                addExtents(point.X, point.Y, point.Z);
            }

            /// <summary> 
            /// Conditionally expands minima to include input coordinates. 
            /// </summary>
            /// <param name="point">Point3D whose respective values are compared to minima values.</param> 
            public void addMinExtents(Point3D point)
            {
                // Only lowers minima and never touches maxima or allowIncrease; paired with
                // addMaxExtents to merge another box.
                if (point.X < minima.X)
                    minima.X = point.X;
                if (point.Y < minima.Y)
                    minima.Y = point.Y;
                if (point.Z < minima.Z)
                    minima.Z = point.Z;
            }

            /// <summary> 
            /// Conditionally expands maxima to include input coordinates. 
            /// </summary> 
            /// <param name="point">Point3D whose respective values are compared to maxima values.</param> 
            public void addMaxExtents(Point3D point)
            {
                if (point.X > maxima.X)
                    maxima.X = point.X;
                if (point.Y > maxima.Y)
                    maxima.Y = point.Y;
                if (point.Z > maxima.Z)
                    maxima.Z = point.Z;
            }


            /// <summary> 
            /// Conditionally expands minima and maxima to include input Extents values. 
            /// </summary> 
            /// <param name="otherExtents">Extents3D whose minima and maxima are sequentially passed to the above functions.</param> 
            public void addExtents(Extents3D otherExtents)
            {
                // Merges the other box's corners without the allowIncrease check; an inverted,
                // reset box passed here changes nothing.
                addMinExtents(otherExtents.minima);
                addMaxExtents(otherExtents.maxima);
            }

            /// <summary> 
            /// Returns BoundingBoxXYZ equivalent of extents. 
            /// </summary> 
            /// <returns>BoundingBoxXYZ </returns> 
            public BoundingBoxXYZ GetBoundingBox()
            {
                // Copies the current limits; a reset box yields Min at double.MaxValue and Max at
                // double.MinValue.
                BoundingBoxXYZ result = new BoundingBoxXYZ();
                result.Max = maxima.ToXYZ();
                result.Min = minima.ToXYZ();
                return result;
            }

            /// <summary> 
            /// Returns a bounding box holding Extents that intersect target bounding box (boundary Transform is NOT used, and is Identity) 
            /// </summary> 
            /// <param name="boundary">Boundary on which to intersect here and return Extents as a BoundingBox</param> 
            /// <returns>BoundingBoxXYZ</returns> 
            public BoundingBoxXYZ GetBoundingBox(DAHTAPI.Extents3D boundary)
            {
                BoundingBoxXYZ results = new BoundingBoxXYZ();
                DAHTAPI.Point3D newMax = new DAHTAPI.Point3D();
                // Max = min(max(boundary), max(extents))
                newMax.X = Math.Min(boundary.maxima.X, Math.Max(maxima.X, minima.X));
                newMax.Y = Math.Min(boundary.maxima.Y, Math.Max(maxima.Y, minima.Y));
                newMax.Z = Math.Min(boundary.maxima.Z, Math.Max(maxima.Z, minima.Z));
                DAHTAPI.Point3D newMin = new DAHTAPI.Point3D();
                // Example: extents X 0 to 10 inside a boundary X 2 to 8 give Min X 2.
                newMin.X = Math.Max(boundary.minima.X, Math.Min(maxima.X, minima.X));
                newMin.Y = Math.Max(boundary.minima.Y, Math.Min(maxima.Y, minima.Y));
                newMin.Z = Math.Max(boundary.minima.Z, Math.Min(maxima.Z, minima.Z));

                results.Max = newMax.ToXYZ();
                results.Min = newMin.ToXYZ();
                // Null is returned only when the clamped box collapses to a single point on all
                // three axes; a box that is flat on one or two axes, or inverted because the boxes
                // do not overlap, is still returned.
                if (newMin.equals(newMax))// empty!!
                {
                    return null;
                }
                return results;
            }

        }

        /// <summary>
        /// Unions the transformed minimum and maximum corners of each hanger's view bounding box.
        /// Two hangers split from one instance add the same box twice, and an empty list leaves the
        /// box in its reset, inverted state.
        /// </summary>
        public Extents3D ComputeHangerExtents(List<DAHTHanger> hangers, View currentView)
        {
            Extents3D results = new Extents3D();
            foreach (DAHTHanger hanger in hangers)
            {
                BoundingBoxXYZ bb = hanger.RevitInstance.get_BoundingBox(currentView);
                results.addExtents(hanger.RevitTransform.OfPoint(bb.Min));
                results.addExtents(hanger.RevitTransform.OfPoint(bb.Max));
            }
            return results;
        }

        /// <summary>
        /// Early rejection test for a floor solid: it builds a box solid from the hanger extents
        /// and intersects it with the floor solid.
        /// </summary>
        public bool IsSolidIntersectingWithHangers(Solid currentFloorSolid, Extents3D hangersExtents)
        {
            double Epsilon = 0.000000001;
            XYZ A = new XYZ(hangersExtents.minima.X, hangersExtents.minima.Y, hangersExtents.minima.Z);
            XYZ B = new XYZ(hangersExtents.maxima.X, hangersExtents.minima.Y, hangersExtents.minima.Z);
            XYZ C = new XYZ(hangersExtents.maxima.X, hangersExtents.maxima.Y, hangersExtents.minima.Z);
            XYZ D = new XYZ(hangersExtents.minima.X, hangersExtents.maxima.Y, hangersExtents.minima.Z);
            
            List<Curve> curves = new List<Curve>();
            // A box with no width or depth, or with no hangers added, cannot form a closed loop
            // or an extrusion, so it is treated as no overlap.
            if ((hangersExtents.minima.X > hangersExtents.maxima.X) || (hangersExtents.minima.Y > hangersExtents.maxima.Y) || (hangersExtents.minima.Z > hangersExtents.maxima.Z) || (A.DistanceTo(B) <= Epsilon) || (B.DistanceTo(C) <= Epsilon) || (C.DistanceTo(D) <= Epsilon) || (D.DistanceTo(A) <= Epsilon))
            {
                return false;
            }

            Line lineOne = Line.CreateBound(A, B);
            curves.Add(lineOne);
            Line lineTwo = Line.CreateBound(B, C);
            curves.Add(lineTwo);
            Line lineThree = Line.CreateBound(C, D);
            curves.Add(lineThree);
            Line lineFour = Line.CreateBound(D, A);
            curves.Add(lineFour);
            CurveLoop curveLoop = CurveLoop.Create(curves);
            List<CurveLoop> booleanLoop = new List<CurveLoop>();
            booleanLoop.Add(curveLoop);
            // Extrudes the plan rectangle upward from the lowest hanger Z by the full height of
            // the hanger box.
            Solid solid = GeometryCreationUtilities.CreateExtrusionGeometry(booleanLoop,
                                              new XYZ(0, 0, 1),
                                              hangersExtents.maxima.Z - hangersExtents.minima.Z);
            // Any faces on the Boolean intersection mean the hanger box and the floor share
            // volume.
            Solid intersectionSolid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, currentFloorSolid, BooleanOperationsType.Intersect);
            if ((intersectionSolid != null) && (intersectionSolid.Faces.Size > 0))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps hangers inside the plan extents of the solid, using a half-open range (min
        /// included, max excluded), and stamps each one with its grid cell. It returns those
        /// hangers sorted by cell.
        /// </summary>
        private List<DAHTHanger> ComputeHangersGridOffsetAndCullIfNeeded(Extents3D solidExtents, List<DAHTHanger> hangers, double gridSize)
        {
            List<DAHTHanger> results = new List<DAHTHanger>();
            double minimaX = solidExtents.minima.X;
            double minimaY = solidExtents.minima.Y;
            double maximaX = solidExtents.maxima.X;
            double maximaY = solidExtents.maxima.Y;
            foreach(DAHTHanger hanger in hangers)
            {
                if ((hanger.Location.X >= minimaX) && (hanger.Location.X < maximaX) && (hanger.Location.Y >= minimaY) && (hanger.Location.Y < maximaY))
                {
                    // Example: minimaX 0, gridSize 2 and Location.X 5.3 give Floor(2.65) = column
                    // 2.
                    hanger.GridCoordinateX = Convert.ToInt32(Math.Floor((hanger.Location.X - minimaX)/ gridSize));
                    hanger.GridCoordinateY = Convert.ToInt32(Math.Floor((hanger.Location.Y - minimaY) / gridSize));
                    results.Add(hanger);
                }
            }
            // Sorting by cell groups the hangers of one column together, column by column then row
            // by row.
            DAHTHangerComparer comparer = new DAHTHangerComparer();
            results.Sort(comparer);
            return results;
        }

        /// <summary>
        /// Orders hangers by GridCoordinateX and then GridCoordinateY; nulls sort first, and
        /// hangers in the same cell compare equal.
        /// </summary>
        public class DAHTHangerComparer : IComparer<DAHTHanger>
        {
            public int Compare(DAHTHanger h1, DAHTHanger h2)
            {
                if (h1 == null)
                {
                    if (h2 == null)
                        return 0;
                    else
                        return -1;
                }
                if (h2 == null)
                    return 1;

                // A hanger is assumed to be confined to a vertical line.
                // This could be an incorrect assumption around a weirdly plumb cube, but when
                // the code is dumber, then it's easier to document.

                // sort by x
                if (h1.GridCoordinateX > h2.GridCoordinateX)
                {
                    return 1;
                }
                else if (h2.GridCoordinateX > h1.GridCoordinateX)
                {
                    return -1;
                }
                // sort by y
                else if (h1.GridCoordinateY > h2.GridCoordinateY)
                {
                    return 1;
                }
                else if (h2.GridCoordinateY > h1.GridCoordinateY)
                {
                    return -1;
                }
                return 0;  // they're equal...
            }
        }
        /// <summary>
        /// A square prism of side gridSize with its corner at (x, y), spanning the full height of
        /// the floor solid so that it can cut through the whole slab.
        /// </summary>
        private Solid CreateGridSolid(double x, double y, Extents3D floorSolidExtents, double gridSize)
        {
            double minimaZ = floorSolidExtents.minima.Z;
            double maximaZ = floorSolidExtents.maxima.Z;
            XYZ A = new XYZ(x, y, minimaZ);
            XYZ B = new XYZ(x + gridSize, y, minimaZ);
            XYZ C = new XYZ(x + gridSize, y + gridSize, minimaZ);
            XYZ D = new XYZ(x, y + gridSize, minimaZ);

            List<Curve> curves = new List<Curve>();
            Line lineOne = Line.CreateBound(A, B);
            curves.Add(lineOne);
            Line lineTwo = Line.CreateBound(B, C);
            curves.Add(lineTwo);
            Line lineThree = Line.CreateBound(C, D);
            curves.Add(lineThree);
            Line lineFour = Line.CreateBound(D, A);
            curves.Add(lineFour);
            CurveLoop curveLoop = CurveLoop.Create(curves);
            List<CurveLoop> booleanLoop = new List<CurveLoop>();
            booleanLoop.Add(curveLoop);
            return GeometryCreationUtilities.CreateExtrusionGeometry(booleanLoop, new XYZ(0, 0, 1), maximaZ - minimaZ);
        }

        /// <summary>
        /// Picks the face whose line edges have the lowest average origin Z. bottomZ receives the
        /// lowest edge origin Z found over all faces, not just the chosen face.
        /// </summary>
        private Face FindBottomFace(Solid column, out double bottomZ)
        {
            Face bottomFace = null;
            bottomZ = double.MaxValue;
            double lowestCenter = double.MaxValue;
            // The testing solid is an "extrusion", and has exactly 6 faces.
            foreach (Face face in column.Faces)
            {
                int numPointsFound = 0;
                double sumZ = 0;
                double currentZ;

                // The variable "face" is a Revit database Face.
                // For the purposes of planarity, We can just use Edge Loops.
                foreach (EdgeArray arrayOfEdges in face.EdgeLoops)
                {
                    foreach (Edge edge in arrayOfEdges)
                    {
                        // To get the actual points of the line definition, we need to do something sort of convoluted.
                        // First, we get an edge as a curve. Then, we know we're guaranteed a line for the spaces.
                        Line test = edge.AsCurve() as Line;
                        if (test != null)
                        {
                            numPointsFound++;
                            sumZ += test.Origin.Z;
                            if (test.Origin.Z < bottomZ)
                            {
                                bottomZ = test.Origin.Z;
                            }
                        }
                    }
                }
                // A face with no line edges gives 0/0 = NaN, and NaN never compares lower, so such
                // a face is never chosen.
                currentZ = sumZ / System.Convert.ToDouble(numPointsFound);
                if (currentZ < lowestCenter)
                {
                    lowestCenter = currentZ;
                    bottomFace = face;
                }
            }
            return bottomFace;
        }
        /// <summary>
        /// Mirror of FindBottomFace: picks the face with the highest average line-edge origin Z,
        /// and topZ receives the highest edge origin Z over all faces.
        /// </summary>
        private Face FindTopFace(Solid column, out double topZ)
        {
            Face topFace = null;
            topZ = double.MinValue;
            double lowestCenter = double.MinValue;
            // The testing solid is an "extrusion", and has exactly 6 faces.
            foreach (Face face in column.Faces)
            {
                int numPointsFound = 0;
                double sumZ = 0;
                double currentZ;

                // The variable "face" is a Revit database Face.
                // For the purposes of planarity, We can just use Edge Loops.
                foreach (EdgeArray arrayOfEdges in face.EdgeLoops)
                {
                    foreach (Edge edge in arrayOfEdges)
                    {
                        // To get the actual points of the line definition, we need to do something sort of convoluted.
                        // First, we get an edge as a curve. Then, we know we're guaranteed a line for the spaces.
                        Line test = edge.AsCurve() as Line;
                        if (test != null)
                        {
                            numPointsFound++;
                            sumZ += test.Origin.Z;
                            if (test.Origin.Z > topZ)
                            {
                                topZ = test.Origin.Z;
                            }
                        }
                    }
                }
                currentZ = sumZ / System.Convert.ToDouble(numPointsFound);
                if (currentZ > lowestCenter)
                {
                    lowestCenter = currentZ;
                    topFace = face;
                }
            }
            return topFace;
        }

        /// <summary>
        /// Adds up the loads of all hangers whose vertical segment crosses the given face; a face
        /// crossed by no hanger gives zero.
        /// </summary>
        private double computeLoad(Face bottomFace, List<DAHTHanger> hangers, double gridSize)
        {
            double load = 0;
            foreach (DAHTHanger hanger in hangers)
            {
                if (hanger.Intersect(bottomFace))
                {
                    load += hanger.Load;
                }
            }
            return load;
        }

        /// <summary>
        /// Turns the load ratio into one of three values: 1.0 when at or over the design load, 0.5
        /// at or above colorThresholds[1] percent, 0 otherwise. colorThresholds needs at least two
        /// entries. Example: a threshold of 80 and a ratio of 0.85 give 0.5.
        /// </summary>
        private void DrawFace(Face topFace, double loadProportionOfDesignLoad, List<double> colorThresholds, SpatialFieldManager CurrentSpatialFieldManager, int schemaId)
        {
            // Draw the square in the display.
            if (topFace != null)
            {
                double value = 0;
                if (loadProportionOfDesignLoad >= 1.0)
                {
                    value = 1.0; // RED
                }
                else if (loadProportionOfDesignLoad >= (colorThresholds[1] / 100.0))
                {
                    value = 0.5;  // YELLOW
                }
                else
                {
                    value = 0.0;  // GREEN
                }
                // Each painted face becomes its own spatial field primitive in the view.
                int primID = CurrentSpatialFieldManager.AddSpatialFieldPrimitive(topFace, IdentityTransform);
                IList<UV> uvPoints = new List<UV>();
                List<double> valueList = new List<double>();
                List<ValueAtPoint> valList = new List<ValueAtPoint>();
                // A single sample at the face's minimum UV corner carries the value, so the whole
                // face shows one colour.
                BoundingBoxUV bb = topFace.GetBoundingBox();
                uvPoints.Add(bb.Min);
                valueList.Add(value);
                valList.Add(new ValueAtPoint(valueList));
                FieldDomainPointsByUV mesh = new FieldDomainPointsByUV(uvPoints);
                FieldValues vals = new FieldValues(valList);
                CurrentSpatialFieldManager.UpdateSpatialFieldPrimitive(primID, mesh, vals, schemaId);
            }
        }


        /// <summary>
        /// Core per-solid pass. It skips the solid when the hanger box does not overlap it, then
        /// walks square columns over its plan extents. For each column that cuts the solid, it sums
        /// the hanger loads crossing the column's bottom face, divides by that face's area and by
        /// the design load, and paints the column's top face.
        /// </summary>
        private void ComputeSolidGrid(Solid currentFloorSolid, double gridSize, double designLoad, List<double> colorThresholds, List<DAHTHanger> hangers, Extents3D hangersExtents, SpatialFieldManager CurrentSpatialFieldManager, int schemaId)
        {
            if (!IsSolidIntersectingWithHangers(currentFloorSolid, hangersExtents))
            {
                // If the bounding volume doesn't even overlap... move on!
                return;
            }
            // The solid's own bounding box is shifted by its transform origin so that the grid
            // lines up with the host coordinates the solid was moved into.
            Extents3D floorSolidExtents = new Extents3D(currentFloorSolid.GetBoundingBox(), true);

            // Writes grid coordinates for this solid onto the shared hanger objects before the
            // columns are walked.
            ComputeHangersGridOffsetAndCullIfNeeded(floorSolidExtents, hangers, gridSize);
            // Columns start at the minimum corner and step by gridSize while the start stays below
            // the maximum. Example: X from 0 to 5 with gridSize 2 gives columns at 0, 2 and 4, and
            // the last one is trimmed by the intersection.
            for (double x = floorSolidExtents.minima.X; x < floorSolidExtents.maxima.X; x+=gridSize)
            {
                int xGridCoord = Convert.ToInt32(Math.Floor((x - floorSolidExtents.minima.X)/gridSize));
                for (double y = floorSolidExtents.minima.Y; y < floorSolidExtents.maxima.Y; y+=gridSize)
                {
                    int yGridCoord = Convert.ToInt32(Math.Floor((y - floorSolidExtents.minima.Y) / gridSize));
                    Solid column = CreateGridSolid(x, y, floorSolidExtents, gridSize);
                    // Intersecting with the floor trims each column to the slab, so edge columns
                    // have smaller faces and areas.
                    Solid columnIntersection = BooleanOperationsUtils.ExecuteBooleanOperation(column, currentFloorSolid, BooleanOperationsType.Intersect);
                    if ((columnIntersection != null) && (columnIntersection.Faces.Size > 0))
                    {
                        double bottomZ = 0;
                        Face bottomFace = FindBottomFace(columnIntersection, out bottomZ);
                        double load = computeLoad(bottomFace, hangers, gridSize);
                        double gridArea = bottomFace.Area;
                        // Load per unit of bottom-face area, in the document's internal area
                        // units. Example: a load of 200 on an area of 4 gives 50, and a design
                        // load of 100 gives a ratio of 0.5.
                        double loadPerSquareFoot = load / gridArea;
                        double loadProportionOfDesignLoad = loadPerSquareFoot / designLoad;

                        double topZ;
                        // The top face is painted, so the colour shows on the upper surface of the
                        // slab.
                        Face topFace = FindTopFace(columnIntersection, out topZ);

                        DrawFace(topFace, loadProportionOfDesignLoad, colorThresholds, CurrentSpatialFieldManager, schemaId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the id of the first analysis display style whose name matches exactly, or
        /// InvalidElementId when there is none.
        /// </summary>
        private ElementId FindAnalysisDisplayStyle(Document currentDocument, SpatialFieldManager currentSFM, string displayStyleName)
        {
            ElementId DisplayStyleId = ElementId.InvalidElementId;
            FilteredElementCollector currentDisplayStyles = (new FilteredElementCollector(currentDocument)).OfClass(typeof(AnalysisDisplayStyle));

            foreach (Element iteratedStyle in currentDisplayStyles)
            {
                if (iteratedStyle is AnalysisDisplayStyle)
                {
                    AnalysisDisplayStyle currentStyle = iteratedStyle as AnalysisDisplayStyle;
                    if (currentStyle.Name == displayStyleName)
                    {
                        DisplayStyleId = currentStyle.Id;
                        break;
                    }
                }
            }
            return DisplayStyleId;
        }

        /// <summary>
        /// Ensures a style with the given name exists and assigns it to the view, optionally inside
        /// its own transaction. When the caller passes false, it must already have a transaction
        /// open.
        /// </summary>
        private void CreateAVFDisplayStyle(Document doc, View view, string displayStyleName, SpatialFieldManager currentSFM, bool createTransaction = true)
        {
            Transaction trans = null;
            if (createTransaction)
            {
                trans = new Transaction(doc, "Create AVF style");
                trans.Start();
            }

            AnalysisDisplayColoredSurfaceSettings surfSetting = new AnalysisDisplayColoredSurfaceSettings();
            surfSetting.ShowGridLines = true;

            surfSetting.GridColor = new Color(255, 0, 0);
            surfSetting.GridLineWeight = 1;
            // The later assignment wins, so grid lines end up hidden.
            surfSetting.ShowGridLines = false;

            surfSetting.Transparency = 55;

            AnalysisDisplayColorSettings colorSetting = new AnalysisDisplayColorSettings();
            // Solid colour ranges from green through yellow to red, matching the 0, 0.5 and 1.0
            // values DrawFace writes.
            colorSetting.ColorSettingsType = AnalysisDisplayStyleColorSettingsType.SolidColorRanges;
            colorSetting.MinColor = new Color(0, 255, 0);
            colorSetting.MaxColor = new Color(255, 0, 0);
            List<AnalysisDisplayColorEntry> colorEntries = new List<AnalysisDisplayColorEntry>();
            colorEntries.Add(new AnalysisDisplayColorEntry(new Color(0, 255, 0)));
            colorEntries.Add(new AnalysisDisplayColorEntry(new Color(255, 255, 0)));
            colorSetting.SetIntermediateColors(colorEntries);

            AnalysisDisplayLegendSettings legendSetting = new AnalysisDisplayLegendSettings();
            legendSetting.ShowLegend = false;

            ElementId analysisDisplayStyleId = FindAnalysisDisplayStyle(doc, currentSFM, displayStyleName);
            // An existing style with this name is reused as it is; the settings built above are
            // applied only when a new style is created.
            if (analysisDisplayStyleId == ElementId.InvalidElementId) 
            {
                analysisDisplayStyleId = (AnalysisDisplayStyle.CreateAnalysisDisplayStyle(doc, displayStyleName, surfSetting, colorSetting, legendSetting)).Id;

            }

            // If the view rejects the style, the exception is swallowed and the view keeps its
            // previous style.
            try
            {
                view.AnalysisDisplayStyleId = analysisDisplayStyleId;
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
            }
            if (createTransaction)
            {
                trans.Commit();
            }
        }

        /// <summary>
        /// Gets the view's spatial field manager, or creates one with a single measurement, and
        /// makes sure the view uses the named style. It returns null when no manager can be made.
        /// </summary>
        private SpatialFieldManager BuildSfM(View currentView, Document currentDocument, bool createTransaction)
        {
            SpatialFieldManager results = null;

            results = SpatialFieldManager.GetSpatialFieldManager(currentView);
            if (( results == null ) || (!results.IsValidObject))
            {
                try
                {
                    // One measurement per sample point, matching the single value DrawFace passes.
                    results = SpatialFieldManager.CreateSpatialFieldManager(currentView, 1);
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                    results = null;
                }
            }
            if (results == null)
                return results;
            string displayStyleName = "BrateRio (HWPro) -";
            // The style is set up when the view has none, or when the view's style has another
            // name.
            if (currentView.AnalysisDisplayStyleId == ElementId.InvalidElementId)
            {
                // View does not have an AVF style at all, so give one to it
                CreateAVFDisplayStyle(currentDocument, currentView, displayStyleName, results, createTransaction);
            }
            else
            {
                AnalysisDisplayStyle currentStyle = (AnalysisDisplayStyle)currentDocument.GetElement(currentView.AnalysisDisplayStyleId);
                if ((currentStyle != null) && (currentStyle.Name != displayStyleName))
                {
                    CreateAVFDisplayStyle(currentDocument, currentView, displayStyleName, results, createTransaction);
                }
            }
            return results;
        }

        /// <summary>
        /// Prepares the active view for painting and returns the spatial field manager and result
        /// schema index to use. It returns false when the view is owned by another user, cannot
        /// show analysis results, is a sheet, schedule or drafting view, or yields no manager.
        /// </summary>
        private bool InitializeDisplayStyle(UI.UIDocument UIDoc, List<double> colorThresholds, out SpatialFieldManager CurrentSpatialFieldManager, out int schemaId)
        {
            bool recordsResults = false;
            Document currentDocument = UIDoc.Document;
            View currentView = currentDocument.ActiveView;
            schemaId = 0;
            CurrentSpatialFieldManager = null;

            if ((!WorksharingUtils.GetCheckoutStatus(UIDoc.Document, currentView.Id).Equals(CheckoutStatus.OwnedByOtherUser)) && (currentView.AllowsAnalysisDisplay()) && (!(currentView is ViewSheet)) && (!(currentView is TableView)) && (!(currentView is ViewDrafting)))
            {
                // If a part of the system, the simulation is created already... Will only enable analysis display if required.
                CurrentSpatialFieldManager = BuildSfM(currentView, currentDocument, true);
                if (CurrentSpatialFieldManager != null)
                {
                    recordsResults = true;
                }
            }
            if (!recordsResults)
                return false;
            // At this point, the spatial field display has been set up. Now we will use it to simply color the diagram.
            CurrentSpatialFieldManager = SpatialFieldManager.GetSpatialFieldManager(currentView);
            // The manager is read again from the view after setup, and that result is the one
            // handed back to the caller.
            if (CurrentSpatialFieldManager == null)
            {
                schemaId = 0;
                return false;
            }
            AnalysisResultSchema currentSchema = new AnalysisResultSchema("Braterio DAHT", "Description");

            // An already registered result named Braterio DAHT is reused, so repeated runs do not
            // add more schemas.
            IList<int> iSchemaResultIds = CurrentSpatialFieldManager.GetRegisteredResults();
            int schemaIndex = -1;
            // It is worth registering with multiple unique results for each model when different
            // settings are incorporated into the studies themselves.
            foreach (int iResultIndex in iSchemaResultIds)
            {
                if (CurrentSpatialFieldManager.GetResultSchema(iResultIndex).Name == "Braterio DAHT")
                {
                    schemaIndex = iResultIndex;
                    break;
                }
            }
            schemaId = 0;
            // On first registration the active view's style, possibly the one BuildSfM just
            // created under another name, is rewritten with the green, yellow and red ranges and
            // hidden legend.
            if (schemaIndex == -1)
            {
                schemaId = CurrentSpatialFieldManager.RegisterResult(currentSchema);
                Transaction trans = null;
                trans = new Transaction(currentDocument, "Modify AVF style for Braterio DAHT");
                trans.Start();
                AnalysisDisplayStyle currentDisplayStyle = (AnalysisDisplayStyle)currentDocument.GetElement(UIDoc.ActiveView.AnalysisDisplayStyleId);
                AnalysisDisplayColoredSurfaceSettings surfaceSetting = new AnalysisDisplayColoredSurfaceSettings();
                surfaceSetting.ShowContourLines = false;
                surfaceSetting.GridColor = new Color(255, 255, 255);
                surfaceSetting.GridLineWeight = 0;
                surfaceSetting.ShowGridLines = false;
                surfaceSetting.Transparency = 55;

                AnalysisDisplayColorSettings colorSetting = new AnalysisDisplayColorSettings();
                colorSetting.ColorSettingsType = AnalysisDisplayStyleColorSettingsType.SolidColorRanges;
                colorSetting.MinColor = new Color(0, 255, 0);
                colorSetting.MaxColor = new Color(255, 0, 0);
                List<AnalysisDisplayColorEntry> colorEntries = new List<AnalysisDisplayColorEntry>();
                colorEntries.Add(new AnalysisDisplayColorEntry(new Color(0, 255, 0)));
                colorEntries.Add(new AnalysisDisplayColorEntry(new Color(255, 255, 0)));
                colorSetting.SetIntermediateColors(colorEntries);

                AnalysisDisplayLegendSettings legendSetting = new AnalysisDisplayLegendSettings();
                legendSetting.ShowLegend = false;

                if (currentDisplayStyle == null)
                {
                    currentDisplayStyle = AnalysisDisplayStyle.CreateAnalysisDisplayStyle(currentDocument, "Braterio DAHT", surfaceSetting, colorSetting, legendSetting);
                    currentSchema.AnalysisDisplayStyleId = currentDisplayStyle.Id;
                }
                else
                {
                    // Modify the local analysis display.
                    currentDisplayStyle.SetColoredSurfaceSettings(surfaceSetting);
                    currentDisplayStyle.SetColorSettings(colorSetting);
                    currentDisplayStyle.SetLegendSettings(legendSetting);
                    currentSchema.AnalysisDisplayStyleId = currentDisplayStyle.Id;
                }

                try
                {
                    currentView.AnalysisDisplayStyleId = currentDisplayStyle.Id;
                }
                catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                {
                }

                trans.Commit();
            }
            else
            {
                // Reusing a registered schema leaves the view's display style untouched.
                schemaId = schemaIndex;
            }




            return recordsResults;
        }

        /// <summary>
        /// Entry point. It collects hangers and their extents, selects the floors on the given
        /// level, prepares the display and then paints a load grid on every floor solid. It returns
        /// false only when the display cannot be prepared; the colours appear after the final view
        /// refresh.
        /// </summary>
        public bool Execute(UI.UIDocument uiDoc, Level level, double gridSize, double designLoad, List<double> colorThresholds)
        {
            List<DAHTHanger> hangers = GetHangers(uiDoc.Document, level);
            Extents3D hangerExtents = ComputeHangerExtents(hangers, uiDoc.ActiveView);

            // Host floors are kept by the chosen level's id. A linked floor's LevelId belongs to the
            // linked document, so it is kept when that level, moved by the link's transform, lies at
            // the chosen level's elevation.
            List<DAHTFloor> floors = GetFloors(uiDoc.Document).Where(x => !x.RevitDocument.IsLinked ? (x.RevitFloor.LevelId == level.Id)
                : ((x.RevitDocument.GetElement(x.RevitFloor.LevelId) is Level linkedLevel) && (Math.Abs(x.RevitTransform.OfPoint(new XYZ(0, 0, linkedLevel.ProjectElevation)).Z - level.ProjectElevation) <= 0.000001))).ToList();

            SpatialFieldManager CurrentSpatialFieldManager;

            int schemaId = 0;
            // Display setup can open its own transactions, so it runs after the read-only
            // collection steps and before any painting.
            if ( !InitializeDisplayStyle(uiDoc, colorThresholds, out CurrentSpatialFieldManager, out schemaId) )
            {
                return false;
            }

            foreach (DAHTFloor currentFloor in floors)
            {
                BoundingBoxXYZ bb = currentFloor.RevitFloor.get_BoundingBox(uiDoc.ActiveView);
                // Solids come back already moved into host coordinates by the floor's recorded
                // transform.
                List<Solid> solids = currentFloor.GetSolids(currentFloor.RevitTransform);
                foreach (Solid currentSolid in solids)
                {
                    ComputeSolidGrid(currentSolid, gridSize, designLoad, colorThresholds, hangers, hangerExtents, CurrentSpatialFieldManager, schemaId);
                }
            }
            // Refreshes the view so that the newly added spatial field primitives are shown.
            uiDoc.RefreshActiveView();
            return true;
        }

        /// <summary>
        /// Walks the parameters of a hanger family instance with the same name-prefix test as
        /// GetHangersInner, branching on storage type without storing anything.
        /// </summary>
        private static void test(Element currentInstance2)
        {
            FamilyInstance currentInstance = currentInstance2 as FamilyInstance;

            // test things...
            if ((currentInstance != null) && (currentInstance.Symbol.Family.Name.Length > 7) && (currentInstance.Symbol.Family.Name.Substring(0, 8) == "BRATERIO"))
            {
                currentInstance.GetMonitoredLocalElementIds();
                currentInstance.GetMonitoredLinkElementIds();
                foreach (Parameter p in currentInstance.Parameters)
                {
                    Parameter param = p as Parameter;
                    string n1 = (param.Definition.GetDataType()?.ToString() ?? string.Empty);
                    switch (param.StorageType)
                    {
                        case StorageType.None:
                            break;
                        case StorageType.Integer:
                            break;
                        case StorageType.Double:
                            break;
                        case StorageType.String:
                            break;
                        case StorageType.ElementId:
                            break;
                    }
                }
            }

        }
    }
}
