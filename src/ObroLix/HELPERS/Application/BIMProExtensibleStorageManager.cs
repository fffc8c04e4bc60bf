/*
 * Keeps a fixed set of job and package settings for a Revit document in extensible storage. The
 * storage is a schema with one field per Settings member, one DataStorage element that carries an
 * entity of that schema, and a static cache of per-document ExtensibleStorageData. Initialize must
 * run for a document before GetValue, SetValue, SetValues or ResetSettingsToDefault, because they
 * all work on the shared _currentStorageData it builds. Initialize finds or creates the schema,
 * element and entity, migrates values when field names or types no longer match the defaults, and
 * stamps SettingsVersion. Writes change the in-memory entity and reach the document only when save
 * calls SetEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using BradeLia.Logging;

namespace ObroLix.HELPERS.Application
{
    /// <summary>
    /// There is one instance, so every caller shares one current document; calling Initialize for
    /// another document changes what GetValue and SetValue read and write.
    /// </summary>
    internal sealed class BimProExtensibleStorageManager
    {
        private static readonly BimProExtensibleStorageManager instance = new BimProExtensibleStorageManager();

        // Default values of the settings
        private static Dictionary<Settings, object> _defaultSettingsValues = getDefaultSettingsValues();

        // Instance
        private ExtensibleStorageData _currentStorageData;
        /// <summary>
        /// Static cache of the documents set up by Initialize. It stays null until the first
        /// Initialize, and RemoveExtensibleStorageData and ValidateExtensibleStorageDatas shrink
        /// it.
        /// </summary>
        private static List<ExtensibleStorageData> _extensibleStorageDatas;

        // Schema name
        private static String _schemaName = "BIMPro_Schema";

        public static BimProExtensibleStorageManager Instance
        {
            get
            {
                return instance;
            }
        }

        private BimProExtensibleStorageManager() { }

        /// <summary>
        /// Returns the first DataStorage in doc that holds an entity of bimProSchema, or null if
        /// none does. The Schema check skips an entity that GetEntity returns without a schema.
        /// </summary>
        private DataStorage getDataStorage( Document doc, Schema bimProSchema )
        {
            List<DataStorage> dataStorages =
              new FilteredElementCollector( doc )
              .OfClass( typeof( DataStorage ) )
              .Cast<DataStorage>( ).ToList( );

            foreach( DataStorage ds in dataStorages )
            {
                Entity dsEntity = ds.GetEntity( bimProSchema );
                if( dsEntity != null && dsEntity.Schema != null )
                {
                    // Found
                    return ds;
                }
            }
            return null;
        }

        private static Dictionary<Settings, object> getDefaultSettingsValues( )
        {
            Dictionary<Settings, object> dictDefaultSettingsValues = new Dictionary<Settings, object>( );

            try
            {
                // Get the assembly this code is running on.
                Assembly assembly = Assembly.GetExecutingAssembly( );
                dictDefaultSettingsValues.Add( Settings.SettingsVersion, assembly.GetName( ).Version.ToString( ) );
            }
            catch( Exception e )
            {
                Log.Instance.Error( e );
                dictDefaultSettingsValues.Add( Settings.SettingsVersion, "0.0.0.0" );
            }

            dictDefaultSettingsValues.Add( Settings.JobNumber, "0" );
            dictDefaultSettingsValues.Add( Settings.JobID, String.Empty );
            dictDefaultSettingsValues.Add( Settings.JobName, String.Empty );
            dictDefaultSettingsValues.Add( Settings.PackageName, String.Empty );
            dictDefaultSettingsValues.Add( Settings.PackageID, 0 );
            dictDefaultSettingsValues.Add( Settings.DeliveryInstructions, String.Empty );
            dictDefaultSettingsValues.Add( Settings.Customer, String.Empty );
            dictDefaultSettingsValues.Add( Settings.Location, String.Empty );
            dictDefaultSettingsValues.Add( Settings.DueDate, String.Empty );
            dictDefaultSettingsValues.Add( Settings.AssociatedWithBim360, false );
            dictDefaultSettingsValues.Add( Settings.CustomColumnMapperSettings, String.Empty );
            
            return dictDefaultSettingsValues;
        }

        /// <summary>
        /// Copies the current entity into a map from field name to value for each default setting
        /// that has a field in the current schema; settings without a field are left out.
        /// Initialize calls this to carry values across a schema rebuild, and it needs
        /// _currentStorageData to be set.
        /// </summary>
        public Dictionary<String, Object> GetFieldNamesValues()
        {
            Dictionary<String, Object> fieldNamesValues = new Dictionary<String, Object>( );

            foreach( Settings settingName in _defaultSettingsValues.Keys )
            {
                Field field = _currentStorageData.Schema.GetField( settingName.ToString( ) );

                if( field != null )
                {
                    object value = getFieldValue( _currentStorageData.Entity, field );
                    fieldNamesValues.Add( field.FieldName, value );
                }
            }
            return fieldNamesValues;
        }

        /// <summary>
        /// Chooses the typed Get overload from the field's declared value type and reads from the
        /// current entity. A type outside the ten listed returns null.
        /// </summary>
        private object getFieldValue( Entity entity, Field field )
        {
            object value = null;

            if( field.ValueType == typeof( Int32 ) )
            {
                value = _currentStorageData.Entity.Get<Int32>( field );
            }
            else if( field.ValueType == typeof( Int16 ) )
            {
                value = _currentStorageData.Entity.Get<Int16>( field );
            }
            else if( field.ValueType == typeof( Double ) )
            {
                value = _currentStorageData.Entity.Get<Double>( field );
            }
            else if( field.ValueType == typeof( float ) )
            {
                value = _currentStorageData.Entity.Get<float>( field );
            }
            else if( field.ValueType == typeof( Boolean ) )
            {
                value = _currentStorageData.Entity.Get<Boolean>( field );
            }
            else if( field.ValueType == typeof( String ) )
            {
                value = _currentStorageData.Entity.Get<String>( field );
            }
            else if( field.ValueType == typeof( Guid ) )
            {
                value = _currentStorageData.Entity.Get<Guid>( field );
            }
            else if( field.ValueType == typeof( ElementId ) )
            {
                value = _currentStorageData.Entity.Get<ElementId>( field );
            }
            else if( field.ValueType == typeof( UV ) )
            {
                value = _currentStorageData.Entity.Get<UV>( field );
            }
            else if( field.ValueType == typeof( XYZ ) )
            {
                value = _currentStorageData.Entity.Get<XYZ>( field );
            }
            return value;
        }

        public object GetValue( Settings settingName )
        {
            return GetValue( settingName, true ); //no_log bug, don't turn to false
        }

        /// <summary>
        /// Returns null when nothing is initialized or the schema has no field for the setting. A
        /// null read becomes that type's empty value, so a String field gives String.Empty and an
        /// ElementId field gives InvalidElementId. Exceptions are logged only when loggingEnabled
        /// is true, and they are rethrown in both cases.
        /// </summary>
        public object GetValue( Settings settingName, bool loggingEnabled )
        {
            try
            {
                if( _currentStorageData == null || _currentStorageData.Schema == null )
                {
                    return null;
                }

                Field field = _currentStorageData.Schema.GetField( settingName.ToString( ) );

                if( field == null )
                {
                    return null;
                }

                object value = getFieldValue( _currentStorageData.Entity, field );

                if( value == null )
                {
                    // Return the default Type based on the ValueType
                    if( field.ValueType == typeof( Int32 ) )
                    {
                        return 0;
                    }
                    else if( field.ValueType == typeof( Int16 ) )
                    {
                        return 0;
                    }
                    else if( field.ValueType == typeof( Double ) )
                    {
                        return 0.0;
                    }
                    else if( field.ValueType == typeof( float ) )
                    {
                        return 0.0;
                    }
                    else if( field.ValueType == typeof( Boolean ) )
                    {
                        return false;
                    }
                    else if( field.ValueType == typeof( String ) )
                    {
                        return String.Empty;
                    }
                    else if( field.ValueType == typeof( Guid ) )
                    {
                        return Guid.Empty;
                    }
                    else if( field.ValueType == typeof( ElementId ) )
                    {
                        return ElementId.InvalidElementId;
                    }
                    else if( field.ValueType == typeof( UV ) )
                    {
                        return UV.Zero;
                    }
                    else if( field.ValueType == typeof( XYZ ) )
                    {
                        return XYZ.Zero;
                    }
                }

                return value;
            }
            catch( Exception e )
            {
                if( loggingEnabled )
                {
                    Log.Instance.Error( e );
                }

                throw e; //allow the throw to propogate
            }

        }

        /// <summary>
        /// Builds _currentStorageData for doc. updateNeeded reports whether the storage was
        /// written, and previousVersion holds the SettingsVersion read before the new stamp. The
        /// method creates, deletes and changes elements, so the caller needs an open transaction on
        /// doc. The steps run in a fixed order: schema lookup, storage lookup, entity with
        /// defaults, type check with migration, then the version stamp. Each step uses the Schema,
        /// DataStorage or Entity that the step before it set.
        /// </summary>
        public void Initialize( Document doc, out Boolean updateNeeded, out String previousVersion )
        {
            bool changesMade = false;
            // The cache is created on first use. It is then pruned of entries whose document or
            // elements are no longer valid, before this document is looked up.
            if( _extensibleStorageDatas == null )
            {
                _extensibleStorageDatas = new List<ExtensibleStorageData>( );// Saved extensible storage data
            }

            // Validate exensible storages
            ValidateExtensibleStorageDatas( );

            // Initialize a new data
            _currentStorageData = new ExtensibleStorageData( doc );

            // Try to get exsisting datas first
            if( _extensibleStorageDatas.Contains( _currentStorageData ) )
            {
                // Contains goes through ExtensibleStorageData.Equals, which compares titles but
                // also needs both sides to pass IsValid. A matching cached entry is reused as it
                // is; nothing is written, so updateNeeded is false and previousVersion is null.
                _currentStorageData = _extensibleStorageDatas.FirstOrDefault( data => data.IsValid( ) && data.DocumentTitle == _currentStorageData.DocumentTitle );
                updateNeeded = false;
                previousVersion = null;
                return;
            }

            // If the document holds no DataStorage at all, the schema search is skipped and a new
            // schema is built below.
            List<DataStorage> dataStorages = new FilteredElementCollector( doc ).OfClass( typeof( DataStorage ) ).Cast<DataStorage>( ).ToList( );

            // If schemas already exist or settings have changed...
            if( dataStorages.Count != 0 )
            {
                // Loop through all schemas until one of the data storages contains it.
                IList<Schema> listedSchemas = Schema.ListSchemas( );
                // Only schemas named _schemaName are searched. The first one that has a valid
                // entity on some DataStorage becomes the current schema, and both loops stop
                // there.
                foreach (var schema in listedSchemas.Where(p => p.SchemaName == _schemaName).ToList())
                {
                    // If the schema name does not match, then this extensible storage was not created with this add in
                    if( schema.SchemaName == _schemaName )
                    {
                        // Try to find one data storage with the matched schema from extensible storage
                        foreach( DataStorage dataStorage in dataStorages )
                        {
                            Entity entity = dataStorage.GetEntity( schema );

                            if( entity != null && entity.IsValid( ) )
                            {
                                _currentStorageData.Schema = schema;
                                break;
                            }
                        }

                        // Stop if getting a new one with data storage
                        if( _currentStorageData.Schema != null )
                        {
                            break;
                        }
                    }
                }
            }

            // if no schema OR 
            // if a schema exists but has the same GUID and a different Documentation field (different version) of BIMPro THEN create a new schema
            if( _currentStorageData.Schema == null || Schema.ListSchemas( ).Any( p => p.GUID == _currentStorageData.Schema.GUID && p.Documentation != _currentStorageData.Schema.Documentation ) )
            {
                // A schema is built when none was found, or when a listed schema with the same
                // GUID has different documentation text. A built schema gets a fresh GUID, so no
                // existing element carries it and a new DataStorage is created below.
                _currentStorageData.Schema = initializeBimProSchema( );
                changesMade = true;
            }

            // Reset data storage
            _currentStorageData.DataStorage = getDataStorage( doc, _currentStorageData.Schema );

            // getDataStorage above found no element with an entity of the chosen schema.
            if( _currentStorageData.DataStorage == null )
            {
                // Create a new one with the new schema created above
                _currentStorageData.DataStorage = DataStorage.Create( doc );
                changesMade = true;
            }

            // Reset entity
            _currentStorageData.Entity = _currentStorageData.DataStorage.GetEntity( _currentStorageData.Schema );

            // Create a new entity and set to data storage if none is available
            if( _currentStorageData.Entity == null || _currentStorageData.Entity.Schema == null || _currentStorageData.Entity.SchemaGUID.Equals(_currentStorageData.Schema.GUID) == false ) 
            {
                // The entity is replaced when it is missing or belongs to another schema GUID. The
                // new one starts with every default value and stays in memory until SetEntity runs
                // in the version step.
                _currentStorageData.Entity = new Entity( _currentStorageData.Schema );

                // Set default values
                foreach( Settings settingName in _defaultSettingsValues.Keys )
                {
                    Field field = _currentStorageData.Schema.GetField( settingName.ToString( ) );

                    setFieldValue( _currentStorageData.Entity, field, _defaultSettingsValues[settingName] );
                }
                changesMade = true;
            }


            // Each default setting is checked against the schema. A missing field, or a field
            // whose type differs from the default value's runtime type, forces a migration;
            // renaming a Settings member or changing a default's type leads here.
            if( _currentStorageData != null && _currentStorageData.Schema != null )
            {
                Boolean hasChanges = false;

                foreach( Settings settingName in _defaultSettingsValues.Keys )
                {
                    Field field = _currentStorageData.Schema.GetField( settingName.ToString( ) );

                    if( field == null || field.ValueType != _defaultSettingsValues[settingName].GetType( ) )
                    {
                        hasChanges = true;
                        break;
                    }
                }

                if( hasChanges )
                {
                    // Values are captured before the element is deleted, because the entity lives
                    // on that element.
                    Dictionary<String, Object> fieldNamesValues = GetFieldNamesValues( );
                    doc.Delete( _currentStorageData.DataStorage.Id );

                    _currentStorageData.Schema = initializeBimProSchema( );

                    // The replacement element is created in the document held by
                    // _currentStorageData.
                    _currentStorageData.CreateDataStorage( );

                    _currentStorageData.Entity = new Entity( _currentStorageData.Schema );

                    foreach( KeyValuePair<String, Object> nameValue in fieldNamesValues )
                    {
                        Field field = _currentStorageData.Schema.GetField( nameValue.Key );

                        if( field != null )
                        {
                            // Default
                            Object value = null;

                            if( field.ValueType == typeof( Int32 ) )
                            {
                                Int32 parsedInt;
                                // A String going into an Int32 field is parsed, so "17" becomes 17
                                // and "abc" becomes 0. The other Convert calls throw on input they
                                // cannot convert, and fields of unlisted types take the value
                                // unchanged.
                                value = nameValue.Value is String ? ( Int32.TryParse( (String)nameValue.Value, out parsedInt ) ? parsedInt : 0 ) : Convert.ToInt32( nameValue.Value );
                            }
                            else if( field.ValueType == typeof( Int16 ) )
                            {
                                value = Convert.ToInt16( nameValue.Value );
                            }
                            else if( field.ValueType == typeof( Double ) )
                            {
                                value = Convert.ToDouble( nameValue.Value );
                            }
                            else if( field.ValueType == typeof( float ) )
                            {
                                value = Convert.ToDouble( nameValue.Value );
                            }
                            else if( field.ValueType == typeof( Boolean ) )
                            {
                                value = Convert.ToBoolean( nameValue.Value );
                            }
                            else if( field.ValueType == typeof( String ) )
                            {
                                value = Convert.ToString( nameValue.Value );
                            }
                            else
                            {
                                value = nameValue.Value;
                            }
                            setFieldValue( _currentStorageData.Entity, field, value );
                        }
                    }

                    FabPro1.SchemaUpdated = changesMade = true;//if schema is update on boot we need to raise a flag that storage must update
                }
            }

            // Update entity's SettingsVersion
            String localValue = previousVersion = (String)Instance.GetValue( Settings.SettingsVersion ); //get the DB values for each job
            // The storage is written when anything changed, when no version is stored, or when the
            // stored version differs from the signed-in product's version number. On a freshly
            // created entity, previousVersion is the assembly default, because GetValue reads the
            // in-memory entity.
            if( changesMade || String.IsNullOrWhiteSpace( localValue ) || !localValue.Equals(BradeLia.Fab.Authentication.LoginData.Instance(BradeLia.Fab.Authentication.LoginApplication.Revit).VersionNumber) ) // if there is a difference, update.
            {
                // SetValue on the next line saves again after stamping the version.
                _currentStorageData.DataStorage.SetEntity( _currentStorageData.Entity );
                Instance.SetValue( Settings.SettingsVersion, BradeLia.Fab.Authentication.LoginData.Instance(BradeLia.Fab.Authentication.LoginApplication.Revit)?.VersionNumber );
                updateNeeded = true;
            }
            else
            {
                updateNeeded = false;
            }

            // Add into the datas
            _extensibleStorageDatas.Add( _currentStorageData );
        }

        /// <summary>
        /// Removes the cached entries whose title matches doc's title. _currentStorageData is
        /// replaced by an empty entry for doc, so GetValue returns null until Initialize runs
        /// again.
        /// </summary>
        internal void RemoveExtensibleStorageData( Document doc )
        {
            _currentStorageData = new ExtensibleStorageData( doc );

            // Try to get exsisting datas first
            if( _extensibleStorageDatas.Contains( _currentStorageData ) )
            {
                // ToList takes the matches first, so the list can be changed while they are
                // removed.
                foreach( ExtensibleStorageData data in _extensibleStorageDatas.Where( data => data.IsValid( ) && data.DocumentTitle == _currentStorageData.DocumentTitle ).ToList( ) )
                {
                    _extensibleStorageDatas.Remove( data );
                }
            }
        }

        /// <summary>
        /// Builds and registers a new schema with a random GUID. Up to five GUIDs are drawn while
        /// the current one matches a schema that is already listed.
        /// </summary>
        private static Schema initializeBimProSchema( )
        {
            Guid _newGuid = Guid.NewGuid( );

            IList<Schema> listedSchemas = Schema.ListSchemas( );
            // Make sure we don't have a duplicate GUID for schema in this project
            for( int ii = 1; ii <= 5; ii++ )
            {
                Boolean bGuidAlreadyExists = listedSchemas.Any( p => p.GUID.Equals( _newGuid ) );
                if( !bGuidAlreadyExists )
                {
                    break;
                }

                _newGuid = Guid.NewGuid( );
            }

            // Generate a new schema for this new extensible storage
            SchemaBuilder schemaBuilder = new SchemaBuilder( _newGuid );

            // The name, application GUID and vendor id identify the schema. The Vendor access
            // levels limit reads and writes to add-ins that carry that vendor id.
            schemaBuilder.SetSchemaName( _schemaName );
            schemaBuilder.SetApplicationGUID( new Guid( "626c1b2d-ed09-4f63-a43b-4386e4cf2f0a" ) );
            schemaBuilder.SetVendorId( "FP1I" );
            schemaBuilder.SetReadAccessLevel( AccessLevel.Vendor );
            schemaBuilder.SetWriteAccessLevel( AccessLevel.Vendor );
            schemaBuilder.SetDocumentation( "BIMPro Schema - DO NOT DELETE" );

            // Add values into schema
            foreach( Settings settingName in _defaultSettingsValues.Keys )
            {
                // All twelve defaults are String, Int32 or Boolean, so each one passes the type
                // check below and gets a field.
                Object dataToStore = _defaultSettingsValues[settingName];

                if( isDataToStoreValidType( dataToStore ) )
                {
                    schemaBuilder.AddSimpleField( settingName.ToString( ), dataToStore.GetType( ) ); // if the data is not of expected elements, the setting is not saved
                }
            }

            return schemaBuilder.Finish( );
        }

        /// <summary>
        /// Matches the exact runtime type against the ten types that Entity.Get and Entity.Set are
        /// called with in this class.
        /// </summary>
        private static Boolean isDataToStoreValidType( Object oDataToStore )
        {
            return new List<Type>( ) { typeof( Int32 ), typeof( Int16 ), typeof( Double ), typeof( float ), typeof( Boolean ), typeof( String ), typeof( Guid ), typeof( ElementId ), typeof( UV ), typeof( XYZ ) }
              .Any( type => oDataToStore.GetType( ).Equals( type ) );
        }

        /// <summary>
        /// Writes every default back into the current entity and stores it. This includes
        /// SettingsVersion, which goes back to the assembly version.
        /// </summary>
        public void ResetSettingsToDefault()
        {
            Instance.SetValues(_defaultSettingsValues);
            save();
        }

        /// <summary>
        /// Entity changes stay in memory until SetEntity copies them onto the storage element, and
        /// a missing element is created first. Like any document change, this needs an open
        /// transaction.
        /// </summary>
        private void save()
        {
            if( _currentStorageData.DataStorage == null )
            {
                _currentStorageData.CreateDataStorage( );
            }

            _currentStorageData.DataStorage.SetEntity( _currentStorageData.Entity );
        }

        /// <summary>
        /// Does nothing when entity, field or value is null; this is how settings without a schema
        /// field are skipped. The value's runtime type picks the Set overload, so it has to match
        /// the field's declared type. Values of unlisted types are not set, and the log block
        /// writes diagnostics only when logging is initialized.
        /// </summary>
        private static void setFieldValue( Entity entity, Field field, Object oValue )
        {
            if( entity == null || field == null || oValue == null )
            {
                return;
            }

            if( Log.Instance.IsInitialized )
            {
                Boolean entityHasValue = entity != null;

                if( entity != null )
                {
                    Log.Instance.Info( "entity has value: true; " + entity.ToString( ) );
                }
                else
                {
                    Log.Instance.Info( "entity has value: false" );
                }

                Boolean fieldHasValue = field != null;

                if( fieldHasValue )
                {
                    Log.Instance.Info( "field has value: true; " + field.FieldName );
                }
                else
                {
                    Log.Instance.Info( "field has value: false" );
                }

                if( entityHasValue && fieldHasValue && entity.RecognizedField( field ) )
                {
                    Log.Instance.Info( "field is recognized: true; " + field.FieldName );
                }
                else
                {
                    Log.Instance.Info( "field is recognized: false" );
                }

                Boolean objectHasValue = oValue != null;

                if( objectHasValue )
                {
                    Log.Instance.Info( "object has value: true; " + objectHasValue.ToString( ) );
                }
                else
                {
                    Log.Instance.Info( "object has value: false" );
                }
            }



            if( oValue is Int32 )
            {
                entity.Set<Int32>( field, (Int32)oValue );
            }
            else if( oValue is Int16 )
            {
                entity.Set<Int16>( field, (Int16)oValue );
            }
            else if( oValue is Double )
            {
                entity.Set<Double>( field, (Double)oValue );
            }
            else if( oValue is float )
            {
                entity.Set<float>( field, (float)oValue );
            }
            else if( oValue is Boolean )
            {
                entity.Set<Boolean>( field, (Boolean)oValue );
            }
            else if( oValue is String )
            {
                entity.Set<String>( field, (String)oValue );
            }
            else if( oValue is Guid )
            {
                entity.Set<Guid>( field, (Guid)oValue );
            }
            else if( oValue is ElementId )
            {
                entity.Set<ElementId>( field, (ElementId)oValue );
            }
            else if( oValue is UV )
            {
                entity.Set<UV>( field, (UV)oValue );
            }
            else if( oValue is XYZ )
            {
                entity.Set<XYZ>( field, (XYZ)oValue );
            }
        }

        /// <summary>
        /// Sets one field and saves at once; a failure is logged and rethrown.
        /// </summary>
        public void SetValue( Settings settingName, Object value )
        {
            try
            {
                Field field = _currentStorageData.Schema.GetField( settingName.ToString( ) );

                setFieldValue( _currentStorageData.Entity, field, value );

                save( );
            }
            catch( Exception e )
            {
                Log.Instance.Error( e );
                throw e;
            }
        }

        /// <summary>
        /// Writes each pair into the entity and saves once at the end. Keys without a field are
        /// skipped by setFieldValue.
        /// </summary>
        public void SetValues( Dictionary<Settings, Object> settingValues )
        {
            try
            {
                foreach( KeyValuePair<Settings, Object> settingValue in settingValues )
                {
                    Field field = _currentStorageData.Schema.GetField( settingValue.Key.ToString( ) );

                    setFieldValue( _currentStorageData.Entity, field, settingValue.Value );
                }

                save( );
            }
            catch( Exception e )
            {
                Log.Instance.Error( e );
                throw e;
            }
        }

        /// <summary>
        /// Rebuilds the cache with only the entries whose document, entity, storage and schema are
        /// all still valid. It does nothing before the first Initialize.
        /// </summary>
        public void ValidateExtensibleStorageDatas( )
        {
            // Class static variable
            if( _extensibleStorageDatas == null )
            {
                return;
            }

            // Validate all 
            List<ExtensibleStorageData> validDatas = new List<ExtensibleStorageData>( );

            foreach( ExtensibleStorageData data in _extensibleStorageDatas )
            {
                if( data.IsValid( ) )
                {
                    validDatas.Add( data );
                }
            }

            _extensibleStorageDatas = validDatas;
        }

        /// <summary>
        /// Each member's name is its schema field name, and a member gets a field only if
        /// getDefaultSettingsValues has an entry for it. Renaming a member makes Initialize rebuild
        /// the schema, and the old value is not carried over, because values are copied under the
        /// new names.
        /// </summary>
        public enum Settings
        {
            SettingsVersion,

            JobNumber,
            JobID,
            JobName,

            PackageName,
            PackageID,
            DeliveryInstructions,
            Customer,
            Location,
            DueDate,

            AssociatedWithBim360,
            CustomColumnMapperSettings,
        }
    }
}
