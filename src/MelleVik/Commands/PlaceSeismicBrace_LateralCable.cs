/*
 * Supplies the lateral cable brace settings to PlaceSeismicBrace: the configuration, the brace
 * type and the set of (type, configuration) pairs treated as redundant.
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
    /// The redundancy set holds four pairs: this command's own (Cable, Lateral), rigid lateral, and
    /// cable in the splayed and longitudinal configurations.
    /// </summary>
    public class PlaceSeismicBrace_LateralCable : PlaceSeismicBrace
    {
        protected override BraceConfiguration Configuration { get; } = BraceConfiguration.Lateral;

        protected override BraceType Type { get; } = BraceType.Cable;

        //redundancies should include items that conflict with current type -- EX: rigid and cable
        protected override HashSet<(BraceType type, BraceConfiguration configuration)> Redundancies { get; } = new HashSet<(BraceType type, BraceConfiguration configuration)>()
        {
            (BraceType.Rigid, BraceConfiguration.Lateral),
            (BraceType.Cable, BraceConfiguration.Lateral),
            (BraceType.Cable, BraceConfiguration.Splayed),
            (BraceType.Cable, BraceConfiguration.Longitudinal),
        };
    }
}
