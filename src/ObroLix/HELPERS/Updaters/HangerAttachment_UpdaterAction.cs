/*
 * Keeps attachment family instances in step with fabrication hangers when the model changes.
 * isUpdateNeeded runs first: it finds attachments whose owner-id value names a deleted element,
 * and it reports that an update is needed when a hanger was modified or such attachments exist.
 * performUpdate then groups the active view's hangers with their attachments by owner id. Next, it
 * moves each attachment of a modified hanger onto the connector named at the end of its
 * attachment-id value, sets the attachment's diameter from the rod size, and finally deletes the
 * attachments found earlier. The attachment list is collected once and cached, and the id-keyed
 * maps keep their entries for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths.Units;
using Autodesk.Revit.UI;
using ObroLix.Hangers;
using BradeLia.Logging;
using KeyDefs = BradeLia.Data.KeyDefs;
using ObroLix.HELPERS.Creation;


namespace ObroLix.HELPERS.Updaters
{
    /// <summary>
    /// Doc and the added, deleted and modified id collections come from the base type; the
    /// constructor only stores the three collections, and instances are made through Create.
    /// </summary>
    internal class HangerAttachment_UpdaterAction : IBIMProUpdaterCommand
    {
        public override string Name { get { return "HangerAttachment Updater"; } }

        /// <summary>
        /// Maps a hanger element id to its group; once an entry exists, later calls to
        /// associateHangerGroupMaps extend it instead of rebuilding it.
        /// </summary>
        private Dictionary<int, HangerGroup> _hangerGroupMaps = new Dictionary<int, HangerGroup>();
        /// <summary>
        /// Holds every attachment seen so far, by id; getCurrentHangerIdAttachmentIdsMaps adds to
        /// it and skips ids already present.
        /// </summary>
        private Dictionary<int, FamilyInstance> _attachmentMaps = new Dictionary<int, FamilyInstance>();

        /// <summary>
        /// Filled only in isUpdateNeeded when there are deleted ids; otherwise it stays null and
        /// deleteAttachments does nothing.
        /// </summary>
        private List<ElementId> _idsToDelete;
        private List<FamilyInstance> _modelAttachments;
        /// <summary>
        /// The first read collects attachments from Doc and caches them; later reads return that
        /// same list, so attachments added to the model afterwards are not seen by this instance.
        /// </summary>
        private List<FamilyInstance> ModelAttachments
        {
            get {
                return _modelAttachments != null ? _modelAttachments : getAttachments();
            }
        }

        private HangerAttachment_UpdaterAction(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            AddedIds = addedIds;
            DeletedIds = deletedIds;
            ModifiedIds = modifiedIds;
        }

        /// <summary>
        /// Returns null, after logging, if construction throws, so callers must check the result.
        /// </summary>
        public static HangerAttachment_UpdaterAction Create(ICollection<ElementId> addedIds, ICollection<ElementId> deletedIds, ICollection<ElementId> modifiedIds)
        {
            HangerAttachment_UpdaterAction updaterAction = null;
            try
            {
                updaterAction = new HangerAttachment_UpdaterAction(addedIds, deletedIds, modifiedIds);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return updaterAction;
        }


        /// <summary>
        /// Collects generic-model family instances of one attachment family, matched by exact
        /// family name; the result also fills the cache behind ModelAttachments.
        /// </summary>
        private List<FamilyInstance> getAttachments()
        {
            _modelAttachments = new FilteredElementCollector(Doc)
                                .OfClass(typeof(FamilyInstance))
                                .OfCategory(BuiltInCategory.OST_GenericModel)
                                .Cast<FamilyInstance>()
                                .Where(p => p.Symbol.FamilyName == "FabPro_Attachment").ToList();

            return _modelAttachments;
        }

        public override bool isUpdateNeeded()
        {
            if (DeletedIds.Count > 0)
            {
                // Attachments are grouped by the owner id their owner-id parameter shows; values
                // that do not parse as an integer all go to -1, which no deleted element has.
                var _deletedHangerSets = ModelAttachments.GroupBy(x => int.TryParse(ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, x)?.GetParameterDisplayValue(), out int i) ? i : -1)
                    .ToDictionary(x => x.Key, y => y.Select(x => x.Id).ToList());
                // Example: if attachments 900 and 901 have owner id 512 and 512 is among the
                // deleted ids, both are queued for deletion; deleted ids that own no attachments
                // drop out at the ContainsKey filter.
                _idsToDelete = DeletedIds.Where(x => _deletedHangerSets.ContainsKey(x.IntegerValue)).SelectMany(x => _deletedHangerSets[x.IntegerValue]).ToList();
            }
            // The deletion list is built before these checks, so it is ready for performUpdate
            // even when a modified hanger alone triggers the update.
            if (ModifiedIds.Any(p => isValidHanger(Doc.GetElement(p))))
                return true;
            if (_idsToDelete?.Any() == true)
                return true;
            return false;
        }

        /// <summary>
        /// Attachments are registered and grouped before they are moved, and deletion runs last,
        /// after the cached attachment list has been used for mapping.
        /// </summary>
        public override void performUpdate(Document doc)
        {
            // Only modified elements that are fabrication parts in the hanger category get their
            // attachments moved; other modified ids are ignored.
            List<FabricationPart> _modifiedHangers = ModifiedIds.Select(x => Doc.GetElement(x))
                                                       .OfType<FabricationPart>()
                                                       .Where(x => isValidHanger(x))
                                                       .ToList();

            Dictionary<int, List<int>> currentHangerIdAttachmentIdsMaps = getCurrentHangerIdAttachmentIdsMaps(ModelAttachments);

            associateHangerGroupMaps(currentHangerIdAttachmentIdsMaps);

            moveAndResizeAttachments(_modifiedHangers);

            deleteAttachments(ModelAttachments);
        }

        private void moveAndResizeAttachments(List<FabricationPart> _modifiedHangers)
        {
            foreach (var _hanger in _modifiedHangers)
            {
                if (_hangerGroupMaps.ContainsKey(_hanger.Id.IntegerValue))
                {
                    var _hangerGroup = _hangerGroupMaps[_hanger.Id.IntegerValue];
 
                    var _hangerConnectors = _hanger.GetConnectorsSortedById(true, false);
                    foreach (var hangerAttachment in _hangerGroup.Attachments)
                    {
                        // The attachment-id text is split on '-' and its last non-empty piece is
                        // read as a connector id; for example, "1234-2" gives connector 2. A
                        // missing or non-numeric value skips the attachment.
                        var attachmentId = hangerAttachment.get_Parameter(KeyDefs.BIMPro.FpAttachmentId.GUID)?.AsString()?.Trim().Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();

                        if (int.TryParse(attachmentId, out int _connectorId))
                        {

                            var _conn = _hangerConnectors.FirstOrDefault(p => p.Id == _connectorId);
                            // An attachment whose connector id is not on the hanger stays where it
                            // is and keeps its size.
                            if (_conn != null)
                            {
                                moveAttachment(hangerAttachment, _conn);
                                resizeAttachment(_hanger, hangerAttachment);
                            }
                        }
                    }
                }
            }
        }

        private void associateHangerGroupMaps(Dictionary<int, List<int>> currentHangerIdAttachmentIdsMaps)
        {
            // Only hangers in the active view get groups, so attachments of hangers outside that
            // view are never moved.
            var _hangers = new FilteredElementCollector(Doc, Doc.ActiveView.Id)
                                        .OfClass(typeof(FabricationPart))
                                        .OfCategory(BuiltInCategory.OST_FabricationHangers)
                                        .Cast<FabricationPart>()
                                        .ToList();

            foreach (var _hanger in _hangers)
            {
                if (_hangerGroupMaps.ContainsKey(_hanger.Id.IntegerValue))
                {

                    var _hangerGroup = _hangerGroupMaps[_hanger.Id.IntegerValue];

                    var _attachmentsToAdd = new List<FamilyInstance>();
                    // An existing group receives only attachments first registered in this call,
                    // because the map passed in leaves out ids already in _attachmentMaps.
                    if (currentHangerIdAttachmentIdsMaps.ContainsKey(_hanger.Id.IntegerValue))
                    {
                        foreach (var _attachmentId in currentHangerIdAttachmentIdsMaps[_hanger.Id.IntegerValue])
                        {
                            if (_attachmentMaps.ContainsKey(_attachmentId))
                            {
                                var _attachment = _attachmentMaps[_attachmentId];
                                if (_attachment != null)
                                    _attachmentsToAdd.Add(_attachment);
                            }
                        }
                    }
                    _hangerGroup.AddAttachments(_attachmentsToAdd);

                }
                else
                {
                    var _attachments = new List<FamilyInstance>();
                    if (currentHangerIdAttachmentIdsMaps.ContainsKey(_hanger.Id.IntegerValue))
                    {
                        foreach (var _attachmentId in currentHangerIdAttachmentIdsMaps[_hanger.Id.IntegerValue])
                        {
                            if (_attachmentMaps.ContainsKey(_attachmentId))
                            {
                                var _attachment = _attachmentMaps[_attachmentId];
                                if (_attachment != null)
                                    _attachments.Add(_attachment);
                            }
                        }
                    }
                    // A hanger with no mapped attachments still gets a group, created with an
                    // empty list.
                    var _hangerGroup = new HangerGroup(_hanger, _attachments);
                    _hangerGroupMaps.Add(_hanger.Id.IntegerValue, _hangerGroup);
                }
            }
        }

        private Dictionary<int, List<int>> getCurrentHangerIdAttachmentIdsMaps(List<FamilyInstance> modelAttachments)
        {
            var _currentHangerIdAttachmentIdsMaps = new Dictionary<int, List<int>>();

            foreach (var _attachment in modelAttachments)
            {
                // Attachments already registered are skipped entirely, so each attachment is
                // mapped to an owner at most once per instance.
                if (!_attachmentMaps.ContainsKey(_attachment.Id.IntegerValue))
                {

                    _attachmentMaps.Add(_attachment.Id.IntegerValue, _attachment);
                    var _ownerIdParameter = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, _attachment);
                    // When the owner-id parameter is missing or read-only, the attachment stays
                    // registered but is not mapped to any hanger.
                    if (_ownerIdParameter != null && !_ownerIdParameter.IsReadOnly)
                    {
                        // This parses the stored string, whereas isUpdateNeeded parses the display
                        // value; text that is not an integer leaves the attachment unmapped.
                        if (int.TryParse(_ownerIdParameter.AsString(), out int _ownerId))
                        {
                            if (_currentHangerIdAttachmentIdsMaps.ContainsKey(_ownerId))
                            {
                                _currentHangerIdAttachmentIdsMaps[_ownerId].Add(_attachment.Id.IntegerValue);
                            }
                            else
                                _currentHangerIdAttachmentIdsMaps.Add(_ownerId, new List<int> { _attachment.Id.IntegerValue });
                        }
                    }
                }
            }
            return _currentHangerIdAttachmentIdsMaps;

        }

        private void moveAttachment(FamilyInstance _hangerAttachment, Connector _conn)
        {
            // Only point-based attachments can be moved; any others are left unchanged.
            if (!(_hangerAttachment.Location is LocationPoint))
                return;
            

            var _point = ((LocationPoint)_hangerAttachment.Location).Point;
            // Example: an attachment at (1,0,0) and a connector at (3,2,0) give a move of (2,2,0),
            // which puts the attachment on the connector origin.
            var _move = _conn.Origin.Subtract(_point);
            _hangerAttachment.Location.Move(_move);
        }

        private void resizeAttachment(FabricationPart _hanger, FamilyInstance _hangerAttachment)
        {
            var _rodSize = _hanger.GetRodSizeValue(LengthUnits.FractionalFootInches);
            var _attachmentDiameterParameter = ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpAttachmentDiameter, _hangerAttachment);
            // The decimal-feet entry of the rod size becomes the diameter; an attachment without
            // the diameter parameter is left unsized.
            _attachmentDiameterParameter?.Set(_rodSize[LengthUnits.DecimalFeet]);
        }

        private void deleteAttachments(List<FamilyInstance> modelAttachments)
        {
            if (_idsToDelete?.Count > 0)
            {
                // Each queued id is deleted in turn; the list was fixed in isUpdateNeeded and is
                // not rebuilt here.
                foreach (var _id in _idsToDelete)
                {
                    Doc.Delete(_id);
                }
            }
        }

        private bool isValidHanger(Element element)
        {
            // True only for a live element in the fabrication hanger category; a null, invalid or
            // uncategorised element gives false.
            return (element != null && element.IsValidObject && element.Category != null && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers));
        }
    }
}
