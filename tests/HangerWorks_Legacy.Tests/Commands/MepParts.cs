/*
 * Supplies minimal pipe parts for the run splitting tests. A Part is built from an id, an offset
 * form type and its end points, and gets one End connector per point, numbered in order and owned
 * by the part. A Part serves as its own MEP element, and its basis is the world axes placed at its
 * first connector. Service, material, insulation and connector sizes are null, and connectors
 * report zero direction and no connection, so parts relate only through where their ends lie.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using HangerWorksPro.Spacing;

namespace HangerWorks_Legacy.Tests.Commands
{
    /// <summary>
    /// Test parts for the HangerWorks Pro run splitting and spacing, which take the model through
    /// the IElement_MEP contract.
    /// </summary>
    static class MepParts
    {
        /// <summary>
        /// A pipe part between two points; connectors that meet another part's are connected to it.
        /// </summary>
        internal class Part : IHangerSpaceable, IElement_MEP
        {
            /// <summary>
            /// Every straight sits at height 10, so callers give only plan coordinates; other parts
            /// pass z=10 to match.
            /// </summary>
            public static Part Straight(string id, float x1, float y1, float x2, float y2) =>
                new Part(id, OffsetFormType.Straight, new Vector3(x1, y1, 10), new Vector3(x2, y2, 10));

            public Part(string id, OffsetFormType form, params Vector3[] ends)
            {
                Id = id;
                OffsetFormType = form;
                // A connector's id is the index of its point, so the first end is 0.
                Connectors = ends.Select((p, i) => (IConnector)new End { Id = i, Origin = p, OwnerId = id }).ToList();
            }
            public OffsetFormType OffsetFormType { get; }
            public IElement_MEP Element_MEP => this;
            public string Id { get; }
            public List<IConnector> Connectors { get; }
            /// <summary>
            /// The basis is made anew on each read from the first connector's origin.
            /// </summary>
            public IVectorBasis VectorBasis => new Basis { Origin = Connectors[0].Origin };
            public FormType FormType => FormType.None;
            public IService Service => null;
            public IMaterial Material => null;
            public IInsulation Insulation => null;
        }

        class Basis : IVectorBasis
        {
            public Vector3 Basis1 => Vector3.UnitX;
            public Vector3 Basis2 => Vector3.UnitY;
            public Vector3 Basis3 => Vector3.UnitZ;
            public Vector3 Origin { get; set; }
        }

        class End : IConnector
        {
            public int Id { get; set; }
            public Vector3 Origin { get; set; }
            /// <summary>
            /// A zero direction, together with no connected id, leaves position as the only link
            /// between ends.
            /// </summary>
            public Vector3 Direction => Vector3.Zero;
            public bool IsConnected => false;
            public string ConnectedId => null;
            public string OwnerId { get; set; }
            public ConnectorShape ConnectorShape => ConnectorShape.Round;
            public Length Height => null;
            public Length Width => null;
            public Length EffectiveDiameter => null;
        }

    }
}
