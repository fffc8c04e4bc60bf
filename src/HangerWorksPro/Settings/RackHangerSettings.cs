/*
 * Defines rack hanger options: cut lengths for rods and attachments, and the limits for grouping
 * parallel runs under one hanger. RackHanger_Settings itself implements IParallelRunGroupingRule,
 * so these limits can feed grouping directly. Its offsets, overall width, slope tolerance, minimum
 * run count and split type drive how parallel runs are grouped.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using SelectAllLike.Model;
using HangerWorksPro.RunSplitting;

namespace HangerWorksPro.Settings
{
   public class RackHangerCuts_Settings
   {
      public Length RodOffsetFromElementLength { get; set; } = new Length(1, LengthUnits.DecimalInches);
      public Length AttachmentExtensionLength { get; set; } = new Length(1, LengthUnits.DecimalInches);

      /// <summary>
      /// The null-conditional calls keep a missing length null in the copy instead of throwing.
      /// </summary>
      public RackHangerCuts_Settings Clone()
      {
         return new RackHangerCuts_Settings()
         {
            RodOffsetFromElementLength = this.RodOffsetFromElementLength?.Clone(),
            AttachmentExtensionLength = this.AttachmentExtensionLength?.Clone()
         };
      }
   }
   public class RackHanger_Settings : IParallelRunGroupingRule
   {
      public bool PlaceAcrossMultipleRuns { get; set; } = false;
      public Length MaxHorizontalOffset { get; set; } = new Length(2, LengthUnits.FractionalFootInches);
      /// <summary>
      /// This length is built from a text value parsed by Length, while the other lengths use
      /// numbers.
      /// </summary>
      public Length MaxVerticalOffset { get; set; } = new Length("4''", LengthUnits.FractionalFootInches);
      public Length MaxOverallWidth { get; set; } = new Length(10, LengthUnits.FractionalFootInches);

      public Angle SlopeTolerance { get; set; } = new Angle(2, AngleUnits.Degrees);
      
      /// <summary>
      /// Defaults to 1, so a single run can still form a group.
      /// </summary>
      public int MinNumberOfRun { get; set; } = 1;
      public ParallelRunGrouping_SplitType ParallelRunsSplitType { get; set; } = ParallelRunGrouping_SplitType.EvenGroupSize;
      public static RackHanger_Settings Default { get { return new RackHanger_Settings(); } }

      /// <summary>
      /// Lengths and the angle are cloned and may be null, while the flag, count and split type
      /// copy by value.
      /// </summary>
      public RackHanger_Settings Clone()
      {
         return new RackHanger_Settings()
         {
            PlaceAcrossMultipleRuns = this.PlaceAcrossMultipleRuns,
            MaxHorizontalOffset = this.MaxHorizontalOffset?.Clone(),
            MaxVerticalOffset = this.MaxVerticalOffset?.Clone(),
            MaxOverallWidth = this.MaxOverallWidth?.Clone(),
            SlopeTolerance = this.SlopeTolerance?.Clone(),
            MinNumberOfRun = this.MinNumberOfRun,
            ParallelRunsSplitType = this.ParallelRunsSplitType
         };
      }
   }
}
