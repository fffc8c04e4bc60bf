/*
 * A Revit selection filter that accepts only elements in the fabrication hanger category, while
 * accepting every reference unconditionally.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace ObroLix.DrawingAndProductivity.DataModel
{
	class HangerElementFilter : ISelectionFilter
	{
		#region Fields
		static HashSet<BuiltInCategory> _validCategories;
		#endregion
		#region Constructors
		public HangerElementFilter() { }
        #endregion


        #region Methods
		public bool AllowElement(Element elem)
		{
			// The static set is built on the first call and is shared by all instances.
			if (_validCategories == null)
			{
				_validCategories = new HashSet<BuiltInCategory>(new HashSet<BuiltInCategory>()
				{
					BuiltInCategory.OST_FabricationHangerInSystem,
				});
			}
			// Elements with no category are rejected; the category id is cast to BuiltInCategory
			// to test membership.
			return (elem.Category != null) && (_validCategories.Contains((BuiltInCategory) elem.Category.Id.IntegerValue));
		}
		#endregion


		public bool AllowReference(Reference reference, XYZ position)
		{
			return true;
		}
	}
}
