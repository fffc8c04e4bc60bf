/*
 * Builds and stores mappings that link Revit MEP elements to report data. The elements are cable
 * trays, conduits, ducts and pipes, with their fittings and fabrication parts, and each mapping
 * holds a system type, fitting kind, family string, material specification and a set of report
 * fields. Each field names the element parameter that supplies it. One manager is cached per open
 * document in a static dictionary: Instance creates it by loading the JSON mappings file named by
 * GlobalSettings, and NotifyDocumentIsClosing drops it. DetermineSystemMappingLookupsForElement
 * classifies an element, GetSystemMappingForElement turns that into a mapping and then prefers a
 * stored mapping with the same system, fitting and family, and LoadFromRevitModel runs this over
 * one sample element per family or type. SaveUserSystemMappingsFile merges edits over the file
 * contents, rewrites the file and refills the cached manager, while material name lists live in
 * static caches shared by all managers.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using EvteRex.Extensions;
using Newtonsoft.Json;
using SydeNor.Data;
using MelleVik.Common;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using DuctType = Autodesk.Revit.DB.Mechanical.DuctType;
using Excel = SydeNor.Excel.ExcelHelper;
using SystemType = MelleVik.MepSystems.SystemType;

namespace MelleVik.HELPERS.Reports.Models;

/// <summary>
/// Implements ISystemMappingManager. The constructor is private, so instances come only from
/// Instance, and each document key holds a single manager.
/// </summary>
internal class SystemMappingManager : ISystemMappingManager
{
	/// <summary>
	/// Cache of managers, keyed by the document's PathName joined with its project information
	/// UniqueId. It is static, so entries outlive any single command and stay until
	/// NotifyDocumentIsClosing removes them. For an unsaved document the PathName part is empty,
	/// and the key is the UniqueId alone.
	/// </summary>
	private static Dictionary<string, SystemMappingManager> _SystemMappingManagers = new Dictionary<string, SystemMappingManager>();

	/// <summary>
	/// Lazily filled cache of material specification names, like the five fields below: one per
	/// system and, for ducts, one per cross-section shape. Each starts null, is set by
	/// GetMaterialSpecificationNamesForType on first use and is shared by every manager. The same
	/// list object is handed back on later calls, so a caller that edits the returned list edits
	/// the cache.
	/// </summary>
	private static List<string> CableTrayMaterialSpecificationNames = null;

	private static List<string> ConduitMaterialSpecificationNames = null;

	/// <summary>
	/// Duct names are split by shape because each shape reads its own embedded spreadsheet; the
	/// round and oval lists below follow the same rule.
	/// </summary>
	private static List<string> DuctMaterialSpecificationNamesRectangular = null;

	private static List<string> DuctMaterialSpecificationNamesRound = null;

	private static List<string> DuctMaterialSpecificationNamesOval = null;

	/// <summary>
	/// Filled from PipeLibraryNames, which contains every fixed pipe material that
	/// GetSystemMappingForElement can choose.
	/// </summary>
	private static List<string> PipeMaterialSpecificationNames = null;

	/// <summary>
	/// Document this manager was built for. GetSystemMappingForElement and
	/// SaveUserSystemMappingsFile use it to reach the cached manager through Instance.
	/// </summary>
	public Document Document { get; set; }

	/// <summary>
	/// Working set of mappings for the document. The setter is private, so outside code changes the
	/// contents, not the collection object. SaveUserSystemMappingsFile clears and refills it in
	/// place, so the same ObservableCollection keeps raising change notifications instead of being
	/// swapped.
	/// </summary>
	public ObservableCollection<SystemMapping> SystemMappings { get; private set; }

	/// <summary>
	/// Removes the cached manager for a closing document, using the same key that Instance builds.
	/// A null document, missing project information or an empty UniqueId makes it a no-op; these
	/// are the same cases in which Instance caches nothing.
	/// </summary>
	public static void NotifyDocumentIsClosing(Document document)
	{
		if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
		{
			string key = document.PathName + document.ProjectInformation.UniqueId;
			if (_SystemMappingManagers.ContainsKey(key))
			{
				_SystemMappingManagers.Remove(key);
			}
		}
	}

	/// <summary>
	/// Returns the cached manager for the document, creating and caching one on first request.
	/// Construction reads the mappings file, so the first call per document does file I/O. It
	/// returns null, without caching, when the document is null or has no project information
	/// UniqueId, so callers must be ready for null.
	/// </summary>
	public static SystemMappingManager Instance(Document document)
	{
		SystemMappingManager systemMappingManager = null;
		if (document != null && document.ProjectInformation != null && !string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
		{
			string key = document.PathName + document.ProjectInformation.UniqueId;
			// Linear search of the cache for an exact key match; the first hit ends the search.
			foreach (KeyValuePair<string, SystemMappingManager> entry in _SystemMappingManagers)
			{
				if (entry.Key == key)
				{
					systemMappingManager = entry.Value;
					break;
				}
			}

			if (systemMappingManager == null)
			{
				systemMappingManager = new SystemMappingManager(document);
				// The search found no entry, so this assignment adds the new manager under the
				// key.
				_SystemMappingManagers[key] = systemMappingManager;
			}
		}

		return systemMappingManager;
	}

	/// <summary>
	/// Private, so managers exist only through Instance. Order matters here: SystemMappings must be
	/// assigned before ApplySupportFile runs, because that method merges file entries into this
	/// collection and would fail on a null one.
	/// </summary>
	private SystemMappingManager(Document document)
	{
		Document = document;
		SystemMappings = LoadDefaults();
		ApplySupportFile();
	}

	/// <summary>
	/// Reads a fresh copy of the mappings file and appends to the caller's collection only the
	/// entries whose System equals the requested type, pointing each at this manager. Nothing
	/// already in the collection is checked, so calling it twice adds the same entries twice. A
	/// missing or unreadable file adds nothing.
	/// </summary>
	public void LoadDefaults(ObservableCollection<SystemMapping> systemMappings, SystemType eSystemType)
	{
		ObservableCollection<SystemMapping> defaults = LoadDefaults();
		foreach (SystemMapping item in defaults)
		{
			if (item.System == eSystemType)
			{
				item.SystemMappingManager = this;
				systemMappings.Add(item);
			}
		}
	}

	/// <summary>
	/// Rebuilds the caller's collection for one system type from what is placed in the model. It
	/// samples one element per family, per element name or per fabrication family, and derives a
	/// mapping for each. Each mapping is merged into the collection, which attaches the element,
	/// and at the end every mapping whose Element is still null is dropped.
	/// </summary>
	public void LoadFromRevitModel(Document document, ObservableCollection<SystemMapping> systemMappings, SystemType eSystemType)
	{
		List<ElementFilter> revitCategoryFilters = GetRevitCategoryFilters(eSystemType);
		// Keeps only placed elements. Family symbols and the cable tray, conduit, duct and pipe
		// type elements share these categories and are excluded, as are elements without a
		// category; DetermineSystemMappingLookupsForElement rejects the same cases.
		List<Element> source = document.GetElements(new LogicalOrFilter(revitCategoryFilters)).Where((Element e) => !(e is FamilySymbol) && e.Category != null && !(e is CableTrayType) && !(e is ConduitType) && !(e is DuctType) && !(e is PipeType)).ToList();
		// One family instance per family id stands for every instance of that family. For cable
		// tray fittings the family string also carries the type name, so only the type of the
		// first instance seen in each family yields a mapping here.
		IEnumerable<FamilyInstance> familyRepresentatives = from grp in from el in source.Where((Element el) => el is FamilyInstance).Cast<FamilyInstance>()
				group el by el.Symbol.Family.Id
			select grp.First();
		// Elements that are not family instances, such as duct, pipe, conduit and cable tray runs,
		// are grouped by element Name, so one element per name is sampled. Fabrication parts are
		// excluded here and handled next.
		IEnumerable<Element> representatives = from el in source.Where((Element el) => !(el is FamilyInstance))
			where !(el is FabricationPart)
			group el by el.Name into grp
			select grp.First();
		// Fabrication parts are grouped by the display string of their Family parameter. Parts
		// without that parameter are skipped entirely; DetermineSystemMappingLookupsForElement
		// reads the same parameter to build their family string.
		IEnumerable<Element> fabricationRepresentatives = from grp in from elAndFamilyName in from elAndParam in from el in source.Where((Element el) => el is FabricationPart)
						select new
						{
							el = el,
							param = el.LookupParameter("Family", autocreate: false)
						}
					where elAndParam.param != null
					select new
					{
						el = elAndParam.el,
						familyName = elAndParam.param.AsValueString()
					}
				group elAndFamilyName by elAndFamilyName.familyName
			select grp.First().el;
		// Union joins the three samples and drops any element that appears twice under the default
		// equality comparer.
		representatives = familyRepresentatives.Union(representatives);
		representatives = representatives.Union(fabricationRepresentatives);
		foreach (Element item in representatives)
		{
			// Null when the element cannot be classified, for example a conduit fitting whose
			// family name holds none of the fitting keywords. Such elements add nothing.
			SystemMapping systemMappingForElement = GetSystemMappingForElement(item);
			if (systemMappingForElement != null)
			{
				// Merges by the system, fitting and family key. An existing entry gains this
				// element and any new parameter fields but keeps its own material; a mapping with
				// no match is appended as it is.
				AddSystemMappingWithoutDuplicates(systemMappingForElement, item, systemMappings);
			}
		}
		// Unmatched mappings are gathered first and removed in a second loop, because removing
		// items from an ObservableCollection while enumerating it throws an
		// InvalidOperationException.
		List<SystemMapping> unmatchedMappings = new List<SystemMapping>();
		foreach (SystemMapping systemMapping in systemMappings)
		{
			if (systemMapping.Element == null)
			{
				unmatchedMappings.Add(systemMapping);
			}
		}

		foreach (SystemMapping item in unmatchedMappings)
		{
			systemMappings.Remove(item);
		}
	}

	/// <summary>
	/// Builds the mapping for one element in stages. It classifies the element, picks a material,
	/// lists the report fields that fitting needs with the element parameter that fills each, then
	/// looks in the document's cached manager for a stored mapping with the same system, family and
	/// fitting. It returns null when the system, family or fitting cannot be determined. The first
	/// stored match decides the result: if its material is valid, a clone of it with this element
	/// is returned; otherwise the freshly built mapping is.
	/// </summary>
	public SystemMapping GetSystemMappingForElement(Element element)
	{
		DetermineSystemMappingLookupsForElement(element, out var eSystem, out var sFamily, out var eFitting, out var isFabricationPart);
		// All three lookups must succeed. An Unknown fitting is the usual failure, as with
		// fabrication parts whose dimensions fit no pattern or fittings whose part type is not
		// handled.
		if (eSystem != SystemType.Unknown && !string.IsNullOrEmpty(sFamily) && eFitting != FittingType.Unknown)
		{
			SystemMapping systemMapping = new SystemMapping
			{
				System = eSystem,
				Fitting = eFitting,
				Family = sFamily,
				Material = "",
				SystemMappingManager = this,
				Element = element
			};
			// Cable tray material is never read from the element; it always comes from the family
			// string below. For other systems the element's material specification parameter is
			// tried first.
			if (eSystem != SystemType.CableTray)
			{
                Parameter materialSpecificationParameter = element.LookupParameter(ParameterName.MaterialSpecification, autocreate: true);
				if (materialSpecificationParameter != null && materialSpecificationParameter.HasValue && !string.IsNullOrEmpty(materialSpecificationParameter.AsString()))
				{
					systemMapping.Material = materialSpecificationParameter.AsString();
					// A stored value that is not among the mapping's Materials is discarded. When
					// the document is open for changes it is also cleared on the element, so the
					// same invalid value is not read again on the next lookup.
					if (!systemMapping.Materials.Contains(systemMapping.Material))
					{
						systemMapping.Material = string.Empty;
						// IsModifiable is true only while a transaction is open. Outside one, the
						// parameter is left alone and only the in-memory mapping is cleared.
						if (element.Document.IsModifiable)
						{
							materialSpecificationParameter.SetParameterValueWithRetry(string.Empty, 4);
						}
					}
				}
			}

			if (string.IsNullOrEmpty(systemMapping.Material))
			{
				// First fallback: the first known specification name that occurs in the family
				// string, checked case-sensitively and in list order. For a duct the list depends
				// on its shape; for example, a family string containing Round reads the round
				// list.
				List<string> materialSpecificationNamesForType = GetMaterialSpecificationNamesForType(eSystem, sFamily, element);
				foreach (string item in materialSpecificationNamesForType)
				{
					if (systemMapping.Family.Contains(item))
					{
						systemMapping.Material = item;
						break;
					}
				}

				// Second fallback: fixed choices per system when no specification name occurs in
				// the family string. The order of substring tests in each branch matters, because
				// later tests are reached only when earlier ones fail.
				if (string.IsNullOrEmpty(systemMapping.Material))
				{
					switch (eSystem)
					{
						case SystemType.CableTray:
							{
								// A family containing neither Channel nor Ladder still gets
								// Ladder, so a cable tray mapping always leaves this step with a
								// material.
								if (systemMapping.Family.Contains("Channel"))
								{
									systemMapping.Material = "Channel";
									break;
								}
								if (systemMapping.Family.Contains("Ladder"))
								{
									systemMapping.Material = "Ladder";
									break;
								}
								systemMapping.Material = "Ladder";
								break;
							}
						case SystemType.Conduit:
							{
								// RNC or PVC families get a PVC conduit name, and any 80 in the
								// family string picks the schedule 80 one. For example, PVC
								// Conduit - Sch 80 gives PVCR80 and PVC Conduit gives PVCR40.
								// Steel gives EMT, and everything else defaults to RMC.
								if (systemMapping.Family.Contains("RNC") || systemMapping.Family.Contains("PVC"))
								{
									if (systemMapping.Family.Contains("80"))
									{
										systemMapping.Material = "PVCR80";
										break;
									}
									systemMapping.Material = "PVCR40";
									break;
								}
								if (systemMapping.Family.Contains("Steel"))
								{
									systemMapping.Material = "EMT";
									break;
								}
								systemMapping.Material = "RMC";
								break;
							}
						case SystemType.Duct:
							{
								// Galvanized 22 is assigned only when the shape's spreadsheet list
								// has names. With an empty list the duct material stays empty.
								if (materialSpecificationNamesForType.Count <= 0)
								{
									break;
								}
								systemMapping.Material = "Galvanized 22";
								break;
							}
						case SystemType.Pipe:
							{
								// Defaults used when the element lacks the Material or the
								// Schedule/Type parameter. With both defaults and no keyword in
								// the family, the chain below ends at Steel Schedule STD.
								string pipeMaterial = "Steel, Carbon";
								string pipeSchedule = "Schedule 40";
                                Parameter materialParameter = element.LookupParameter("Material", autocreate: false);
								if (materialParameter != null && materialParameter.HasValue)
								{
									// A parameter not stored as a string is read through
									// AsValueString, its display form, so it can be searched like
									// text.
									pipeMaterial = ((materialParameter.StorageType != StorageType.String) ? materialParameter.AsValueString() : materialParameter.AsString());
								}

                                Parameter scheduleParameter = element.LookupParameter("Schedule/Type", autocreate: false);
								if (scheduleParameter != null && scheduleParameter.HasValue)
								{
									pipeSchedule = ((scheduleParameter.StorageType != StorageType.String) ? scheduleParameter.AsValueString() : scheduleParameter.AsString());
								}

								// CPVC is tested before PVC because every CPVC family name also
								// contains PVC; if the branches were swapped, CPVC would be
								// labelled PVC.
								if (systemMapping.Family.Contains("CPVC"))
								{
									if (systemMapping.Family.Contains("80") || pipeSchedule.Contains("80"))
									{
										systemMapping.Material = "CPVC Schedule 80";
									}
									else
									{
										systemMapping.Material = "CPVC Schedule 40";
									}
								}
								else if (systemMapping.Family.Contains("PVC") || pipeMaterial.Contains("PVC") || pipeMaterial.Contains("Polyvinyl Chloride") || pipeMaterial.Contains("Plastic"))
								{
									if (systemMapping.Family.Contains("80") || pipeSchedule.Contains("80"))
									{
										systemMapping.Material = "PVC Schedule 80";
									}
									else
									{
										systemMapping.Material = "PVC Schedule 40";
									}
								}
								else if (systemMapping.Family.Contains("MI") || (pipeMaterial.Contains("Iron") && pipeMaterial.Contains("Ductile")))
								{
									// Class 300 is chosen when 250, 300 or 350 appears in the
									// family or the schedule; otherwise the result is Class 150.
									if (systemMapping.Family.Contains("300") || systemMapping.Family.Contains("250") || systemMapping.Family.Contains("350") || pipeSchedule.Contains("300") || pipeSchedule.Contains("250") || pipeSchedule.Contains("350"))
									{
										systemMapping.Material = "Malleable Iron Class 300";
									}
									else
									{
										systemMapping.Material = "Malleable Iron Class 150";
									}
								}
								else if (systemMapping.Family.Contains("GI") || systemMapping.Family.Contains("Cast Iron") || (pipeMaterial.Contains("Iron") && (pipeMaterial.Contains("Cast") || pipeMaterial.Contains("Gray"))))
								{
									if (systemMapping.Family.Contains("250") || pipeSchedule.Contains("250"))
									{
										systemMapping.Material = "Cast Iron Class 250";
									}
									else
									{
										systemMapping.Material = "Cast Iron Class 125";
									}
								}
								else if (systemMapping.Family.Contains("Copper") || systemMapping.Family.Contains("CU") || pipeMaterial.Contains("Copper"))
								{
									// M is tested before L, and both are single uppercase letters
									// matched anywhere in the text, so any capital M in the family
									// or schedule gives Type M. For example, a family Copper with
									// the default Schedule 40 contains neither letter and gives
									// Type K.
									if (systemMapping.Family.Contains("M") || pipeSchedule.Contains("M"))
									{
										systemMapping.Material = "Copper Type M";
									}
									else if (systemMapping.Family.Contains("L") || pipeSchedule.Contains("L"))
									{
										systemMapping.Material = "Copper Type L";
									}
									else
									{
										systemMapping.Material = "Copper Type K";
									}
								}
								else if (systemMapping.Family.Contains("5S") || pipeSchedule.Contains("5S"))
								{
									// The stainless S suffixes are tested before the plain steel
									// schedules, so a schedule of 10S is not caught by the later
									// 10 test, nor 5S by the 5 test.
									systemMapping.Material = "Stainless Steel Schedule 5S";
								}
								else if (systemMapping.Family.Contains("10S") || pipeSchedule.Contains("10S"))
								{
									systemMapping.Material = "Stainless Steel Schedule 10S";
								}
								else if (systemMapping.Family.Contains("40S") || pipeSchedule.Contains("40S"))
								{
									systemMapping.Material = "Stainless Steel Schedule 40S";
								}
								else if (systemMapping.Family.Contains("80S") || pipeSchedule.Contains("80S"))
								{
									systemMapping.Material = "Stainless Steel Schedule 80S";
								}
								else if (pipeSchedule.Contains("5"))
								{
									// Plain steel schedules are read from the schedule text only.
									// Any 5 in that text matches here, before the 10 test is
									// reached.
									systemMapping.Material = "Steel Schedule 5";
								}
								else if (pipeSchedule.Contains("10"))
								{
									systemMapping.Material = "Steel Schedule 10";
								}
								else if (pipeSchedule.Contains("XSS"))
								{
									// XSS must be tested before XS because XSS contains XS.
									// Schedule 80, XS or any text containing Extra gives XS, and
									// the default Schedule 40 falls through every test to STD.
									systemMapping.Material = "Steel Schedule XSS";
								}
								else if (pipeSchedule.Contains("80") || pipeSchedule.Contains("XS") || pipeSchedule.Contains("Extra"))
								{
									systemMapping.Material = "Steel Schedule XS";
								}
								else
								{
									systemMapping.Material = "Steel Schedule STD";
								}
								break;
							}
					}
				}
			}

			// Each system and fitting kind adds a fixed list of report fields. Each call names the
			// report field and the parameter names to try in priority order; the first one with a
			// non-zero value becomes the field's parameter.
			switch (eSystem)
			{
				case SystemType.CableTray:
					{
						switch (eFitting)
						{
							case FittingType.Straight:
								AddNewParameterMappingToSystemMapping("Width", new string[1] { "Width" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Length" }, element, systemMapping);
								// Rung Space applies only to ladder families. The cable tray
								// family string also holds the type name, so Ladder in either part
								// adds the field.
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.HorizontalBend:
								AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Bend Radius", new string[1] { "Bend Radius" }, element, systemMapping);
								// Fittings expose their size through Tray Width, Tray Height and
								// Tray Length, while straight trays use Width, Height and Length;
								// the report field names stay the same for both.
								AddNewParameterMappingToSystemMapping("Width", new string[1] { "Tray Width" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.VerticalInsideBend:
								AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Bend Radius", new string[1] { "Bend Radius" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Width", new string[1] { "Tray Width" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.VerticalOutsideBend:
								AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Bend Radius", new string[1] { "Bend Radius" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Width", new string[1] { "Tray Width" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.Tee:
								// Tee and cross fittings fill Width 1 and Width 3 from Tray Width
								// 1 and Tray Width 3; no Width 2 field is added for them.
								AddNewParameterMappingToSystemMapping("Width 1", new string[1] { "Tray Width 1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Width 3", new string[1] { "Tray Width 3" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.Cross:
								AddNewParameterMappingToSystemMapping("Width 1", new string[1] { "Tray Width 1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Width 3", new string[1] { "Tray Width 3" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.Transition:
								AddNewParameterMappingToSystemMapping("Width 1", new string[1] { "Tray Width 1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Width 2", new string[1] { "Tray Width 2" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height 1", new string[1] { "Tray Height 1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height 2", new string[1] { "Tray Height 2" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
							case FittingType.Union:
								AddNewParameterMappingToSystemMapping("Width", new string[1] { "Tray Width" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Height", new string[1] { "Tray Height" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Tray Length" }, element, systemMapping);
								if (sFamily.Contains("Ladder"))
								{
									AddNewParameterMappingToSystemMapping("Rung Space", new string[1] { "Rung Space" }, element, systemMapping);
								}
								break;
						}

						break;
					}
				case SystemType.Conduit:
					{
						switch (eFitting)
						{
							case FittingType.Straight:
								// Straight conduit reads its nominal size from Diameter(Trade
								// Size), while fittings use Nominal Diameter.
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[1] { "Diameter(Trade Size)" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Length" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Outside Diameter", new string[1] { "Outside Diameter" }, element, systemMapping);
								break;
							case FittingType.Bend:
								AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Bend Radius", new string[1] { "Bend Radius" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Conduit Length", new string[1] { "Conduit Length" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[1] { "Nominal Diameter" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Outside Diameter", new string[1] { "Fitting Outside Diameter" }, element, systemMapping);
								break;
							case FittingType.Union:
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[1] { "Nominal Diameter" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Outside Diameter", new string[1] { "Fitting Outside Diameter" }, element, systemMapping);
								break;
						}

						break;
					}
				case SystemType.Duct:
					{
						switch (eFitting)
						{
							case FittingType.Cap:
								// Round duct fittings fill both Height and Width from the same
								// radius or diameter parameter, so round and rectangular mappings
								// share field names.
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height", new string[2] { "Duct Height", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[2] { "Duct Width", "Width" }, element, systemMapping);
								}

								break;
							case FittingType.Cross:
								if (sFamily.Contains("Round"))
								{
									// Branch fields try the duct radius parameter first, then the
									// tap diameter names; Height 1 and Height 2 share one
									// candidate list, as do Width 1 and Width 2.
									AddNewParameterMappingToSystemMapping("Height 1", new string[2] { "Duct Radius 1", "Pipe Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[2] { "Duct Radius 1", "Pipe Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 3", new string[3] { "Duct Radius 3", "Tap Diameter #1", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 4", new string[3] { "Duct Radius 4", "Tap Diameter #2", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[2] { "Duct Radius 1", "Pipe Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[2] { "Duct Radius 1", "Pipe Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 3", new string[3] { "Duct Radius 3", "Tap Diameter #1", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 4", new string[3] { "Duct Radius 4", "Tap Diameter #2", "Tap Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[3] { "Duct Height", "Duct Height 1", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[3] { "Duct Height", "Duct Height 1", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 3", new string[3] { "Duct Height", "Duct Height 3", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 4", new string[3] { "Duct Height", "Duct Height 4", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[2] { "Duct Width 1", "Btm Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[2] { "Duct Width 1", "Top Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 3", new string[2] { "Duct Width 3", "Right Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 4", new string[2] { "Duct Width 4", "Left Width" }, element, systemMapping);
								}

								break;
							case FittingType.Elbow:
								// Elbow families are told apart by substrings of the family
								// string, tested in the order Round, Square Bend, then Mitered.
								// The last branch covers all others and uses Inner Radius for
								// fabrication parts and Center Radius otherwise.
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Center Radius", new string[1] { "Center Radius" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 1", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
								}
								else if (sFamily.Contains("Square Bend"))
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[1] { "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[1] { "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[1] { "Top Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[1] { "Btm Width" }, element, systemMapping);
								}
								else if (sFamily.Contains("Mitered"))
								{
									AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 1", new string[1] { "Duct Height" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[1] { "Duct Height" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[1] { "Duct Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[1] { "Duct Width" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Angle", new string[1] { "Angle" }, element, systemMapping);
									if (isFabricationPart)
									{
										AddNewParameterMappingToSystemMapping("Inner Radius", new string[1] { "Inner Radius" }, element, systemMapping);
									}
									else
									{
										AddNewParameterMappingToSystemMapping("Center Radius", new string[1] { "Center Radius" }, element, systemMapping);
									}

									// Several candidate names are listed because families and
									// fabrication parts label the same size differently. Their
									// order decides which one wins when more than one is non-zero.
									AddNewParameterMappingToSystemMapping("Height 1", new string[3] { "Duct Height", "Depth", "Btm Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[4] { "Duct Height", "Depth", "Right Depth", "Top Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[4] { "Duct Width", "Top Width", "Width", "Btm Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[5] { "Duct Width", "Btm Width", "Width", "Right Width Out", "Top Width" }, element, systemMapping);
								}

								break;
							case FittingType.Junction:
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[3] { "Duct Radius 1", "Pipe Diameter", "Bottom Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[3] { "Duct Radius 1", "Pipe Diameter", "Left Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 3", new string[4] { "Duct Radius 3", "Tap Diameter #1", "Right Diameter", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[3] { "Duct Radius 1", "Pipe Diameter", "Bottom Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[3] { "Duct Radius 1", "Pipe Diameter", "Left Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 3", new string[4] { "Duct Radius 3", "Tap Diameter #1", "Right Diameter", "Tap Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[4] { "Duct Height", "Duct Height 1", "Depth", "Btm Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[4] { "Duct Height", "Duct Height 1", "Depth", "Left Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 3", new string[4] { "Duct Height", "Duct Height 2", "Depth", "Right Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[2] { "Duct Width 1", "Btm Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[4] { "Duct Width 1", "Top Width", "Left Width", "Left Width Out" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 3", new string[4] { "Duct Width 3", "Duct Width 2", "Right Width", "Right Width Out" }, element, systemMapping);
								}

								break;
							// For a straight duct the family string begins with the duct type's
							// family name, which is what this Round test reads.
							case FittingType.Straight:
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height", new string[1] { "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Length", new string[1] { "Length" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[1] { "Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height", new string[2] { "Height", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Length", new string[1] { "Length" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[1] { "Width" }, element, systemMapping);
								}

								break;
							case FittingType.Tap:
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[2] { "Duct Diameter", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[2] { "Duct Diameter", "Tap Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[3] { "Duct Diameter", "Pipe Diameter", "Bottom Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[2] { "Duct Diameter", "Tap Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[2] { "Duct Height 1", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[2] { "Duct Height 2", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[2] { "Duct Width 1", "Top Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[2] { "Duct Width 2", "Btm Width" }, element, systemMapping);
								}

								break;
							case FittingType.Transition:
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[3] { "Duct Radius", "Duct Radius 1", "Diameter In" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Height 2", new string[3] { "Duct Radius 2", "Duct Height", "Diameter Out" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[3] { "Duct Radius", "Duct Radius 1", "Diameter In" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[3] { "Duct Radius 2", "Duct Width", "Diameter Out" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height 1", new string[3] { "Duct Height 1", "Depth In", "Depth" }, element, systemMapping);
									// Hole Width #1 is a candidate for both Height 2 and Width 2.
									// It is used only when the names before it are absent or zero.
									AddNewParameterMappingToSystemMapping("Height 2", new string[4] { "Duct Height 2", "Depth Out", "Hole Width #1", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 1", new string[5] { "Duct Width 1", "Width In", "Left Width", "Top Width", "Width" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width 2", new string[5] { "Duct Width 2", "Width Out", "Right Width", "Btm Width", "Hole Width #1" }, element, systemMapping);
								}

								break;
							case FittingType.Union:
								if (sFamily.Contains("Round"))
								{
									AddNewParameterMappingToSystemMapping("Height", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[2] { "Duct Radius", "Diameter" }, element, systemMapping);
								}
								else
								{
									AddNewParameterMappingToSystemMapping("Height", new string[2] { "Duct Height", "Depth" }, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Width", new string[2] { "Duct Width", "Width" }, element, systemMapping);
								}

								break;
						}

						break;
					}
				case SystemType.Pipe:
					{
						switch (eFitting)
						{
							// For pipe, Outside Diameter fields are added only for elements that
							// are not fabrication parts; fabrication parts get nominal sizes only.
							case FittingType.Cap:
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[5]
								{
								"Nominal Diameter",
								"Diameter",
								"Nominal Diameter 1",
								"Nominal Diameter Run 1",
								"Diameter1"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[8]
									{
									"Fitting Outside Diameter",
									"Socket Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Fitting OD",
									"Fitting OD Run 1",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Cross:
								// Angle 2 falls back to Angle #1 when no second angle is found.
								// Nominal Diameter 3 and 4 fall back to tap and run names in the
								// order listed.
								AddNewParameterMappingToSystemMapping("Angle 1", new string[3] { "Angle 1", "Bend Angle #1", "Angle #1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Angle 2", new string[4] { "Angle 2", "Bend Angle #2", "Angle #2", "Angle #1" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 1", new string[6]
								{
								"Nominal Diameter 1",
								"Nominal Diameter",
								"Nominal Size",
								"Pipe Diameter",
								"Diameter",
								"Diameter1"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 2", new string[6]
								{
								"Nominal Diameter 2",
								"Nominal Diameter",
								"Nominal Size",
								"Pipe Diameter",
								"Diameter",
								"Diameter2"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 3", new string[8]
								{
								"Nominal Diameter 3",
								"Nominal Diameter",
								"Nominal Size",
								"Tap Diameter #1",
								"Nominal Diameter 2",
								"Diameter",
								"Diameter3",
								"Diameter2"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 4", new string[9]
								{
								"Nominal Diameter 4",
								"Nominal Diameter",
								"Nominal Size",
								"Tap Diameter #2",
								"Tap Diameter #1",
								"Nominal Diameter 2",
								"Diameter",
								"Diameter4",
								"Diameter2"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[7]
									{
									"Fitting Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Nominal Size",
									"Fitting Outside Diameter 1",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Elbow:
								AddNewParameterMappingToSystemMapping("Angle", new string[2] { "Angle", "Fitting Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Center Radius", new string[1] { "Center Radius" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Inner Radius", new string[1] { "Inner Radius" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 1", new string[6]
								{
								"Nominal Diameter",
								"Diameter",
								"Nominal Size",
								"Top Diameter",
								"Nominal Diameter 1",
								"Diameter1"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 2", new string[6]
								{
								"Nominal Diameter",
								"Diameter",
								"Nominal Size",
								"Bottom Diameter",
								"Nominal Diameter 2",
								"Diameter2"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[9]
									{
									"Fitting Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Socket Outside Diameter",
									"Fitting Outside Diameter 1",
									"Fitting OD Run 1",
									"Nominal Size",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Junction:
								AddNewParameterMappingToSystemMapping("Angle", new string[6] { "Angle", "Angle 1", "Angle #1", "Bend Angle", "Right Ang", "Branch Angle" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 1", new string[8]
								{
								"Nominal Diameter 1",
								"Nominal Diameter",
								"Nominal Size",
								"Pipe Diameter",
								"Right Diameter",
								"Top Diameter",
								"Diameter",
								"Diameter1"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 2", new string[9]
								{
								"Nominal Diameter 2",
								"Nominal Diameter",
								"Nominal Size",
								"Left Diameter",
								"Bottom Diameter",
								"Right Diameter",
								"Pipe Diameter",
								"Diameter",
								"Diameter2"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 3", new string[10]
								{
								"Nominal Diameter 3",
								"Nominal Diameter",
								"Nominal Size",
								"Tap Diameter #1",
								"Branch Reducer Diameter",
								"Bottom Diameter",
								"Tap Diameter",
								"Nominal Diameter 2",
								"Diameter",
								"Diameter3"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[8]
									{
									"Fitting Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Fitting Outside Diameter 1",
									"Nominal Diameter",
									"Nominal Size",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Straight:
								// Diameter comes before Nominal Diameter in this list, so a
								// straight pipe's Diameter parameter wins when both are non-zero.
								AddNewParameterMappingToSystemMapping("Length", new string[1] { "Length" }, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[5] { "Diameter", "Size", "Nominal Diameter", "Nominal Size", "Diameter1" }, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[7]
									{
									"Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Diameter",
									"Size",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Tap:
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[6] { "Nominal Diameter 2", "Nominal Diameter", "Diameter", "Actual Diameter", "Pipe Diameter", "Diameter1" }, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[6]
									{
									"Fitting Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Nominal Diameter",
									"PipeOD",
									"PipeOD1"
									}, element, systemMapping);
								}
								break;
							case FittingType.Transition:
								// Each end has its own candidate list, so Nominal Diameter 1 and 2
								// can come from different parameters. Diameter is the last resort
								// for the second end.
								AddNewParameterMappingToSystemMapping("Nominal Diameter 1", new string[6]
								{
								"Nominal Diameter 1",
								"Diameter In",
								"Nominal Diameter",
								"Diameter",
								"Nominal Size 0",
								"Diameter1"
								}, element, systemMapping);
								AddNewParameterMappingToSystemMapping("Nominal Diameter 2", new string[6]
								{
								"Nominal Diameter 2",
								"Diameter Out",
								"Right Diameter",
								"Nominal Size 1",
								"Diameter2",
								"Diameter"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter 1", new string[7]
									{
									"Fitting Outside Diameter 1",
									"Pipe Outside Diameter 1",
									"Socket Outside Diameter 1",
									"Fitting OD Run",
									"Nominal Size 0",
									"PipeOD1",
									"PipeOD"
									}, element, systemMapping);
									AddNewParameterMappingToSystemMapping("Outside Diameter 2", new string[7]
									{
									"Fitting Outside Diameter 2",
									"Pipe Outside Diameter 2",
									"Socket Outside Diameter 2",
									"Fitting OD Run",
									"Nominal Size 1",
									"PipeOD2",
									"PipeOD"
									}, element, systemMapping);
								}
								break;
							case FittingType.Union:
								AddNewParameterMappingToSystemMapping("Nominal Diameter", new string[8]
								{
								"Nominal Diameter",
								"Nominal Size",
								"Diameter",
								"Large End Dia",
								"Diameter #1",
								"Nominal Diameter 1",
								"Nominal Diameter Run 1",
								"Diameter1"
								}, element, systemMapping);
								if (!isFabricationPart)
								{
									AddNewParameterMappingToSystemMapping("Outside Diameter", new string[9]
									{
									"Fitting Outside Diameter",
									"Pipe Outside Diameter",
									"Actual Diameter",
									"Nominal Diameter",
									"Nominal Size",
									"Socket Outside Diameter 1",
									"Fitting OD Run",
									"PipeOD1",
									"PipeOD"
									}, element, systemMapping);
								}
								break;
						}

						break;
					}
			}

			// Stored mappings from the document's cached manager take precedence over the one just
			// built. Only the first stored mapping with the same system, family and fitting is
			// considered.
			SystemMapping storedMappingClone = null;
			foreach (SystemMapping storedMapping in Instance(Document).SystemMappings)
			{
				if (storedMapping.System != eSystem || storedMapping.Family != sFamily || storedMapping.Fitting != eFitting)
				{
					continue;
				}

				// The manager and element are set on the clone, not on the stored entry.
				storedMappingClone = storedMapping.Clone();
				storedMappingClone.SystemMappingManager = this;
				storedMappingClone.Element = element;
				string elementMaterial = string.Empty;
				// A valid material specification on the element overrides the stored material, so
				// elements within one family can report different materials.
				if (ParameterHelper.LookupParameterValue(element, ParameterName.MaterialSpecification, autocreate: true, out elementMaterial) && !string.IsNullOrEmpty(elementMaterial) && storedMappingClone.Materials.Contains(elementMaterial))
				{
					storedMappingClone.Material = elementMaterial;
				}

				// If the material is still not among the allowed names, the loop stops and the
				// freshly built mapping is returned instead of the clone.
				if (!storedMappingClone.Materials.Contains(storedMappingClone.Material))
				{
					storedMappingClone.Material = string.Empty;
					break;
				}

				// Fields the stored mapping lacks are copied from the fresh mapping into both the
				// clone and the stored entry, so the cached entry gains fields over time. Fields
				// with an empty parameter name are filled from the fresh value.
				foreach (ParameterMapping item in systemMapping.ParameterMappings)
				{
					if (!storedMappingClone.ParameterMappings.Any((ParameterMapping x) => x.Field.Equals(item.Field)))
					{
						storedMappingClone.ParameterMappings.Add(new ParameterMapping
						{
							Field = item.Field,
							Parameter = item.Parameter
						});
						storedMapping.ParameterMappings.Add(new ParameterMapping
						{
							Field = item.Field,
							Parameter = item.Parameter
						});
					}

					ParameterMapping parameterMapping = storedMappingClone.ParameterMappings.FirstOrDefault((ParameterMapping x) => x.Field.Equals(item.Field));
					if (parameterMapping != null && string.IsNullOrEmpty(parameterMapping.Parameter))
					{
						parameterMapping.Parameter = item.Parameter;
					}
				}

				return storedMappingClone;
			}

			return systemMapping;
		}

		// Unclassified elements give null; LoadFromRevitModel skips them.
		return null;
	}

	/// <summary>
	/// Returns the allowed material specification names for a system, and for ducts a cross-section
	/// shape, caching each list in a static field. Cable tray and conduit names are the public
	/// static member names of their design types, without Unknown; duct names come from an embedded
	/// spreadsheet; pipe names come from PipeLibraryNames. The element is used only for a duct
	/// whose family string names no shape.
	/// </summary>
	public List<string> GetMaterialSpecificationNamesForType(SystemType systemType, string sFamily, Element element = null)
	{
		List<string> materialNames = new List<string>();
		MemberInfo[] designTypeMembers = null;
		switch (systemType)
		{
			case SystemType.CableTray:
				if (CableTrayMaterialSpecificationNames != null)
				{
					return CableTrayMaterialSpecificationNames;
				}

				// GetMembers with Static and Public lists the type's public static members; for an
				// enum these are its values, so each value name becomes a material name.
				designTypeMembers = typeof(CableTrayDesignType).GetMembers(BindingFlags.Static | BindingFlags.Public);
				break;
			case SystemType.Conduit:
				if (ConduitMaterialSpecificationNames != null)
				{
					return ConduitMaterialSpecificationNames;
				}

				designTypeMembers = typeof(ConduitSpreadsheetType).GetMembers(BindingFlags.Static | BindingFlags.Public);
				break;
			case SystemType.Duct:
				{
					// The duct family string is reduced to a shape word, tested in the order
					// Rectangular, Round, Oval. The reduced value picks both the cache and the
					// spreadsheet.
					if (sFamily.Contains("Rectangular"))
					{
						sFamily = "Rectangular";
					}
					else if (sFamily.Contains("Round"))
					{
						sFamily = "Round";
					}
					else if (sFamily.Contains("Oval"))
					{
						sFamily = "Oval";
					}
					else
					{
						// With no shape in the name, the first shape found among the End
						// connectors decides, testing rectangular before round before oval. A part
						// with no such connector, or an element that is not a family instance,
						// keeps the original string.
						if (element is FamilyInstance familyInstance)
						{
							List<Connector> connectorsSortedById = familyInstance.MEPModel.ConnectorManager.GetConnectorsSortedById();
							if (connectorsSortedById.Any((Connector c) => c.ConnectorType.Equals(ConnectorType.End) && c.Shape.Equals(ConnectorProfileType.Rectangular)))
							{
								sFamily = "Rectangular";
							}
							else if (connectorsSortedById.Any((Connector c) => c.ConnectorType.Equals(ConnectorType.End) && c.Shape.Equals(ConnectorProfileType.Round)))
							{
								sFamily = "Round";
							}
							else if (connectorsSortedById.Any((Connector c) => c.ConnectorType.Equals(ConnectorType.End) && c.Shape.Equals(ConnectorProfileType.Oval)))
							{
								sFamily = "Oval";
							}
						}
					}


					// A cached list is returned only for the three known shapes. Any other string
					// skips the cache here and is not stored later either, so its lookup repeats
					// on every call.
					switch (sFamily)
					{
						case "Rectangular":
							if (DuctMaterialSpecificationNamesRectangular != null)
							{
								return DuctMaterialSpecificationNamesRectangular;
							}

							break;
						case "Round":
							if (DuctMaterialSpecificationNamesRound != null)
							{
								return DuctMaterialSpecificationNamesRound;
							}

							break;
						case "Oval":
							if (DuctMaterialSpecificationNamesOval != null)
							{
								return DuctMaterialSpecificationNamesOval;
							}

							break;
					}

					// The resource name includes the shape, so each shape reads its own workbook.
					// When GetResourceByName returns null, the list stays empty.
					string resourceName = $"BIM_Resources_HW.Resources.ReferenceFiles.Systems.Duct.{sFamily}.xlsx";
					EmbeddedResource resource = EmbeddedResource.GetResourceByName(resourceName);
					if (resource != null)
					{
						// Each row of the SheetMetal sheet becomes one name: its Material and
						// Gauge cells joined by a space. For example, Galvanized and 22 give
						// Galvanized 22. Rows missing either cell are skipped.
						List<Dictionary<string, object>> rows = Excel.ExportSheetByName(resource, "SheetMetal");
						foreach (Dictionary<string, object> row in rows)
						{
							string material = "";
							string gauge = "";
							foreach (KeyValuePair<string, object> cell in row)
							{
								switch (cell.Key)
								{
									case "Material":
										material = cell.Value.ToString();
										break;
									case "Gauge":
										gauge = cell.Value.ToString();
										break;
								}
							}

							if (!string.IsNullOrEmpty(material) && !string.IsNullOrEmpty(gauge))
							{
								materialNames.Add($"{material} {gauge}");
							}
						}
					}

					break;
				}
			case SystemType.Pipe:
				if (PipeMaterialSpecificationNames != null)
				{
					return PipeMaterialSpecificationNames;
				}

				// Pipe names are not read from a resource; the fixed library names are copied in.
				materialNames.AddRange(PipeLibraryNames());
				break;
		}

		// Only the cable tray and conduit paths set designTypeMembers, so this step adds nothing
		// for ducts or pipes.
		if (designTypeMembers != null)
		{
			foreach (MemberInfo memberInfo in designTypeMembers)
			{
				if (memberInfo.Name != "Unknown")
				{
					materialNames.Add(memberInfo.Name);
				}
			}
		}

		// The list is cached even when empty, so a system or known duct shape that found no names
		// keeps returning that empty list without retrying. An Unknown system gets an empty list
		// that is not cached.
		switch (systemType)
		{
			case SystemType.CableTray:
				CableTrayMaterialSpecificationNames = materialNames;
				break;
			case SystemType.Conduit:
				ConduitMaterialSpecificationNames = materialNames;
				break;
			case SystemType.Duct:
				switch (sFamily)
				{
					case "Rectangular":
						DuctMaterialSpecificationNamesRectangular = materialNames;
						break;
					case "Round":
						DuctMaterialSpecificationNamesRound = materialNames;
						break;
					case "Oval":
						DuctMaterialSpecificationNamesOval = materialNames;
						break;
				}

				break;
			case SystemType.Pipe:
				PipeMaterialSpecificationNames = materialNames;
				break;
		}

		return materialNames;
	}

	/// <summary>
	/// Builds a new list on each call, so a caller may change the result freely. The twenty names
	/// include every fixed pipe material chosen in GetSystemMappingForElement.
	/// </summary>
	public static List<string> PipeLibraryNames()
	{
		return new List<string>
		{
			"Cast Iron Class 125",
			"Cast Iron Class 250",
			"Copper Type K",
			"Copper Type L",
			"Copper Type M",
			"CPVC Schedule 40",
			"CPVC Schedule 80",
			"Malleable Iron Class 150",
			"Malleable Iron Class 300",
			"PVC Schedule 40",
			"PVC Schedule 80",
			"Stainless Steel Schedule 5S",
			"Stainless Steel Schedule 10S",
			"Stainless Steel Schedule 40S",
			"Stainless Steel Schedule 80S",
			"Steel Schedule 5",
			"Steel Schedule 10",
			"Steel Schedule STD",
			"Steel Schedule XS",
			"Steel Schedule XSS"
		};
	}

	/// <summary>
	/// Saves edited mappings. The current file contents are the base: each given mapping overwrites
	/// the file entry with the same system, fitting and family, or is appended, and the merged set
	/// is written back to the same path. Afterwards the cached manager's list holds only the given
	/// mappings, not the merged set, each pointed at that manager.
	/// </summary>
	public void SaveUserSystemMappingsFile(IEnumerable<SystemMapping> systemMappings)
	{
		ObservableCollection<SystemMapping> defaults = LoadDefaults();
		ObservableCollection<SystemMapping> mergedMappings = new ObservableCollection<SystemMapping>();
		SystemMappingManager systemMappingManager;
		foreach (SystemMapping item in defaults)
		{
			mergedMappings.Add(item);
		}

		foreach (SystemMapping systemMapping in systemMappings)
		{
			// This two-argument overload copies the material as well as the parameters onto an
			// existing entry. An appended mapping is the caller's own object, now pointed at this
			// manager.
			AddSystemMappingWithoutDuplicates(systemMapping, mergedMappings);
		}

		SaveToFile(mergedMappings, GlobalSettings.Instance.SystemMappingsFilePath);

		// The refresh targets the manager cached for the document, found through Instance, whether
		// or not that is this object.
		systemMappingManager = Instance(Document);
		systemMappingManager.SystemMappings.Clear();
		foreach (SystemMapping systemMapping in systemMappings)
		{
			systemMapping.SystemMappingManager = systemMappingManager;
			systemMappingManager.SystemMappings.Add(systemMapping);
		}
	}

	/// <summary>
	/// Reads the whole mappings file and deserializes it as a collection of SystemMapping. Any
	/// exception is logged and gives an empty collection, as does a missing file or JSON that reads
	/// as null, so callers never receive null. FileShare.ReadWrite lets the read go ahead while
	/// another handle has the file open for writing.
	/// </summary>
	private ObservableCollection<SystemMapping> LoadDefaults()
	{
		ObservableCollection<SystemMapping> systemMappings = new ObservableCollection<SystemMapping>();
		try
		{
			string defaultSystemMappingsFilePath = GlobalSettings.Instance.SystemMappingsFilePath;
			if (File.Exists(defaultSystemMappingsFilePath))
			{
				using FileStream stream = File.Open(defaultSystemMappingsFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				using StreamReader streamReader = new StreamReader(stream);
				string json = streamReader.ReadToEnd();
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None
				};
				systemMappings = JsonConvert.DeserializeObject<ObservableCollection<SystemMapping>>(json, settings);
			}
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
		}

		if (systemMappings == null)
		{
			systemMappings = new ObservableCollection<SystemMapping>();
		}

		return systemMappings;
	}

	/// <summary>
	/// Writes the mappings as indented JSON. A null collection or an empty path does nothing, and
	/// any exception is logged rather than thrown, so the caller gets no error from a failed save.
	/// ReferenceLoopHandling.Ignore skips references back to an object already being written
	/// instead of throwing.
	/// </summary>
	private void SaveToFile(ObservableCollection<SystemMapping> systemMappings, string sFilePath)
	{
		if (systemMappings == null || string.IsNullOrEmpty(sFilePath))
		{
			return;
		}

		try
		{
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
				TypeNameHandling = TypeNameHandling.Auto
			};
			string json = JsonConvert.SerializeObject(systemMappings, Formatting.Indented, settings);
			// The contents are written to a temporary file first. The old file is deleted only
			// after that succeeds, and the temporary file then takes its place.
			string sTempFilePath = sFilePath + ".tmp";
			// File.Create overwrites a temporary file left behind by an earlier attempt.
			using (FileStream stream = File.Create(sTempFilePath))
			using (StreamWriter streamWriter = new StreamWriter(stream))
			{
				streamWriter.Write(json);
			}

			if (File.Exists(sFilePath))
			{
				// File.Move throws when the destination exists, hence the delete first. If the
				// move then throws, the new content remains in the temporary file.
				File.Delete(sFilePath);
			}

			File.Move(sTempFilePath, sFilePath);
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
		}
	}

	/// <summary>
	/// Classifies an element into system, family string, fitting kind and fabrication flag, all
	/// returned through out parameters. The defaults are Unknown, empty, Unknown and false, and an
	/// early return keeps them for null input, type elements and elements without a category. The
	/// system comes from the category name. The fitting comes from the element class, the fitting's
	/// PartType, keywords in the family string or, for fabrication parts, connector counts and
	/// dimension names.
	/// </summary>
	internal static void DetermineSystemMappingLookupsForElement(Element element, out SystemType eSystem, out string sFamily, out FittingType eFitting, out bool isFabricationPart)
	{
		eSystem = SystemType.Unknown;
		sFamily = "";
		eFitting = FittingType.Unknown;
		isFabricationPart = false;
		if (element == null || element is FamilySymbol || element.Category == null || element is CableTrayType || element is ConduitType || element is DuctType || element is PipeType)
		{
			return;
		}

		FamilyInstance familyInstance = element as FamilyInstance;
		FabricationPart fabricationPart = element as FabricationPart;
		if (familyInstance != null)
		{
			// The family string has three sources: the family name of a family instance, the
			// display value of a fabrication part's Family parameter, or the element name for
			// other elements. Later steps may prefix or extend it.
			sFamily = familyInstance.Symbol.Family.Name;
		}
		else if (fabricationPart != null)
		{
			Parameter familyParameter = fabricationPart.LookupParameter("Family", autocreate: false);
			sFamily = familyParameter.AsValueString();
		}
		else
		{
			sFamily = element.Name;
		}

		// The system is chosen by the category's Name text, so the match depends on that exact
		// text. A category with any other name leaves the system Unknown.
		switch (element.Category.Name)
		{
			case "Conduits":
			case "Conduit Fittings":
				eSystem = SystemType.Conduit;
				break;
			case "Duct Fittings":
			case "Ducts":
			case "MEP Fabrication Ductwork":
				eSystem = SystemType.Duct;
				break;
			case "Pipe Fittings":
			case "Pipes":
			case "MEP Fabrication Pipework":
				eSystem = SystemType.Pipe;
				break;
			case "Cable Trays":
			case "Cable Tray Fittings":
				// Cable tray family strings add the type name after a colon. For example, family
				// Ladder Tray with type Standard gives Ladder Tray: Standard, so mappings are
				// keyed per type.
				sFamily = sFamily + ": " + element.Name;
				eSystem = SystemType.CableTray;
				break;
			case "Fabrication Parts":
				{
					if (fabricationPart == null)
					{
						break;
					}

					// Fabrication parts in this category are split by connector domain: HVAC parts
					// become ducts and piping parts become pipes, while other domains stay
					// Unknown.
					if (fabricationPart.DomainType == ConnectorDomainType.Hvac)
					{
						eSystem = SystemType.Duct;
					}
					else if (fabricationPart.DomainType == ConnectorDomainType.Piping)
					{
						eSystem = SystemType.Pipe;
					}

					break;
				}
		}

		switch (eSystem)
		{
			case SystemType.CableTray:
				if (element is CableTray)
				{
					eFitting = FittingType.Straight;
				}
				else
				{
					if (familyInstance == null)
					{
						break;
					}

					// Keywords are matched case-insensitively and in this order, against a string
					// that also contains the type name, so a name containing both Cross and Tee is
					// a Cross. For example, Cable Tray Vertical Inside Bend gives
					// VerticalInsideBend, and a name with none of the keywords leaves the fitting
					// Unknown.
					if (sFamily.Contains("Horizontal", StringComparison.OrdinalIgnoreCase) && (sFamily.Contains("Bend", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
					{
						eFitting = FittingType.HorizontalBend;
					}
					else if (sFamily.Contains("Vertical", StringComparison.OrdinalIgnoreCase) && sFamily.Contains("Inside", StringComparison.OrdinalIgnoreCase) && (sFamily.Contains("Bend", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
					{
						eFitting = FittingType.VerticalInsideBend;
					}
					else if (sFamily.Contains("Vertical", StringComparison.OrdinalIgnoreCase) && sFamily.Contains("Outside", StringComparison.OrdinalIgnoreCase) && (sFamily.Contains("Bend", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
					{
						eFitting = FittingType.VerticalOutsideBend;
					}
					else if (sFamily.Contains("Cross", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Cross;
					}
					else if (sFamily.Contains("Reducer", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Transition", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Transition;
					}
					else if (sFamily.Contains("Union", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Union;
					}
					else if (sFamily.Contains("Tee", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Tee;
					}
				}

				break;
			case SystemType.Conduit:
				if (element is Conduit)
				{
					eFitting = FittingType.Straight;
				}
				else
				{
					if (familyInstance == null)
					{
						break;
					}

					// A conduit fitting is a Bend when its family string contains Elbow, and a
					// Union when it contains Coupling, Body or Wireway. Any other fitting stays
					// Unknown and produces no mapping.
					if (sFamily.Contains("Elbow", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Bend;
					}
					else if (sFamily.Contains("Coupling", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Body", StringComparison.OrdinalIgnoreCase) || sFamily.Contains("Wireway", StringComparison.OrdinalIgnoreCase))
					{
						eFitting = FittingType.Union;
					}
				}

				break;
			case SystemType.Duct:
				{
					if (element is Duct)
					{
						// Straight duct strings are prefixed with the duct type's family name and
						// a dash. That prefix is where the shape words tested by later steps come
						// from.
						sFamily = (element as Duct).DuctType.FamilyName + " - " + sFamily;
						eFitting = FittingType.Straight;
						break;
					}

					if (familyInstance != null)
					{
						// Only fittings whose MEPModel is a MechanicalFitting are classified, and
						// PartType values not listed leave the fitting Unknown. A duct Tee becomes
						// Junction and TapAdjustable becomes Tap.
						if (!(familyInstance.MEPModel is MechanicalFitting mechanicalFitting))
						{
							break;
						}

						PartType partType = mechanicalFitting.PartType;
						switch (partType)
						{
							case PartType.Cap:
								eFitting = FittingType.Cap;
								break;
							case PartType.Cross:
								eFitting = FittingType.Cross;
								break;
							case PartType.Elbow:
								eFitting = FittingType.Elbow;
								break;
							case PartType.TapAdjustable:
								eFitting = FittingType.Tap;
								break;
							case PartType.Tee:
								eFitting = FittingType.Junction;
								break;
							case PartType.Transition:
								eFitting = FittingType.Transition;
								break;
							case PartType.Union:
								eFitting = FittingType.Union;
								break;
						}

						break;
					}

					if (fabricationPart != null)
					{
						// The shape of the first End connector becomes a prefix of the family
						// string, giving the same shape words that straight ducts carry. For a
						// four-end part with exactly two rectangular and two round ends, only the
						// rectangular ends are kept, so it is prefixed as rectangular.
						IEnumerable<Connector> endConnectors = fabricationPart.ConnectorManager.GetConnectorsSortedById().Where((Connector c) => c.ConnectorType.Equals(ConnectorType.End));
						if (endConnectors.Count().Equals(4))
						{
							IEnumerable<Connector> rectangularConnectors = endConnectors.Where((Connector c) => c.Shape.Equals(ConnectorProfileType.Rectangular));
							IEnumerable<Connector> roundConnectors = endConnectors.Where((Connector c) => c.Shape.Equals(ConnectorProfileType.Round));
							if (rectangularConnectors.Count().Equals(2) && roundConnectors.Count().Equals(2))
							{
								endConnectors = rectangularConnectors;
							}
						}

						if (endConnectors.Any())
						{
							switch (endConnectors.First().Shape)
							{
								case ConnectorProfileType.Oval:
									sFamily = "Oval Duct - " + sFamily;
									break;
								case ConnectorProfileType.Rectangular:
									sFamily = "Rectangular Duct - " + sFamily;
									break;
								case ConnectorProfileType.Round:
									sFamily = "Round Duct - " + sFamily;
									break;
							}
						}

						isFabricationPart = true;
						IList<FabricationDimensionDefinition> dimensions = fabricationPart.GetDimensions();
						FabricationDimensionDefinition angleDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Angle"));
						FabricationDimensionDefinition bottomExtensionDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Bottom Extension"));
						FabricationDimensionDefinition bottomWidthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Btm Width"));
						FabricationDimensionDefinition centerRadiusDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Center Radius"));
						FabricationDimensionDefinition diameterDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Diameter"));
						FabricationDimensionDefinition diameterInDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Diameter In"));
						FabricationDimensionDefinition diameterOutDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Diameter Out"));
						FabricationDimensionDefinition depthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Depth"));
						FabricationDimensionDefinition depthInDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Depth In"));
						FabricationDimensionDefinition depthOutDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Depth Out"));
						FabricationDimensionDefinition holeWidth1Dimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Hole Width #1"));
						FabricationDimensionDefinition innerRadiusDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Inner Radius"));
						FabricationDimensionDefinition leftWidthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Left Width"));
						FabricationDimensionDefinition rightWidthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Right Width"));
						FabricationDimensionDefinition topExtensionDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Top Extension"));
						FabricationDimensionDefinition topWidthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Top Width"));
						FabricationDimensionDefinition widthDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Width"));
						FabricationDimensionDefinition widthInDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Width In"));
						FabricationDimensionDefinition widthOutDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Width Out"));
						// End counts decide first: one end is a cap, three a junction, and four a
						// cross unless they mix rectangular and round ends. A four-end part with
						// such a mix goes on to the tests below.
						int endConnectorCount = fabricationPart.ConnectorManager.Connectors.Cast<Connector>().Where((Connector c) => c.ConnectorType.Equals(ConnectorType.End)).Count();
						int rectangularEndCount = (from c in fabricationPart.ConnectorManager.GetConnectorsSortedById()
								   where c.ConnectorType.Equals(ConnectorType.End) && c.Shape.Equals(ConnectorProfileType.Rectangular)
								   select c).Count();
						int roundEndCount = (from c in fabricationPart.ConnectorManager.GetConnectorsSortedById()
									where c.ConnectorType.Equals(ConnectorType.End) && c.Shape.Equals(ConnectorProfileType.Round)
									select c).Count();
						if (endConnectorCount.Equals(1))
						{
							eFitting = FittingType.Cap;
							break;
						}

						if (endConnectorCount.Equals(3))
						{
							eFitting = FittingType.Junction;
							break;
						}

						if (endConnectorCount.Equals(4) && (rectangularEndCount.Equals(0) || roundEndCount.Equals(0)))
						{
							eFitting = FittingType.Cross;
							break;
						}

						// Parts not settled by end count go through the API's straight and tap
						// tests, then the dimension-name patterns.
						if (fabricationPart.IsAStraight())
						{
							eFitting = FittingType.Straight;
						}
						else if (fabricationPart.IsATap())
						{
							eFitting = FittingType.Tap;
						}
						else if (angleDimension != null && (centerRadiusDimension != null || innerRadiusDimension != null || bottomExtensionDimension != null) || (topWidthDimension != null && depthDimension != null && bottomWidthDimension != null && topExtensionDimension != null && bottomExtensionDimension != null))
						{
							// Elbow: an Angle dimension together with Center Radius, Inner Radius
							// or Bottom Extension, or the full set of Top Width, Depth, Btm Width,
							// Top Extension and Bottom Extension. The && binds tighter than the
							// ||, so the second set needs no Angle.
							eFitting = FittingType.Elbow;
						}
						else if ((depthInDimension != null && depthOutDimension != null && widthInDimension != null && widthOutDimension != null) || (depthDimension != null && leftWidthDimension != null && rightWidthDimension != null) || (diameterInDimension != null && diameterOutDimension != null) || (depthDimension != null && holeWidth1Dimension != null && widthDimension != null))
						{
							// Transition: in and out depths and widths, Depth with Left Width and
							// Right Width, in and out diameters, or Depth with Hole Width #1 and
							// Width.
							eFitting = FittingType.Transition;
						}
						else if ((depthDimension == null || widthDimension == null) && diameterDimension == null)
						{
							// A part with neither a Depth and Width pair nor a Diameter stays
							// Unknown. Otherwise it is a Union; for example, a part with only
							// Depth and Width dimensions becomes a Union.
							break;
						}
						else
						{
							eFitting = FittingType.Union;
						}
					}

					break;
				}
			case SystemType.Pipe:
				if (element is Autodesk.Revit.DB.Plumbing.Pipe)
				{
					eFitting = FittingType.Straight;
				}
				else
				{
					if (familyInstance != null)
					{
						// Pipe PartType mapping covers more types than the duct one: Wye joins Tee
						// as Junction, MultiPort and PipeFlange count as Union, and both spud
						// types count as Tap.
						if (familyInstance.MEPModel is MechanicalFitting mechanicalFitting)
						{
							PartType partType = mechanicalFitting.PartType;

							switch (partType)
							{
								case PartType.Cap:
									eFitting = FittingType.Cap;
									break;
								case PartType.Cross:
									eFitting = FittingType.Cross;
									break;
								case PartType.Elbow:
									eFitting = FittingType.Elbow;
									break;
								case PartType.Tee:
								case PartType.Wye:
									eFitting = FittingType.Junction;
									break;
								case PartType.Transition:
									eFitting = FittingType.Transition;
									break;
								case PartType.Union:
								case PartType.MultiPort:
								case PartType.PipeFlange:
									eFitting = FittingType.Union;
									break;
								case PartType.SpudPerpendicular:
								case PartType.SpudAdjustable:
									eFitting = FittingType.Tap;
									break;
							}
						}
					}
					else if (fabricationPart != null)
					{
						isFabricationPart = true;
						IList<FabricationDimensionDefinition> dimensions = fabricationPart.GetDimensions();
						// Pipe fabrication dimensions also match the names ANG and RAD alongside
						// Angle and Center Radius.
						FabricationDimensionDefinition angleDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Angle") || d.Name.Equals("ANG"));
						FabricationDimensionDefinition centerRadiusDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Center Radius") || d.Name.Equals("RAD"));
						FabricationDimensionDefinition diameterInDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Diameter In"));
						FabricationDimensionDefinition diameterOutDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Diameter Out"));
						FabricationDimensionDefinition handleDiameterDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Handle Diameter"));
						FabricationDimensionDefinition innerRadiusDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Inner Radius"));
						FabricationDimensionDefinition offsetDimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Offset"));
						FabricationDimensionDefinition tapDiameter1Dimension = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals("Tap Diameter #1"));
						int endConnectorCount = (from c in fabricationPart.ConnectorManager.GetConnectorsSortedById()
									where c.ConnectorType.Equals(ConnectorType.End)
									select c).Count();
						// Unlike ducts, any four-end pipe part is a cross, and no shape prefix is
						// added to the family string. After the counts come these tests in order:
						// straight, elbow from an angle plus a radius, transition from in and out
						// diameters, union from Offset or Handle Diameter, and tap from Tap
						// Diameter #1. A part matching none stays Unknown.
						if (endConnectorCount.Equals(1))
						{
							eFitting = FittingType.Cap;
						}
						else if (endConnectorCount.Equals(3))
						{
							eFitting = FittingType.Junction;
						}
						else if (endConnectorCount.Equals(4))
						{
							eFitting = FittingType.Cross;
						}
						else if (fabricationPart.IsAStraight())
						{
							eFitting = FittingType.Straight;
						}
						else if (angleDimension != null && (centerRadiusDimension != null || innerRadiusDimension != null))
						{
							eFitting = FittingType.Elbow;
						}
						else if (diameterInDimension != null && diameterOutDimension != null)
						{
							eFitting = FittingType.Transition;
						}
						else if (offsetDimension != null || handleDiameterDimension != null)
						{
							eFitting = FittingType.Union;
						}
						else if (tapDiameter1Dimension != null)
						{
							eFitting = FittingType.Tap;
						}
					}
				}

				break;
		}
	}

	/// <summary>
	/// Maps a system to the built-in categories whose elements LoadFromRevitModel collects. Ducts
	/// and pipes include the fabrication categories, while cable tray and conduit do not, and
	/// Unknown gives an empty list.
	/// </summary>
	private List<ElementFilter> GetRevitCategoryFilters(SystemType eSystemType)
	{
		List<ElementFilter> filters = new List<ElementFilter>();
		switch (eSystemType)
		{
			case SystemType.CableTray:
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTray));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting));
				break;
			case SystemType.Conduit:
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Conduit));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting));
				break;
			case SystemType.Duct:
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctCurves));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FabricationDuctwork));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting));
				break;
			case SystemType.Pipe:
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_FabricationPipework));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeCurves));
				filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting));
				break;
		}

		return filters;
	}

	/// <summary>
	/// Merges a mapping into a collection by system, fitting and family, with Family compared
	/// case-sensitively. On a match, the existing entry takes the new material and, field by field,
	/// the new parameter name, gaining any fields it lacked. A missing field is added as the new
	/// ParameterMapping object itself, so both mappings then hold that object. With no match, the
	/// new mapping is appended and pointed at this manager.
	/// </summary>
	private void AddSystemMappingWithoutDuplicates(SystemMapping newSystemMapping, ObservableCollection<SystemMapping> systemMappings)
	{
		SystemMapping systemMapping = systemMappings.FirstOrDefault((SystemMapping m) => m.System.Equals(newSystemMapping.System) && m.Fitting.Equals(newSystemMapping.Fitting) && m.Family.Equals(newSystemMapping.Family));
		if (systemMapping != null)
		{
			systemMapping.Material = newSystemMapping.Material;
			foreach (ParameterMapping newSystemParameterMapping in newSystemMapping.ParameterMappings)
			{
				ParameterMapping parameterMapping = systemMapping.ParameterMappings.FirstOrDefault((ParameterMapping m) => m.Field.Equals(newSystemParameterMapping.Field));
				if (parameterMapping != null)
				{
					parameterMapping.Parameter = newSystemParameterMapping.Parameter;
				}
				else
				{
					systemMapping.ParameterMappings.Add(newSystemParameterMapping);
				}
			}
		}
		else
		{
			newSystemMapping.SystemMappingManager = this;
			systemMappings.Add(newSystemMapping);
		}
	}

	/// <summary>
	/// Uses the same key and field merge as the other overload, but attaches the element instead of
	/// copying the material. An entry already in the collection therefore keeps its own material.
	/// </summary>
	private void AddSystemMappingWithoutDuplicates(SystemMapping newSystemMapping, Element element, ObservableCollection<SystemMapping> systemMappings)
	{
		SystemMapping systemMapping = systemMappings.FirstOrDefault((SystemMapping m) => m.System.Equals(newSystemMapping.System) && m.Fitting.Equals(newSystemMapping.Fitting) && m.Family.Equals(newSystemMapping.Family));
		if (systemMapping != null)
		{
			systemMapping.Element = element;
			foreach (ParameterMapping newSystemParameterMapping in newSystemMapping.ParameterMappings)
			{
				ParameterMapping parameterMapping = systemMapping.ParameterMappings.FirstOrDefault((ParameterMapping m) => m.Field.Equals(newSystemParameterMapping.Field));
				if (parameterMapping != null)
				{
					parameterMapping.Parameter = newSystemParameterMapping.Parameter;
				}
				else
				{
					systemMapping.ParameterMappings.Add(newSystemParameterMapping);
				}
			}
		}
		else
		{
			newSystemMapping.SystemMappingManager = this;
			systemMappings.Add(newSystemMapping);
		}
	}

	/// <summary>
	/// Adds one report field to the mapping unless a field with that name exists, so the first call
	/// for a field wins. It picks the first candidate name with a non-zero value: for fabrication
	/// parts only their fabrication dimensions are searched, and for other elements only their
	/// parameters. When none qualifies, or the element is null, the field is still added with an
	/// empty parameter name.
	/// </summary>
	private void AddNewParameterMappingToSystemMapping(string fieldName, string[] possibleParameterNames, Element element, SystemMapping systemMapping)
	{
		if (systemMapping.ParameterMappings.Any((ParameterMapping x) => x.Field.Equals(fieldName)))
		{
			return;
		}

		string foundParameterName = string.Empty;
		if (element != null)
		{
			bool isFabricationPart = false;
			List<FabricationDimensionDefinition> dimensions = new List<FabricationDimensionDefinition>();
			FabricationPart fabricationPart = element as FabricationPart;
			if (fabricationPart != null)
			{
				isFabricationPart = true;
				dimensions = fabricationPart.GetDimensions().ToList();
			}

			foreach (string possibleParameterName in possibleParameterNames)
			{
				FabricationDimensionDefinition fabricationDimensionDefinition = dimensions.FirstOrDefault((FabricationDimensionDefinition d) => d.Name.Equals(possibleParameterName));
				// A dimension that is missing or measures zero is passed over. For a fabrication
				// part the loop then moves to the next candidate without trying an ordinary
				// parameter.
				if (fabricationDimensionDefinition != null && fabricationPart.GetDimensionValue(fabricationDimensionDefinition) != 0.0)
				{
					foundParameterName = possibleParameterName;
					break;
				}

				if (isFabricationPart)
				{
					continue;
				}

				Parameter parameter = element.LookupParameter(possibleParameterName, autocreate: false);
				// Only a non-zero AsDouble result counts. A parameter that exists but reads zero
				// is treated like a missing one, and the next candidate is tried.
				if (parameter != null && parameter.AsDouble() != 0.0)
				{
					foundParameterName = possibleParameterName;
					break;
				}
			}
		}

		systemMapping.ParameterMappings.Add(new ParameterMapping
		{
			Field = fieldName,
			Parameter = foundParameterName
		});
	}

	/// <summary>
	/// Merges the entries of the mappings file into SystemMappings with the two-argument overload.
	/// A file entry whose key is already present overwrites that entry's material and parameter
	/// names, and any other entry is appended. A missing file or null JSON leaves the collection
	/// unchanged. The file is opened with FileShare.Read, so the open throws while another handle
	/// is writing to it, and that exception, like any other here, is only logged.
	/// </summary>
	private void ApplySupportFile()
	{
		try
		{
			ObservableCollection<SystemMapping> fileMappings = null;
			if (File.Exists(GlobalSettings.Instance.SystemMappingsFilePath))
			{
				using FileStream stream = File.Open(GlobalSettings.Instance.SystemMappingsFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				using StreamReader streamReader = new StreamReader(stream);
				string json = streamReader.ReadToEnd();
				JsonSerializerSettings settings = new JsonSerializerSettings
				{
					TypeNameHandling = TypeNameHandling.None
				};
				fileMappings = JsonConvert.DeserializeObject<ObservableCollection<SystemMapping>>(json, settings);
			}

			if (fileMappings == null)
			{
				return;
			}

			foreach (SystemMapping item in fileMappings)
			{
				AddSystemMappingWithoutDuplicates(item, SystemMappings);
			}
		}
		catch (Exception ex)
		{
			Log.Instance.Error(ex);
		}
	}
}
