/*
 * Tests the MEP system model with small IConnectable and IAttachment classes built in the test.
 * Pipe takes its connection points from a flat xyz list and carries one hanger whose id is "h"
 * plus its own. Node builds SystemNode trees, and Locator finds connectables by point distance.
 * The tests cover the order AttachmentAggregator returns attachments in, SystemGraph pruning to an
 * end connectable, and ProximitySystemGraphBuilder walking from an end cap. They also cover
 * conduit pull calculations over child nodes and single connections, the wire weight correction
 * factor, and point and segment geometry helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SydeNor.MepSystems.Electrical;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using SydeNor.MepSystems.Services;
using Xunit;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    public class MepModelTests
    {
        /// <summary>
        /// Only UniqueId matters to the tests: AddConnectable does nothing and AttachmentPoint is
        /// null.
        /// </summary>
        class Hanger : IAttachment
        {
            public Hanger(string id) { UniqueId = id; }
            public void AddConnectable(IConnectable connectable, int tierId) { }
            public Point AttachmentPoint => null;
            public bool IsHanger => true;
            public string UniqueId { get; }
        }

        class Pipe : IConnectable
        {
            readonly List<Point> points;
            /// <summary>
            /// The values are read in threes, one point per triple, and integer division drops any
            /// leftover. The tee's nine values, for example, give three points.
            /// </summary>
            public Pipe(string id, params double[] xyz)
            {
                UniqueId = id;
                points = Enumerable.Range(0, xyz.Length / 3).Select(i => new Point { X = xyz[3 * i], Y = xyz[3 * i + 1], Z = xyz[3 * i + 2] }).ToList();
                // Each pipe's one hanger is named after it, so the order of attachments shows the
                // order of pipes.
                Attachments.Add(new Hanger("h" + id));
            }
            public string Description => UniqueId;
            public string UniqueId { get; }
            public Extents GetExtents() => new Extents();
            public List<IAttachment> Attachments { get; } = new List<IAttachment>();
            public void AddAttachment(IAttachment attachment) => Attachments.Add(attachment);
            public bool IsTap => false;
            public bool IsHanger => false;
            public List<Connection> Connections { get; } = new List<Connection>();
            public List<Point> GetConnectionPoints() => points;
            /// <summary>
            /// With no connections and IsConnected always false, a graph's shape comes only from
            /// nodes, single connections or the locator.
            /// </summary>
            public bool IsConnected(IConnectable value) => false;
            public double Width => 0;
            public double Height => 0;
            public double Length => 0;
            public double WrapThickness => 0;
            public int CompareTo(IConnectable other) => string.CompareOrdinal(UniqueId, other.UniqueId);
        }

        /// <summary>
        /// The node is anchored at the pipe's first connection point and is appended to the
        /// parent's children unless it is the root.
        /// </summary>
        static SystemNode Node(Pipe pipe, SystemNode parent)
        {
            var node = new SystemNode { AnchorConnectable = pipe, AnchorPoint = pipe.GetConnectionPoints()[0], ParentNode = parent };
            parent?.ChildNodes.Add(node);
            return node;
        }

        [Fact]
        public void AttachmentsComeInPathOrderStraightThenLeftThenRight()
        {
            // A run along +X with a branch to each side at its start; the children are listed out
            // of order on purpose.
            var root = Node(new Pipe("main", 0, 0, 0, 10, 0, 0), null);
            // Main runs along +X from the origin. The branches are added as right (−Y), left (+Y),
            // then on (+X), yet are expected in the order on, left, right.
            Node(new Pipe("right", 0, -10, 0, 0, -20, 0), root);
            Node(new Pipe("left", 0, 10, 0, 0, 20, 0), root);
            Node(new Pipe("on", 10, 0, 0, 20, 0, 0), root);

            var ids = new AttachmentAggregator(new SystemGraph { SystemNode = root }).GetAttachments().Select(a => a.UniqueId);

            // The straight continuation comes first, then the +Y branch, then the −Y branch, each
            // pipe's hanger after the pipe before it.
            Assert.Equal(new[] { "hmain", "hon", "hleft", "hright" }, ids);
        }

        [Fact]
        public void PruneKeepsOnlyThePathToTheEndConnectable()
        {
            var root = Node(new Pipe("a", 0, 0, 0, 10, 0, 0), null);
            // The tree is a → b → c → e, with d as a second child of a.
            var b = Node(new Pipe("b", 10, 0, 0, 20, 0, 0), root);
            Node(new Pipe("d", 10, 0, 0, 10, 10, 0), root);
            var end = new Pipe("c", 20, 0, 0, 30, 0, 0);
            Node(new Pipe("e", 30, 0, 0, 40, 0, 0), Node(end, b));
            var graph = new SystemGraph { SystemNode = root };

            // A pipe outside the graph makes Prune return false.
            Assert.False(graph.Prune(new Pipe("x", 0, 0, 0)));
            Assert.True(graph.Prune(end));

            // After pruning to c, only b and c are listed: the root a, the side branch d and e
            // beyond the end are gone.
            Assert.Equal(new[] { "b", "c" }, graph.GetAllConnectablesInOrder().Select(c => c.UniqueId));
            // The node of c is left with one child, a Termination node anchored at c's first point
            // (20,0,0).
            var leaf = graph.FindNodeWithAnchorConnectable(root, end).ChildNodes.Single();
            Assert.Equal(NodeType.Termination, leaf.NodeType);
            Assert.Equal(end.GetConnectionPoints()[0], leaf.AnchorPoint);
        }

        [Fact]
        public void ATapInLineWithTheRunComesAfterTheRun()
        {
            var root = Node(new Pipe("main", 0, 0, 0, 10, 0, 0), null);
            // The tap leaves main's start point along −Y and is marked TapBranch, and it is added
            // before the straight pipe.
            Node(new Pipe("tap", 0, 0, 0, 0, -5, 0), root).NodeType = NodeType.TapBranch;
            Node(new Pipe("on", 10, 0, 0, 20, 0, 0), root);

            var ids = new AttachmentAggregator(new SystemGraph { SystemNode = root }).GetAttachments().Select(a => a.UniqueId);

            // Though added first, the tap's hanger comes after the straight run.
            Assert.Equal(new[] { "hmain", "hon", "htap" }, ids);
        }

        [Fact]
        public void PruneAtTheFirstSingleConnectionDropsTheRunBeyondTheEnd()
        {
            Pipe a = new Pipe("a", 0, 0, 0, 10, 0, 0), b = new Pipe("b", 10, 0, 0, 20, 0, 0), c = new Pipe("c", 20, 0, 0, 30, 0, 0);
            var root = Node(a, null);
            // This run has no child nodes; it is held as the root's single connections, which are
            // listed in order a, b, c.
            root.SingleConnections.Add(new Connection { Connectable1 = a, Connectable2 = b });
            root.SingleConnections.Add(new Connection { Connectable1 = b, Connectable2 = c });
            var graph = new SystemGraph { SystemNode = root };
            Assert.Equal(new[] { "a", "b", "c" }, graph.GetAllConnectablesInOrder().Select(x => x.UniqueId));

            Assert.True(graph.Prune(b));

            // Pruning at b drops c, so b becomes the last connectable.
            Assert.Same(b, graph.LastConnectable());
        }

        class Locator : IConnectableLocator
        {
            public List<IConnectable> All { get; } = new List<IConnectable>();
            /// <summary>
            /// A connectable is near a point when any of its connection points lies within 0.01 of
            /// it. The other queries return nothing, so the builder can find neighbours only
            /// through shared points.
            /// </summary>
            public List<IConnectable> GetConnectablesNearPoint(Point point) => All.Where(c => c.GetConnectionPoints().Any(p => (p - point).Length < 0.01)).ToList();
            public List<IConnectable> GetConnectablesIntersectingLine(LineSegment lineSegment) => new List<IConnectable>();
            public List<IConnectable> GetConnectablesNearExtents(Extents extents) => new List<IConnectable>();
            public List<IConnectable> GetEntitiesIntersectingLine(LineSegment lineSegment) => new List<IConnectable>();
        }

        [Fact]
        public void GraphFromAnEndCapRunsToTheTeeAndEndsAtItsOpenOutlets()
        {
            // The cap is one point at the origin and the pipe joins it to the tee at (10,0,0). The
            // tee's outlets at (20,0,0) and (10,10,0) touch nothing.
            var cap = new Pipe("cap", 0, 0, 0);
            var tee = new Pipe("tee", 10, 0, 0, 20, 0, 0, 10, 10, 0);
            var locator = new Locator { All = { cap, new Pipe("pipe", 0, 0, 0, 10, 0, 0), tee } };

            var graph = new ProximitySystemGraphBuilder(locator, 0.01).BuildGraphFromTwoItems(cap, tee, AttachmentFilter.NoHangers, GraphPruneOption.NoPruning);

            // The root has a single child, the tee. Its two children match the tee's two open
            // outlets, and each points back to it as its parent.
            var branch = graph.SystemNode.ChildNodes.Single();
            Assert.Same(tee, branch.AnchorConnectable);
            Assert.Equal(2, branch.ChildNodes.Count);
            Assert.All(branch.ChildNodes, t => Assert.Same(branch, t.ParentNode));
        }

        [Fact]
        public void ThreeWiresCradledInAWideConduitTakeTheFourThirdsWeightFactor()
        {
            // One wire of diameter 1 in an inside diameter of 3 gives a ratio of 3; with three
            // wires, the test expects the cradled configuration.
            var pull = new ConduitPullSettings { ConduitInsideDiameter = 3 };
            pull.Wires.Add(new WireRecord { Diameter = 1 });
            pull.WiresQuantity.Add(3);

            Assert.Equal(WireConfigurationType.Cradled, pull.WireConfiguration());
            Assert.Equal(4.0 / 3.0, pull.CombinedWeightCorrectionFactor(), 9);
        }

        /// <summary>
        /// A conduit is a pipe with one point at the origin. Its new Length hides Pipe's Length of
        /// 0 with the given length, and every conduit has a friction coefficient of 0.5.
        /// </summary>
        class Conduit : Pipe, IConduit
        {
            public Conduit(string id, double bendAngle, double bendRadius, double length) : base(id, 0, 0, 0) { BendAngle = bendAngle; BendRadius = bendRadius; Length = length; }
            public void SetPullCalculationResult(double tensionStart, ConduitPullResults conduitPullResults, bool initialize) { }
            public string RunDescription => "";
            public string From => "";
            public string To => "";
            public bool IsStart => false;
            public List<IWire> Wires { get; } = new List<IWire>();
            public double NominalDiameter => 0;
            public double DiameterOutside => 0;
            public double DiameterInside => 0;
            public new double Length { get; }
            public double SlopeAngle => 0;
            public double BendAngle { get; }
            public double BendRadius { get; }
            public double CoefficientOfFriction => 0.5;
        }

        static ConduitPullSettings OneWirePull()
        {
            // One wire of 0.5 in a conduit of 1, with a safety factor of 1. The tests below expect
            // the pull to enter the first conduit at 100 lbs.
            var pull = new ConduitPullSettings { ConduitInsideDiameter = 1, SafetyFactor = 1, ReelResistanceMultiplier = 100 };
            pull.Wires.Add(new WireRecord { Diameter = 0.5, WeightPerFoot = 1, TensileStrength = 10000, SidewallStrength = 200 });
            pull.WiresQuantity.Add(1);
            pull.WiresReelResistance.Add(0);
            return pull;
        }

        [Fact]
        public void PullKeepsTheHighestElbowSidewallPressureAndJudgesEachRowByItsOwn()
        {
            var pull = OneWirePull();
            // A tight elbow, a straight run, then a wide elbow that pulls harder but presses less.
            Conduit tight = new Conduit("tight", Math.PI / 2, 1, 1), straight = new Conduit("straight", 0, 0, 10), wide = new Conduit("wide", Math.PI / 2, 10, 1);
            var root = Node(tight, null);
            // The three conduits are chained by single connections, not child nodes, in the order
            // tight, straight, wide.
            root.SingleConnections.Add(new Connection { Connectable1 = tight, Connectable2 = straight });
            root.SingleConnections.Add(new Connection { Connectable1 = straight, Connectable2 = wide });
            var results = new ConduitPullResults(null);

            new ConduitPullCalculator(new SystemGraph { SystemNode = root }, pull, ref results).CalculatePull();

            // The tight elbow: 100 lbs off the reel, capstan factor e^(0.5 * PI/2), over a 1 ft radius.
            Assert.Equal(100 * Math.Exp(0.5 * Math.PI / 2), results.MaxSidewallPressure, 6);
            // Each row is judged by its own pressure. The wide elbow carries more tension, but its
            // 10 ft radius divides it by ten, so it passes, while the overall result follows the
            // failing tight elbow.
            Assert.Equal(new[] { "Failure", "Acceptable", "Acceptable" }, results.Rows.Select(r => r.SidewallPressureResult));
            Assert.Equal("Failure", results.SidewallPressureResult);
        }

        [Fact]
        public void PullWalksOnPastABoxAndStartsTheNextConduitAtTheReelResistance()
        {
            var pull = OneWirePull();
            // The root is a three-point fitting that is not a conduit, and the 10 ft conduit is
            // its child.
            var root = Node(new Pipe("box", 0, 0, 0, 1, 0, 0, 0, 1, 0), null);
            Node(new Conduit("run", 0, 0, 10), root);
            var results = new ConduitPullResults(null);

            new ConduitPullCalculator(new SystemGraph { SystemNode = root }, pull, ref results).CalculatePull();

            // Only the conduit's 10 ft counts toward the length. Its single row starts at the 100
            // lbs reel tension.
            Assert.Equal(10, results.TotalLength);
            Assert.Equal(100, results.Rows.Single().TensionStart);
        }

        [Fact]
        public void GeometryMeasuresToTheInfiniteLineAndPicksTheNearestPoint()
        {
            var segment = new LineSegment(new Point(), new Point { X = 2 });
            // From (0,0,0) to (2,0,0), the point (5,1,0) lies past the end yet measures 1, so the
            // distance is to the infinite line.
            Assert.Equal(1, segment.GetPerpendicularDistance(new Point { X = 5, Y = 1 }), 9);
            // A zero-length segment measures to its point: (1,0,3) is 3 from (1,0,0).
            Assert.Equal(3, new LineSegment(new Point { X = 1 }, new Point { X = 1 }).GetPerpendicularDistance(new Point { X = 1, Z = 3 }), 9);

            var near = new List<Point> { new Point { X = 9 }, new Point { X = 1 } };
            // Of the first list, (1,0,0) is nearest to any point of the second, lying 1 from the
            // origin.
            Assert.Equal(new Point { X = 1 }, near.NearestPoint(new List<Point> { new Point(), new Point { X = -5 } }));
            // (7,0,0) is 2 from (9,0,0) and 6 from (1,0,0).
            Assert.Equal(new Point { X = 9 }, new Point { X = 7 }.NearestPoint(near));
            // Points compare by value, so the two (1,0,0) count once.
            Assert.Equal(2, new[] { new Point { X = 1 }, new Point { X = 1 }, new Point() }.Distinct().Count());
        }
    }
}
