/*
 * Supplies the longitudinal rigid brace settings to PlaceSeismicBrace: the configuration, the
 * brace type and the pairs treated as redundant.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using SydeNor.Common.UI;
using MelleVik.HELPERS;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS.Application;
using BradeLia.Logging;

namespace MelleVik.Commands
{
    /// <summary>
    /// The redundancy set holds cable longitudinal and cable splayed. This mirrors the lateral
    /// rigid command, which pairs cable lateral with cable splayed, and neither set includes its
    /// own rigid pair.
    /// </summary>
    public class PlaceSeismicBrace_LongitudinalRigid : PlaceSeismicBrace
    {
        protected override BraceConfiguration Configuration { get; } = BraceConfiguration.Longitudinal;

        protected override BraceType Type { get; } = BraceType.Rigid;

        //redundancies should include items that conflict with current type -- EX: rigid and cable
        protected override HashSet<(BraceType type, BraceConfiguration configuration)> Redundancies { get; } = new HashSet<(BraceType type, BraceConfiguration configuration)>()
        {
            (BraceType.Cable, BraceConfiguration.Longitudinal),
            (BraceType.Cable, BraceConfiguration.Splayed),
        };
    }
}
