/*
 * Adds a nearest-point search to lists of Point, comparing every pair across two lists by the
 * length of their difference vector.
 */
using System;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Geometry
{
    public static class GeometryExtensions
    {
        /// <summary>
        /// Returns the point of the source point collection that is nearest to the
        /// target point collection.
        /// </summary>
        /// <param name="thisPointCollection"></param>
        /// <param name="pointCollection"></param>
        /// <returns></returns>
        public static Point NearestPoint(this List<Point> thisPointCollection,
            List<Point> pointCollection)
        {
            // Both lists must be non-null and non-empty; each case throws its own argument
            // exception before any distance is computed.
            if (thisPointCollection == null)
            {
                throw new ArgumentNullException("thisPointCollection");
            }
            if (thisPointCollection.Count == 0)
            {
                throw new ArgumentException("thisPointCollection contains no points");
            }
            if (pointCollection == null)
            {
                throw new ArgumentNullException("pointCollection");
            }
            if (pointCollection.Count == 0)
            {
                throw new ArgumentException("pointCollection contains no points");
            }
            double closestDistance = 1e12;
            Point nearestPoint = thisPointCollection[0];
            // Brute force over all n×m pairs, where the strict < keeps the first pair found when
            // distances tie. The source point of the closest pair is returned: for source
            // (0,0,0),(10,0,0) and target (9,0,0), the distances 9 and 1 give (10,0,0).
            foreach (Point thisPoint in thisPointCollection)
            {
                foreach (Point point in pointCollection)
                {
                    Vector vector = (thisPoint - point);
                    if (vector.Length < closestDistance)
                    {
                        nearestPoint = thisPoint;
                        closestDistance = vector.Length;
                    }
                }
            }
            return nearestPoint;
        }    
    }
}
