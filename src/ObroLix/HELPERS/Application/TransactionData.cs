/*
 * Describes one recorded transaction: its operation, its name, and the unique ids of the added,
 * modified and removed elements. It goes to and from JSON with Json.NET.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace ObroLix.HELPERS.Application
{
    public class TransactionData
    {
        [JsonProperty]
        public Guid Id { get; private set; }
        [JsonProperty]
        public String Operation { get; private set; }
        [JsonProperty]
        public String Name { get; private set; }
        [JsonProperty]
        public List<String> AddedUniqueIdElementInfos { get; private set; }
        [JsonProperty]
        public List<String> ModifiedUniqueIdElementInfos { get; private set; }
        [JsonProperty]
        public List<String> RemovedUniqueIdElementInfos { get; private set; }

        /// <summary>
        /// Each instance gets a new random Id. The lists start empty, so a JSON object that lacks
        /// one still leaves an empty list.
        /// </summary>
        private TransactionData()
        {
            Id = Guid.NewGuid();
            AddedUniqueIdElementInfos = new List<string>( );
            ModifiedUniqueIdElementInfos = new List<string>( );
            RemovedUniqueIdElementInfos = new List<string>();
        }

        /// <summary>
        /// The id sequences are copied with ToList, so later changes to the sources do not reach
        /// this record; a null sequence throws.
        /// </summary>
        internal TransactionData( String operation, String name, IEnumerable<string> addedUniqueIds, IEnumerable<string> modifiedUniqueIds, IEnumerable<string> removedUniqueIds  ) 
          : this( )
        {
            Operation = operation;
            Name = name;

            AddedUniqueIdElementInfos = addedUniqueIds.ToList( );
            ModifiedUniqueIdElementInfos = modifiedUniqueIds.ToList( );
            RemovedUniqueIdElementInfos = removedUniqueIds.ToList( );
        }

        internal String SerializeOneToJSON()
        {  
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Json.NET uses the private constructor here, then sets each property from the JSON
        /// through its private setter.
        /// </summary>
        internal static TransactionData DeserializeOneFromJSON( string json )
        {
            return JsonConvert.DeserializeObject<TransactionData>( json );
        }

    }
}
