/*
 * Captures a snapshot of an element: one location point plus the current values of the parameters
 * the user selected, matched by GUID or by numeric id.
 */
using Autodesk.Revit.DB;
using MelleVik.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MelleVik.MepSystems {
    class ConduitData {
        /// <summary>
        /// A point location is used as is. A curve location contributes its start point
        /// (GetEndPoint(0)), and anything else falls back to XYZ.Zero.
        /// </summary>
        public ConduitData(Element element, ObservableCollection<SetupParameter> selectedParameters) {
            // Location
            if (element.GetLocation() is LocationPoint)
                Location = (element.GetLocation() as LocationPoint).Point;
            else if (element.GetLocation() is LocationCurve)
                Location = (element.GetLocation() as LocationCurve).Curve.GetEndPoint(0);
            else
                Location = XYZ.Zero;

            // Parameters
            Parameters = new List<ConduitParameter>();
            // Results follow the order of selectedParameters. Entries with no matching parameter
            // are skipped, so Parameters can be shorter than the selection.
            foreach (SetupParameter spm in selectedParameters) {
                // A 36-character ID is treated as a GUID. Any other length is compared as an
                // integer parameter id written in text, such as "-1002500".
                bool isIdIsGuid = spm.ID.Length == 36;

                // Guid
                Guid guid = System.Guid.Empty;
                // The Guid constructor throws FormatException for a 36-character ID that is not
                // valid GUID text.
                if (isIdIsGuid)
                    guid = new Guid(spm.ID);

                foreach (Parameter p in (element as Element).Parameters) {
                    // GUID matching is limited to shared parameters and id matching to non-shared
                    // ones, so an ID of the wrong form for a parameter never matches it.
                    if ((isIdIsGuid && p.IsShared && p.GUID == guid) || (!isIdIsGuid && !p.IsShared &&
                      p.Id.IntegerValue.ToString() == spm.ID)) {
                        string strGUID = "";
                        if (p.IsShared)
                            strGUID = p.GUID.ToString();

                        // GUID stays empty for non-shared parameters. The value comes from
                        // ParameterHelper as text.
                        Parameters.Add(new ConduitParameter(
                            p.Id.IntegerValue.ToString(),
                            strGUID,
                            p.Definition.Name,
                            Common.ParameterHelper.GetParameterValue(p as Parameter)));

                        // Only the first matching parameter is recorded for each selected entry.
                        break;
                    }
                }
            }
        }

        public XYZ Location { get; set; }

        public List<ConduitParameter> Parameters { get; set; }
    }

    /// <summary>
    /// Stores the id, GUID, name and value of one parameter as plain strings.
    /// </summary>
    class ConduitParameter {
        public ConduitParameter(
          string id,
          string guid,
          string name,
          string value) {
            ID = id;
            GUID = guid;
            Name = name;
            Value = value;
        }

        public string ID { get; set; }

        public string GUID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
