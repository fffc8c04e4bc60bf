/*
 * Wraps a Revit element as a traversable node and fills its ids, category name, connector data
 * (gathered through the shared object pool) and form type at construction. Equality and hashing
 * depend only on Id, so two wrappers with the same Id collapse in sets and dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using BradeLia.Common.Enumerations;

using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;



namespace BradeLia.Revit.Traversal
{
	internal static partial class Selections
	{
		internal class Traversable : ITraversable, ITraversable_Revit
		{
			public Element Element { get; }

			#region ITraversable implementations

			public string Id { get; set; }
			public string UniqueId { get; set; }
			public string AssemblyInstanceId { get; set; }
			public FormType FormType { get; }
			public List<ConnectorData> ConnectorDatas { get; set; }
			public string CategoryName { get; set; }

			#endregion  ITraversable implementations

			public Traversable(Element element, Creation.ObjectPool<ITraversable> elementPool)
			{
				// Any exception is logged and swallowed, so the object may keep only the
				// properties assigned before the failure.
				try
				{
					Element = element;

					// For debugging and from an information perspective only.
					Id = element.Id.ToString();
					UniqueId = element.UniqueId;
					AssemblyInstanceId = element.AssemblyInstanceId.ToString();
					// Missing or invalid categories give an empty string; otherwise the name of
					// the matching BuiltInCategory value is used.
					CategoryName = element == null || element.Category == null || element.Category.Id == ElementId.InvalidElementId || element.Category.Id.IntegerValue == -1 ? string.Empty : ((BuiltInCategory)element.Category.Id.IntegerValue).ToString();
					RevitElementType revitElementType = ElementIdentification.GetRevitElementType(Element);

					ConnectorDatas = this.GetConnectionData_Unsorted(elementPool);

					FormType = ElementIdentification.GetFormType(Element, revitElementType, compoundStructureValid: false);
				}
				catch (Exception ex)
				{
					BradeLia.Logging.Log.Instance.Error(ex);
				}
			}

			/// <summary>
			/// Leaves every property at its default.
			/// </summary>
			public Traversable() { }

			public override bool Equals(object obj)
			{
				var data = obj as ITraversable;
				// Any ITraversable with an equal Id matches, not just Traversable instances.
				return data != null && Id == data.Id;
			}

			public override int GetHashCode()
			{
				// A null Id hashes to the same constant every time, because the default string
				// comparer returns zero for null.
				return -703426257 + EqualityComparer<string>.Default.GetHashCode(Id);
			}
		}

		internal interface ITraversable_Revit :ITraversable
		{
			Element Element { get; }
		}
	}
}
