/*
 * Places hanger families along runs of MEP elements inside one Revit transaction, then sizes and
 * names them. Both entry points wrap the given elements, split them into runs, and choose
 * insertion points: either one given point on the run holding a chosen pipe, or a spacing sequence
 * for each run. They then pass the run and point pairs to ExecuteHangerPlacement, which places,
 * sizes and names the hangers and rolls all of it back if any step throws. The rule's
 * StartingNumber is written back after naming, so later calls with the same rule continue the
 * numbering.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using HangerWorksPro.HangerServices;
using HangerWorksPro.HangerSize;
using HangerWorksPro.HangerSizing;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using HangerWorksPro.Spacing;
using HangerWorksPro_Revit.AnchorPlacement;
using HangerWorksPro_Revit.HangerPlacement;
using HangerWorksPro_Revit.HangerRodSizing;
using HangerWorksPro_Revit.HangerSizing;
using HangerWorksPro_Revit.Spacing;
using BradeLia;
using BradeLia.Data;
using KeyDefs = BradeLia.Data.KeyDefs;
using BradeLia.Elements;
using BradeLia.Logging;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using CydeVio.UserControls.Settings;

namespace HangerWorksPro_Revit
{
	/// <summary>
	/// Reads the document and UI state through Command, and wraps every selected element with the
	/// shared MEPElementPool.
	/// </summary>
	internal class HangerPlacementOperator
	{
		private IBradeliaCommand_Revit Command;
		internal UIDocument ActiveUIDoc => Command.ActiveUIDoc;
		internal View ActiveView => Command.ActiveView;
		internal Document Doc => Command.Doc;
		internal string SettingsFolderPath => Command.SettingsFolderPath;
		internal bool HasUI => Command.HasUI;
		/// <summary>
		/// The same pool is handed to every Element_MEP_Revit this class creates.
		/// </summary>
		private MEPElementPool MEPElementPool { get; }

		internal HangerPlacementOperator(IBradeliaCommand_Revit command, MEPElementPool mepElementPool)
		{
			Command = command;
			MEPElementPool = mepElementPool;
		}
		
		/// <summary>
		/// A null hanger returns Failed. An empty selection, no runs, or a SelectedPipeId found in
		/// no run each return Succeded with nothing placed.
		/// </summary>
		internal HangerPlacementResult ExecuteSinglePlacement(List<Element> elements, object hanger, HangerRule_Settings rule, ElementId SelectedPipeId, XYZ singleHangerPoint)
		{
			if (hanger == null) {
				return HangerPlacementResult.Failed($"The selected Hanger ({rule.HangerSelection?.Hanger?.Name}) could not be found.");
			}
			List<Element_MEP_Revit> mepElements = elements.Select(x => new Element_MEP_Revit(x, MEPElementPool)).ToList();			
			List<HangerSpaceable_Revit> hangerSpaceables = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();
			// Wrapping is one-to-one, so this count always equals elements.Count.
			if (mepElements.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			List<IHangerRun> runs = getHangerRuns(hangerSpaceables, rule);
			if (runs.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			List<(IHangerRun, List<XYZ>)> runsAndInsertionPoints = new List<(IHangerRun, List<XYZ>)>();
			List<XYZ> newInsertionsForRun = new List<XYZ>();
			newInsertionsForRun.Add(singleHangerPoint);
			IHangerRun selectedRun = null;
			// The selectedRun == null guard keeps the first run whose elements include the chosen
			// pipe; the inner break only leaves that run's element loop.
			foreach (IHangerRun run in runs) {
				if (selectedRun == null) {
					foreach (IHangerSpaceable straight in run.RunElements) {
						if (straight.Element_MEP is Element_MEP_Revit revitMEP && revitMEP.Element.Id == SelectedPipeId) {
							selectedRun = run;
							break;
						}
					}
				}
			}
			// Nothing here checks that singleHangerPoint lies on the run; it is paired with the
			// run as given.
			if (selectedRun != null && newInsertionsForRun != null) {
				runsAndInsertionPoints.Add((selectedRun, newInsertionsForRun));
			}	
			if (runsAndInsertionPoints.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			return ExecuteHangerPlacement(hanger, runsAndInsertionPoints, rule);
		}

		/// <summary>
		/// Builds insertion points for every run from the rule's offsets and spacing, rather than
		/// from one given point.
		/// </summary>
		internal HangerPlacementResult ExecutePlacement(List<Element> elements, object hanger, HangerRule_Settings rule)
		{
			if (hanger == null) {
				return HangerPlacementResult.Failed($"The selected Hanger ({rule.HangerSelection?.Hanger?.Name}) could not be found.");
			}
			List<Element_MEP_Revit> mepElements = elements.Select(x => new Element_MEP_Revit(x, MEPElementPool)).ToList();			
			List<HangerSpaceable_Revit> hangerSpaceables = mepElements.Select(x => new HangerSpaceable_Revit(x)).ToList();
			if (mepElements.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			List<IHangerRun> runs = getHangerRuns(hangerSpaceables, rule);
			if (runs.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			List<(IHangerRun, List<XYZ>)> runsAndInsertionPoints = new List<(IHangerRun, List<XYZ>)>();				
			// For Even distribution getInsertionPoints returns null, which becomes an empty list,
			// so the call succeeds with nothing placed. Runs with no points are dropped.
			runsAndInsertionPoints = (getInsertionPoints(rule, runs) ?? new List<(IHangerRun, List<XYZ>)>()).
				Where(x => (x.Item2?.Count ?? 0) > 0).ToList();

			if (runsAndInsertionPoints.Count == 0) {
				return HangerPlacementResult.Succeded();
			}
			return ExecuteHangerPlacement(hanger, runsAndInsertionPoints, rule);
		}

		/// <summary>
		/// Order is place, then size, then name, and the commit comes only after all three. Any
		/// exception is logged, the transaction is rolled back and the message is returned as
		/// Failed.
		/// </summary>
		internal HangerPlacementResult ExecuteHangerPlacement( object hanger, List<(IHangerRun Run, List<XYZ> InsertionPoints)> runsAndInsertionPoints, HangerRule_Settings rule)
		{
			using (Transaction transaction = new Transaction(Doc, "Place Hangers"))
			{
				transaction.Start();
				try
				{
					List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers = placeHangers(hanger, runsAndInsertionPoints);
					List<HangerSizingResult<HangerSizable_Revit>> hangers = sizeHangers(runsAndTheirHangers, rule);
					setHangerNames(rule, hangers);
					transaction.Commit();
					return HangerPlacementResult.Succeded(hangers);
				}
				catch (Exception ex)
				{
					Log.Instance.Error(ex);
					transaction.RollBack();
					return HangerPlacementResult.Failed(ex.Message);
				}
			}
		}

		private List<IHangerRun> getHangerRuns(List<HangerSpaceable_Revit> hangerSpaceables, HangerRule_Settings rule)
		{
			// The splitter gets rule.RackHanger only when the hanger type can support multiple
			// runs and PlaceAcrossMultipleRuns is set. Otherwise it gets null.
			return new HangerRunSplitter(rule.HangerSelection?.Hanger?.HangerType?.CanSupportMultiRun == true ? rule.RackHanger.PlaceAcrossMultipleRuns ? rule.RackHanger : null : null).
				GetRuns(hangerSpaceables);
		}

		/// <summary>
		/// Returns null after a dialog for Even distribution. An OffsetSelectionType that matches
		/// no case leaves the list empty.
		/// </summary>
		private List<(IHangerRun, List<XYZ>)> getInsertionPoints(HangerRule_Settings rule, List<IHangerRun> runs)
		{
			if (rule.DistributionType == SequenceType.Even) {
				TaskDialog.Show("Quick Hangers.", $"Support for even spacing coming soon!");
				return null;
			}
			List<(IHangerRun, List<XYZ>)> insertionPoints = new List<(IHangerRun, List<XYZ>)>();
			OffsetAndSpacingRule<Length> sequenceRule;
			switch (rule.Offsets.OffsetSelectionType) {
				case OffsetSelectionType.None:
					// With no offsets, both run ends get zero offset, and spacing falls back to
					// zero when the rule has none.
					Length noOffsets = new Length("0'");
					Length spacing = rule.HasSpacing ? rule.Spacing : new Length("0'");
					sequenceRule = new OffsetAndSpacingRule<Length>(noOffsets, noOffsets, spacing, rule.DistributionType);
					insertionPoints.AddRange(runs.Select(x => getInsertionPointsForStartEndOfRun(sequenceRule, x)));
					break;
				case OffsetSelectionType.StartEndOfRun:
					// Each end offset is used only when its Has flag is set; otherwise it is zero.
					Length startOffset = rule.Offsets.StartEndOfRun_Settings.HasStartOffset ? rule.Offsets.StartEndOfRun_Settings.StartOffset : new Length("0'");
					Length endOffset = rule.Offsets.StartEndOfRun_Settings.HasEndOffset ? rule.Offsets.StartEndOfRun_Settings.EndOffset : new Length("0'");
					spacing = rule.HasSpacing ? rule.Spacing : new Length("0'");
					sequenceRule = new OffsetAndSpacingRule<Length>(startOffset, endOffset, spacing, rule.DistributionType);
					insertionPoints.AddRange(runs.Select(x => getInsertionPointsForStartEndOfRun(sequenceRule, x)));
					break;
				case OffsetSelectionType.Joints:
				case OffsetSelectionType.Custom:
					// Joints and Custom share one path: start and end offsets are zero,
					// rule.Spacing is used without checking HasSpacing, and the sequencer applies
					// the rule's own offsets.
					Length noStartEndOffsets = new Length("0'");
					sequenceRule = new OffsetAndSpacingRule<Length>(noStartEndOffsets, noStartEndOffsets, rule.Spacing, rule.DistributionType);
					insertionPoints.AddRange(runs.Select(x => getInsertionPointsWithCustomOffsets(rule, sequenceRule, x)));
					break;
			}

			return insertionPoints;
		}
		
		private (IHangerRun, List<XYZ>) getInsertionPointsForStartEndOfRun(OffsetAndSpacingRule<Length> sequenceRule, IHangerRun run)
		{
			// The sequence starts at StartCoord and steps toward EndCoord, over the straight-line
			// distance between them. Each resulting Vector3 is converted to XYZ.
			Vector3 direction = run.StartCoord.DirectionTo(run.EndCoord);
			Length runLength = new Length(run.StartCoord.DistanceTo(run.EndCoord), LengthUnits.FractionalFootInches);
			List<Vector3> insertionDistribution = sequenceRule.GetSequence(runLength, run.StartCoord, direction).Distribution;
			return (run, insertionDistribution.Select(x => x.AsXYZ()).ToList());
		}

		private (IHangerRun, List<XYZ>) getInsertionPointsWithCustomOffsets(HangerRule_Settings rule, OffsetAndSpacingRule<Length> sequenceRule, IHangerRun run)
		{
			// A new sequencer is built for each run. The run returned is the one in its result,
			// not the input run.
			CustomOffsetAndSpacingSequencer customSeqeuncer = new CustomOffsetAndSpacingSequencer(rule);
			var insertionPointsApplyingOffsetSelectionRule = customSeqeuncer.GetInsertionPointsWithCustomOffsets(sequenceRule, run);
			return (insertionPointsApplyingOffsetSelectionRule.Item1, insertionPointsApplyingOffsetSelectionRule.Item2.Select(x => x.AsXYZ()).ToList());
		}
		
		/// <summary>
		/// The placer type is chosen by the factory from the hanger object. If none matches, an
		/// empty list comes back and nothing is placed.
		/// </summary>
		private List<(IHangerRun, List<IPlacedHanger>)> placeHangers(object hanger, List<(IHangerRun, List<XYZ>)> insertionPoints)
		{
			List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers = new List<(IHangerRun, List<IPlacedHanger>)>();
			HangerPlacerFactory factory = new HangerPlacerFactory(Doc);
			HangerPlacer_Base hangerPlacer = factory.GetHangerPlacementFactory(hanger);
			if (hangerPlacer == null) {
				return new List<(IHangerRun, List<IPlacedHanger>)>();
			}
			foreach (var hangerRunCoordsTuple in insertionPoints) {
				List<IPlacedHanger> hangers = hangerPlacer.PlaceHangers(hangerRunCoordsTuple);				
				runsAndTheirHangers.Add((hangerRunCoordsTuple.Item1, hangers));
			}
			return runsAndTheirHangers;
		}

		private List<HangerSizingResult<HangerSizable_Revit>> sizeHangers(List<(IHangerRun, List<IPlacedHanger>)> runsAndTheirHangers, HangerRule_Settings rule) 
		{
			// A null or empty input returns null.
			if (!(runsAndTheirHangers?.Count > 0)) {
				return null;
			}

			// The settings pool is keyed by the document of the first placed hanger in any run.
			// If no run placed a hanger, sizing is skipped for every run and null is returned.
			var Document = runsAndTheirHangers.SelectMany(x => x.Item2 ?? new List<IPlacedHanger>()).FirstOrDefault()?.Hanger.Document;
			if (Document == null) {
				return null;
			}

			// Global settings come from the pool entry for that document.
			HWPSettings settings = HWPSettingsPool.Instances[Document].HWPSettings;

			var hangerSizeResultsToSetRackRodStructuresFor = new List<HangerSizingResult<HangerSizable_Revit>>();
			// Valid structure ids are fetched once and reused for every hanger.
			var validStructureIds = RodSizable_Base.GetValidStructureIds(Doc);

			HangerSizableFactory factory = new HangerSizableFactory(new AnchorSymbolDataPool(Doc));
			foreach (var pipeHangers in runsAndTheirHangers) {
				IHangerRun run = pipeHangers.Item1;
				// Sizing data for the run's straights is built once per run and shared by all
				// hangers on it.
				var elementSizes = run.Straights.Select(x => new ElementSizable_Revit(x as Element_MEP_Revit) as IElementSizable).ToList();
				foreach (var placedHanger in pipeHangers.Item2 ?? new List<IPlacedHanger>()) {					
					HangerSizable_Revit hbs = factory.GetHangerSizable(placedHanger);					
					// Rod kits are assigned before sizing, so the sizing step sees them.
					hbs.RodSizables.ForEach(x => x.AssignRodKit(rule.HangerSelection.Support));				

					// The span length from sizing drives the attachment size set on the next line.
					var sizingResult = SizingEngine.GetHangerSizes(hbs, run.Direction, elementSizes, rule.SizeToInsulation);
					hbs.SetAttachmentSize(sizingResult.ElementSpanLength, rule.RackHangerCuts, rule.HangerSelection.Support, settings.GlobalSettings);

					// Only hangers that can support several runs are moved to the origin that
					// sizing computed.
					if (hbs.CanSupportMultiRun) {
						hbs.ReCenterHanger(sizingResult.NewOrigin);
					}

					if (validStructureIds.Count > 0) {						
						setHangerRodLengths(hbs.RodSizables, validStructureIds);
					}					
					hangerSizeResultsToSetRackRodStructuresFor.Add(sizingResult);
				}
			}
			return hangerSizeResultsToSetRackRodStructuresFor;
		}

		private void setHangerRodLengths(List<RodSizable_Base> rodSizables, ICollection<ElementId> validStructureIds) 
		{
			if (validStructureIds.Count == 0) {
				return;
			}		
			// Each rod is cast toward the nearest valid structure. A rod whose result has length
			// zero is left unchanged.
			var hangers = rodSizables.Select(x => (RodSizable: x, RaycastResult: x.GetNearestStructureInDirection(validStructureIds, Doc))).
				Where(x => x.RaycastResult.rodLength != 0);
			foreach (var hanger in hangers) {
				var foundStructure = hanger.RaycastResult.structure;
				var rodLength = hanger.RaycastResult.rodLength;
				hanger.RodSizable.SetRodLengthAndData(foundStructure, rodLength);
			}
		}

		/// <summary>
		/// Example with StartingNumber 5, NumberOfDigits 3, AutoIncrement on and three hosted
		/// hangers: the names end in 005, 006 and 007, and StartingNumber becomes 8. With
		/// AutoIncrement off, all three end in 005. Hangers without an Element_MEP_Revit host are
		/// skipped and use no number.
		/// </summary>
		private void setHangerNames(HangerRule_Settings rule, List<HangerSizingResult<HangerSizable_Revit>> hangers)
		{			
			NameGenerator_Settings namingSettings = rule.NameGenerator;
			int autoIncrement = namingSettings.StartingNumber;
			foreach (var hanger in hangers) {
				var elementSizable = hanger?.SupportedStraights?.FirstOrDefault();
				Element_MEP_Revit hangerHost = elementSizable?.Element_MEP as Element_MEP_Revit;
				if (hangerHost != null) {
					string baseName = rule.GetHangerBaseName(hangerHost.GetMaterialAbbreviation(), hangerHost.GetServiceAbbreviation());
					// The first hanger keeps StartingNumber; each later named hanger adds one
					// first.
					if (namingSettings.AutoIncrement && !ReferenceEquals(hanger, hangers.First())) {
						autoIncrement++;
					}
					// The D format pads with zeros, so 7 with three digits gives "007".
					string hangerName = $"{baseName}{autoIncrement.ToString($"D{namingSettings.NumberOfDigits}")}";
					setHangerName(hanger.HangerSizable.Hanger, hangerName);
				}
			}
			if (namingSettings.AutoIncrement) {
				// Set to one past the last number used. With an empty list, 5 still becomes 6.
				namingSettings.StartingNumber = autoIncrement + 1;
			}
		}

		private void setHangerName(Autodesk.Revit.DB.Element hanger, string name)
		{
			// The parameter is found by GUID. A hanger without it is silently left unnamed.
			hanger.get_Parameter(KeyDefs.HangerWorksPro.HangerName.GUID)?.Set(name);
		}

		/// <summary>
		/// When AutoIncrement is on, gathers the names of hanger instances not made in this call
		/// and times the work. The dialog always shows, with placeholder text when AutoIncrement is
		/// off.
		/// </summary>
		private void getExistingHangerNames(NameGenerator_Settings namingSettings, List<HangerSizingResult<HangerSizable_Revit>> hangers)
		{			
			Stopwatch stopwatch = new Stopwatch();		
			stopwatch.Start();
			string existingName = string.Empty;			
			int autoIncrement = namingSettings.StartingNumber;
			List<string> hangerNames = new List<string>();			
			// Ids of the sized hangers, skipping nulls and invalid ids, so the new hangers are
			// excluded below.
			List<ElementId> hangersHostedOnCreatedInstances = hangers.Select(x => x?.HangerSizable?.Hanger.Id).Where(x => x != null && x.IsValid()).ToList();
			string computationString = "didn't Compute HangerName";
			if (namingSettings.AutoIncrement) {
				var returnEnumerable = Doc.GetHangerInstanceIds().Except(hangersHostedOnCreatedInstances);
				hangerNames = returnEnumerable.Select(x => getHangerName(x)).Where(x => !string.IsNullOrWhiteSpace(x)).ToList();
				stopwatch.Stop();
				// Count() enumerates the Except query again. Milliseconds divided by 1000.0 give
				// seconds, so 1250 shows as 1.25.
				computationString = $"Finished gathering hanger names for {returnEnumerable.Count()} hangers." + $"\nElapsed Time:{stopwatch.ElapsedMilliseconds / 1000.0} seconds";
			}
			
			TaskDialog.Show("SetHangerNames()", computationString);
		}

		private string getHangerName(ElementId hanger)
		{			
			// A missing element or parameter yields null, which the caller filters out.
			Autodesk.Revit.DB.Parameter param = Doc.GetElement(hanger)?.get_Parameter(KeyDefs.HangerWorksPro.HangerName.GUID);
			return param?.AsString();
		}
	}
}
