/*
 * Rewrites the spool data on the members of the given spools using the spool sheet settings and
 * their node tag numbering approach. One factory, built over every member of every spool, serves
 * all the spools, and the whole write happens in a single transaction that is committed only when
 * every spool succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Controllers;
using BradeLia.Logging;
using ObroLix.Creation;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;
using ViewFrames_Revit.Sheets;

namespace Spooling_Revit
{
    /// <summary> Writes the spool data of spools into their elements. </summary>
    internal static class SetSpoolData
    {
        /// <summary>
        /// Sets the spools' members' FP parameters and node tag numbers anew by the settings, in
        /// one transaction; Failed (and nothing changed) when that throws.
        /// </summary>
        internal static Result ResetElementParameters(UIDocument uiDoc, SpoolSheetSettings settings, List<AssemblyInstance> spools)
        {
            Document doc = uiDoc.Document;
            // The pool holds all spools' members together, so each later lookup by member id finds
            // its element in this one pool.
            var factory = new FabProObjectFactory(new BIMProElementPool(doc, spools.SelectMany(s => s.GetMemberIds()).Select(doc.GetElement).ToList()), new FabProObjectSettings
            {
                TreatNonBoughtOutCapsAsCuts = settings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = settings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = settings.TreatNonBoughtOutOLetsAsCuts,
                UseInterpretedEndPreps = settings.UseInterpretedEndPreps,
            });
            using (var transaction = new Transaction(doc, "Refresh Spool Data"))
            {
                transaction.Start();
                try
                {
                    // Members that are not BIMProElement_Revit are skipped by OfType, and each
                    // spool is given a fresh, empty FabProObject list.
                    foreach (AssemblyInstance spool in spools)
                        SpoolSheet.SetElementParameters(factory, new List<FabProObject>(), spool.GetMemberIds().Select(id => factory.ElementPool[id]).OfType<BIMProElement_Revit>().ToList(), settings, settings.NodeTagNumberingApproach, true);
                    transaction.Commit();
                    return Result.Succeeded;
                }
                catch (Exception ex)
                {
                    // Rolling back also undoes the spools already written, so a failure leaves no
                    // partial changes.
                    transaction.RollBack();
                    Log.Instance.Error(ex);
                    return Result.Failed;
                }
            }
        }
    }
}
