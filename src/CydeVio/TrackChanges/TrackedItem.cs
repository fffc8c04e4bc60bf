using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// One cell of a tracked table: its value, the value it had before (PreviousValue, and
    /// PreviousValues for relational columns), how it changed, whether the change is accepted
    /// (null: undecided) and whether the grid has it selected. Its text is the value that stands:
    /// the previous one when the change is rejected.
    /// </summary>
    public class TrackedItem : INotifyPropertyChanged
    {
        private object _value;
        private bool? _accepted;
        private bool _selected;

        public TrackedItem(TrackedRow row, object value, object previousValue, TrackedStatus status)
        {
            Tracked_Row = row;
            _value = value;
            PreviousValue = previousValue;
            PreviousValues = new List<object> { previousValue };
            TrackedStatus = status;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TrackedRow Tracked_Row { get; }

        public object Value { get => _value; set => set(ref _value, value); }

        public object PreviousValue { get; }

        public List<object> PreviousValues { get; }

        public TrackedStatus TrackedStatus { get; }

        public bool? Accepted { get => _accepted; set => set(ref _accepted, value); }

        public bool Selected { get => _selected; set => set(ref _selected, value); }

        public bool IsEditable { get; set; } = true;

        public override string ToString() => Convert.ToString(Accepted == false ? PreviousValue : Value);

        private void set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
