using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;

namespace Spooling
{
    /// <summary>
    /// One FabPro-versus-Revit spool conflict as the sync dialog lists it; IsChecked picks it to be
    /// resolved.
    /// </summary>
    public class SyncFabProView : IViewModel
    {
        public SyncFabProView(DataConflict conflict)
        {
            FabProDrawing = conflict.FabProDrawing ?? string.Empty;
            ConflictType = conflict.ConflictType;
            UniqueIds = conflict.UniqueIDs ?? new List<string>();
            RevitDrawings = conflict.RevitDrawings ?? new List<string>();
        }

        public bool IsChecked { get => Get<bool>(); set => SetNotify(value); }
        public string FabProDrawing { get; }
        public ConflictType ConflictType { get; }
        public string ConflictTypeDescription => ConflictType.GetDescription();
        public List<string> UniqueIds { get; }
        public List<string> RevitDrawings { get; }
        public string RevitDrawingsConcat => string.Join("\n", RevitDrawings);
    }

    /// <summary>
    /// The FabPro sync: the conflicts between FabPro's spools and the model's (FabProSyncViews, also
    /// Items for the grid), a Select All command, and the steps the host side supplies: assigning the
    /// FabPro parameters to the elements and syncing again, which gives the conflicts that remain.
    /// </summary>
    public abstract class SyncFabProModel<T> : IViewModel
    {
        protected SyncFabProModel(List<DataConflict> conflicts, Func<List<DataConflict>> syncWithRevitItems, Action assignFabProParametersToElements)
        {
            SyncWithRevitItems = syncWithRevitItems;
            AssignFabProParametersToElements = assignFabProParametersToElements;
            Commands = new Dictionary<string, Action> { { "Select All", selectAll } };
            CreateConflictViews(conflicts ?? new List<DataConflict>());
        }

        public Func<List<DataConflict>> SyncWithRevitItems { get; }
        public Action AssignFabProParametersToElements { get; }
        public Dictionary<string, Action> Commands { get; }

        public ObservableCollection<SyncFabProView> FabProSyncViews { get => Get<ObservableCollection<SyncFabProView>>(); private set => SetNotify(value, nameof(Items)); }
        public ObservableCollection<SyncFabProView> Items => FabProSyncViews;

        /// <summary> Lists the conflicts anew, none picked. </summary>
        public void CreateConflictViews(List<DataConflict> conflicts)
            => FabProSyncViews = new ObservableCollection<SyncFabProView>(conflicts.Select(c => new SyncFabProView(c)));

        /// <summary> Resolves the picked conflicts; false when none remain, so the dialog can close. </summary>
        public abstract bool resolveSelectedConflicts(object sender, RoutedEventArgs e);

        public abstract void exportToCSV(object sender, RoutedEventArgs e);

        /// <summary> Picks every conflict, or, when all are picked already, none. </summary>
        private void selectAll()
        {
            bool pick = FabProSyncViews.Any(v => !v.IsChecked);
            foreach (var view in FabProSyncViews)
                view.IsChecked = pick;
        }
    }

    /// <summary>
    /// Merging spools: the names of the spools to merge (SpoolNames); the host side merges them
    /// into the one the user picks, or lets the user pick more spools.
    /// </summary>
    public abstract class SpoolMergerViewModel : IViewModel
    {
        protected SpoolMergerViewModel(List<string> assemblyNames)
        {
            SpoolNames = new ObservableCollection<string>(assemblyNames ?? new List<string>());
        }

        public ObservableCollection<string> SpoolNames { get; }

        public abstract void MergeSpools(string primaryAssemblyName);

        public abstract void SelectAdditionalSpools();
    }
}
