using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DataMapper_Revit;
using ObroLix.Creation;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;

namespace ViewFrames_Revit.Sheets
{
    public partial class SpoolSheet
    {
        /// <summary>
        /// Makes the sheets of the spools, one transaction each, in one undo step: the sheet, its
        /// views and schedules, the spool's FP parameters and node tag numbers by the settings;
        /// then the data map's post-command automation runs over the spools' elements.
        /// </summary>
        public static void CreateSpoolSheets(UIDocument uiDoc, List<AssemblyInstance> spools, SpoolSheetSettings settings, DataMapDirector director)
        {
            Document doc = uiDoc.Document;
            var pool = new BIMProElementPool(doc, spools.SelectMany(s => s.GetMemberIds()).Select(doc.GetElement).ToList());
            var factory = new FabProObjectFactory(pool, new FabProObjectSettings
            {
                TreatNonBoughtOutCapsAsCuts = settings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = settings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = settings.TreatNonBoughtOutOLetsAsCuts,
                UseInterpretedEndPreps = settings.UseInterpretedEndPreps,
            });
            using (var group = new TransactionGroup(doc, "Create Spool Sheets"))
            {
                group.Start();
                settings.LoadFamilySymbols(doc);
                foreach (AssemblyInstance spool in spools)
                {
                    using (var transaction = new Transaction(doc, "Create Spool Sheet " + spool.AssemblyTypeName))
                    {
                        transaction.Start();
                        var sheet = new SpoolSheet(doc);
                        sheet.Create(factory, spool, settings);
                        SetElementParameters(factory, new List<BradeLia.Controllers.FabProObject>(), sheet.SpoolAssembly.SpoolElements, settings, settings.NodeTagNumberingApproach, true);
                        transaction.Commit();
                    }
                }
                group.Assimilate();
            }
            director?.ProcessPostCommandAutomation(pool.ElementDataPool);
        }
    }
}
