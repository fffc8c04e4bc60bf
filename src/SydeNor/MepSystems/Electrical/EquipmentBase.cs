/*
 * Abstract base for equipment models that carry a display name, a list of source records tagged as
 * Excel or Revit, and an observable list of reconcile warnings. Setting Owner pushes this
 * equipment in as the owner of every source record already in the list. Any change to the warnings
 * list raises PropertyChanged for HasReconcileWarnings, so bindings to that computed flag refresh
 * without the flag being set directly. The filtered Excel/Revit views are re-evaluated on each
 * read and are excluded from JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Electrical
{
    /// <summary>
    /// "Light" Models of Revit Families.
    /// </summary>
    public abstract class EquipmentBase : System.ComponentModel.INotifyPropertyChanged
    {
        private Project _Owner;

        /// <summary>
        /// Chains to the owner constructor with null, so both constructors end up with the same
        /// list setup.
        /// </summary>
        public EquipmentBase() : this(null)
        {
        }

        public EquipmentBase(Project owner)
        {
            // Owner is assigned before SourceInformation exists, so the setter's loop over sources
            // is skipped during construction.
            Owner = owner;

            SourceInformation = new List<SourceInformationBase>();
            ReconcileWarnings = new System.Collections.ObjectModel.ObservableCollection<string>();
            // This subscription is what keeps HasReconcileWarnings notifications in step with
            // additions, removals and clears.
            ReconcileWarnings.CollectionChanged += ReconcileWarnings_CollectionChanged;
        }

        private void ReconcileWarnings_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(HasReconcileWarnings));
        }

        /// <summary>Convenience reference to enclosing Project instance.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public Project Owner
        {
            get { return _Owner; }
            // Sources get this equipment, not the project, as their owner; sources added to the
            // list later are only updated when Owner is set again.
            internal set
            {
                _Owner = value;
                if (SourceInformation != null)
                {
                    foreach (SourceInformationBase source in SourceInformation)
                    {
                        source.Owner = this;
                    }
                }
            }
        }

        //Serialized

        /// <summary>
        /// Descriptive name for displaying to the user. Not unique.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// List of sources that contributed to the settings of this equipment object.
        /// Actual properties now exist and are of primary importance for calculations.
        /// SourceInformation, is also important for reconciliation.
        /// </summary>
        public List<SourceInformationBase> SourceInformation { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<string> ReconcileWarnings { get; private set; }

        /// <summary>
        /// Computed from the warnings list on every read and not serialized; its change events come
        /// only from the CollectionChanged handler.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasReconcileWarnings
        { get { return ReconcileWarnings.Any(); } }

        //NotSerialized
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }



        /// <summary>Notifies subscribed properties changed.</summary>
        public virtual void NotifyPropertiesChanged() { }

        /// <summary>
        /// The Where filter is lazy, so each enumeration reflects the current contents of
        /// SourceInformation.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<SourceInformationBase> ExcelSourceInformation
        { get { return SourceInformation.Where(x => x.SourceType == SourceType.Excel); } }

        [Newtonsoft.Json.JsonIgnore]
        public IEnumerable<SourceInformationBase> RevitSourceInformation
        { get { return SourceInformation.Where(x => x.SourceType == SourceType.Revit); } }

        [Newtonsoft.Json.JsonIgnore]
        public bool SourceInfoContainsExcel
        { get { return ExcelSourceInformation.Any(); } }

        [Newtonsoft.Json.JsonIgnore]
        public bool SourceInfoContainsRevit
        { get { return RevitSourceInformation.Any(); } }

        /// <summary>
        /// Returns true at the first Revit source whose UniqueIds contains the given id, and false
        /// when there are no Revit sources or none match.
        /// </summary>
        public bool ContainsRevitSourceInfoFor(string sUniqueId)
        {
            foreach (SourceInformationBase sourceInformation in RevitSourceInformation)
            {
                if (sourceInformation.UniqueIds.Contains(sUniqueId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
