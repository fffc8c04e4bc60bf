/*
 * Collects work-sharing checkout results during a Revit transaction and reports unavailable
 * elements through one warning when the transaction's failures are processed. Register adds the
 * warning definition once, with "Skip Elements" (delete the failing elements) as the default
 * resolution. ApplyToTransaction attaches a new instance to a transaction. The caller then checks
 * out elements through that same instance before committing, so its cached sets of checked-out and
 * unavailable ids feed PreprocessFailures. Results are cached per instance, not shared between
 * transactions.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.Common
{
    public class WorkSharingFailuresPreprocessor : IFailuresPreprocessor
    {
        private static FailureDefinitionId _WorkSharingFailureId = new FailureDefinitionId(new Guid("3FD3E6B9-9266-4DCF-8493-DB61631AD2FA"));

        private HashSet<ElementId> _CheckedOutElementIds = new HashSet<ElementId>();
        private HashSet<ElementId> _UnavailableElementIds = new HashSet<ElementId>();

        private bool _PostedWorkSharingFailure = false;

        public static void Register()
        {
            // The lookup by id keeps a second Register call from creating a duplicate definition.
            if (Application.GetFailureDefinitionRegistry().FindFailureDefinition(_WorkSharingFailureId) == null)
            {
                FailureDefinition def = FailureDefinition.CreateFailureDefinition(_WorkSharingFailureId, FailureSeverity.Warning,
                    "Work Sharing - elements owned by another user or with pending updates will not be modified.  Choose OK to save changes to elements that can be modified.  Choose Cancel to discard all changes.");
                def.AddResolutionType(FailureResolutionType.DeleteElements, "Skip Elements", typeof(DeleteElements));
                def.SetDefaultResolutionType(FailureResolutionType.DeleteElements);
            }
        }

        /// <summary>
        /// The returned instance must be the one used for the checkouts in this transaction, since
        /// only its own sets are reported.
        /// </summary>
        public static WorkSharingFailuresPreprocessor ApplyToTransaction(Transaction transaction)
        {
            WorkSharingFailuresPreprocessor preprocessor = new WorkSharingFailuresPreprocessor();

            FailureHandlingOptions options = transaction.GetFailureHandlingOptions();
            options.SetFailuresPreprocessor(preprocessor);
            transaction.SetFailureHandlingOptions(options);

            return preprocessor;
        }

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Posts at most one warning per instance, naming every element recorded as unavailable
            // so far; with the default resolution those elements are deleted from the
            // transaction's changes.
            if (!_PostedWorkSharingFailure && _UnavailableElementIds.Count > 0)
            {
                FailureMessage message = new FailureMessage(_WorkSharingFailureId);
                message.SetFailingElements(_UnavailableElementIds);
                failuresAccessor.PostFailure(message);
                _PostedWorkSharingFailure = true;
            }

            return FailureProcessingResult.Continue;
        }

        public bool CheckoutElement(Element element)
        {
            // Elements that are null, invalid, or in a non-workshared document are reported as
            // available without any checks.
            bool success = true;

            if (element != null && element.IsValidObject && element.Id != ElementId.InvalidElementId &&
                element.Document != null && element.Document.IsValidObject && element.Document.IsWorkshared)
            {
                success = false;
                if (_CheckedOutElementIds.Contains(element.Id))
                {
                    // This is a cache of successfully checked out element ids.
                    success = true;
                }

                if (_UnavailableElementIds.Contains(element.Id))
                {
                    // This is a cache of element ids that aren't available.
                    success = false;
                }

                // Each branch below sets success from the current checkout status, so the values
                // set from the caches above are replaced.
                CheckoutStatus status = WorksharingUtils.GetCheckoutStatus(element.Document, element.Id);
                if (status == CheckoutStatus.OwnedByOtherUser)
                {
                    _UnavailableElementIds.Add(element.Id);
                    success = false;
                }
                else if (status == CheckoutStatus.OwnedByCurrentUser)
                {
                    _CheckedOutElementIds.Add(element.Id);
                    success = true;
                }
                else if (status == CheckoutStatus.NotOwned)
                {
                    // An element owned by nobody is checked against the central model before any
                    // attempt to take ownership.
                    ModelUpdatesStatus modelUpdatesStatus = WorksharingUtils.GetModelUpdatesStatus(element.Document, element.Id);
                    switch (modelUpdatesStatus)
                    {
                        // Elements not yet in central exist only locally, so they count as checked
                        // out without a checkout call.
                        case ModelUpdatesStatus.NotYetInCentral:
                            _CheckedOutElementIds.Add(element.Id);
                            success = true;
                            break;

                        case ModelUpdatesStatus.CurrentWithCentral:
                            // Success means the returned set holds exactly the one requested id.
                            if (WorksharingUtils.CheckoutElements(element.Document, new List<ElementId>() { element.Id }).Count == 1)
                            {
                                _CheckedOutElementIds.Add(element.Id);
                                success = true;
                            }
                            else
                            {
                                _UnavailableElementIds.Add(element.Id);
                                success = false;
                            }
                            break;

                        case ModelUpdatesStatus.UpdatedInCentral:
                        case ModelUpdatesStatus.DeletedInCentral:
                            _UnavailableElementIds.Add(element.Id);
                            success = false;
                            break;
                    }
                }
                else
                {
                    // Any other checkout status counts as available.
                    success = true;
                }
            }

            return success;
        }

        public void CheckoutElements(Document document, ICollection<ElementId> elementIds)
        {
            // Bulk variant: ids that resolve to valid elements are checked out in one call, and
            // every requested id not already in the checked-out set is then marked unavailable.
            // For example, with ids A, B and C, where C does not resolve and the checkout returns
            // only A, A is recorded as checked out and B and C as unavailable.
            if (elementIds != null && document != null && document.IsValidObject && document.IsWorkshared)
            {
                List<ElementId> validElementIds = new List<ElementId>();
                foreach (ElementId elementId in elementIds)
                {
                    try
                    {
                        Element element = document.GetElement(elementId);
                        if (element != null && element.IsValidObject)
                        {
                            validElementIds.Add(element.Id);
                        }
                    }
                    catch (Exception e)
                    {
                        // A lookup failure is logged and that id is skipped, so it ends up in the
                        // unavailable set below.
                        Log.Instance.Error(e);
                    }
                }

                try
                {
                    foreach (ElementId successfullCheckoutElementId in WorksharingUtils.CheckoutElements(document, validElementIds))
                    {
                        _CheckedOutElementIds.Add(successfullCheckoutElementId);
                    }
                    foreach (ElementId elementId in elementIds.Where(x => !_CheckedOutElementIds.Contains(x)))
                    {
                        _UnavailableElementIds.Add(elementId);
                    }
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                    // If the bulk checkout throws, every requested id not already in the
                    // checked-out set is marked unavailable.
                    foreach (ElementId elementId in elementIds.Where(x => !_CheckedOutElementIds.Contains(x)))
                    {
                        _UnavailableElementIds.Add(elementId);
                    }
                }
            }
        }
    }
}
