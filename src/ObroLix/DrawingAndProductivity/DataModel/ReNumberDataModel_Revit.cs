/*
 * Renumbers fabrication hangers in Revit. The constructor takes hangers from the current
 * selection, or asks the user to pick them when the selection holds none. It then groups them into
 * hanger sets through a factory that uses the active 3D view, or a hanger view otherwise. Preview
 * sorts the sets along the chosen direction and selects the first hanger. RenumberElements writes
 * a sequential name to each hanger and numbers its points and attachments under that name; it then
 * advances the saved starting number and writes the settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using BradeLia.Data;
using BradeLia.ViewModels;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Utilities;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.XMLSettings;
using static BradeLia.XMLSettings.SettingsXML<ObroLix.DrawingAndProductivity.DataModel.ReNumberSettings>;

using BradeLia.Revit.Utilities;
using BradeLia.Revit.ElementSets;
using BradeLia.Revit.VectorMath;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Fabrication;
using ObroLix.Hangers.DataModel;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	internal class ReNumberDataModel_Revit : ReNumberDataModel
	{
		#region Fields
		List<HangerSet> _hangerSets;
		HangerSetFactory _hangerSetFactory;
		#endregion


		#region Properties
		internal List<HangerSet> HangerSets
		{
			get
			{
				if (_hangerSets == null)
				{
					getSortedHangerSets();
				}

				return _hangerSets;
			}
		}


		View ActiveView => ActiveUIDoc.ActiveView;


		UIDocument ActiveUIDoc;


		Document Doc
		{
			get
			{
				return ActiveUIDoc.Document;
			}
		}


		ReNumberSettings _settings => Settings.XMLSettings;
        string _prefix => _settings.Prefix;
		int _startingNumber => _settings.StartingNumber;
		#endregion

	
		#region Constructors
		internal ReNumberDataModel_Revit(SettingsXML<ReNumberSettings> settings, UIDocument uiDoc)
            : base(settings, uiDoc.ActiveView.RightDirection.AsVector3(), uiDoc.ActiveView.UpDirection.AsVector3())
		{
			ActiveUIDoc = uiDoc;
			IEnumerable<Element> inbuilStructure = new List<Element>();
			var selectIds = ActiveUIDoc.Selection.GetElementIds();
			// Only selected elements in the fabrication hanger category are kept, so any other
			// elements in the selection are dropped.
			if (selectIds.Any() && selectIds.Count > 0)
			{
				inbuilStructure = new FilteredElementCollector(uiDoc.Document, selectIds)
					.OfCategory(BuiltInCategory.OST_FabricationHangerInSystem).OfType<FabricationPart>().ToList();
			}
			// Prompts for picking only when the selection yields no hangers.
			if (inbuilStructure.ToList().Count == 0)
			{
				var pickedReferences = uiDoc.Selection.PickObjects_Safe(ObjectType.Element, new HangerElementFilter(), "Select hanger(s) and click Finish.");
				if (!pickedReferences.Any())
				{
					TaskDialog.Show("No Hangers Found", "Please select hangers.");
					// Returning here leaves the factory and the hanger sets unassigned.
					return;
				}
				inbuilStructure = pickedReferences
					.Select(x => Doc.GetElement(x))
					.ToList();
			}

			if (ActiveUIDoc.ActiveView is View3D)
			{
				// A 3D active view is passed straight to the factory; any other view is replaced
				// by the document's hanger view.
				_hangerSetFactory = new HangerSetFactory(inbuilStructure, ActiveUIDoc.ActiveView);
			}
			else
			{
				_hangerSetFactory = new HangerSetFactory(inbuilStructure, ViewUtils.GetHangerView(ActiveUIDoc.Document));
			}

			_hangerSets = _hangerSetFactory.GetHangerSets();
		}
		#endregion


		#region Methods
		internal override void Preview()
		{
			getSortedHangerSets();

			var elementIdsToSelect = new List<ElementId>
			{
				_hangerSets.FirstOrDefault().Hanger.Id,
			};
			ActiveUIDoc.Selection.SetElementIds(elementIdsToSelect);
		}


		void getSortedHangerSets()
		{
			// Orders the sets along Direction by each hanger's bounding-box minimum in the active
			// view.
			_hangerSets = _hangerSets.SortInDirection(Direction, x => getLocation(x)).ToList();
		}


		Vector3 getLocation(HangerSet x)
		{
			var bb = x.Hanger.get_BoundingBox(ActiveView);
			if (bb == null)
			{
				// A hanger with no bounding box in the active view sorts as though it sits at the
				// origin.
				return XyzExtensions.AsVector3(XYZ.Zero);
			}

			return bb.Min.AsVector3();
		}


		internal void RenumberElements()
		{
			// Trims the prefix and adds back one trailing space; for example, " A  " is saved as
			// "A ".
			if(_prefix.EndsWith(" "))
			{
				var strippedPrefix = _prefix.Trim();
				Settings.XMLSettings.Prefix = strippedPrefix + " ";
			}
			// Sets each hanger's name parameter to the prefix plus a number that counts up from
			// the starting number; the ?. skips hangers that lack the parameter.
			var renumberedHangerSets = _hangerSets.RenumberSequentially((x, y) => x.Hanger.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpHangerName.GUID)?.Set(y), _prefix, startingNumber: _startingNumber);
			foreach (var hangerSet in renumberedHangerSets)
			{
				// The second item of each pair is used as the prefix for that hanger's points and
				// attachments, with "." as the suffix.
				hangerSet.Item1.Points.RenumberSequentially((x, y) => x.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpPointName.GUID)?.Set(y), hangerSet.Item2,suffix: ".");
				hangerSet.Item1.Attachments.RenumberSequentially((x, y) => x.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpAttachmentId.GUID)?.Set(y), hangerSet.Item2, suffix: ".");
			}
			// Example: if the start is 10 and five sets are renumbered, the next run starts at 15;
			// the new value is written to XML.
			Settings.XMLSettings.StartingNumber = _startingNumber + renumberedHangerSets.Count;
			Settings.SerializeToXML();

		}
		#endregion
	}
}
