using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;
using SydeNor.MepSystems.Model;
using MelleVik.HELPERS.Extensions;
using MelleVik.MepSystems;
using System;
using System.Linq;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// A span between two adjacent hangers: its line, if long enough, and the smallest hanger
    /// spacing of the connectables held by either end.
    /// </summary>
    internal class StraightSpanDefinition
    {
        #region Private member variables

        private Line _Line;

        #endregion Private member variables

        #region Public properties

        public HangerDefinition StartHangerDefinition { get; private set; }

        public HangerDefinition EndHangerDefinition { get; private set; }

        /// <summary>
        /// The maximum span allowed between hangers for the connectables that this StraightSpanDefinition is made up of.
        /// </summary>
        public double MaximumSpan { get; private set; }
        #endregion Public properties

        /// <summary>
        /// Construct a StraightSpanDefinition object out of two HangerDefinitions that comprise the start and end of the span.
        /// </summary>
        /// <param name="startHangerDefinition"></param>
        /// <param name="endHangerDefinition"></param>
        public StraightSpanDefinition(HangerDefinition startHangerDefinition, HangerDefinition endHangerDefinition)
        {
            this.StartHangerDefinition = startHangerDefinition;
            this.EndHangerDefinition = endHangerDefinition;

            // Stays 0 when either hanger is null, and the line stays null too.
            this.MaximumSpan = 0;
            if (StartHangerDefinition != null && EndHangerDefinition != null)
            {
                //
                // define Line for the span
                //
                var lineStartPt = StartHangerDefinition.Location;
                // A terminating hanger with bounds starts the span at the bounds' first end point
                // rather than at its Location.
                if (StartHangerDefinition is TerminatingHangerDefinition && (StartHangerDefinition as TerminatingHangerDefinition).LocationBounds != null)
                {
                    lineStartPt = (StartHangerDefinition as TerminatingHangerDefinition).LocationBounds.GetEndPoint(0);
                }

                var lineEndPt = EndHangerDefinition.Location;
                if (EndHangerDefinition is TerminatingHangerDefinition && (EndHangerDefinition as TerminatingHangerDefinition).LocationBounds != null)
                {
                    lineEndPt = (EndHangerDefinition as TerminatingHangerDefinition).LocationBounds.GetEndPoint(0);
                }

                //
                // Do not allow straight spans that are too small.  There is a bug with the GeometryHelper.GetClosestPointOnSideVertex() in these kind of
                // situations, which causes problems with the NormalPortGraphics walk graph.
                //
                if (lineStartPt.DistanceTo(lineEndPt) > Common.Tolerance.Length)
                {
                    // Orders the end points by X, then Y, then Z, so a span gets the same line
                    // direction whichever hanger is the start. For example (5,0,0) and (2,0,0)
                    // give a line from (2,0,0) to (5,0,0).
                    if (lineStartPt.X < lineEndPt.X || lineStartPt.X == lineEndPt.X && lineStartPt.Y < lineEndPt.Y || lineStartPt.X == lineEndPt.X && lineStartPt.Y == lineEndPt.Y && lineStartPt.Z < lineEndPt.Z)
                    {
                        _Line = Common.GeometryHelper.CreateLineBounded(lineStartPt, lineEndPt, false);
                    }
                    else
                    {
                        _Line = Common.GeometryHelper.CreateLineBounded(lineEndPt, lineStartPt, false);
                    }
                }

                //
                // Find the lowest hanger spacing on all of them
                //
                var startConnectables = StartHangerDefinition.ConnectablesByTierDict.Values.SelectMany(c => c).OfType<ConnectableBase>().ToList();
                var combinedConnectables = startConnectables.ToList();
                combinedConnectables.AddRange(EndHangerDefinition.ConnectablesByTierDict.Values.SelectMany(c => c).OfType<ConnectableBase>().ToList());
                // Min throws if neither hanger holds any connectable, so each end is expected to
                // carry at least one.
                MaximumSpan = combinedConnectables.Min(c => c.GetHangerSpacingRule());
            }
        }

        /// <summary>
        /// Whether a specific HangerDefinition is on this span.
        /// </summary>
        /// <param name="hangerDefinition"></param>
        /// <returns></returns>
        public bool HangerIsOnSpan(HangerDefinition hangerDefinition)
        {
            if (hangerDefinition != null)
            {
                // A hanger whose first recorded span is this one counts as on it without a
                // geometry check.
                if (hangerDefinition.StraightSpans.Count > 0 && hangerDefinition.StraightSpans[0] == this)
                {
                    return true;
                }

                if (hangerDefinition is TerminatingHangerDefinition)
                {
                    // Terminating hangers match only by ID against the two ends, since their
                    // Location may not lie on the line built from LocationBounds.
                    if (hangerDefinition.ID == StartHangerDefinition.ID || hangerDefinition.ID == EndHangerDefinition.ID)
                    {
                        return true;
                    }
                }
                else
                {
                    var line = GetLine();
                    // Uses the same tolerance as the minimum span length. A null line, meaning a
                    // too-short span, never matches here.
                    if (line != null && line.Distance(hangerDefinition.Location) < Common.Tolerance.Length)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Find the distance of the closest point on this span (expanded to infinity) to a provided HangerDefinition's XY position.
        /// This is used by StraightRunDefinitionConstructor.GetCloseHorizontalSpans() to figure out if two spans are close to and parallel
        /// with eachother.
        /// </summary>
        /// <param name="hangerDefinition"></param>
        /// <returns></returns>
        public double DistanceInXYPlaneTo(HangerDefinition hangerDefinition)
        {
            if (hangerDefinition != null)
            {
                var line = GetLine();
                if (line != null)
                {
                    // Line.Project clamps to the bounded line, so a hanger beyond either end
                    // projects onto an end point. The right-angle test below then fails and
                    // MaxValue is returned.
                    var projectetPointToLine = line.Project(hangerDefinition.Location).XYZPoint;
                    var projectedPointToHanger = hangerDefinition.Location - projectetPointToLine;

                    //
                    // Ensure that the angle between the two vectors is 90 degrees in which case we know that the XYZ defined by the projection 
                    // is perendicular to the span.
                    //
                    if (Common.Tolerance.AreAnglesEqual(line.Direction.AngleTo(projectedPointToHanger), Math.PI / 2))
                    {
                        // Drops Z so hangers on different tiers or elevations can still read as
                        // close.
                        return new XYZ(projectedPointToHanger.X, projectedPointToHanger.Y, 0).GetLength();
                    }
                }
            }

            // MaxValue means "not comparable", so callers taking the smallest distance ignore this
            // span.
            return double.MaxValue;
        }

        /// <summary>
        /// Ultimately all StraightSpanDefinition obects will return a valid Line however in this class, some StraightSpanDefinition objects may return null based
        /// on the GeometryHelper.CreateLineBounded() conditional above where very small length spans are not allowed to create a Line.  Regardless, this method may
        /// return null.
        /// </summary>
        /// <returns></returns>
        public Line GetLine()
        {
            if (_Line != null)
            {
                return _Line;
            }

            return null;
        }

        /// <summary>
        /// Returns the length of the span's line or 0 if the line is null.
        /// </summary>
        /// <returns></returns>
        public double Length()
        {
            if (_Line != null)
            {
                return _Line.Length;
            }

            return 0;
        }

        /// <summary>
        /// Find the width of this span based on one of its HangerDefinitions.
        /// </summary>
        /// <returns></returns>
        public double Width()
        {
            // Uses the start hanger's width. Both ends are taken to share the same width.
            if (StartHangerDefinition != null)
            {
                return StartHangerDefinition.Width;
            }
            else if (EndHangerDefinition != null)
            {
                return EndHangerDefinition.Width;
            }

            return 0;
        }

        /// <summary>
        /// Debugging output for this class; always an empty string.
        /// </summary>
        /// <returns></returns>
        public string DebugOutputString()
        {
            return "";
        }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
