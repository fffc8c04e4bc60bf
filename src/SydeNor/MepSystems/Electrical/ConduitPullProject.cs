/*
 * Holds the stored pull results of a project as an observable collection with a schema version
 * string, and converts the whole object to and from JSON with Newtonsoft.Json. Both directions use
 * TypeNameHandling.Auto, so "$type" entries written for values whose runtime type differs from the
 * declared type are read back as that same type.
 */
using BradeLia.Logging;
using Newtonsoft.Json;
using System;

namespace SydeNor.MepSystems.Electrical
{
    public class ConduitPullProject : System.ComponentModel.INotifyPropertyChanged
    {
        public const string JsonSchemaVersion21 = "2.1";

        private System.Collections.ObjectModel.ObservableCollection<ConduitPullResults> _Results;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        //Serialized
        public string JsonSchemaVersionNumber { get; private set; }
        /// <summary>
        /// The getter creates an empty collection on first read, so callers never see null; that
        /// lazy creation raises no change notification.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ConduitPullResults> Results
        {
            get
            {
                if (_Results == null)
                {
                    _Results = new System.Collections.ObjectModel.ObservableCollection<ConduitPullResults>();
                }
                return _Results;
            }
            // Only replacing the whole collection raises PropertyChanged; adding or removing items
            // is reported by the collection itself.
            private set
            {
                _Results = value;
                NotifyPropertyChanged("Results");
            }
        }

        //Public Methods
        public ConduitPullProject()
        {
        }

        /// <summary>
        /// The empty project built first is what gets returned if deserialization throws; the
        /// exception is logged rather than rethrown.
        /// </summary>
        public static ConduitPullProject CreateFromJsonString(string sJSON)
        {
            ConduitPullProject projectPullResults = new ConduitPullProject();
            try
            {
                var jsonSerializerSettings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.Auto,
                };
                projectPullResults = JsonConvert.DeserializeObject<ConduitPullProject>(sJSON, jsonSerializerSettings);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return projectPullResults;
        }

        /// <summary>
        /// ReferenceLoopHandling.Ignore skips a property that would point back to an object already
        /// being written, instead of throwing on the loop.
        /// </summary>
        public string GetJSON(bool useIndentFormatting = false)
        {
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
            };
            var format = useIndentFormatting ? Formatting.Indented : Formatting.None;
            return JsonConvert.SerializeObject(this, format, jsonSerializerSettings);
        }
    }
}
