/*
 * Builds a list of anchor rows for the attachment families returned by the selection or
 * active-view element lookup. It compares each anchor with the hanger named in its owner property,
 * and lets a dialog show, relink or delete those anchors. Construction gathers the rows first,
 * then clears the active 3D view's template in its own transaction and makes that view active.
 * Each row's status comes from two tests: whether the hanger lies inside a small box around the
 * anchor point, and whether the anchor's attachment id text contains the hanger's id or its FP
 * Guid. Relinking writes one new GUID to each hanger and to its anchors, so the second test passes
 * on the next load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Revit.ElementDistillation;

namespace Hangers_Revit
{
    using Hangers;

    /// <summary>
    /// Holds the anchor rows shown by the anchors dialog. The rows are filled once, during
    /// construction, and are later edited in place by CalculateAnchors and DeleteAnchors.
    /// </summary>
    public class CalculateAnchors_DataModel : ObroLix.Hangers.DataModel.ICalculateAnchorsDataModel, INotifyPropertyChanged
    {
        #region Arguments

        public event PropertyChangedEventHandler PropertyChanged;

        private UIDocument _uiDoc { get; set; }
        internal Autodesk.Revit.DB.Document _doc { get; set; }
        private View3D CalculateAnchorsView { get; set; }
        /// <summary>
        /// Point of the anchor currently being processed in getCompleteAnchorsList. It is
        /// overwritten for every anchor and is null when the anchor has no point location.
        /// </summary>
        private XYZ _anchorPoint { get; set; }
        private ObservableCollection<AnchorRelationship> _anchors = new ObservableCollection<AnchorRelationship>();
        public ObservableCollection<AnchorRelationship> HangerAnchors
        {
            get
            {
                return _anchors;
            }
            set
            {
                // Replacing the whole collection raises PropertyChanged, while Add and Remove on
                // the existing collection raise only the collection's own change events.
                _anchors = value;
                this.OnPropertyChanged("HangerAnchors");
            }
        }

        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion  

        #region Constructor
        internal CalculateAnchors_DataModel(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _doc = uiDoc.Document;
            // createCalculateAnchorsView also fills HangerAnchors, so the rows exist before any
            // dialog binds to this model.
            this.CalculateAnchorsView = createCalculateAnchorsView(_doc);
            _uiDoc.SetActiveView_Safe(this.CalculateAnchorsView);
        }
        #endregion

        #region Create View
        /// <summary>
        /// Use the active 3D view for anchors, clearing its view template.
        /// </summary>
        /// <returns>The anchors view.</returns>
        private View3D createCalculateAnchorsView(Autodesk.Revit.DB.Document doc)
        {
            // This is null when the active view is not a 3D view; the rows are still gathered on
            // the next line, because that call runs before the null check.
            View3D anchorsView = doc.ActiveView as View3D;
            // This runs outside the transaction because it only reads the document and fills the
            // in-memory rows.
            getCompleteAnchorsList();
            using (var trans = new Transaction(doc, "Calculate Anchors"))
            {
                trans.Start();

                try
                {


                    if (null == anchorsView)
                    {
                        // Leaving the using block without Commit discards the started transaction,
                        // so the document is left unchanged.
                        return null;
                    }
                    else
                    {
                        // When no template is set, the transaction commits with no change.
                        if (anchorsView.ViewTemplateId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                        {
                            anchorsView.ViewTemplateId = Autodesk.Revit.DB.ElementId.InvalidElementId;
   
                        }

                        trans.Commit();
                        return anchorsView;

                    }


                }
                catch (Exception e)
                {
                    // Rolling back restores the template, and the same view is still returned
                    // below.
                    trans.RollBack();
                    BradeLia.Logging.Log.Instance.Error(e);
                }
            }
            return anchorsView;
        }

        #endregion


        #region GetAnchors
        List<FamilyInstance> getSelectedAnchors()
        {
            // Only family instances that pass IsBIMProAttachmentFamily become anchors.
            var Anchors = BradeLia.Revit.Utilities.ElementSelections.
                         GetSelectedOrActiveViewElements(_uiDoc)
                         .OfType<FamilyInstance>().Where(x => x.IsBIMProAttachmentFamily()).ToList();
            return Anchors;
        }

        #endregion


        #region Highlight & Select In Model
        public void ShowInModel()
        {
            try
            {
                var _selectedAnchorElementIds = new List<ElementId>();

                // Only checked rows are used; with none checked, the method does nothing.
                HangerAnchors.Where(a => a.AnchorId != null && a.Selected.Equals(true)).ToList().ForEach(x =>
                {
                    _selectedAnchorElementIds.Add(new ElementId(x.AnchorId));
                });
                if (_selectedAnchorElementIds.Count > 0)
                {
                    //Select attachment in the active document
                    this._uiDoc.Selection.SetElementIds(_selectedAnchorElementIds);

                    // The selection is read back so that only ids Revit kept in it are shown; if
                    // none remain, the user is told instead of the view zooming to nothing.
                    var elementsToHighlight = this._uiDoc.Selection.GetElementIds();
                    if (elementsToHighlight.Any() == false)
                    {
                        TaskDialog.Show("Attachment Not Found", "The selected attachment is no longer in the view");
                        return;
                    }
                    else
                    {

                        // ShowElements zooms the active view to the ids that were kept.
                        this._uiDoc.ShowElements(elementsToHighlight);
                    }
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

        }
        #endregion
        private void getCompleteAnchorsList()
        {
            List<FamilyInstance> selectedAnchors = getSelectedAnchors();

            // One pool serves every anchor in the loop.
            var elementDataPool = new ElementDataPool(_doc);

            if (selectedAnchors != null && selectedAnchors.Any())
            {
                foreach (var anchor in selectedAnchors)
                {

                    AnchorRelationship clashedAnchor = new AnchorRelationship();
                    // Any exception in the steps below logs and skips only this anchor, so one bad
                    // anchor does not stop the list; for example, non-numeric owner text makes
                    // Convert.ToInt32 throw.
                    try
                    {
                        var dataset = elementDataPool.GetElementDataSet(anchor);
                        var anchorid = anchor.Id;
                        clashedAnchor.AnchorId = anchorid.IntegerValue;
                        // The owner id comes from the display text of the anchor's owner property;
                        // a missing property gives null, which Convert.ToInt32 turns into 0.
                        var owner = new ElementId(Convert.ToInt32(dataset.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpOwnerId)?.DisplayValue));
                        clashedAnchor.HangerId = owner.IntegerValue;
                        clashedAnchor.AnchorDescription = dataset.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpAttachmentDescription)?.DisplayValue;
                        clashedAnchor.HangerDescription = dataset.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpHangerName)?.DisplayValue;
                        // Relationship holds the anchor's stored attachment id text, in the same
                        // GUID-hyphen-connector form that CalculateAnchors writes.
                        clashedAnchor.Relationship = dataset.GetProperty(BradeLia.Data.KeyDefs.BIMPro.FpAttachmentId)?.DisplayValue;
                        // The hanger's "FP Guid", which CalculateAnchors writes into the link.
                        clashedAnchor.FPGuid = _doc.GetElement(owner)?.GetParameters("FP Guid").FirstOrDefault()?.AsString();
                        var placement = _doc.GetElement(anchorid)?.Location as LocationPoint;
                        _anchorPoint = placement?.Point;
                        clashedAnchor.AttachmentStatus = getAttachmentStatus(clashedAnchor, owner, anchorid, _anchorPoint);

                        // The connector id is the last character of Relationship, and it is kept
                        // only when the hanger is near the anchor; for example, a Relationship
                        // ending in "-2" gives "2".
                        clashedAnchor.ConnectorId = proximityCheck(owner, _anchorPoint) && !string.IsNullOrEmpty(clashedAnchor.Relationship) ? clashedAnchor.Relationship.Last().ToString() : string.Empty;

                        this._anchors.Add(clashedAnchor);
                    }
                    catch (Exception e)
                    {
                        BradeLia.Logging.Log.Instance.Error(e);
                        continue;
                    }


                }

            }
            else
            {
                // In this case the list stays empty, and the command still opens its dialog on the
                // empty list.
                TaskDialog.Show("No Anchors/Attachments Found", "No anchors/attachments in the selected view.");
            }
        }
        /// <summary>
        /// When both ids are valid and the hanger is near the anchor, a matching relationship gives
        /// "Correct", otherwise "Calculate Anchor". A hanger that is not near gives "No Hanger
        /// Found". An invalid hanger id also gives "No Hanger Found", and a valid hanger with an
        /// invalid anchor id gives "No Calculated Value". Only "Calculate Anchor" rows are
        /// rewritten by CalculateAnchors.
        /// </summary>
        private string getAttachmentStatus(AnchorRelationship anchor, ElementId _hangerId, ElementId _anchorId, XYZ _anchorPoint)
        {
            if (_hangerId.IsValid() && _anchorId.IsValid())
            {
                bool isInProximity = proximityCheck(_hangerId, _anchorPoint);
                bool hasCorrectRelationship = anchorIDCheck(anchor, _hangerId, _anchorId);
                if (isInProximity && hasCorrectRelationship)
                {
                    return "Correct";
                }
                else if (isInProximity && !hasCorrectRelationship)
                {
                    return "Calculate Anchor";
                }
                else if (!isInProximity)
                {
                    return "No Hanger Found";
                }
                return "No Calculated Value";
            }
            if (_hangerId.IsValid() == false)
            {
                return "No Hanger Found";
            }
            return "No Calculated Value";
        }
        private bool proximityCheck(ElementId _hangerId, XYZ _anchorPoint)
        {
            bool isInProximity = false;
            // Revit's internal length unit is the foot, so 1/12 is one inch; the box reaches one
            // inch each way, for example from (9.917, 4.917, 2.917) to (10.083, 5.083, 3.083)
            // around (10, 5, 3).
            var distance = 1.0 / 12.0;
            BoundingBoxXYZ anchornHangerClashBox = new BoundingBoxXYZ();
            anchornHangerClashBox.Min = _anchorPoint.Subtract(new XYZ(distance, distance, distance));
            anchornHangerClashBox.Max = _anchorPoint.Add(new XYZ(distance, distance, distance));
            // The hanger counts as near only if GetElements returns it for this box.
            var elementIDs = BradeLia.Revit.Utilities.ElementSelections.GetElements(_doc, anchornHangerClashBox).Select(x => x.Id);
            if (elementIDs.Contains(_hangerId)) { isInProximity = true; }
            return isInProximity;
        }
        /// <summary>
        /// Two plain substring tests on Relationship, and either one passing is enough. For
        /// example, hanger id 512 matches a Relationship of "512-3", and a hanger's FP Guid matches
        /// the GUID-connector text that CalculateAnchors writes.
        /// </summary>
        private bool anchorIDCheck(AnchorRelationship anchor, ElementId _hangerId, ElementId _anchorId)
        {
            bool isInRelationship = false;
            if (_hangerId != null)
            {
                if (anchor.Relationship?.Contains(_hangerId.IntegerValue.ToString()) == true) { isInRelationship = true; }
            }
            if (_anchorId != null)
            {
                if (!string.IsNullOrWhiteSpace(anchor.FPGuid?.ToString()) && anchor.Relationship?.Contains(anchor.FPGuid.ToString()) == true) { isInRelationship = true; }
            }
            return isInRelationship;
        }



        #region Calculate Anchors

        /// <summary>
        /// Calculate anchors that have updates.
        /// </summary>
        public void CalculateAnchors()
        {

            using (var trans = new Transaction(this._doc, "Calculate Anchors"))
            {
                trans.Start();
                try
                {
                    // Only checked rows still marked "Calculate Anchor" are rewritten; grouping by
                    // hanger gives every anchor of one hanger the same new GUID.
                    var groupByAnchorsWithStatus = HangerAnchors.Where(x => x.Selected && x.AttachmentStatus.Equals("Calculate Anchor")).GroupBy(a => a.HangerId);

                    foreach (var anchorGroup in groupByAnchorsWithStatus)
                    {
                        var GUID = Guid.NewGuid();
                        var hanger = _doc.GetElement(new ElementId(anchorGroup.Key));
                        var fpguid = hanger.GetParameters("FP Guid").FirstOrDefault();
                        // Each group writes a fresh GUID to its hanger's FP Guid, replacing any
                        // earlier value.
                        fpguid.Set(GUID.ToString());
                        foreach (var _anchor in anchorGroup)
                        {

                            var anchor = _doc.GetElement(new ElementId(_anchor.AnchorId));
                            var fpAttachementId = anchor.GetParameters("FP Attachment ID").FirstOrDefault();
                            // Example: with GUID g and ConnectorId "2", the anchor gets "g-2". On
                            // a later load, anchorIDCheck finds the hanger's FP Guid in this text,
                            // and its last character gives back connector "2".
                            fpAttachementId.Set(GUID.ToString() + "-" + _anchor.ConnectorId);
                            // The in-memory row is updated to match, so the dialog shows the new
                            // link without reloading.
                            HangerAnchors.Where(x => x.AnchorId.Equals(_anchor.AnchorId)).FirstOrDefault().Relationship = GUID.ToString() + "-" + _anchor.ConnectorId;
                            HangerAnchors.Where(x => x.AnchorId.Equals(_anchor.AnchorId)).FirstOrDefault().AttachmentStatus = "Correct";
                        }
                    }
                    // All hanger and anchor writes share this one transaction, so an exception
                    // rolls back every write made in it.
                    trans.Commit();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                    BradeLia.Logging.Log.Instance.Error(e);
                }
            }
        }

        #endregion
        public void DeleteAnchors()
        {
            using (var trans = new Transaction(this._doc, "Delete Anchors"))
            {
                trans.Start();
                try
                {
                    var selectedAnchors = HangerAnchors.Where(x => x.Selected == true).Distinct();

                    // The copy is made first so that removing rows from HangerAnchors inside the
                    // loop does not disturb the enumeration.
                    List<AnchorRelationship> anchorRelationships = selectedAnchors.ToList();
                    if(anchorRelationships.Count < 1)
                    {
                        // With nothing checked, the loop does nothing and an empty transaction is
                        // committed.
                        TaskDialog.Show("No Anchors Selected", "Select an anchor to delete"); 
                    }

                    foreach (AnchorRelationship anchor in anchorRelationships)
                    {
                        // The model element and its row are removed together.
                        _doc.Delete(new ElementId(anchor.AnchorId));
                        HangerAnchors.Remove(anchor);
                    }
                    trans.Commit();
                }
                catch (Exception e)
                {
                    trans.RollBack();
                    BradeLia.Logging.Log.Instance.Error(e);
                }
            }
        }
    }
}
