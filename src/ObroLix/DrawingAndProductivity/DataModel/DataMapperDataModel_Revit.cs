/*
 * Builds the Revit-side model for the data-mapping tool by turning the element pool into one entry
 * per distinct property. The constructor first groups the pool's items under every property they
 * carry. For each property it then collects the data components of all items that carry it, and
 * adds one PropertyView to the target list plus a PropertyOrTextView that wraps that same view to
 * the source list. A progress form tracks both passes, and cancelling during the second pass sets
 * WasCanceled and leaves both lists partly filled. The map-type table ties each map type to the
 * component definitions it uses.
 */
using BradeLia.Data;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using SelectAllLike.Model;
using System.Windows.Controls;
using SelectAllLike.View;
using BradeLia.Revit.Utilities;
using ObroLix.HELPERS.Creation;
using ObroLix.BRADELIA.WPF;
using DataMapper;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Views;
using ObroLix.HELPERS;
using System.Collections.ObjectModel;
using SelectAllLike_Revit;
using System.Collections.Specialized;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    internal class DataMapperDataModel_Revit : DataMapperDataModel
    {
        #region Properties

        /// <summary>
        /// Built again on every read as a new list, so adding to or removing from the result does
        /// not change DataMapperRules.
        /// </summary>
        public List<DataMapperRule> SelectedRules => DataMapperRules.Where(x => x.IsSelected).ToList();


        SelectAllLike_FormData_Revit sal_FormData { get; set; }


        public override ObservableCollection<PropertyOrTextView> AllSourceItems
        {
            // The factory passed to Get creates the collection together with the change handler
            // below, so the first read sets up the collection that later reads return.
            get { return Get<ObservableCollection<PropertyOrTextView>>(() => InitializeCollection<PropertyOrTextView>(SourceItems_CollectionChanged)); }
            set { SetNotify(value); }
        }
        void SourceItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised on any add, remove or reset of the collection so that bound views refresh.
            NotifyPropertyChanged();
        }
        public override ObservableCollection<PropertyView> AllTargetItems
        {
            get { return Get<ObservableCollection<PropertyView>>(() => InitializeCollection<PropertyView>(TargetItems_CollectionChanged)); }
            set { SetNotify(value); }
        }
        void TargetItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }
        #endregion


        #region Constructors
        internal DataMapperDataModel_Revit(ElementDataPool elementPool, SelectAllLike_FormData_Revit sal_FormData, SettingsXML<DataMapperSettings> settings, SettingsXML<SelectAllLikeSettings> searchSettings)
            : base(settings, searchSettings)
        {
            this.sal_FormData = sal_FormData;
            DataComponentRetriever_Revit componentAssigner = new DataComponentRetriever_Revit();

            // Maps each property to the set of items that carry it; the HashSet counts an item
            // once per property, and grouping depends on ItemProperty's equality.
            Dictionary<ItemProperty, HashSet<ItemDataSet>> propertyDataSetKVP = new Dictionary<ItemProperty, HashSet<ItemDataSet>>();

            using (ProgressForm pf = new ProgressForm("Data Mapper", "Collecting properties from model/selection.  This may take some time...", "Gathering data.",
                                                      elementPool.Objects.Count,
                                                      true, false, true))
            {
                foreach (ItemDataSet ids in elementPool.Objects)
                {
                    foreach (ItemProperty itmProp in ids.ItemProperties)
                    {
                        // Example: item A carries P1 and P2, and item B carries P2; the result is
                        // P1 mapped to {A} and P2 mapped to {A, B}.
                        if (propertyDataSetKVP.ContainsKey(itmProp))
                        {
                            propertyDataSetKVP[itmProp].Add(ids);
                        }
                        else
                        {
                            propertyDataSetKVP.Add(itmProp, new HashSet<ItemDataSet>() { ids });
                        }
                    }
                    // One step per item, which matches the total of elementPool.Objects.Count
                    // given to the form.
                    pf.Increment();
                }


                pf.SetMessage("Assigning Components...");
                // Resets the bar for the second pass, which runs once per distinct property rather
                // than once per item.
                pf.SetValue(0);
                pf.SetNewTotal(propertyDataSetKVP.Count);

                foreach (KeyValuePair<ItemProperty, HashSet<ItemDataSet>> kvp in propertyDataSetKVP)
                {
                    // Cancellation is checked only in this pass; returning from the constructor
                    // leaves the lists partly filled, so callers must check WasCanceled.
                    if (pf.IsCancelled)
                    {
                        WasCanceled = true;
                        return;
                    }

                    // Items that carry the same property often share components, so Distinct keeps
                    // each component once, using DataComponent's equality.
                    List<DataComponent> assignedDataComponents = kvp.Value.SelectMany(x => componentAssigner.GetItemDataComponents(x)).Distinct().ToList();
                    var propView = new PropertyView(kvp.Key, assignedDataComponents);
                    AllTargetItems.Add(propView);
                    // The source entry wraps the same PropertyView instance that was just added to
                    // the targets.
                    AllSourceItems.Add(new PropertyOrTextView(propView));

                    pf.Increment();
                }
            }
        }
        #endregion


        #region Methods
        public override void AddSelectAllLikeSearch()
        {
            // Opens the search dialog with single-item selection; its result is not read here.
            var z = new SelectAllLikeDlg(sal_FormData, Search_Settings, selectionMode: SelectionMode.Single);
            z.ShowDialog();
        }
        #endregion
        /// <summary>
        /// Assemblies maps to two component definitions and Hanger maps to four; each instance
        /// builds its own lists.
        /// </summary>
        internal override Dictionary<DataMapperMapTypes, List<DataComponentDefinition>> MapTypeToComponentMapping { get; } = new Dictionary<DataMapperMapTypes, List<DataComponentDefinition>>()
        {
            {
                DataMapperMapTypes.Assemblies,
                new List<DataComponentDefinition>()
                {
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_Assembly_Revit(),
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_AssemblyElements_Revit()
                }
            },
            {
                DataMapperMapTypes.Hanger,
                new List<DataComponentDefinition>()
                {
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_Hanger_Revit(),
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_HangerAttachments_Revit(),
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_FieldPoints_Revit(),
                    new DataMapper_Revit.DataComponentDefinitions.DataComponentDefinition_SupportedStraights_Revit()
                }
            },

        };


        /// <summary>
        /// Set only by the constructor, when the user cancels the component pass.
        /// </summary>
        internal bool WasCanceled
        {
            get; private set;
        }
    }
}
