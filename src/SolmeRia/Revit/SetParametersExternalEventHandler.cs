/*
 * Runs a deferred write of upload results into element parameters as a Revit external event. It
 * holds the document, settings and spool views captured at construction and applies them when
 * Revit calls Execute.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Utilities;
using ObroLix.ProjectManagement.Views;
using UploadDrawingsSettings = ObroLix.ProjectManagement.UploadDrawingsSettings;
using ObroLix.HELPERS;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace SolmeRia.Revit
{
    class SetParametersExternalEventHandler : IExternalEventHandler
    {
        readonly Document doc;
        readonly UploadDrawingsSettings settings;
        readonly List<SpoolView> spoolViewsToUpload;
        readonly List<BIMProElement_Revit> bimProElements;
        public SetParametersExternalEventHandler(Document doc,
            UploadDrawingsSettings settings,
            List<SpoolView> spoolViewsToUpload,
            List<BIMProElement_Revit> bimProElements)
        {
            this.doc = doc;
            this.settings = settings;
            this.spoolViewsToUpload = spoolViewsToUpload;
            this.bimProElements = bimProElements;
        }
        /// <summary>
        /// Runs when Revit processes the raised event; passing true selects the error-catching
        /// transaction wrapper.
        /// </summary>
        public void Execute(UIApplication app)
        {
            SpoolUploadFinished_ParameterExtensions.
                UploadFinished_UpdateParameters(doc, settings, spoolViewsToUpload, true);
        }

        public string GetName()
        {
            // The class name serves as the event's name.
            return GetType().Name;
        }
    }
}
