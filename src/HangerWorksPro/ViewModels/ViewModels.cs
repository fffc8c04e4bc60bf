/*
 * The view models edit the settings objects they are given in place rather than copies of their
 * data. When a nested part is missing, the constructors create it and store it back on its parent:
 * a quick hanger rule on the quick hanger settings, a hanger selection on the rule. Each nested
 * view model therefore always has an object to edit. Choosing a hanger also refreshes the form
 * data's support list. Service definitions are wrapped one by one into a collection of their own.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Sequences;
using BradeLia.Net.Extensions.Primitives;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;

namespace HangerWorksPro.ViewModels
{
   /// <summary>
   /// The quick hanger dialogs edit the rule of the quick hanger settings.
   /// </summary>
   public class QuickHanger_ViewModel
   {
      public QuickHanger_ViewModel(QuickHangerSettings settings, HangerFormData formData)
      {
         Settings = settings;
         // The assignment inside ?? stores the new rule on the settings, so the dialog's edits are
         // kept with the settings rather than lost in a detached object.
         HangerRule = new HangerRule_ViewModel(settings.QuickHangerRule ?? (settings.QuickHangerRule = new HangerRule_Settings()), formData);
      }

      public QuickHangerSettings Settings { get; }
      public HangerRule_ViewModel HangerRule { get; }
   }

   public class QuickHangerSingle_ViewModel : QuickHanger_ViewModel
   {
      public QuickHangerSingle_ViewModel(QuickHangerSettings settings, HangerFormData formData) : base(settings, formData)
      {
         // This runs after the base constructor has made sure a rule exists, so it always has a
         // rule to set the flag on.
         HangerRule.Rule.IsSingleHanger = true;
      }
   }

   public class HangerRule_ViewModel
   {
      public HangerRule_ViewModel(HangerRule_Settings rule, HangerFormData formData)
      {
         Rule = rule;
         // As with the quick hanger rule, a missing selection is created and stored on the rule
         // before it is wrapped.
         HangerSelection_ViewModel = new HangerSelection_ViewModel(rule.HangerSelection ?? (rule.HangerSelection = new HangerSelectionSettings()), formData);
      }

      public HangerRule_Settings Rule { get; }
      public HangerSelection_ViewModel HangerSelection_ViewModel { get; }

      /// <summary> The choices the rule view offers for the distribution, the offsets and the rack split. </summary>
      public List<SequenceType> DistributionTypes { get; } = EnumExtensions.GetEnumValues<SequenceType>();
      public List<OffsetSelectionType> OffsetSelectionTypes { get; } = EnumExtensions.GetEnumValues<OffsetSelectionType>();
      public List<ParallelRunGrouping_SplitType> ParallelRunsSplitTypes { get; } = EnumExtensions.GetEnumValues<ParallelRunGrouping_SplitType>();
   }

   public class HangerSelection_ViewModel
   {
      public HangerSelection_ViewModel(HangerSelectionSettings selection, HangerFormData formData)
      {
         Selection = selection;
         FormData = formData;
      }

      public HangerSelectionSettings Selection { get; }
      public HangerFormData FormData { get; }

      public Hanger_Settings Hanger
      {
         get { return Selection.Hanger; }
         set
         {
            // The selection is written before the supports are refreshed. A null hanger or hanger
            // type passes null, which empties the support list. True offers the BradeLia supports
            // and false the application's.
            Selection.Hanger = value;
            FormData.UpdateHangerSupports(value?.HangerType?.IsFamilyHanger);
         }
      }
   }

   /// <summary>
   /// The HangerWorks Pro settings and the service definitions edited with them.
   /// </summary>
   public class Settings_ViewModel
   {
      public Settings_ViewModel(HWPSettings settings, ObservableCollection<ServiceDefinition_Settings> serviceDefinitions)
      {
         Settings = settings;
         // This is a new collection, so adding or removing wrappers does not change the collection
         // that was passed in, though each wrapper edits its own definition.
         ServiceDefinitions = new ObservableCollection<ServiceDefinition_ViewModel>(serviceDefinitions.Select(x => new ServiceDefinition_ViewModel(x)));
      }

      public HWPSettings Settings { get; }
      public ObservableCollection<ServiceDefinition_ViewModel> ServiceDefinitions { get; }
   }

   public class ServiceDefinition_ViewModel
   {
      public ServiceDefinition_ViewModel(ServiceDefinition_Settings serviceDefinition)
      {
         ServiceDefinition = serviceDefinition;
      }

      public ServiceDefinition_Settings ServiceDefinition { get; }

      public string Name
      {
         get { return ServiceDefinition.Name; }
         set { ServiceDefinition.Name = value; }
      }

      public string FillWeight
      {
         get { return ServiceDefinition.FillWeight; }
         set { ServiceDefinition.FillWeight = value; }
      }
   }
}
