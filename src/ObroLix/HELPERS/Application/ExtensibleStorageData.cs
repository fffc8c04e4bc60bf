/*
 * Holds one document together with its DataStorage element, Entity and Schema, as cached by the
 * storage manager. Two instances are equal when both are valid and their document titles match.
 * The hash code uses only the title, so entries for different documents with the same title
 * compare equal.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ObroLix.HELPERS.Application
{
    internal class ExtensibleStorageData
    {
        private Document _doc;

        public DataStorage DataStorage { get; set; }

        /// <summary>
        /// Null when no document is held.
        /// </summary>
        public String DocumentTitle
        {
            get
            {
                return _doc?.Title;
            }
        }
        public Entity Entity { get; set; }

        public Schema Schema { get; set; }

        public ExtensibleStorageData( DataStorage dataStorage, Document document, Entity entity, Schema schema )
          : this( document )
        {
            DataStorage = dataStorage;
            Entity = entity;
            Schema = schema;
        }

        public ExtensibleStorageData( Document document )
        {
            _doc = document;
        }

        /// <summary>
        /// Creates a new element in the held document, so it needs an open transaction.
        /// </summary>
        public void CreateDataStorage()
        {
            DataStorage = DataStorage.Create(_doc);
        }

        /// <summary>
        /// An instance that lacks its entity, storage or schema is never equal to anything, not
        /// even to itself.
        /// </summary>
        public override bool Equals( object obj )
        {
            ExtensibleStorageData extensibleStorageData = obj as ExtensibleStorageData;

            if( extensibleStorageData == null )
            {
                return false;
            }
            if( !IsValid( ) || !extensibleStorageData.IsValid( ) )
            {
                return false;
            }

            String documentTitle1 = DocumentTitle == null ? String.Empty : DocumentTitle;
            String documentTitle2= extensibleStorageData?.DocumentTitle == null ? String.Empty : extensibleStorageData.DocumentTitle;

            return documentTitle1 == documentTitle2;
        }

        /// <summary>
        /// All four parts must be present and still valid in Revit; deleting the element or closing
        /// the document makes this false.
        /// </summary>
        public Boolean IsValid( )
        {
            return _doc != null && _doc.IsValidObject
              && Entity != null && Entity.IsValidObject
              && DataStorage != null && DataStorage.IsValidObject
              && Schema != null && Schema.IsValidObject;
        }

        /// <summary>
        /// Uses the title, with null mapped to empty as Equals does, so equal entries share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            String documentTitle = DocumentTitle == null ? String.Empty : DocumentTitle;
            return 539060726 + EqualityComparer<String>.Default.GetHashCode(documentTitle);
        }
    }
}
