using System;
using System.ComponentModel;
using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// A row of the comparison grid: what the update would do with the point, its name, type and
    /// status, how far it moves (report units, rounded to the report's precision) and how its
    /// description changes. Rows that change something start ticked.
    /// </summary>
    public class FieldPointComparisonView : INotifyPropertyChanged
    {
        private bool _selected;

        public FieldPointComparisonView(FieldPointComparison comparison)
        {
            Comparison = comparison ?? throw new ArgumentNullException(nameof(comparison));
            _selected = comparison.ChangeType != FieldPointChangeType.NoChange;
        }

        public FieldPointComparison Comparison { get; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }

        public string ChangeType => Comparison.ChangeType.GetDescription();
        public string Name => Comparison.Point.Name;
        public string Type => Comparison.Point.Type;
        public string Status => (Comparison.ModelPoint ?? Comparison.ImportedPoint).Status;
        public double DeltaX => Math.Round(Comparison.Delta.X, FieldPoint.Precision);
        public double DeltaY => Math.Round(Comparison.Delta.Y, FieldPoint.Precision);
        public double DeltaZ => Math.Round(Comparison.Delta.Z, FieldPoint.Precision);

        /// <summary> "old → new" when the description changes, else empty. </summary>
        public string DescriptionDelta => Comparison.DescriptionChanged
            ? $"{Comparison.ModelPoint.Description} → {Comparison.ImportedPoint.Description}"
            : string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
