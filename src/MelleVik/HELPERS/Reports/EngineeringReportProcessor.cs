/*
 * Builds an engineering calculation report as a Word document for a set of Revit hanger and
 * seismic support elements, saves it, and can print it. ProcessReport analyses the elements inside
 * a Revit transaction group. It then groups hangers, seismic supports and concrete anchors by type
 * and picks which instances get full calculation pages: every failing one plus the governing one
 * per DCR category. Next it exports plan and isometric images and builds each section as a byte
 * array with the Build* helpers. Those sections are merged one by one into the growing report. The
 * static AppliedPointLoads flag and the 3D view made during analysis decide whether the analysis
 * transaction is committed.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Extensions;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using Newtonsoft.Json.Linq;
using OpenXmlPowerTools;
using SydeNor.Common;
using SydeNor.Common.UI;
using SydeNor.Reporting;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.EngineeringReport;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;

namespace MelleVik.HELPERS.Reports
{
	/// <summary>
	/// Holds only the document the report is built for; every other value is rebuilt on each
	/// ProcessReport call, apart from the shared static flag.
	/// </summary>
	internal class EngineeringReportProcessor
	{
		/// <summary>
		/// Revit document that project settings, the title page and the analysis read from; set
		/// once by the constructor.
		/// </summary>
		private Document _Document;
		/// <summary>
		/// Shared by every instance and, being public and static, readable and writable from
		/// anywhere in the program. ProcessReport clears it just before each analysis and reads it
		/// afterwards to decide the commit, so a value left from an earlier run cannot force one.
		/// </summary>
		public static bool AppliedPointLoads = false;

		public EngineeringReportProcessor(Document document)
		{
			_Document = document;
		}

		/// <summary>
		/// Runs the whole report for the given elements and writes it into reportOutputFolder. The
		/// order of steps matters: analysis and the 3D view first, in their own transaction; then
		/// grouping and choosing which instances to report; then images; then sections merged in a
		/// fixed order (title, geometry, per-system sections, hangers, seismic supports, anchors);
		/// then save and print. Failures that stop the run show an error message box.
		/// </summary>
		internal string ProcessReport(List<Element> elements, string reportOutputFolder)
		{
			// The dialog is closed in the finally block on every exit path, including the early
			// return from the analysis catch.
			var progressDialog = new MultiStepProgressDialog("BRATERIO HangerWorks", 5, false);
			progressDialog.Show();

			try
			{
				var projectSettings = ProjectSettings.Instance(_Document);
				// The output path is worked out before the model is touched, so a failure here
				// ends the run through the outer catch before any transaction starts.
				var reportFullPath = PathHelper.BuildAndValidateReportFullPath(reportOutputFolder, _Document, "Engineering Report", "docx");

				progressDialog.Step = "Analyze Included Parts";
				progressDialog.CurrentProcess = 0;
				progressDialog.MaximumProcesses = 4;

				// Declared outside the transaction so the grouping and section steps can read the
				// analysis result after the transaction scope ends.
				SystemGroupInfo systemGroupInfo = null;
				// One display style is shared by the 3D view and both image exports, so both
				// images are drawn with the same style.
				var displayStyle = DisplayStyle.Wireframe;
				var rayTracer = new RayTracer(_Document);

				// Grouping the analysis transaction under one TransactionGroup lets Assimilate
				// merge its changes into a single undo entry; on any path that skips Assimilate,
				// disposing the group rolls them back.
				using (var transGroup = new TransactionGroup(_Document, "BRATERIO HangerWorks - Process Report"))
				{
					transGroup.Start();

					// The 3D view is created inside the transaction but used later for the
					// isometric export. It is null if ViewHelper could not make it.
					View3D processView3D = null;
					using (var trans = new Transaction(_Document))
					{
						trans.Start("BRATERIO HangerWorks - Process Report");
						try
						{
							var filteredComponentMepPointLoads = new Dictionary<HangerComponentType, List<HangerComponent>>();
							AppliedPointLoads = false;
							// The analysis itself: SystemGroupInfo reads the selected elements and
							// produces the system, hanger and support infos that every later step
							// uses. The dictionary is passed in empty.
							systemGroupInfo = new SystemGroupInfo(_Document, elements, filteredComponentMepPointLoads, rayTracer);
							// The view is built from the element ids collected by the analysis,
							// the same ids the two image exports use later.
							processView3D = ViewHelper.Create3DView(_Document, string.Empty, systemGroupInfo.AllSystemAndHangerElementIds, displayStyle);

							// The transaction is committed when point loads were applied or the 3D
							// view was made, as the isometric export below uses that view. Else it is
							// disposed without a commit and Revit rolls back its changes.
							if (AppliedPointLoads || processView3D != null)
							{
								trans.CommitAndLog();
							}
						}
						catch (Exception ex)
						{
							// A failed analysis leaves nothing to report on. It is shown and the run
							// returns null, as the outer catch does; the transaction and its group
							// are disposed without a commit, so Revit rolls back their changes.
							Log.Instance.Error(ex);
							FabPro1.MessageBoxShow($"Error processing report \n\r{ex.ToString()}", MessageBoxButton.OK, MessageBoxImage.Error);
							return null;
						}
					}
					progressDialog.IncrementProcess();


					#region Build Data Structures

					// Hanger infos grouped by TypePrefabID; these groups drive the per-type
					// max-DCR search and the quantity column of the geometry summary.
					var typePrefabIDHangerInfos = new Dictionary<string, List<HangerInfo>>();
					// Seismic support infos grouped the same way, taking the longitudinal,
					// transverse and splayed supports of every hanger.
					var typePrefabIDSeismicSupportInfos = new Dictionary<string, List<SeismicSupportInfoBase>>();

					#region Get Hanger And SeismicSupport Infos Ordered By TypePrefabID

					// Each grouping pass has its own try/catch that only logs, so a failure leaves
					// the dictionaries partly filled and the run goes on with what was gathered.
					try
					{
						foreach (var hangerInfo in systemGroupInfo.HangerInfos)
						{
							// Lists are created on the first info of each type, and infos keep
							// their analysis order inside a list; this matters because ties in the
							// max-DCR search resolve to the earliest entry.
							if (!typePrefabIDHangerInfos.ContainsKey(hangerInfo.TypePrefabID))
							{
								typePrefabIDHangerInfos[hangerInfo.TypePrefabID] = new List<HangerInfo>();
							}
							typePrefabIDHangerInfos[hangerInfo.TypePrefabID].Add(hangerInfo);

							foreach (var supportInfo in hangerInfo.LongitudinalSupportInfos)
							{
								if (!typePrefabIDSeismicSupportInfos.ContainsKey(supportInfo.TypePrefabID))
								{
									typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID] = new List<SeismicSupportInfoBase>();
								}
								typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID].Add(supportInfo);
							}
							foreach (var supportInfo in hangerInfo.TransverseSupportInfos)
							{
								if (!typePrefabIDSeismicSupportInfos.ContainsKey(supportInfo.TypePrefabID))
								{
									typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID] = new List<SeismicSupportInfoBase>();
								}
								typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID].Add(supportInfo);
							}
							foreach (var supportInfo in hangerInfo.SplayedSupportInfos)
							{
								if (!typePrefabIDSeismicSupportInfos.ContainsKey(supportInfo.TypePrefabID))
								{
									typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID] = new List<SeismicSupportInfoBase>();
								}
								typePrefabIDSeismicSupportInfos[supportInfo.TypePrefabID].Add(supportInfo);
							}
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
					}
					#endregion

					#region Get Anchor Infos Ordered By TypePrefabID

					// Concrete anchors keyed by ComponentFullName, gathered from both hanger and
					// seismic support assemblies, so anchors of one product are compared together
					// whatever they hold up.
					var anchorTypeAnchorInfos = new Dictionary<string, List<ConcreteAnchorInfo>>();

					try
					{
						foreach (var kvp in typePrefabIDHangerInfos)
						{
							foreach (var hangerInfo in kvp.Value)
							{
								// Only components whose HangerAssemblyID starts with "Anchor" are
								// looked at, and of those only ConcreteAnchorInfo instances are
								// kept; other anchor kinds get no anchor section.
								foreach (var anchor in hangerInfo.HangerComponentInfos.Where(x => x.HangerAssemblyID.StartsWith("Anchor")))
								{
									if (anchor is ConcreteAnchorInfo)
									{
										var anchorInfo = anchor as ConcreteAnchorInfo;

										if (!anchorTypeAnchorInfos.ContainsKey(anchorInfo.ComponentFullName))
										{
											anchorTypeAnchorInfos[anchorInfo.ComponentFullName] = new List<ConcreteAnchorInfo>();
										}
										anchorTypeAnchorInfos[anchorInfo.ComponentFullName].Add(anchorInfo);

									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
					}
					progressDialog.IncrementProcess();

					try
					{
						foreach (var kvp in typePrefabIDSeismicSupportInfos)
						{
							foreach (var supportInfo in kvp.Value)
							{
								// Second pass adds the anchors of the seismic supports to the same
								// ComponentFullName groups.
								foreach (var anchor in supportInfo.HangerComponentInfos.Where(x => x.HangerAssemblyID.StartsWith("Anchor")))
								{
									if (anchor is ConcreteAnchorInfo)
									{
										var anchorInfo = anchor as ConcreteAnchorInfo;

										if (!anchorTypeAnchorInfos.ContainsKey(anchorInfo.ComponentFullName))
										{
											anchorTypeAnchorInfos[anchorInfo.ComponentFullName] = new List<ConcreteAnchorInfo>();
										}
										anchorTypeAnchorInfos[anchorInfo.ComponentFullName].Add(anchorInfo);

									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
					}
					#endregion

					#region Get Max DCRs Infos and Calculate Supportinfos / Anchor Datasets 

					// Hangers that get their own calculation pages, built in two stages: every
					// failing hanger first, then the governing hanger of each type for each DCR
					// category, skipping any already listed.
					var resultDCRHangerInfos = new List<HangerInfo>();

					#region Hanger Infos

					try
					{
						foreach (var hangerInfo in systemGroupInfo.HangerInfos)
						{
							if (hangerInfo.HasFailingComponent)
							{
								resultDCRHangerInfos.Add(hangerInfo); // Add all failing components into the report.
							}
						}
						// For each type group there are five searches: gravity tension, seismic
						// tension, seismic compression, gravity attachment and seismic attachment.
						// Each search adds at most one hanger.
						foreach (var kvp in typePrefabIDHangerInfos)
						{
							FindMaxDCRHangerInfoAddToList(kvp.Value, false, HangerInfo.DCRType.SupportTension, resultDCRHangerInfos);

							FindMaxDCRHangerInfoAddToList(kvp.Value, true, HangerInfo.DCRType.SupportTension, resultDCRHangerInfos);
							FindMaxDCRHangerInfoAddToList(kvp.Value, true, HangerInfo.DCRType.SupportCompression, resultDCRHangerInfos);
							FindMaxDCRHangerInfoAddToList(kvp.Value, false, HangerInfo.DCRType.Attachment, resultDCRHangerInfos);
							FindMaxDCRHangerInfoAddToList(kvp.Value, true, HangerInfo.DCRType.Attachment, resultDCRHangerInfos);
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
					}
					#endregion

					progressDialog.IncrementProcess();
					#region Support Infos

					// Gravity/Seismic System Supports Call Calculation Datasets
					var resultDCRSupportInfos = new List<SeismicSupportInfoBase>();
					// Anchors that get their own pages: anchors whose DCR exceeds 1 come first,
					// then the governing anchors per product.
					var resultDCRAnchorInfos = new List<ConcreteAnchorInfo>();

					try
					{
						foreach (var hangerInfo in systemGroupInfo.HangerInfos)
						{
							// Failing supports are taken from the longitudinal and transverse
							// lists of each hanger.
							foreach (var supportInfo in hangerInfo.LongitudinalSupportInfos)
							{
								if (supportInfo.HasFailingComponent)
								{
									resultDCRSupportInfos.Add(supportInfo);  // Add all failing components into the report.
								}
							}
							foreach (var supportInfo in hangerInfo.TransverseSupportInfos)
							{
								if (supportInfo.HasFailingComponent)
								{
									resultDCRSupportInfos.Add(supportInfo);  // Add all failing components into the report.
								}
							}
						}
						foreach (var kvp in typePrefabIDSeismicSupportInfos)
						{
							FindMaxDCRSeismicSupportInfoAddToList(kvp.Value, SeismicSupportInfoBase.DCRType.SupportTension, resultDCRSupportInfos);
							FindMaxDCRSeismicSupportInfoAddToList(kvp.Value, SeismicSupportInfoBase.DCRType.SupportCompression, resultDCRSupportInfos);
						}

						foreach (var kvp in anchorTypeAnchorInfos)
						{
							foreach (var anchorInfo in kvp.Value)
							{
								// Only a DCR above 1 counts as failing, so exactly 1.0 still
								// passes here and in the geometry table's Pass/Fail column.
								if (anchorInfo.DCR > 1)
								{
									resultDCRAnchorInfos.Add(anchorInfo);
								}
							}
						}
						// For each product group: the highest tension DCR among gravity hanger
						// anchors and among seismic hanger anchors, then the highest tension,
						// shear and interaction DCR among support anchors.
						foreach (var kvp in anchorTypeAnchorInfos)
						{
							FindMaxDCRHangerAnchorInfoAddToList(kvp.Value, false, resultDCRAnchorInfos);
							FindMaxDCRHangerAnchorInfoAddToList(kvp.Value, true, resultDCRAnchorInfos);
							FindMaxDCRSeismicSupportAnchorInfoAddToList(kvp.Value, AnchorInfoBase.DCRType.Tension, resultDCRAnchorInfos);
							FindMaxDCRSeismicSupportAnchorInfoAddToList(kvp.Value, AnchorInfoBase.DCRType.Shear, resultDCRAnchorInfos);
							FindMaxDCRSeismicSupportAnchorInfoAddToList(kvp.Value, AnchorInfoBase.DCRType.Interaction, resultDCRAnchorInfos);
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
					}
					#endregion

					#endregion

					#endregion
					progressDialog.IncrementProcess();
					// Closes the first progress step; the process counter was raised four times,
					// matching its maximum of 4.
					progressDialog.IncrementStep();
					
					progressDialog.Step = "Generate Images";
					progressDialog.CurrentProcess = 0;
					progressDialog.MaximumProcesses = 2;

					try
					{
						// The plan image is exported from the top to a file whose path is passed
						// into the geometry section and deleted afterwards.
						var systemImagePlanPath = ImageHelper.ExportTo2DImage(_Document, systemGroupInfo.AllSystemAndHangerElementIds, false, 1688, 950, ImageHelper.Image2DView.Top, displayStyle);
						progressDialog.IncrementProcess();
						var systemImageIsometricPath = ImageHelper.ExportTo3DImage(_Document, processView3D, systemGroupInfo.AllSystemAndHangerElementIds, false, 1688, 950, displayStyle);
						progressDialog.IncrementProcess();
						progressDialog.IncrementStep();
						progressDialog.Step = "Build Engineering Report - System";
						progressDialog.CurrentProcess = 0;
						progressDialog.MaximumProcesses = 2;

						// The title page starts the report; every later section is merged into
						// this growing byte array.
						var reportData = BuildTitlePage();
						progressDialog.IncrementProcess();
						// The geometry section's summary tables list exactly the hangers, supports
						// and anchors picked above, with quantities taken from the type groups.
						reportData = MergeTool.MergeWordDocuments(BuildSystemGeometrySection(systemGroupInfo, resultDCRHangerInfos, resultDCRSupportInfos, resultDCRAnchorInfos, systemImageIsometricPath, systemImagePlanPath, typePrefabIDHangerInfos, typePrefabIDSeismicSupportInfos, anchorTypeAnchorInfos), reportData);
						// The images are deleted only after the geometry section, which receives
						// their paths, has been built; an empty path means there is no file to
						// remove.
						if (!string.IsNullOrEmpty(systemImagePlanPath))
						{
							File.Delete(systemImagePlanPath);
						}
						if (!string.IsNullOrEmpty(systemImageIsometricPath))
						{
							File.Delete(systemImageIsometricPath);
						}
						progressDialog.IncrementProcess();
						// The concatenated System, Material and Size strings are compared as text,
						// so for equal System and Material a Size of "10" sorts before "2".
						foreach (var systemInfo in systemGroupInfo.SystemInfos.OrderBy(x => x.System + x.Material + x.Size))
						{
							// Cable tray systems get no component summary and no support spacing
							// section, but they still get the seismic force section when seismic
							// calculations are on.
							if (!systemInfo.ConnectableInfo.Connectable.SystemType.Equals(SystemType.CableTray))
							{
								reportData = MergeTool.MergeWordDocuments(BuildComponentSummary(systemInfo), reportData);
							}
							if (projectSettings.IsEnableSeismicCalculations)
							{
								reportData = MergeTool.MergeWordDocuments(BuildSeismicForceCalculationSection(systemInfo), reportData);
							}
							if (projectSettings.IsEnableSeismicCalculations)
							{
								if (!systemInfo.ConnectableInfo.Connectable.SystemType.Equals(SystemType.CableTray))
								{
									reportData = MergeTool.MergeWordDocuments(BuildSupportSpacingCalculationSection(systemInfo), reportData);
								}
							}
						}
						progressDialog.IncrementProcess();
						progressDialog.IncrementStep();
						progressDialog.Step = "Build Engineering Report - Hangers";
						progressDialog.CurrentProcess = 0;
						// One progress tick per reported hanger.
						progressDialog.MaximumProcesses = resultDCRHangerInfos.Count;
						// Hangers are reported in PrefabID order, whether they entered the list as
						// failing or as governing.
						foreach (var hangerInfo in resultDCRHangerInfos.OrderBy(x => x.PrefabID))
						{
							// The four sections are built in parallel. A strut hanger gets the
							// strut section in slot 0; every other hanger type gets the clevis
							// section there.
							var sectionTasks = new Task<byte[]>[]
							{
								hangerInfo.HangerType == HangerComponentType.Strut ? Task<byte[]>.Factory.StartNew(() => BuildStrutCalculationSection(hangerInfo, projectSettings)) : Task<byte[]>.Factory.StartNew(() => BuildClevisCalculationSection(hangerInfo, projectSettings)),
								Task<byte[]>.Factory.StartNew(() => BuildTributaryWeightForEachHangerOrBraceSection(hangerInfo, resultDCRHangerInfos)),
								Task<byte[]>.Factory.StartNew(() => BuildThreadedRodOrCableCalculationSection(hangerInfo,projectSettings, resultDCRHangerInfos, resultDCRSupportInfos)),
								Task<byte[]>.Factory.StartNew(() => BuildMemberCheckCalculationSection(hangerInfo,projectSettings)),
							};
							// WaitAll rethrows any section failure as an AggregateException, which
							// the catch below turns into a failed report.
							Task.WaitAll(sectionTasks);

							// Results are read by array index, so the sections appear in this
							// fixed order whatever order the tasks finish in.
							var hangerInfoByteArray = new List<byte[]>
							{
								sectionTasks[0].Result,
								sectionTasks[1].Result,
								sectionTasks[2].Result,
								sectionTasks[3].Result,
							};
							reportData = MergeTool.MergeWordDocuments(hangerInfoByteArray, reportData);
							progressDialog.IncrementProcess();
						}

						progressDialog.Step = "Build Engineering Report - Seismic Supports";
						progressDialog.CurrentProcess = 0;
						progressDialog.MaximumProcesses = resultDCRSupportInfos.Count;
						foreach (var supportInfo in resultDCRSupportInfos.OrderBy(x => x.PrefabID))
						{

							// Supports use the same builders, except that the clevis section takes
							// the strut section's place. The tributary and rod sections return
							// null when the support's hanger already has its own pages.
							var sectionTasks = new Task<byte[]>[]
							{
								Task<byte[]>.Factory.StartNew(() => BuildTributaryWeightForEachHangerOrBraceSection(supportInfo, resultDCRHangerInfos)),
								Task<byte[]>.Factory.StartNew(() => BuildThreadedRodOrCableCalculationSection(supportInfo, projectSettings, resultDCRHangerInfos, resultDCRSupportInfos)),
								Task<byte[]>.Factory.StartNew(() => BuildClevisCalculationSection(supportInfo,projectSettings)),
								Task<byte[]>.Factory.StartNew(() => BuildMemberCheckCalculationSection(supportInfo,projectSettings)),
							};
							Task.WaitAll(sectionTasks);

							var supportInfoByteArray = new List<byte[]>
							{
								sectionTasks[0].Result,
								sectionTasks[1].Result,
								sectionTasks[2].Result,
								sectionTasks[3].Result,
							};
							reportData = MergeTool.MergeWordDocuments(supportInfoByteArray, reportData);
							progressDialog.IncrementProcess();
						}

						progressDialog.Step = "Build Engineering Report - Anchors";
						progressDialog.CurrentProcess = 0;
						progressDialog.MaximumProcesses = resultDCRAnchorInfos.Count;
						// Anchors are ordered by product name; anchors of one product keep their
						// list order.
						foreach (var anchorInfo in resultDCRAnchorInfos.OrderBy(x => x.ComponentFullName))
						{
							// One anchor design section per reported anchor, built and merged one
							// after another on the calling thread.
							reportData = MergeTool.MergeWordDocuments(BuildAnchorDesignForConcrete(anchorInfo), reportData);
							progressDialog.IncrementProcess();
						}

						progressDialog.IncrementStep();
						progressDialog.Step = "Save Report File";
						progressDialog.CurrentProcess = 0;
						progressDialog.MaximumProcesses = 2;

						// Save and print the report
						File.WriteAllBytes(reportFullPath, reportData);
						progressDialog.IncrementProcess();
						// The report is already saved at this point, so cancelling the dialog only
						// skips printing. Only the dialog's result is used: the shell print verb
						// hands the file to the application registered to print it.
						using (var pd = new PrintDialog())
						{
							if (pd.ShowDialog() == DialogResult.OK)
							{
								var p = new ProcessStartInfo(reportFullPath)
								{
									CreateNoWindow = true,
									WindowStyle = ProcessWindowStyle.Hidden,
									UseShellExecute = true,
									Verb = "print",
									FileName = reportFullPath,
								};
								var process = Process.Start(p);
								// WaitForExit blocks the Revit thread until the printing process
								// quits. Process.Start returns null when the shell reuses an
								// existing process; then there is nothing to wait for.
								process?.WaitForExit();
							}
						}
					}
					catch (Exception ex)
					{
						Log.Instance.Error(ex);
						FabPro1.MessageBoxShow($"Error processing report \n\r{ex.ToString()}", MessageBoxButton.OK, MessageBoxImage.Error);
						// Clearing the path marks the run as failed for the return below. The
						// group is still assimilated, so the analysis changes are kept.
						reportFullPath = null;
					}
					progressDialog.IncrementProcess();
					progressDialog.IncrementStep();
					// Merges the analysis transaction into one undo entry and keeps it, on both
					// the success path and the section-failure path.
					transGroup.Assimilate();
					// An empty string means the report finished. A failed report (its path cleared
					// above) and the outer catch return null, so callers can tell a failure from a
					// success.
					return reportFullPath == null ? null : string.Empty;
				}
			}
			catch (Exception ex)
			{
				// Reached for failures outside the section-building try, such as building the path
				// or assimilating the group; a started transaction group is then disposed without
				// Assimilate and rolls back.
				Log.Instance.Error(ex);
				FabPro1.MessageBoxShow($"Error processing report \n\r{ex.ToString()}", MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				// Runs after the return value is set, so the dialog also closes when ProcessReport
				// returns from inside the transaction group.
				progressDialog.Close();
			}

			return null;
		}

		/// <summary>
		/// Adds the hanger from FindMaxDCRHangerInfo unless it is null or already listed, so a
		/// hanger that governs several categories appears once.
		/// </summary>
		private static void FindMaxDCRHangerInfoAddToList(List<HangerInfo> allHangerInfos, bool isSeismic, HangerInfo.DCRType dcrType, List<HangerInfo> resultHangerInfos)
		{
			var hangerInfo = FindMaxDCRHangerInfo(allHangerInfos, isSeismic, dcrType, resultHangerInfos);
			if (hangerInfo != null)
			{
				if (!resultHangerInfos.Contains(hangerInfo))
				{
					resultHangerInfos.Add(hangerInfo);
				}
			}
		}

		/// <summary>
		/// Returns the hanger with the highest GetMaxDCR of the given type among those with the
		/// given seismic flag. Ties go to the earliest in list order, since OrderByDescending is
		/// stable. If several hangers share the maximum and any of them is already in
		/// resultHangerInfos, null is returned so the tie adds nothing new. Example: DCRs A 0.8, B
		/// 0.8, C 0.5 with A listed gives null; with none listed it gives A. Ties use exact double
		/// equality, and an empty filtered set gives null.
		/// </summary>
		private static HangerInfo FindMaxDCRHangerInfo(List<HangerInfo> allHangerInfos, bool isSeismic, HangerInfo.DCRType dcrType, List<HangerInfo> resultHangerInfos)
		{
			HangerInfo maxDCRHangerInfo = null;
			maxDCRHangerInfo = allHangerInfos.Where(h => h.IsSeismic.Equals(isSeismic)).OrderByDescending(h => h.GetMaxDCR(dcrType)).FirstOrDefault();
			if (maxDCRHangerInfo != null)
			{
				var maxHangerInfos = allHangerInfos.Where(h => h.IsSeismic.Equals(isSeismic) && h.GetMaxDCR(dcrType).Equals(maxDCRHangerInfo.GetMaxDCR(dcrType)));
				if (maxHangerInfos.Count() > 1 && maxHangerInfos.Intersect(resultHangerInfos).Any())
				{
					maxDCRHangerInfo = null; // Should only reference once
				}
			}
			return maxDCRHangerInfo;
		}

		/// <summary>
		/// Same add-once wrapper for seismic supports.
		/// </summary>
		private static void FindMaxDCRSeismicSupportInfoAddToList(List<SeismicSupportInfoBase> allSeismicSupportInfos, SeismicSupportInfoBase.DCRType dcrType, List<SeismicSupportInfoBase> resultSupportInfos)
		{
			var supportInfo = FindMaxDCRSeismicSupportInfo(allSeismicSupportInfos, dcrType, resultSupportInfos);
			if (supportInfo != null)
			{
				if (!resultSupportInfos.Contains(supportInfo))
				{
					resultSupportInfos.Add(supportInfo);
				}
			}
		}

		/// <summary>
		/// Support version of FindMaxDCRHangerInfo with no seismic filter, so every support in the
		/// type group competes. The same tie rule applies against supports already listed,
		/// including the failing ones added first.
		/// </summary>
		private static SeismicSupportInfoBase FindMaxDCRSeismicSupportInfo(List<SeismicSupportInfoBase> allSeismicSupportInfos, SeismicSupportInfoBase.DCRType dcrType, List<SeismicSupportInfoBase> resultSupportInfos)
		{
			SeismicSupportInfoBase maxDCRSupportInfo = null;
			maxDCRSupportInfo = allSeismicSupportInfos.OrderByDescending(s => s.GetMaxDCR(dcrType)).FirstOrDefault();
			if (maxDCRSupportInfo != null)
			{
				var maxSupportInfos = allSeismicSupportInfos.Where(s => s.GetMaxDCR(dcrType).Equals(maxDCRSupportInfo.GetMaxDCR(dcrType)));
				if (maxSupportInfos.Count() > 1 && maxSupportInfos.Intersect(resultSupportInfos).Any())
				{
					maxDCRSupportInfo = null; // Should only reference one
				}
			}
			return maxDCRSupportInfo;
		}

		/// <summary>
		/// Add-once wrapper for the hanger-anchor search.
		/// </summary>
		private static void FindMaxDCRHangerAnchorInfoAddToList(List<ConcreteAnchorInfo> allAnchorInfos, bool isSeismic, List<ConcreteAnchorInfo> resultAnchorInfos)
		{
			var anchorInfo = FindMaxDCRHangerAnchorInfo(allAnchorInfos, isSeismic, resultAnchorInfos);
			if (anchorInfo != null)
			{
				if (!resultAnchorInfos.Contains(anchorInfo))
				{
					resultAnchorInfos.Add(anchorInfo);
				}
			}
		}

		/// <summary>
		/// Considers only anchors whose Parent is a HangerInfo and whose IsSeismic matches, always
		/// ranked by tension DCR whatever category the caller is filling. Anchors under seismic
		/// supports never win here. A tie already present in resultAnchorInfos gives null.
		/// </summary>
		private static ConcreteAnchorInfo FindMaxDCRHangerAnchorInfo(List<ConcreteAnchorInfo> allAnchorInfos, bool isSeismic, List<ConcreteAnchorInfo> resultAnchorInfos)
		{
			ConcreteAnchorInfo maxDCRAnchorInfo = null;
			maxDCRAnchorInfo = allAnchorInfos.Where(a => a.Parent != null && a.Parent is HangerInfo && a.IsSeismic.Equals(isSeismic)).OrderByDescending(x => x.GetMaxDCR(AnchorInfoBase.DCRType.Tension)).FirstOrDefault();
			if (maxDCRAnchorInfo != null)
			{
				var maxAnchorInfos = allAnchorInfos.Where(a =>
				{
					if (a.Parent != null && a.Parent is HangerInfo)
					{
						return a.IsSeismic.Equals(isSeismic) && a.GetMaxDCR(AnchorInfoBase.DCRType.Tension).Equals(maxDCRAnchorInfo.GetMaxDCR(AnchorInfoBase.DCRType.Tension));
					}
					return false;
				});
				if (maxAnchorInfos.Count() > 1 && maxAnchorInfos.Intersect(resultAnchorInfos).Any())
				{
					maxDCRAnchorInfo = null; // Should only reference one
				}
			}
			return maxDCRAnchorInfo;
		}
		/// <summary>
		/// Add-once wrapper, called once each for tension, shear and interaction.
		/// </summary>
		private static void FindMaxDCRSeismicSupportAnchorInfoAddToList(List<ConcreteAnchorInfo> allAnchorInfos, AnchorInfoBase.DCRType dcrType, List<ConcreteAnchorInfo> resultAnchorInfos)
		{
			var anchorInfo = FindMaxDCRSeismicSupportAnchorInfo(allAnchorInfos, dcrType, resultAnchorInfos);
			if (anchorInfo != null)
			{
				if (!resultAnchorInfos.Contains(anchorInfo))
				{
					resultAnchorInfos.Add(anchorInfo);
				}
			}
		}

		/// <summary>
		/// Considers only anchors whose Parent is a SeismicSupportInfoBase, with no seismic filter,
		/// ranked by the requested DCR type. Failing anchors and earlier winners are already in
		/// resultAnchorInfos, so a tie that includes one of them adds nothing.
		/// </summary>
		private static ConcreteAnchorInfo FindMaxDCRSeismicSupportAnchorInfo(List<ConcreteAnchorInfo> allAnchorInfos, AnchorInfoBase.DCRType dcrType, List<ConcreteAnchorInfo> resultAnchorInfos)
		{
			ConcreteAnchorInfo maxDCRAnchorInfo = null;
			maxDCRAnchorInfo = allAnchorInfos.Where(a => a.Parent != null && a.Parent is SeismicSupportInfoBase).OrderByDescending(a => a.GetMaxDCR(dcrType)).FirstOrDefault();
			if (maxDCRAnchorInfo != null)
			{
				var maxAnchorInfos = allAnchorInfos.Where(a =>
				{
					if (a.Parent != null && a.Parent is SeismicSupportInfoBase)
					{
						return a.GetMaxDCR(dcrType).Equals(maxDCRAnchorInfo.GetMaxDCR(dcrType));
					}
					return false;
				});
				if (maxAnchorInfos.Count() > 1 && maxAnchorInfos.Intersect(resultAnchorInfos).Any())
				{
					maxDCRAnchorInfo = null; // Should only reference one
				}
            }
			return maxDCRAnchorInfo;
		}
		#region Report Sections
		/// <summary>
		/// First section of the report, built from the document alone.
		/// </summary>
		private byte[] BuildTitlePage()
		{
            TitlePage titlePage = new TitlePage(_Document);
            return titlePage.BuildSectionData();
		}

		/// <summary>
		/// Fills the geometry section's four summary tables: one spacing row per system in
		/// SystemInfos order, then one row per reported hanger, support and anchor. The quantity
		/// column counts how many passing instances of the same type a governing row stands for; a
		/// failing row always counts 1.
		/// </summary>
		private byte[] BuildSystemGeometrySection(SystemGroupInfo systemGroupInfo, List<HangerInfo> resultDCRHangerInfos, List<SeismicSupportInfoBase> resultSeismicSupportInfos, List<ConcreteAnchorInfo> resultAnchorInfos, string systemImageIsometricPath, string systemImagePlanPath, Dictionary<string, List<HangerInfo>> typePrefabIDHangerInfos, Dictionary<string, List<SeismicSupportInfoBase>> typePrefabIDSeismicSupportInfos, Dictionary<string, List<ConcreteAnchorInfo>> anchorTypeAnchorInfos)
		{
			var systemGeometry = new SystemGeometry()
			{
				ConsiderSeismic = ProjectSettings.Instance(_Document).IsEnableSeismicCalculations,
				SystemImageIsometricPath = systemImageIsometricPath,
				SystemImagePlanPath = systemImagePlanPath,
			};
    
            foreach (var systemInfo in systemGroupInfo.SystemInfos)
			{
				// Brace spacings and offset are 0 when the system has no seismic spacing info.
				systemGeometry.SupportSpacingSummaryTableRows.Add(new SystemGeometry.SupportSpacingSummaryTableRow()
				{
					SystemDescription = systemInfo.System,
					Material = systemInfo.Material,
					Size = systemInfo.Size,
					HangerSpacing = (systemInfo.ConnectableInfo.HangerSpacingRule),
					LongitudinalBraceSpacing = systemInfo.SeismicSpacingInfo != null ? systemInfo.SeismicSpacingInfo.LongitudinalSupportSpacing : 0,
					TransverseBraceSpacing = systemInfo.SeismicSpacingInfo != null ? systemInfo.SeismicSpacingInfo.TransverseSupportSpacingSimple : 0,
					MaxOffset = systemInfo.SeismicSpacingInfo != null ? systemInfo.SeismicSpacingInfo.OffsetLength : 0,
				});
			}
			foreach (var hangerInfo in resultDCRHangerInfos)
			{
				int quantity = 0;
				// The type group is the first dictionary entry whose key occurs as a substring of
				// the PrefabID; if none does, the quantity stays 0. When one key is contained in
				// another, enumeration order decides which group is used.
				var hangerInfoList = typePrefabIDHangerInfos.FirstOrDefault(kvp => hangerInfo.PrefabID.Contains(kvp.Key)).Value;
				if (hangerInfoList != null)
				{
					if (hangerInfo.HasFailingComponent)
					{
						quantity = 1;
					}
					else
					{
						// A passing governing hanger counts every passing hanger of its type that
						// has the same seismic flag. Example: five gravity hangers of one type,
						// one of them failing, give the governing row a quantity of 4, and the
						// failing one gets its own row with 1.
						quantity = hangerInfoList.Where(h => h.IsSeismic.Equals(hangerInfo.IsSeismic) && !h.HasFailingComponent).Count();
					}
				}
				// Single hangers report their attachment DCR in the clamp/strap column and other
				// hangers in the strut column; the column that does not apply is 0.
				systemGeometry.HangerSummaryTableRows.Add(new SystemGeometry.HangerSummaryTableRow()
				{
					PrefabId = hangerInfo.PrefabID,
					Quantity = quantity,
					InstanceID = hangerInfo.ElementId.ToString(),
					Type = hangerInfo.IsSeismic ? "Gravity/Seismic" : "Gravity",
					ClampstrapDCR = hangerInfo.IsSingleHanger ? hangerInfo.GetMaxDCR(HangerInfo.DCRType.Attachment) : 0,
					RodCompressionDCR = hangerInfo.GetMaxDCR(HangerInfo.DCRType.SupportCompression),
					RodTensionDCR = hangerInfo.GetMaxDCR(HangerInfo.DCRType.SupportTension),
					StrutDCR = !hangerInfo.IsSingleHanger ? hangerInfo.GetMaxDCR(HangerInfo.DCRType.Attachment) : 0,
					PassOrFail = hangerInfo.HasFailingComponent ? "Fail" : "Pass",
				});
			}
			foreach (var supportInfo in resultSeismicSupportInfos)
			{
				int quantity = 0;
				var seismicSupportInfoList = typePrefabIDSeismicSupportInfos.FirstOrDefault(kvp => supportInfo.PrefabID.Contains(kvp.Key)).Value;
				if (seismicSupportInfoList != null)
				{
					if (supportInfo.HasFailingComponent)
					{
						quantity = 1;
					}
					else
					{
						// Unlike hangers, the brace count does not split by seismic flag: every
						// passing support of the type counts.
						quantity = seismicSupportInfoList.Where(s => !s.HasFailingComponent).Count();
					}
				}
				systemGeometry.SeismicBraceSummaryTableRows.Add(new SystemGeometry.SeismicBraceSummaryTableRow()
				{
					PrefabId = supportInfo.PrefabID,
					Quantity = quantity,
					InstanceID = supportInfo.ElementId.ToString(),
					Type = supportInfo.HandlesCompression ? "Tension/Compression" :  "Tension",
					BraceCompressionDCR = supportInfo.GetMaxDCR(SeismicSupportInfoBase.DCRType.SupportCompression),
					BraceTensionDCR = supportInfo.GetMaxDCR(SeismicSupportInfoBase.DCRType.SupportTension),
					ClampfastenerDCR = 0,
					PassOrFail = supportInfo.HasFailingComponent ? "Fail" : "Pass",
				}) ;
			}
			foreach (var anchorInfo in resultAnchorInfos)
			{
				int quantity = 0;
				// Anchor groups are matched by ComponentFullName substring, in the same way as the
				// hanger groups.
				var concreteAnchorInfo = anchorTypeAnchorInfos.FirstOrDefault(kvp => anchorInfo.ComponentFullName.Contains(kvp.Key)).Value;
				if (concreteAnchorInfo != null)
				{
					if (anchorInfo.DCR > 1)
					{
						quantity = 1;
					}
					else
					{
						var hangerInfo = anchorInfo.Parent as HangerInfo;
						var supportInfo = anchorInfo.Parent as SeismicSupportInfoBase;
						if (hangerInfo != null)
						{
							// A passing anchor under a hanger counts the passing anchors of its
							// product whose parent PrefabID contains this parent's TypePrefabID
							// and whose seismic flag matches the hanger's. Under a support, the
							// seismic flag is not compared.
							quantity = concreteAnchorInfo.Where(a => a.Parent.PrefabID.Contains(anchorInfo.Parent.TypePrefabID) &&
														a.IsSeismic.Equals(hangerInfo.IsSeismic) && a.DCR <= 1).Count();
						}
						else if (supportInfo != null)
						{
							quantity = concreteAnchorInfo.Where(a => a.Parent.PrefabID.Contains(anchorInfo.Parent.TypePrefabID) && a.DCR <= 1).Count();
						}
					}
				}
				// Anchor rows carry the PrefabID of the assembly that holds the anchor, together
				// with the element id of the anchor itself.
				systemGeometry.AnchorSummaryTableRows.Add(new SystemGeometry.AnchorSummaryTableRow()
				{
					PrefabId = anchorInfo.Parent.PrefabID,
					Quantity = quantity,
					InstanceID = anchorInfo.ElementId.ToString(),
					Type = anchorInfo.IsSeismic ? "Seismic" : "Non-Seismic",
					Description = anchorInfo.ComponentDescription,
					TensionDCR = anchorInfo.TensionDCR,
					ShearDCR = anchorInfo.ShearDCR,
					InteractionDCR = anchorInfo.InteractionDCR,
					PassOrFail = anchorInfo.DCR > 1 ? "Fail" : "Pass",
				});
			}

			return systemGeometry.BuildSectionData();
		}
		/// <summary>
		/// Copies the system's horizontal, vertical, anchor and ASD acceleration values into the
		/// seismic force section; it is called only when seismic calculations are enabled.
		/// </summary>
		private byte[] BuildSeismicForceCalculationSection(SystemInfo systemInfo)
		{
			var projectSettings = ProjectSettings.Instance(_Document);
			var seismicForceCalc = new SeismicForceCalculation()
			{
				AsdHorizontalFpWpAcceleration = systemInfo.SeismicAccelerationInfo.AsdHorizontalAcceleration,
				AsdVerticalFpWpAcceleration = systemInfo.SeismicAccelerationInfo.AsdVerticalAcceleration,
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				HorizontalFpanchorWpAcceleration = systemInfo.SeismicAccelerationInfo.AnchorHorizontalAcceleration,
				HorizontalFpmaxWpAcceleration = systemInfo.SeismicAccelerationInfo.MaximumHorizontalAcceleration,
				HorizontalFpMinWpAcceleration = systemInfo.SeismicAccelerationInfo.MinimumHorizontalAcceleration,
				HorizontalFpWpAcceleration = systemInfo.SeismicAccelerationInfo.HorizontalAcceleration,
				HorizontalFpWpAccelerationMinMaxLimits = systemInfo.SeismicAccelerationInfo.HorizontalAccelerationMinMaxLimit,
				VerticalFpWpAcceleration = systemInfo.SeismicAccelerationInfo.VerticalAcceleration,
			};

            return seismicForceCalc.BuildSectionData();
        }

		/// <summary>
		/// Maps the system name to a ComponentType by exact, case-sensitive match; any other name
		/// gives Unspecified.
		/// </summary>
		private ComponentType GetComponentType(SystemInfo systemInfo)
		{
			var componentType = ComponentType.Unspecified;
			switch (systemInfo.System)
			{
				case "Rectangular Duct":
					componentType = ComponentType.RectangularDuct;
					break;
				case "Round Duct":
					componentType = ComponentType.RoundDuct;
					break;
				case "Oval Duct":
					componentType = ComponentType.OvalDuct;
					break;
				case "Pipe":
					componentType = ComponentType.CircularPipe;
					break;
				case "Conduit":
					componentType = ComponentType.Conduit;
					break;
				case "Cable Tray":
					componentType = ComponentType.CableTray;
					break;
			}
			return componentType;
		}

		/// <summary>
		/// Section with the section properties and seismic factors of one system's component. The
		/// weight per length is converted from kilograms to pounds-mass; every other value is
		/// passed as stored.
		/// </summary>
		private byte[] BuildComponentSummary(SystemInfo systemInfo)
		{
			var projectSettings = ProjectSettings.Instance(_Document);
			var componentSummary = new ComponentSummary()
			{
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				ComponentType = GetComponentType(systemInfo),
				Area = systemInfo.ConnectableInfo.GrossArea,
				DuctInsideHeight = systemInfo.ConnectableInfo.InsideHeight,
				DuctInsideWidth = systemInfo.ConnectableInfo.InsideWidth,
				InsideDiameter = systemInfo.ConnectableInfo.InsideDiameter,
				Material = systemInfo.Material,
				MomentOfInertiaX = systemInfo.ConnectableInfo.MomentOfInertiaX,
				MomentOfInertiaY = systemInfo.ConnectableInfo.MomentOfInertiaY,
				OutsideDiameter = systemInfo.ConnectableInfo.OutsideDiameter,
				PipeInternalPressure = systemInfo.ConnectableInfo.Pressure,
				SectionModulusX = systemInfo.ConnectableInfo.SectionModulusX,
				SectionModulusY = systemInfo.ConnectableInfo.SectionModulusY,
				Size = systemInfo.Size,
				UltimateStrength = systemInfo.ConnectableInfo.UltimateStrength,
				WallThickness = systemInfo.ConnectableInfo.Thickness,
				Weight = systemInfo.ConnectableInfo.WeightPerLength.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				YieldStrength = systemInfo.ConnectableInfo.YieldStrength,
				YoungsModulus = systemInfo.ConnectableInfo.ModulusOfElasticity,
				ResponseModificationFactor = systemInfo.ConnectableInfo.ResponseModificationFactor,
				NormalizedComponentHeight = systemInfo.ConnectableInfo.NormalizedComponentHeight,
				ComponentAmplificationFactor = systemInfo.ConnectableInfo.ComponentAmplificationFactor,
				OverStrengthFactor = systemInfo.ConnectableInfo.OverStrengthFactor,
				ComponentImportanceFactor = systemInfo.ConnectableInfo.ComponentImportanceFactor,
				ShortPeriodSpectralAcceleration = systemInfo.ConnectableInfo.ShortPeriodSpectralAcceleration,
			};
			return componentSummary.BuildSectionData();
		}

		/// <summary>
		/// Support spacing section for one system. It reads SeismicSpacingInfo without a null
		/// check, so it needs that info set; the caller reaches it only with seismic calculations
		/// on and for non-cable-tray systems. Prescriptive limits come from the project's maximum
		/// transverse spacing S: longitudinal 2·S, transverse simple support S, transverse
		/// cantilever S/2. Example: S = 40 gives 80, 40 and 20.
		/// </summary>
		private byte[] BuildSupportSpacingCalculationSection(SystemInfo systemInfo)
		{
			var projectSettings = ProjectSettings.Instance(_Document);
			// The duct and pipe variants of the offset and bending limits receive the same values.
			var supportSpacing = new SupportSpacing(GetComponentType(systemInfo))
			{
				AllowableLongitudinalSafetyFactor = systemInfo.SeismicSpacingInfo.AllowableStressSafetyFactor,
				ConsiderDeflectionLimit = projectSettings.ConsiderDeflectionLimit,
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				HangerSpacing = systemInfo.SeismicSpacingInfo.GravityHangerSpacing,
				LongitudinalBrace = systemInfo.SeismicSpacingInfo.LongitudinalBraceAllowAxial,
				LongitudinalBraceMinimum = systemInfo.SeismicSpacingInfo.LongitudinalSupportSpacing,
				LongitudinalMaximumPrescriptive = projectSettings.SeismicMaximumTransverseSpacing * 2,
				SupportOffsetDuct = systemInfo.SeismicSpacingInfo.OffsetAllowBending,
				SupportOffsetDeflection = systemInfo.SeismicSpacingInfo.OffsetAllowDeflection,
				SupportOffsetMaximumPrescriptive = projectSettings.SeismicMaximumParallelOffset,
				SupportOffsetMinimum = systemInfo.SeismicSpacingInfo.OffsetLength,
				SupportOffsetPipe = systemInfo.SeismicSpacingInfo.OffsetAllowBending,
				TransverseBraceSimpleSupportMinimum = systemInfo.SeismicSpacingInfo.TransverseSupportSpacingSimple,
				TransverseBraceCantileverDeflection = systemInfo.SeismicSpacingInfo.TransverseAllowDeflectionCantilever,
				TransverseBraceCantileverDuct = systemInfo.SeismicSpacingInfo.TransverseAllowBendingCantilever,
				TransverseBraceCantileverPipe = systemInfo.SeismicSpacingInfo.TransverseAllowBendingCantilever,
				TransverseBraceCantileverMininimum = systemInfo.SeismicSpacingInfo.TransverseSupportSpacingCantilever,
				TransverseBraceSimpleSupportDeflection = systemInfo.SeismicSpacingInfo.TransverseAllowDeflectionSimple,
				TransverseBraceSimpleSupportDuct = systemInfo.SeismicSpacingInfo.TransverseAllowBendingSimple,
				TransverseBraceSimpleSupportPipe = systemInfo.SeismicSpacingInfo.TransverseAllowBendingSimple,
				TransverseBraceSpacingCantileverMaxPrescriptive = projectSettings.SeismicMaximumTransverseSpacing / 2,
				TransverseBraceSpacingSimpleSupportMaxPrescriptive = projectSettings.SeismicMaximumTransverseSpacing,
			};

			return supportSpacing.BuildSectionData();
		}

		/// <summary>
		/// Tributary weight section for a hanger or a seismic support. A hanger gets it only if it
		/// carries longitudinal or transverse supports. A support gets its hanger's weights, but
		/// null is returned when that hanger is already in resultDCRHangerInfos, because the
		/// hanger's own pages carry the same section.
		/// </summary>
		private byte[] BuildTributaryWeightForEachHangerOrBraceSection(AssemblyInfoBase assemblyInfoBase, List<HangerInfo> resultDCRHangerInfos)
		{
			var projectSettings = ProjectSettings.Instance(_Document);
			var hangerInfo = assemblyInfoBase as HangerInfo;
			var seismicSupportInfo = assemblyInfoBase as SeismicSupportInfoBase;

			bool isMainHanger = false;

			bool includeHanger = false;

			if (hangerInfo != null)
			{
				if (hangerInfo.LongitudinalSupportInfos.Any() || hangerInfo.TransverseSupportInfos.Any())
				{
					includeHanger = true;
				}
				isMainHanger = true;
			}
			else if (seismicSupportInfo != null)
			{
				hangerInfo = seismicSupportInfo.Hanger;
				includeHanger = true;
			}

			if (!includeHanger)
			{
				return null;
			}
			if (!isMainHanger && resultDCRHangerInfos.Contains(seismicSupportInfo.Hanger))
			{
				return null;
			}

			double tributaryWeightLongitudinal = 0;
			double tributaryWeightTransverseLeft = 0;
			double tributaryWeightTransverseRight = 0;
			// Strut and two-piece clamp hangers split the longitudinal load evenly into left and
			// right halves; other hangers report it whole. Example: 200 kg gives 100 kg per side,
			// about 220.46 lbm each.
			if (hangerInfo.HangerType == HangerComponentType.Strut || hangerInfo.HangerType == HangerComponentType.TwoPieceClamp)
			{
				tributaryWeightTransverseLeft = (hangerInfo.SeismicLongitudinalLoad / 2).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
				tributaryWeightTransverseRight = tributaryWeightTransverseLeft;
			}
			else
			{
				tributaryWeightLongitudinal = hangerInfo.SeismicLongitudinalLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			}
			var tributaryWeight = new TributaryWeight()
			{
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				TributaryWeightLongitudinal = tributaryWeightLongitudinal,
				TributaryWeightLongitudinalLeft = tributaryWeightTransverseLeft,
				TributaryWeightLongitudinalRight = tributaryWeightTransverseRight,
				TributaryWeightTransverse = hangerInfo.SeismicTransverseLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
			};

			return tributaryWeight.BuildSectionData();
		}

		/// <summary>
		/// Clevis section built from the first component whose HangerAssemblyID starts with
		/// "Attachment". Returns null when there is no such component or it is not an
		/// AttachmentInfo; strut attachments are StrutInfo, so strut hangers go to
		/// BuildStrutCalculationSection instead. Loads and capacity are converted from kilograms to
		/// pounds-mass; the DCR is passed through.
		/// </summary>
		private byte[] BuildClevisCalculationSection(AssemblyInfoBase assemblyInfo, ProjectSettings projectSettings)
		{
			var attachmentInfo = assemblyInfo.HangerComponentInfos.FirstOrDefault(c => c.HangerAssemblyID.StartsWith("Attachment"));
			if (attachmentInfo != null)
			{
				var attachment = attachmentInfo as AttachmentInfo;
				if (attachment != null)
				{
					var clevisCalculation = new ClevisCalculation()
					{
						PrefabId = assemblyInfo.PrefabID,
						ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
						Capacity = attachment.Capacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						ProductWeight = attachment.GravityLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						DesignProofRatio = attachment.DCR,
						ManufacturerName = attachment.Component.Sheet.Catalog.Name,
						ProductId = attachment.Component.Name,
						TrapezeLoad = attachment.Demand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
					};
					return clevisCalculation.BuildSectionData();
				}
			}
			return null;
		}

		/// <summary>
		/// Strut section. GetTrapezeLoads takes the strut's point loads, its length and the
		/// project's deflection denominator and returns the gravity and seismic loads and bending
		/// moments shown here; the attachment's own capacities and DCRs fill the rest. Returns null
		/// when the first attachment component is not a StrutInfo.
		/// </summary>
		private byte[] BuildStrutCalculationSection(HangerInfo hangerInfo, ProjectSettings projectSettings)
		{
			var attachmentInfo = hangerInfo.HangerComponentInfos.FirstOrDefault(c => c.HangerAssemblyID.StartsWith("Attachment"));
			if (attachmentInfo != null)
			{
				var attachment = attachmentInfo as StrutInfo;
				if (attachment != null)
				{
					var trapezeLoadInfo = EngineeringCalculations.GetTrapezeLoads(attachment.Component, attachment.PointLoads, attachment.Length, projectSettings.AllowableDeflectionDenominator);
					var mainData = new StrutCalculation()
					{
						ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
						PrefabId = hangerInfo.PrefabID,
						AllowableMomentCapacity = attachment.BendingCapacity,
						DeflectionRatioAllowed = attachment.DeflectionRatioDenominatorCapacity,
						DeflectionRatioDCR = attachment.DeflectionRatioDenominatorDCR,
						IsSeismic = hangerInfo.IsSeismic,
						Length = attachment.Length * 12,
						MaxDeflection = attachment.DeflectionDemand,
						MaxDeflectionRatio = attachment.DeflectionRatioDenominatorDemand,
						MaxMoment = trapezeLoadInfo.GravityBendingMoment,
						MaxSeismicMoment = trapezeLoadInfo.SeismicBendingMoment,
						MomentRatio = attachment.BendingDCR,
						MomentofInertia = attachment.Component.GetPropertyAsDouble(PropertyNameType.MomentOfInertia),
						MomentSeismicRatio = attachment.BendingDCR,
						SeismicMomentAllowed = attachment.BendingCapacity,
						TributaryWeightLeft = trapezeLoadInfo.GravityLoad1.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						TributaryWeightRight = trapezeLoadInfo.GravityLoad2.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						TributaryWeightSeismicLeft = trapezeLoadInfo.SeismicLoad1.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						TributaryWeightSeismicRight = trapezeLoadInfo.SeismicLoad2.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						YoungsModulus = attachment.Component.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity),
					};
					// Point loads are numbered from 1 in list order, and their offsets are scaled
					// by 12 like the strut length: an offset of 1.5 becomes 18.
					int trapezeLoadNumber = 1;
					foreach (var point in attachment.PointLoads)
					{
						mainData.LoadDistributionList.Add(new StrutLoadDistribution()
						{
							TrapezeLoadNumber = trapezeLoadNumber,
							TrapezeLoadLocation = point.Offset * 12,
							TrapezeLoadWeight = point.Load.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						});
						trapezeLoadNumber++;
					}
					return mainData.BuildSectionData();
				}
			}
			return null;
		}

		/// <summary>
		/// Threaded rod or cable section for a hanger with supports, or for a support whose hanger
		/// is not already reported; otherwise it returns null. Strut and two-piece clamp hangers
		/// use the trapeze layout, which splits the longitudinal force into equal left and right
		/// halves. All other hangers use the single perpendicular layout with the whole force.
		/// </summary>
		private byte[] BuildThreadedRodOrCableCalculationSection(AssemblyInfoBase assemblyInfo, ProjectSettings projectSettings, List<HangerInfo> resultDCRHangerInfos, List<SeismicSupportInfoBase> resultDCRSupportInfos)
		{
			BraceLayoutType braceLayoutType = BraceLayoutType.SinglePerpendicular;
			var hangerInfo = assemblyInfo as HangerInfo;
			SeismicSupportInfoBase supportInfo = assemblyInfo as SeismicSupportInfoBase;

			bool isMainHanger = false;

			if (hangerInfo != null)
			{
				// For a hanger, each loop overwrites supportInfo, so the last support found wins,
				// checked in longitudinal, transverse, splayed order. Example: one longitudinal
				// and one transverse support gives the transverse one.
				foreach (var support in hangerInfo.LongitudinalSupportInfos)
				{
					supportInfo = support;
				}
				foreach (var support in hangerInfo.TransverseSupportInfos)
				{
					supportInfo = support;
				}
				foreach (var support in hangerInfo.SplayedSupportInfos)
				{
					supportInfo = support;
				}
				isMainHanger = true;
			}
			else if (supportInfo != null)
			{
				hangerInfo = supportInfo.Hanger;
			}

			if (hangerInfo != null)
			{
				if (hangerInfo.HangerType == HangerComponentType.Strut || hangerInfo.HangerType == HangerComponentType.TwoPieceClamp)
				{
					braceLayoutType = BraceLayoutType.TrapezePerpendicular;
				}
			}

			if (supportInfo == null)
			{
				return null;
			}
			if (!isMainHanger && resultDCRHangerInfos.Contains(supportInfo.Hanger))
			{
				return null;
			}

			string prefabId = assemblyInfo.PrefabID;
			// A hanger's PrefabId is extended with the PrefabIDs of its longitudinal and
			// transverse supports that also have pages. Example: hanger "H1" with reported support
			// "S1" becomes "H1, S1".
			if (isMainHanger)
			{
				var infos = hangerInfo.LongitudinalSupportInfos.ToList();
				infos.AddRange(hangerInfo.TransverseSupportInfos);
				foreach (var info in infos.Intersect(resultDCRSupportInfos))
				{
					prefabId += string.Format(", {0}", info.PrefabID);
				}
			}
			ThreadedRodOrCable mainData = null;
			switch (braceLayoutType)
			{
				case BraceLayoutType.SinglePerpendicular:
				case BraceLayoutType.SingleSplayed:
					mainData = new ThreadedRodOrCable(supportInfo, braceLayoutType)
					{
						ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
						PrefabId = prefabId,
						ForceLongitudinal = (hangerInfo.SeismicLongitudinalForce).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						ForceTransverse = (hangerInfo.SeismicTransverseForce).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
					};
					break;
				case BraceLayoutType.TrapezePerpendicular:
				case BraceLayoutType.TrapezeSplayed:
					mainData = new ThreadedRodOrCable(supportInfo, braceLayoutType)
					{
						ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
						PrefabId = prefabId,
						ForceLongitudinalLeft = (hangerInfo.SeismicLongitudinalForce / 2).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						ForceLongitudinalRight = (hangerInfo.SeismicLongitudinalForce / 2).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						ForceTransverse = (hangerInfo.SeismicTransverseForce).AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
					};
					break;
			}

			// braceLayoutType starts as single perpendicular and can only change to trapeze
			// perpendicular, so one of the branches above always sets mainData.
			return mainData.BuildSectionData();
		}

		/// <summary>
		/// Member check section: rod checks for a hanger's support components and member checks for
		/// a seismic support's. The components are those whose HangerAssemblyID starts with
		/// "Support", leaving out strap components whose DCR is 0.
		/// </summary>
		private byte[] BuildMemberCheckCalculationSection(AssemblyInfoBase assemblyInfo, ProjectSettings projectSettings)
		{
			var mainData = new MemberCheck(assemblyInfo)
			{
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				PrefabId = assemblyInfo.PrefabID,
			};
			var assemblyComponents = assemblyInfo.HangerComponentInfos.Where(c => c.HangerAssemblyID.StartsWith("Support") && ((c as SupportInfo)?.Component.ComponentType == HangerComponentType.Strap ? (c as SupportInfo)?.DCR != 0 : true)).ToList();
			for (var i = 0; i < assemblyComponents.Count(); i++)
			{
				// Side labels, trailing space included, are matched below and printed as they are.
				// With two or more components, index 0 is "Left " and index 1 is "Right "; a lone
				// component and any index from 2 on get an empty label. Example: three components
				// give Left, Right and empty.
				string hangerSide = ""; 
				if ( i.Equals(0) && assemblyComponents.Count > 1 )
				{
							hangerSide = "Left ";
				}else if ( i.Equals(1))
				{
							hangerSide = "Right ";
				}
				if (assemblyComponents[i] != null && assemblyInfo is HangerInfo)
				{
					var assembly = assemblyComponents[i] as SupportInfo;
					bool include = false;
					// A rod buckling check is added for an unlabelled rod on a seismic hanger. A
					// left or right rod gets one when any longitudinal or transverse support
					// records a hanger rod compression for that side; a single perpendicular
					// support's compression counts for both sides.
					if (string.IsNullOrEmpty(hangerSide) && (assemblyInfo as HangerInfo).IsSeismic)
					{
						include = true;
					}
					else
					{
						if (hangerSide.Equals("Left "))
						{
							if ((assemblyInfo as HangerInfo).LongitudinalSupportInfos.Any(s => (s as TrapezePerpendicularSeismicSupportInfo)?.HangerRodCompressionLeft.HasValue == true || (s as SinglePerpendicularSeismicSupportInfo)?.HangerRodCompression.HasValue == true) || (assemblyInfo as HangerInfo).TransverseSupportInfos.Any(s => (s as TrapezePerpendicularSeismicSupportInfo)?.HangerRodCompressionLeft.HasValue == true || (s as SinglePerpendicularSeismicSupportInfo)?.HangerRodCompression.HasValue == true))
							{
								include = true;
							}
						}
						if (hangerSide.Equals("Right "))
						{
							if ((assemblyInfo as HangerInfo).LongitudinalSupportInfos.Any(s => (s as TrapezePerpendicularSeismicSupportInfo)?.HangerRodCompressionRight.HasValue == true || (s as SinglePerpendicularSeismicSupportInfo)?.HangerRodCompression.HasValue == true) || (assemblyInfo as HangerInfo).TransverseSupportInfos.Any(s => (s as TrapezePerpendicularSeismicSupportInfo)?.HangerRodCompressionRight.HasValue == true || (s as SinglePerpendicularSeismicSupportInfo)?.HangerRodCompression.HasValue == true))
							{
								include = true;
							}
						}
					}

					if (include)
					{
                        // Demand and capacity are converted to pounds-mass and lengths are scaled
                        // by 12. Every rod of a hanger gets the tension check below, whether or
                        // not it gets this buckling check.
                        mainData.AddRodBucklingCheck(new RodBucklingCheck()
                        {
                            MemberCompression = assembly.CompressionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
                            MemberLength = assembly.Length * 12,
                            EffectiveLengthFactor = assembly.EffectiveLengthFactor,
                            NumberStiffeners = assembly.StiffenerQuantity,
                            MemberGrossArea = assembly.GrossArea,
                            MemberNetArea = assembly.NetArea,
                            LeastMomentofInertia = assembly.LeastMomentOfInertia,
                            YieldStrength = assembly.YieldStrength,
                            YoungsModulus = assembly.ModulusOfElasticity,
                            DistanceToFirstStiffener = assembly.DistanceToFirstStiffener * 12,
                            RadiusOfGyration = assembly.RadiusOfGyration,
                            MemberUnbracedLength = assembly.UnbracedLength,
                            ElasticBucklingStress = assembly.ElasticBucklingStress,
                            CriticalStressHighRatio = assembly.CriticalStress,
                            CriticalStressLowRatio = assembly.CriticalStress,
                            NominalCompressiveStrength = assembly.NominalCompressiveStrength,
                            AllowableSafetyFactor = assembly.AllowableStressSafetyFactor,
                            DesignCompressiveStrength = assembly.CompressionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
                            DesignProofCompressionRatio = assembly.CompressionDCR,
                            HangerSide = hangerSide,
                        });
					}

                    mainData.AddRodTensionCheck(new RodTensionCheck()
                    {
                        MemberTension = assembly.TensionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
                        GrossArea = assembly.GrossArea,
                        NetArea = assembly.NetArea,
                        ShearLagFactor = assembly.ShearLagFactor,
                        EffectiveNetArea = assembly.EffectiveNetArea,
                        Yieldstrength = assembly.YieldStrength,
                        UltimateYieldstrength = assembly.UltimateStrength,
                        AllowableSafetyFactor1 = assembly.AllowableSafetyFactor1,
                        AllowableSafetyFactor2 = assembly.AllowableSafetyFactor2,
                        DesignTensileStrength = assembly.TensionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
                        DesignProofTensionRatio = assembly.TensionDCR,
                        HangerSide = hangerSide,
                    });
				}
				else if (assemblyComponents[i] != null && assemblyInfo is SeismicSupportInfoBase)
				{
					// A seismic support member always gets both buckling and tension checks, with
					// no side label.
					var assembly = assemblyComponents[i] as SupportInfo;
					mainData.AddMemberBucklingCheck(new MemberBucklingCheck()
					{
						MemberCompression = assembly.CompressionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						MemberLength = assembly.Length * 12,
						EffectiveLengthFactor = assembly.EffectiveLengthFactor,
						GrossArea = assembly.GrossArea,
						NetArea = assembly.NetArea,
						LeastMomentOfInertia = assembly.LeastMomentOfInertia,
						YieldStrength = assembly.YieldStrength,
						YoungsModulus = assembly.ModulusOfElasticity,
						RadiusOfGyration = assembly.RadiusOfGyration,
						DistancetoFirstStiffener = assembly.DistanceToFirstStiffener * 12,
						ElasticBucklingStress = assembly.ElasticBucklingStress,
						CriticalStressHighRatio = assembly.CriticalStress,
						CriticalStressLowRatio = assembly.CriticalStress,
						NominalCompressiveStrength = assembly.NominalCompressiveStrength,
						AllowableSafetyFactor = assembly.AllowableStressSafetyFactor,
						DesignCompressiveStrength = assembly.CompressionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						DesignProofCompressionRatio = assembly.CompressionDCR
					});
					mainData.AddMemberTensionCheck(new MemberTensionCheck()
					{
						MemberTension = assembly.TensionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						GrossArea = assembly.GrossArea,
						NetArea = assembly.NetArea,
						ShearLagFactor = assembly.ShearLagFactor,
						EffectiveNetArea = assembly.EffectiveNetArea,
						Yieldstrength = assembly.YieldStrength,
						UltimateYieldstrength = assembly.UltimateStrength,
						AllowableSafetyFactor1 = assembly.AllowableSafetyFactor1,
						AllowableSafetyFactor2 = assembly.AllowableSafetyFactor2,
						DesignTensileStrength = assembly.TensionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
						DesignProofTensionRatio = assembly.TensionDCR
					});
				}
			}
			return mainData.BuildSectionData();
		}

		/// <summary>
		/// Shot pin anchor section. Size and embedment are divided by 12, formatted as imperial
		/// lengths, and a fixed number of leading characters is dropped from each formatted string.
		/// A deck profile of "Wood Formed" prints as plain concrete; any other value prints as
		/// concrete over steel deck.
		/// </summary>
		private byte[] BuildShotPinAnchorDesignForConcrete(ConcreteAnchorInfo anchorInfo)
		{
			var projectSettings = ProjectSettings.Instance(_Document);
			var anchorDesignForConcrete = new ShotPinAnchorDesignForConcrete()
			{
				PrefabId = anchorInfo.Parent.PrefabID,
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				AnchorFamily = anchorInfo.Family,
				AnchorSKU = anchorInfo.SKU,
				NominalSize = new Units(UnitSystem.Imperial).Format(RevitUnitType.Length, anchorInfo.Component.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0, true).Remove(0, 7),
				NominalEmbedment = new Units(UnitSystem.Imperial).Format(RevitUnitType.Length, anchorInfo.NominalEmbedment / 12.0, true).Remove(0, 5),
				EsrNumber = anchorInfo.ESRNumber,
				EsrRevisionDate = anchorInfo.ESRRevisionDate,
				EsrIssuedDate = anchorInfo.ESRIssueDate,
				ConcreteType = anchorInfo.ConcreteType,
				ConcreteState = anchorInfo.ConcreteState,
				ConcreteStrength = anchorInfo.ConcreteStrength,
				MinimumEdgeDistance = anchorInfo.MinimumEdgeDistance,
				MinimumAnchorSpacing = anchorInfo.MinimumAnchorSpacing,
				MinimumConcreteMemberThickness = anchorInfo.MinimumConcreteMemberThickness,
				TensionCapacity = anchorInfo.TensionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				TensionLoad = anchorInfo.TensionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				TensionUtilization = anchorInfo.TensionDCR,
				ShearCapacity = anchorInfo.ShearCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ShearLoad = anchorInfo.ShearDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ShearUtilization = anchorInfo.ShearDCR,
				InteractionUtilization = anchorInfo.InteractionDCR,
				Description = anchorInfo.ComponentDescription,
				DeckProfile = anchorInfo.DeckProfile.Equals("Wood Formed") ? "Concrete" : "Soffit of Concrete over Steel Deck",
			};

			return anchorDesignForConcrete.BuildSectionData();
		}

		/// <summary>
		/// Anchor design section. Anchors of the "BRATERIO Pin" family go to the shot pin layout;
		/// all others get the full breakdown by steel, concrete and pryout failure mode.
		/// </summary>
		private byte[] BuildAnchorDesignForConcrete(ConcreteAnchorInfo anchorInfo)
		{
			if (anchorInfo.Component.Family.Equals("BRATERIO Pin"))
			{
				return BuildShotPinAnchorDesignForConcrete(anchorInfo);
			}
			var projectSettings = ProjectSettings.Instance(_Document);

			// Each mode's utilization is its load, converted from kilograms to pounds-mass,
			// divided by its capacity as stored. A capacity of 0 or less leaves the ratio at
			// double.MaxValue rather than dividing by zero. Example: 50 kg is about 110.23 lbm,
			// and with a capacity of 500 the ratio is about 0.22.
			double concreteShearDCR = double.MaxValue;
			var concreteShearLoad = anchorInfo.ConcreteShearLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.ConcreteShearCapacity > 0)
			{
				concreteShearDCR = concreteShearLoad / anchorInfo.ConcreteShearCapacity;
			}

			double concreteTensionDCR = double.MaxValue;
			var concreteTensionLoad = anchorInfo.ConcreteTensionLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.ConcreteTensionCapacity > 0)
			{
				concreteTensionDCR = concreteTensionLoad / anchorInfo.ConcreteTensionCapacity;
			}

			double pryoutShearDCR = double.MaxValue;
			var pryoutShearLoad = anchorInfo.PryoutShearLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.PryoutShearCapacity > 0)
			{
				pryoutShearDCR = pryoutShearLoad / anchorInfo.PryoutShearCapacity;
			}

			double pryoutTensionDCR = double.MaxValue;
			var pryoutTensionLoad = anchorInfo.PryoutTensionLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.PryoutTensionCapacity > 0)
			{
				pryoutTensionDCR = pryoutTensionLoad / anchorInfo.PryoutTensionCapacity;
			}

			double steelShearDCR = double.MaxValue;
			var steelShearLoad = anchorInfo.SteelShearLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.SteelShearCapacity > 0)
			{
				steelShearDCR = steelShearLoad / anchorInfo.SteelShearCapacity;
			}

			double steelTensionDCR = double.MaxValue;
			var steelTensionLoad = anchorInfo.SteelTensionLoad.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);
			if (anchorInfo.SteelTensionCapacity > 0)
			{
				steelTensionDCR = steelTensionLoad / anchorInfo.SteelTensionCapacity;
			}

			// The constructor receives whether the shear demand is above 0. The interaction
			// utilization is the sum of the tension and shear DCRs divided by 1.20, so 0.6 and 0.3
			// give 0.75.
			var anchorDesignForConcrete = new AnchorDesignForConcrete(anchorInfo.ShearDemand > 0)
			{
				PrefabId = anchorInfo.Parent.PrefabID,
				ConsiderSeismic = projectSettings.IsEnableSeismicCalculations,
				AnchorFamily = anchorInfo.Family,
				AnchorSKU = anchorInfo.SKU,
				NominalSize = new Units(UnitSystem.Imperial).Format(RevitUnitType.Length, anchorInfo.Component.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0, true).Remove(0, 7),
				NominalEmbedment = new Units(UnitSystem.Imperial).Format(RevitUnitType.Length, anchorInfo.NominalEmbedment / 12.0, true).Remove(0, 5),
				EffectiveEmbedment = anchorInfo.EffectiveEmbedment,
				EsrNumber = anchorInfo.ESRNumber,
				EsrRevisionDate = anchorInfo.ESRRevisionDate,
				EsrIssuedDate = anchorInfo.ESRIssueDate,
				ConcreteType = anchorInfo.ConcreteType,
				ConcreteState = anchorInfo.ConcreteState,
				ConcreteStrength = anchorInfo.ConcreteStrength,
				MinimumEdgeDistance = anchorInfo.MinimumEdgeDistance,
				MinimumAnchorSpacing = anchorInfo.MinimumAnchorSpacing,
				MinimumConcreteMemberThickness = anchorInfo.MinimumConcreteMemberThickness,
				CriticalEdgeDistance = anchorInfo.CriticalEdgeThickness,
				AnchorDuctility = anchorInfo.Ductility,
				SupplementalReinforcement = anchorInfo.SupplementalReinforcement,
				EdgeReinforcement = anchorInfo.EdgeReinforcement,
				ReinforcementSpacingTension = anchorInfo.ReinforcementSpacingTension,
				ReinforcementSpacingShear = anchorInfo.ReinforcementSpacingShear,
				SteelTensionCapacity = anchorInfo.SteelTensionCapacity,
				SteelTensionLoad = steelTensionLoad,
				SteelTensionUtilization = steelTensionDCR,
				ConcreteTensionCapacity = anchorInfo.ConcreteTensionCapacity,
				ConcreteTensionLoad = concreteTensionLoad,
				ConcreteTensionUtilization = concreteTensionDCR,
				PryoutTensionCapacity = anchorInfo.PryoutTensionCapacity,
				PryoutTensionLoad = pryoutTensionLoad,
				PryoutTensionUtilization = pryoutTensionDCR,
				ControllingTensionCapacity = anchorInfo.TensionCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ControllingTensionLoad = anchorInfo.TensionDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ControllingTensionUtilization = anchorInfo.TensionDCR,
				HasSeismicLoads = anchorInfo.IsSeismic ? "Yes" : "No",
				SteelShearCapacity = anchorInfo.SteelShearCapacity,
				SteelShearLoad = steelShearLoad,
				SteelShearUtilization = steelShearDCR,
				ConcreteShearCapacity = anchorInfo.ConcreteShearCapacity,
				ConcreteShearLoad = concreteShearLoad,
				ConcreteShearUtilization = concreteShearDCR,
				PryoutShearCapacity = anchorInfo.PryoutShearCapacity,
				PryoutShearLoad = pryoutShearLoad,
				PryoutShearUtilization = pryoutShearDCR,
				ControllingShearCapacity = anchorInfo.ShearCapacity.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ControllingShearLoad = anchorInfo.ShearDemand.AsWeight(BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass),
				ControllingShearUtilization = anchorInfo.ShearDCR,
				InteractionUtilization = (anchorInfo.TensionDCR + anchorInfo.ShearDCR) / 1.20,
			};

			return anchorDesignForConcrete.BuildSectionData();
		}
        #endregion
    }
}
