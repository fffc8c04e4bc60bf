// Stand-in for the host's API (Revit): extensible storage, schemas and entities kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }
    public enum ContainerType { Simple, Array, Map }

    public class Field : APIObject
    {
        internal Field(Schema schema, string name, Type valueType, ContainerType container, Type keyType)
        { Schema = schema; FieldName = name; ValueType = valueType; ContainerType = container; KeyType = keyType; }
        public Schema Schema { get; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public Type KeyType { get; }
        public ContainerType ContainerType { get; }
        public string Documentation { get; internal set; } = "";
        /// <summary>
        /// Always an empty id here; Revit returns the spec that was set on the field's builder.
        /// </summary>
        public ForgeTypeId GetSpecTypeId() => new ForgeTypeId("");
        public override bool IsValidObject => true;
    }

    public class FieldBuilder
    {
        internal readonly string name; internal readonly Type type, keyType; internal readonly ContainerType container;
        internal string documentation = "";
        internal FieldBuilder(string name, Type type, ContainerType container, Type keyType) { this.name = name; this.type = type; this.container = container; this.keyType = keyType; }
        public FieldBuilder SetDocumentation(string d) { documentation = d; return this; }
        /// <summary>
        /// The spec is dropped here and never reaches the field, and Finish does not check it;
        /// Revit requires a spec for double, float, XYZ and UV fields and refuses to finish the
        /// schema without one.
        /// </summary>
        public FieldBuilder SetSpec(ForgeTypeId spec) => this;
        public FieldBuilder SetUnitType(ForgeTypeId spec) => this;
        public bool NeedsUnits() => type == typeof(double) || type == typeof(float) || type == typeof(XYZ) || type == typeof(UV);
    }

    public class SchemaBuilder
    {
        readonly Guid guid; readonly List<FieldBuilder> fields = new List<FieldBuilder>();
        string name = "", documentation = "", vendor = ""; AccessLevel read, write; Guid app;
        public SchemaBuilder(Guid guid) { this.guid = guid; }
        public SchemaBuilder SetSchemaName(string n) { if (!System.Text.RegularExpressions.Regex.IsMatch(n ?? "", "^[A-Za-z_][A-Za-z0-9_]*$")) throw new Autodesk.Revit.Exceptions.ArgumentException("The schema name is not valid."); name = n; return this; }
        public SchemaBuilder SetDocumentation(string d) { documentation = d; return this; }
        public SchemaBuilder SetVendorId(string v) { vendor = v; return this; }
        public SchemaBuilder SetReadAccessLevel(AccessLevel a) { read = a; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel a) { write = a; return this; }
        public SchemaBuilder SetApplicationGUID(Guid g) { app = g; return this; }
        public FieldBuilder AddSimpleField(string fieldName, Type type) => Add(new FieldBuilder(fieldName, type, ContainerType.Simple, null));
        public FieldBuilder AddArrayField(string fieldName, Type type) => Add(new FieldBuilder(fieldName, type, ContainerType.Array, null));
        public FieldBuilder AddMapField(string fieldName, Type keyType, Type valueType) => Add(new FieldBuilder(fieldName, valueType, ContainerType.Map, keyType));
        FieldBuilder Add(FieldBuilder f) { if (fields.Any(x => x.name == f.name)) throw new Autodesk.Revit.Exceptions.ArgumentException("A field of this name already exists."); fields.Add(f); return f; }
        public bool Ready() => name.Length > 0;
        public Schema Finish()
        {
            if (Schema.Lookup(guid) != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A schema with this GUID already exists.");
            var s = new Schema(guid, name, documentation, vendor, read, write);
            foreach (var f in fields) s.fields.Add(new Field(s, f.name, f.type, f.container, f.keyType) { Documentation = f.documentation });
            Schema.all.Add(s);
            return s;
        }
    }

    public class Schema : APIObject
    {
        internal static readonly List<Schema> all = new List<Schema>();
        internal readonly List<Field> fields = new List<Field>();
        internal Schema(Guid guid, string name, string documentation, string vendor, AccessLevel read, AccessLevel write)
        { GUID = guid; SchemaName = name; Documentation = documentation; VendorId = vendor; ReadAccessLevel = read; WriteAccessLevel = write; }
        public Guid GUID { get; }
        public string SchemaName { get; }
        public string Documentation { get; }
        public string VendorId { get; }
        public AccessLevel ReadAccessLevel { get; }
        public AccessLevel WriteAccessLevel { get; }
        public override bool IsValidObject => all.Contains(this);
        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);
        public IList<Field> ListFields() => fields.ToList();
        /// <summary>
        /// Both access checks give true in this stub, while Revit compares the schema's read and
        /// write access levels with the calling add-in's vendor id and application GUID.
        /// </summary>
        public bool ReadAccessGranted() => true;
        public bool WriteAccessGranted() => true;
        public static Schema Lookup(Guid guid) => all.FirstOrDefault(s => s.GUID == guid);
        public static IList<Schema> ListSchemas() => all.ToList();
        /// <summary>
        /// Only the schema is removed from the in-memory registry, and the permission flag is
        /// ignored; entities already stored on elements stay in place, unlike Revit, which erases
        /// them too.
        /// </summary>
        public static void EraseSchemaAndAllEntities(Schema schema, bool overrideWriteAccessWithUserPermission) => all.Remove(schema);
    }

    public class Entity : APIObject
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema; }
        public Entity(Guid schemaGuid) { Schema = Schema.Lookup(schemaGuid); }
        public Entity(Entity other) { Schema = other.Schema; foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public Schema Schema { get; }
        public Guid SchemaGUID => Schema?.GUID ?? Guid.Empty;
        public override bool IsValidObject => true;
        public bool IsValid() => Schema != null;
        public bool ReadAccessGranted() => true;
        public bool WriteAccessGranted() => true;
        public bool RecognizedField(Field f) => Schema != null && Schema.fields.Contains(f);
        Field Find(string name) => Schema?.GetField(name) ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The schema has no field '" + name + "'.");
        public T Get<T>(string fieldName) => Get<T>(Find(fieldName));
        /// <summary>
        /// The unit argument is ignored, so values come back exactly as stored; Revit converts the
        /// stored value into the unit that is given.
        /// </summary>
        public T Get<T>(string fieldName, ForgeTypeId unit) => Get<T>(Find(fieldName));
        public T Get<T>(Field field, ForgeTypeId unit) => Get<T>(field);
        public T Get<T>(Field field)
        {
            if (!IsValid()) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            // A stored value of another type falls through to the defaults below instead of
            // failing, while Revit throws when T does not match the field's type.
            if (values.TryGetValue(field.FieldName, out var v) && v is T t) return t;
            if (typeof(T) == typeof(string)) return (T)(object)"";
            if (typeof(T) == typeof(ElementId)) return (T)(object)ElementId.InvalidElementId;
            if (typeof(T) == typeof(XYZ)) return (T)(object)XYZ.Zero;
            if (typeof(T) == typeof(UV)) return (T)(object)UV.Zero;
            if (typeof(T).IsGenericType && !typeof(T).IsValueType) return (T)Activator.CreateInstance(typeof(T));
            return default(T);
        }
        public void Set<T>(string fieldName, T value) => Set(Find(fieldName), value);
        public void Set<T>(string fieldName, T value, ForgeTypeId unit) => Set(Find(fieldName), value);
        public void Set<T>(Field field, T value, ForgeTypeId unit) => Set(field, value);
        public void Set<T>(Field field, T value)
        {
            if (!IsValid()) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The entity is not valid.");
            // Neither the field's schema nor the type of the value is checked here, so any value
            // is stored under the field's name; Revit rejects a field from another schema and a
            // value of the wrong type.
            values[field.FieldName] = value;
        }
        public void Clear(string fieldName) => values.Remove(fieldName);
        public void Clear(Field field) => values.Remove(field.FieldName);
    }

    public class DataStorage : Element
    {
        public static DataStorage Create(Document document) => document.Add(new DataStorage(), BuiltInCategory.INVALID);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class Document
    {
        public void EraseSchemaAndAllEntities(ExtensibleStorage.Schema schema)
        {
            foreach (var e in Elements) if (e.entities.ContainsKey(schema.GUID)) { Changing(e); e.entities.Remove(schema.GUID); }
            ExtensibleStorage.Schema.all.Remove(schema);
        }
    }
}
