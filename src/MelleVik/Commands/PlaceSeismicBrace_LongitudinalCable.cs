/*
 * Supplies cable brace settings to PlaceSeismicBrace under the longitudinal cable command: the
 * configuration, the brace type and the pairs treated as redundant.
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
    public class PlaceSeismicBrace_LongitudinalCable : PlaceSeismicBrace
    {
        /// <summary>
        /// The configuration is Splayed rather than Longitudinal, so this command's own pair is
        /// (Cable, Splayed). Its five-pair redundancy set holds that pair, rigid lateral, rigid
        /// longitudinal, and cable lateral and cable longitudinal.
        /// </summary>
        protected override BraceConfiguration Configuration { get; } = BraceConfiguration.Splayed;

        protected override BraceType Type { get; } = BraceType.Cable;

        //redundancies should include items that conflict with current type -- EX: rigid and cable
        protected override HashSet<(BraceType type, BraceConfiguration configuration)> Redundancies { get; } = new HashSet<(BraceType type, BraceConfiguration configuration)>() 
        { 
            (BraceType.Rigid, BraceConfiguration.Lateral),
            (BraceType.Rigid, BraceConfiguration.Longitudinal),
            (BraceType.Cable, BraceConfiguration.Lateral),
            (BraceType.Cable, BraceConfiguration.Longitudinal),
            (BraceType.Cable, BraceConfiguration.Splayed),
        };
    }
}
