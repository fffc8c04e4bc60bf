using System;
using System.Security.Cryptography;
using System.Text;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Data
{
    /// <summary>
    /// Names one property that the add-in reads or writes on model elements (see KeyDefs): a
    /// parameter (by its shared-parameter GUID, or by name), a built-in parameter, or a property
    /// of the element's class. Key is what identifies it among an item's properties.
    /// </summary>
    public class KeyDefinition : IEquatable<KeyDefinition>
    {
        /// <summary> The namespace of the shared-parameter GUIDs made from parameter names (SharedParameterGuid). </summary>
        private static readonly Guid sharedParameterNamespace = new Guid("d368cb10-26a3-41ff-94ae-d398fdbc7321");

        public KeyDefinition(string propertyName, PropertySource source, Guid guid = default(Guid), string parameterName = null, string builtInParameter = null)
        {
            PropertyName = propertyName;
            Source = source;
            GUID = guid;
            ParameterName = parameterName ?? propertyName;
            BuiltInParameter = builtInParameter;
        }

        /// <summary> The name the property is shown under. </summary>
        public string PropertyName { get; }

        /// <summary> The name of the parameter in the model. </summary>
        public string ParameterName { get; }

        /// <summary> The shared parameter's GUID; empty for parameters found by name and for class properties. </summary>
        public Guid GUID { get; }

        public PropertySource Source { get; }

        /// <summary> The BuiltInParameter member of a built-in parameter (e.g. ELEM_TYPE_PARAM); null otherwise. </summary>
        public string BuiltInParameter { get; }

        public string Key => Source == PropertySource.ClassProperty ? ClassPropertyKey(PropertyName)
                             : Source == PropertySource.RevitCustomData ? CustomDataKey(PropertyName)
                             : Source == PropertySource.BIMProHangerProperty || Source == PropertySource.CalculatedValue ? CalculatedKey(PropertyName)
                             : ParameterKey(GUID, ParameterName);

        public PropertyKey PropertyKey => new PropertyKey(Key, PropertyName, Source);

        /// <summary> The key of a parameter: by its GUID when it is shared, else by its name. </summary>
        public static string ParameterKey(Guid guid, string name) => "Parameter:" + (guid != Guid.Empty ? guid.ToString() : name);

        public static string ClassPropertyKey(string name) => "Class:" + name;

        public static string CustomDataKey(string name) => "CustomData:" + name;

        public static string CalculatedKey(string name) => "Calculated:" + name;

        /// <summary>
        /// The GUID of the add-in's shared parameter named parameterName: a name-based GUID
        /// (RFC 4122 version 3), so the parameter made in a model and the lookups agree.
        /// </summary>
        public static Guid SharedParameterGuid(string parameterName)
        {
            byte[] space = sharedParameterNamespace.ToByteArray();
            swapByteOrder(space);
            byte[] hash;
            using (var md5 = MD5.Create())
            {
                md5.TransformBlock(space, 0, space.Length, null, 0);
                byte[] name = Encoding.UTF8.GetBytes(parameterName);
                md5.TransformFinalBlock(name, 0, name.Length);
                hash = md5.Hash;
            }
            var bytes = new byte[16];
            Array.Copy(hash, bytes, 16);
            bytes[6] = (byte)((bytes[6] & 0x0F) | 0x30);
            bytes[8] = (byte)((bytes[8] & 0x3F) | 0x80);
            swapByteOrder(bytes);
            return new Guid(bytes);
        }

        /// <summary> Between Guid's byte order and the RFC's. </summary>
        private static void swapByteOrder(byte[] guid)
        {
            void swap(int a, int b) { byte t = guid[a]; guid[a] = guid[b]; guid[b] = t; }
            swap(0, 3); swap(1, 2); swap(4, 5); swap(6, 7);
        }

        public bool Equals(KeyDefinition other) => other != null && Key == other.Key;

        public override bool Equals(object obj) => Equals(obj as KeyDefinition);

        public override int GetHashCode() => Key.GetHashCode();

        public override string ToString() => PropertyName;
    }
}
