/*
 * Adds an optional bounding line to a hanger definition and passes every other constructor value
 * through to the HangerDefinition base.
 */
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;

namespace MelleVik.HELPERS
{
    internal class TerminatingHangerDefinition : HangerDefinition
    {
        #region Public properties

        /// <summary>
        /// When set, StraightSpanDefinition uses this line's first end point instead of Location as
        /// the span's end; when null, Location is used.
        /// </summary>
        public override Line LocationBounds { get; set; }

        #endregion Public properties

        public TerminatingHangerDefinition(StraightSpanDefinition straightSpanDefinition, XYZ direction, bool isPlaceHanger, XYZ location, Line locationBounds, double width, List<double> tierElevs, Dictionary<int, List<IConnectable>> connectablesDict, ConnectableHelper connectableHelper)
            : base(straightSpanDefinition, direction, isPlaceHanger, location, width, tierElevs, connectablesDict, connectableHelper)
        {
            LocationBounds = locationBounds;
        }

        internal void Draw(string note)
        {
        }
    }
}
