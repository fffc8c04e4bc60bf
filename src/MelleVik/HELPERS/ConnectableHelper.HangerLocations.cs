using System;
using System.Collections.Generic;
using System.Linq;
using SydeNor.MepSystems.Model;
using MelleVik.Commands;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS
{
    internal partial class ConnectableHelper
    {
        /// <summary>
        /// Places the terminating hangers at the start and end of the straight at connectableIndex,
        /// within one sorted run of connectables. It reads and updates the shared
        /// lastHangerDefinition, hangerDefinitionList and straightSpanDefinitionList, so the order
        /// of calls along the run matters.
        /// </summary>
        private void FindHangerLocationsAlongStraight(List<ConnectableBase> connectableList, int connectableIndex)
        {
            // Both stay null unless a branch below assigns them; a null definition is never added
            // to the lists.
            TerminatingHangerDefinition startHangerDefinition = null;
            TerminatingHangerDefinition endHangerDefinition = null;

            // directionalVector always points from the start point toward the end point, and the
            // end-side placements below step back along it.
            XYZ startPoint = connectableList[connectableIndex].ConnectionStartPoint;
            XYZ endPoint = connectableList[connectableIndex].ConnectionEndPoint;

            //directional unit vector in the direction of the straight
            XYZ directionalVector = (endPoint - startPoint).Normalize();

            //Get hanger spacing rules
            ProjectSettings.Instance(connectableList[connectableIndex].Element.Document).MaterialSettings.GetHangerSpacingRules(connectableList[connectableIndex], out double maxSpacing, out double terminalSpacing, out double partslistMinSpacing, out double partslistMaxSpacing);

            //list end of conduit / Branch nodes
            bool lastLengthOfConduit = false;
            // followedByUnions and followedByTransition are set only when the next fitting has a
            // smaller spacing rule than this straight. That lets the start-hanger block run even
            // when a previous hanger exists.
            bool followedByUnions = false;
            bool followedByTransition = false;

            //If last length of conduit, add to endConduitTerminatingList
            if (connectableIndex == connectableList.Count - 1)
            {
                // The final element of the list always counts as the last length.
                lastLengthOfConduit = true;
            }
            else
            {
                ConnectableBase nextConnectable = null;

                //Get closest connection to end point
                var nextConnection = connectableList[connectableIndex].Connections.OrderBy(c => c.Point.ToPoint().DistanceTo(endPoint)).FirstOrDefault();

                if (nextConnection != null)
                {
                    nextConnectable = nextConnection.Connectable2 as ConnectableBase;

                    if (nextConnectable != null)
                    {
                        //determine if following elements are unions
                        if (nextConnectable.FittingType == FittingType.Union)
                        {
                            // A union or transition that is the final element still makes this
                            // straight the last length, because nothing follows it that could
                            // carry the end hanger.
                            if (connectableIndex == connectableList.Count - 2)
                            {
                                lastLengthOfConduit = true;
                            }

                            if (nextConnectable.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                            {
                                followedByUnions = true;
                            }
                        }
                        //determine if following elements are a transition
                        else if (nextConnectable.FittingType == FittingType.Transition)
                        {
                            if (connectableIndex == connectableList.Count - 2)
                            {
                                lastLengthOfConduit = true;
                            }

                            if (nextConnectable.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                            {
                                followedByTransition = true;
                            }
                        }
                    }
                }
            }

            //Only place a hanger at the start if it is the first straight length segment or if the prior length of straight has been hung
            //Otherwise the start of this length is already taken care of
            if ((lastHangerDefinition == null || lastLengthOfConduit || followedByUnions || followedByTransition) && Math.Abs(Math.PI / 2 - XYZ.BasisZ.AngleTo(directionalVector)) <= ProjectSettings.Instance(document).HangerInclineLimit + 0.01)
            {
                ConnectableBase previousConnectable = null;

                //Get connection at start point
                var previousConnection = connectableList[connectableIndex].Connections.FirstOrDefault(c => c.Point.ToPoint().DistanceTo(startPoint) < 0.000001);

                if (previousConnection != null)
                {
                    previousConnectable = previousConnection.Connectable2 as ConnectableBase;
                }

                XYZ branchPoint = startPoint;
                ConnectableBase branchConnectable = null;

                //determine if prior elements are a start point or is preceded by unions and if the preceded hanger spacing is less
                bool precedingUnions = false;
                bool precedingTransition = false;

                //Check if prior length was a union
                if (previousConnectable != null && (previousConnectable.FittingType == FittingType.Union || previousConnectable.FittingType == FittingType.Transition))
                {
                    if (previousConnectable.FittingType == FittingType.Union)
                    {
                        precedingUnions = true;
                    }
                    else if (previousConnectable.FittingType == FittingType.Transition)
                    {
                        precedingTransition = true;
                    }

                    //Get top branch connectable hanger location
                    //The peak of the union will be preceded by other hanger(s) on this system
                    branchPoint = previousConnectable.ConnectionStartPoint ?? startPoint;

                    //Get closest connection to end point
                    var branchConnection = previousConnectable.Connections.OrderBy(c => c.Point.ToPoint().DistanceTo(branchPoint)).FirstOrDefault();

                    // This picks the first branch connectable that is linked to the preceding
                    // fitting. When there is none, the non-branch placements below are used.
                    branchConnectable = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault(b => previousConnectable.Connections.Select(c => c.Connectable2.UniqueId).Contains(b.UniqueId));
                }

                // The vertical offset is subtracted along BasisZ from every hanger point below, so
                // hangers sit under the element.
                double verticalOffset = GetHangerVerticalOffset(connectableList[connectableIndex]);
                double width = connectableList[connectableIndex].Width;
                double wrapThickness = connectableList[connectableIndex].WrapThickness;

                //Place a beginning branch hanger if the union has been reached and no hanger exists yet
                if (lastHangerDefinition == null && branchConnectable != null)
                {
                    //Get hanger spacing for branch connectable
                    double branchSpacing = branchConnectable.GetHangerSpacingRule();

                    //set intial vector for the straight run
                    XYZ itemLocation = branchPoint - XYZ.BasisZ * verticalOffset;
                    XYZ branchLocation2 = XYZ.Zero;
                    XYZ branchLocation3 = XYZ.Zero;
                    double totalLengthOfStraight = GetTotalStraightRunLength(connectableList, connectableIndex, false);

                    // By default the hanger points sit one branch spacing into the run from the
                    // branch point.
                    branchLocation2 = branchLocation3 = branchPoint + directionalVector * branchSpacing - XYZ.BasisZ * verticalOffset;

                    //Make adjustments if the runs are less than the hanger spacing
                    if (totalLengthOfStraight <= branchSpacing)
                    {
                        branchLocation2 = branchPoint + directionalVector * totalLengthOfStraight - XYZ.BasisZ * verticalOffset;
                        branchLocation3 = branchPoint + directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                    }
                    else if (totalLengthOfStraight <= branchSpacing * 2)
                    {
                        itemLocation = branchPoint + directionalVector * (totalLengthOfStraight - branchSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                        branchLocation2 = itemLocation + directionalVector * (totalLengthOfStraight - branchSpacing) / 2;
                        branchLocation3 = branchPoint + directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                    }

                    // branchLocation3 is passed as the default location and branchLocation2 as the
                    // floor location, in that argument order.
                    startHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation3, itemLocation, branchLocation2, null);
                }
                else if (lastHangerDefinition == null && branchConnectable == null)
                {
                    //Get item location
                    XYZ itemLocation = startPoint - XYZ.BasisZ * verticalOffset;
                    // This value is overwritten two lines down with the same point, so only the
                    // later assignment matters.
                    XYZ branchLocation2 = itemLocation + directionalVector * terminalSpacing;
                    XYZ branchLocation3 = XYZ.Zero;
                    double totalLengthOfStraight = GetTotalStraightRunLength(connectableList, connectableIndex, false);

                    branchLocation2 = startPoint + directionalVector * terminalSpacing - XYZ.BasisZ * verticalOffset;

                    //Make adjustments if the runs are less than the hanger spacing
                    if (totalLengthOfStraight <= terminalSpacing)
                    {
                        branchLocation2 = startPoint + directionalVector * totalLengthOfStraight - XYZ.BasisZ * verticalOffset;
                        branchLocation3 = startPoint + directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                    }
                    else if (totalLengthOfStraight <= terminalSpacing * 2)
                    {
                        itemLocation = startPoint + directionalVector * (totalLengthOfStraight - terminalSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                        branchLocation2 = itemLocation + directionalVector * (totalLengthOfStraight - terminalSpacing) / 2;
                        branchLocation3 = startPoint + directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                    }

                    // Unlike the branch case, branchLocation2 is passed as both the default and
                    // the floor location. That means branchLocation3 is computed here but not
                    // passed on.
                    startHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation2, itemLocation, branchLocation2, null);
                }
                else if (lastHangerDefinition != null && branchConnectable == null && (precedingUnions || precedingTransition))
                {
                    // A hanger is added after a preceding union or transition only when that
                    // fitting needs tighter spacing than this straight. It is then placed one
                    // fitting spacing past the start.
                    bool followingHangerNeeded = false;

                    //set intial vector for the straight run
                    XYZ itemLocation = startPoint - XYZ.BasisZ * verticalOffset;
                    XYZ branchLocation2 = itemLocation;

                    // Both branches compute the same offset; they differ only in which flag allows
                    // them to run.
                    if (precedingUnions && previousConnectable.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                    {
                        branchLocation2 += directionalVector * previousConnectable.GetHangerSpacingRule();
                        followingHangerNeeded = true;
                    }
                    else if (precedingTransition && previousConnectable.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                    {
                        branchLocation2 += directionalVector * previousConnectable.GetHangerSpacingRule();
                        followingHangerNeeded = true;
                    }

                    if (followingHangerNeeded)
                    {
                        startHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation2, itemLocation, branchLocation2, null);
                    }
                }

                //Place a ending branch hanger if the union has been reached and has no hanger yet
                //Get last connectable
                ConnectableBase nextConnectable2 = null;

                //Get closest connection to end point
                var nextConnection2 = connectableList[connectableIndex].Connections.FirstOrDefault(c => c.Point.ToPoint().DistanceTo(endPoint) < 0.000001);

                if (nextConnection2 != null)
                {
                    nextConnectable2 = nextConnection2.Connectable2 as ConnectableBase;
                }

                XYZ branchPoint2 = endPoint;
                ConnectableBase lastBranchConnectable = null;

                //Only place the hanger If followed by unions
                bool followedByUnions2 = false;
                bool followedByTransition2 = false;

                if (nextConnectable2 != null)
                {
                    //determine if following elements are unions
                    if (nextConnectable2.FittingType == FittingType.Union || nextConnectable2.FittingType == FittingType.Transition)
                    {
                        if (nextConnectable2.FittingType == FittingType.Union)
                        {
                            followedByUnions2 = true;
                        }
                        else if (nextConnectable2.FittingType == FittingType.Transition)
                        {
                            followedByTransition2 = true;
                        }

                        //Get bottom branch connectable hanger location
                        //The peak of the union will be preceded by other hanger(s) on this system
                        branchPoint2 = nextConnectable2.ConnectionEndPoint ?? endPoint;

                        //Get closest connection to end point
                        var branchConnection = nextConnectable2.Connections.OrderBy(c => c.Point.ToPoint().DistanceTo(branchPoint2)).FirstOrDefault();

                        lastBranchConnectable = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault(b => nextConnectable2.Connections.Select(c => c.Connectable2.UniqueId).Contains(b.UniqueId));
                    }
                }

                //Place an ending hanger if its the last length of conduit or the union has been reached and a hanger exists
                if (connectableIndex == connectableList.Count - 1 || (followedByUnions2 | followedByTransition2) && connectableIndex == connectableList.Count - 2)
                {
                    //Place a branch hanger if the union has been reached and no hanger exists yet
                    if (lastBranchConnectable != null)
                    {
                        //Get hanger spacing for branch connectable
                        double branchSpacing = lastBranchConnectable.GetHangerSpacingRule();

                        //set intial vector for the straight run
                        XYZ itemLocation = branchPoint2 - XYZ.BasisZ * verticalOffset;
                        XYZ branchLocation2 = XYZ.Zero;
                        XYZ branchLocation3 = XYZ.Zero;

                        double totalLengthOfStraight = GetTotalStraightRunLength(connectableList, connectableIndex, false);

                        // This mirrors the start-side logic, stepping back from the far end by the
                        // branch spacing.
                        branchLocation2 = branchLocation3 = branchPoint2 - directionalVector * branchSpacing - XYZ.BasisZ * verticalOffset;

                        //Make adjustments if the runs are less than the hanger spacing
                        if (totalLengthOfStraight <= branchSpacing)
                        {
                            branchLocation2 = branchPoint2 - directionalVector * totalLengthOfStraight - XYZ.BasisZ * verticalOffset;
                            branchLocation3 = branchPoint2 - directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                        }
                        else if (totalLengthOfStraight <= branchSpacing * 2)
                        {
                            // With L = 6 and S = 4, the item point is 1 back from branchPoint2,
                            // the second point 2 back, and the third 3 back, at the midpoint.
                            itemLocation = branchPoint2 - directionalVector * (totalLengthOfStraight - branchSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                            branchLocation2 = itemLocation - directionalVector * (totalLengthOfStraight - branchSpacing) / 2;
                            branchLocation3 = branchPoint2 - directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                        }

                        endHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation3, itemLocation, branchLocation2, null);
                    }
                    //Place an interior item hanger if its the last length of conduit and no more connectables exist in the straight
                    else if ((connectableIndex == connectableList.Count - 1 || (followedByUnions2 | followedByTransition2) && connectableIndex == connectableList.Count - 2) && lastBranchConnectable == null)
                    {
                        //set item for the straight run
                        XYZ itemLocation = endPoint - XYZ.BasisZ * verticalOffset;
                        XYZ branchLocation2 = XYZ.Zero;
                        XYZ branchLocation3 = XYZ.Zero;
                        double totalLengthOfStraight = GetTotalStraightRunLength(connectableList, connectableIndex, false);

                        // With terminalSpacing T, the points are set one T back from endPoint.
                        // They move toward the midpoint when L ≤ 2T, the same way as on the start
                        // side.
                        branchLocation2 = branchLocation3 = endPoint - directionalVector * terminalSpacing - XYZ.BasisZ * verticalOffset;

                        //Make adjustments if the runs are less than the hanger spacing
                        if (totalLengthOfStraight <= terminalSpacing)
                        {
                            branchLocation2 = endPoint - directionalVector * totalLengthOfStraight - XYZ.BasisZ * verticalOffset;
                            branchLocation3 = endPoint - directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                        }
                        else if (totalLengthOfStraight <= terminalSpacing * 2)
                        {
                            itemLocation = endPoint - directionalVector * (totalLengthOfStraight - terminalSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                            branchLocation2 = itemLocation - directionalVector * (totalLengthOfStraight - terminalSpacing) / 2;
                            branchLocation3 = endPoint - directionalVector * totalLengthOfStraight / 2 - XYZ.BasisZ * verticalOffset;
                        }

                        endHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation3, itemLocation, branchLocation2, null);
                    }
                }
                else if (followedByUnions2 | followedByTransition2)
                {
                    // End-side counterpart of the block for a preceding fitting. A hanger is set
                    // one fitting spacing before endPoint when the following fitting has the
                    // smaller spacing rule.
                    bool followingHangerNeeded = false;

                    //set intial vector for the straight run
                    XYZ itemLocation = endPoint - XYZ.BasisZ * verticalOffset;
                    XYZ branchLocation2 = itemLocation;

                    if (followedByUnions2 && nextConnectable2.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                    {
                        branchLocation2 -= directionalVector * nextConnectable2.GetHangerSpacingRule();
                        followingHangerNeeded = true;
                    }
                    else if (followedByTransition2 && nextConnectable2.GetHangerSpacingRule() < connectableList[connectableIndex].GetHangerSpacingRule())
                    {
                        branchLocation2 -= directionalVector * nextConnectable2.GetHangerSpacingRule();
                        followingHangerNeeded = true;
                    }

                    if (followingHangerNeeded)
                    {
                        endHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, connectableList[connectableIndex], directionalVector, branchLocation2, itemLocation, branchLocation2, null);
                    }
                }
            }

            // Skips a start hanger that sits within 1e-6 of an existing terminating hanger. A
            // non-terminating hanger at the same spot does not block it.
            if (startHangerDefinition != null && !(hangerDefinitionList.FirstOrDefault(h => h.Location.DistanceTo(startHangerDefinition.Location) < 0.000001) is TerminatingHangerDefinition))
            {
                hangerDefinitionList.Add(startHangerDefinition);
                // lastHangerDefinition becomes the anchor that the end hanger's span links from.
                lastHangerDefinition = hangerDefinitionList.Last();
            }

            if (endHangerDefinition != null && !(hangerDefinitionList.FirstOrDefault(h => h.Location.DistanceTo(endHangerDefinition.Location) < 0.000001) is TerminatingHangerDefinition))
            {
                hangerDefinitionList.Add(endHangerDefinition);
                // The span runs from the current lastHangerDefinition to the new end hanger. Both
                // hangers record the span, so a span is visible from either end.
                if (lastHangerDefinition != null)
                {
                    straightSpanDefinitionList.Add(new StraightSpanDefinition(lastHangerDefinition, hangerDefinitionList.Last()));

                    lastHangerDefinition.StraightSpans.Add(straightSpanDefinitionList.Last());
                    hangerDefinitionList.Last().StraightSpans.Add(straightSpanDefinitionList.Last());
                }
            }
        }

        /// <summary>
        /// Places the hangers on the straights on each side of the elbow at connectableIndex. The
        /// start hanger closes the span from the previous run, and the end hanger becomes
        /// lastHangerDefinition for the next run. Both neighbouring indices are read, so the elbow
        /// is expected to have straights before and after it in the list.
        /// </summary>
        private void FindHangerLocationsAroundElbow(List<ConnectableBase> connectableList, int connectableIndex)
        {
            //Get the total length of the straights on each side of the elbow
            double lengthOfPreviousStraights = GetTotalStraightRunLength(connectableList, connectableIndex - 1, true);
            double lengthOfNextStraights = GetTotalStraightRunLength(connectableList, connectableIndex + 1, false);
            TerminatingHangerDefinition startHangerDefinition = null;
            TerminatingHangerDefinition endHangerDefinition = null;

            foreach (Connection connection in connectableList[connectableIndex].Connections)
            {
                XYZ connectionPosition = connection.Point.ToPoint();

                if (connection.Connectable2 != null && connection.Connectable2 is ConnectableBase)
                {
                    ConnectableBase adjacentConnectable = connection.Connectable2 as ConnectableBase;
                    int sortedConnectableIndex = connectableIndex;

                    // A union whose spacing rule reaches the material's maxSpacing is skipped
                    // over, and the element beyond it is used as the neighbour. The hanger then
                    // lands on the straight past the union.
                    if (adjacentConnectable.FittingType == FittingType.Union)
                    {
                        //Determine if a vertical union hanger is required
                        ProjectSettings.Instance(adjacentConnectable.Element.Document).MaterialSettings.GetHangerSpacingRules(adjacentConnectable, out double maxSpacing, out double terminalSpacing, out double partslistMinSpacing, out double partslistMaxSpacing);

                        //If required use the vertical union hanger as the adjacent connectable for the graph
                        if (adjacentConnectable.GetHangerSpacingRule() >= maxSpacing)
                        {
                            //Check if the adjacent vertical union hanger is the same as the last connectable in the sorted list
                            if (connectableIndex > 1 && adjacentConnectable.Equals(connectableList[connectableIndex - 1]))
                            {
                                //Step down two nodes so the branch connectable is the adjacent connectable
                                sortedConnectableIndex--;
                                // sortedConnectableIndex is moved onto the union, so the equality
                                // checks below match the straight one step further out.
                                adjacentConnectable = connectableList[sortedConnectableIndex - 1];
                            }
                            //Check if the adjacent vertical union hanger is the same as the next connectable in the sorted list
                            else if (connectableIndex < connectableList.Count - 2 && adjacentConnectable.Equals(connectableList[connectableIndex + 1]))
                            {
                                //Step up two nodes so the branch connectable is the adjacent connectable
                                sortedConnectableIndex++;
                                adjacentConnectable = connectableList[sortedConnectableIndex + 1];
                            }
                        }
                    }

                    double verticalOffset = GetHangerVerticalOffset(adjacentConnectable);

                    // Only straight neighbours receive hangers; other fittings at the elbow are
                    // ignored.
                    if (adjacentConnectable.FittingType == FittingType.Straight)
                    {
                        XYZ straightStartPoint = XYZ.Zero;
                        XYZ straightEndPoint = XYZ.Zero;

                        //check if the straight is behind this connectable in the list and connects at the start connection
                        bool behindConnectableIndex = true;

                        //Get adjacent connectables in sorted list
                        if (sortedConnectableIndex > 0 && adjacentConnectable.Equals(connectableList[sortedConnectableIndex - 1]))
                        {
                            straightStartPoint = connectableList[sortedConnectableIndex - 1].ConnectionStartPoint;
                            straightEndPoint = connectableList[sortedConnectableIndex - 1].ConnectionEndPoint;
                        }
                        else if (sortedConnectableIndex < connectableList.Count - 1 && adjacentConnectable.Equals(connectableList[sortedConnectableIndex + 1]))
                        {
                            behindConnectableIndex = false;
                            straightStartPoint = connectableList[sortedConnectableIndex + 1].ConnectionStartPoint;
                            straightEndPoint = connectableList[sortedConnectableIndex + 1].ConnectionEndPoint;
                        }
                        else
                        {
                            // A straight that is not directly before or after the elbow in the
                            // sorted list is skipped. This keeps the hangers on the run being
                            // processed.
                            continue;
                        }

                        XYZ directionalVector = (straightEndPoint - straightStartPoint).Normalize();

                        //Determine if directional vector's incline is greater than or equal to the limit in the project settings
                        if (Math.Abs(Math.PI / 2 - XYZ.BasisZ.AngleTo(directionalVector)) <= ProjectSettings.Instance(document).HangerInclineLimit + 0.01)
                        {
                            XYZ directionalVector2 = directionalVector;
                            XYZ itemLocation = connectionPosition - XYZ.BasisZ * verticalOffset;
                            double yOffset = 0;

                            if (connectableList[connectableIndex].ParameterDict.ContainsKey("Conduit Length"))
                            {
                                // The "Conduit Length" value shifts the item location along the
                                // run. When the parameter is absent, the offset is 0.
                                yOffset = (double)connectableList[connectableIndex].ParameterDict["Conduit Length"];
                            }

                            //Floor location is at the end on the start node
                            //Get spacing for straight sections
                            XYZ floorLocation = XYZ.Zero;
                            XYZ defaultLocation = XYZ.Zero;

                            if (behindConnectableIndex)
                            {
                                // For the straight behind the elbow the direction is reversed, so
                                // every offset below points away from the elbow into that
                                // straight.
                                directionalVector2 = -directionalVector;
                                itemLocation -= yOffset * directionalVector2;

                                // Worked example with maxHangerSpacing M = 4 and run length L = 6.
                                // The item point is 1 from the elbow, the floor point 1 + 2 = 3,
                                // and the default point at the midpoint, 3. If L is 3, the floor
                                // point is at 3 and the default at 1.5.
                                floorLocation = defaultLocation = connectionPosition + directionalVector2 * maxHangerSpacing - XYZ.BasisZ * verticalOffset;

                                //Make adjustments if the runs are less than the hanger spacing
                                if (lengthOfPreviousStraights <= maxHangerSpacing)
                                {
                                    floorLocation = connectionPosition + directionalVector2 * lengthOfPreviousStraights - XYZ.BasisZ * verticalOffset; ;
                                    defaultLocation = connectionPosition + directionalVector2 * lengthOfPreviousStraights / 2 - XYZ.BasisZ * verticalOffset;
                                }
                                else if (lengthOfPreviousStraights <= maxHangerSpacing * 2)
                                {
                                    itemLocation = connectionPosition + directionalVector2 * (lengthOfPreviousStraights - maxHangerSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                                    floorLocation = itemLocation + directionalVector2 * (lengthOfPreviousStraights - maxHangerSpacing);
                                    defaultLocation = connectionPosition + directionalVector2 * lengthOfPreviousStraights / 2 - XYZ.BasisZ * verticalOffset;
                                }
                            }
                            else
                            {
                                itemLocation -= yOffset * directionalVector2;

                                floorLocation = defaultLocation = connectionPosition + directionalVector2 * maxHangerSpacing - XYZ.BasisZ * verticalOffset;

                                //Make adjustments if the runs are less than the hanger spacing
                                if (lengthOfNextStraights <= maxHangerSpacing)
                                {
                                    floorLocation = connectionPosition + directionalVector2 * lengthOfNextStraights - XYZ.BasisZ * verticalOffset; ;
                                    defaultLocation = connectionPosition + directionalVector2 * lengthOfNextStraights / 2 - XYZ.BasisZ * verticalOffset;
                                }
                                else if (lengthOfNextStraights <= maxHangerSpacing * 2)
                                {
                                    itemLocation = connectionPosition + directionalVector2 * (lengthOfNextStraights - maxHangerSpacing) / 2 - XYZ.BasisZ * verticalOffset;
                                    floorLocation = itemLocation + directionalVector2 * (lengthOfNextStraights - maxHangerSpacing);
                                    defaultLocation = connectionPosition + directionalVector2 * lengthOfNextStraights / 2 - XYZ.BasisZ * verticalOffset;
                                }
                            }

                            // The original directionalVector is passed here, not
                            // directionalVector2, so both sides report the straight's own
                            // start-to-end direction.
                            var terminatingHangerDefinition = PlaceHanger.GetTerminatingHangerDefinition(this, adjacentConnectable, directionalVector, defaultLocation, itemLocation, floorLocation, null);

                            if (behindConnectableIndex)
                            {
                                startHangerDefinition = terminatingHangerDefinition;
                            }
                            else
                            {
                                endHangerDefinition = terminatingHangerDefinition;
                            }
                        }
                    }
                }
            }

            //Create the straight span definition from the last hanger definition if it exists
            if (lastHangerDefinition != null && startHangerDefinition != null)
            {
                // The span from the previous run's last hanger is recorded before the duplicate
                // check, so it links to startHangerDefinition even if that hanger is not added
                // below.
                straightSpanDefinitionList.Add(new StraightSpanDefinition(lastHangerDefinition, startHangerDefinition));
            }

            //If the starting hanger isn't duplicated, add it to the collection
            if (startHangerDefinition != null && !(hangerDefinitionList.FirstOrDefault(h => h.Location.DistanceTo(startHangerDefinition.Location) < 0.000001) is TerminatingHangerDefinition))
            {
                hangerDefinitionList.Add(startHangerDefinition);
            }

            //Set the last hanger definition to nothing
            lastHangerDefinition = null;

            //If the ending hanger exists, add it to the collection and set it as the last hanger
            if (endHangerDefinition != null)
            {
                // The end hanger is added without the duplicate check used for the start hanger.
                hangerDefinitionList.Add(endHangerDefinition);
                lastHangerDefinition = endHangerDefinition;
            }
        }
    }
}
