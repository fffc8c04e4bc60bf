/*
 * Defines an abstract field point with an integer ID, owner, name, description, status, type and a
 * position held as three Length values, plus a comparer for collections. FieldPointComparer
 * matches points by ID, while IFieldPoint.Equals matches them by Name. So which of the two a
 * collection or LINQ call uses decides which points count as duplicates.
 */
using BradeLia.Maths.Units;
using BradeLia.PropertyData;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Xml.Serialization;

namespace FieldPoints
{
    /// <summary>
    /// Pass this to a collection or LINQ call to match points by ID, so two points with the same ID
    /// match even if their names differ. Both arguments must be non-null, since ID is read from
    /// each.
    /// </summary>
    internal class FieldPointComparer: EqualityComparer<IFieldPoint>
    {
        public override bool Equals(IFieldPoint x, IFieldPoint y)
        {
            return x.ID == y.ID;
        }

        public override int GetHashCode(IFieldPoint obj)
        {
            return obj.ID.GetHashCode();
        }
    }
    public abstract class IFieldPoint : IEquatable<IFieldPoint>
    {
        #region Private members
        private int _id;
        private string _ownerId;
        private string _description;
        protected string _name;
        private FieldPointStatus _status;
        protected FieldPointType _type;
        private ConversionType _conversionType;
        #endregion Private members

        #region Dynamic Properties
        public abstract string NameDisplay { get; }
        public int ID { get => _id; set => _id = value; }
        public string OwnerId { get => _ownerId; set => _ownerId = value; }
        public bool Nested { get; set; }
        public string Host { get; set; }

        public string IDParameter { get; set; }
        public string Description { get => _description; set => _description = value; }
        public string Name { get => _name; set => _name = value; }
        public FieldPointStatus Status { get => _status; set => _status = value; }
        #endregion Dynamic Properties

        #region Other Properties
        internal FieldPointType PointType { get => _type; set => _type = value; }
        internal ConversionType ConversionType { get => _conversionType; set => _conversionType = value; }
        
        public Length X { get; set; }
        public Length Y { get; set; }
        public Length Z { get; set; }
        public Vector3 Location
        {
            get
            {
                // Built fresh on every read from the Value of X, Y and Z, each narrowed to float,
                // so the vector keeps only single precision.
                return new Vector3((float)X.Value, (float)Y.Value, (float)Z.Value);
            }
        }
        #endregion Other Properties

        #region Constructors
        protected IFieldPoint()
        {
        }
        #endregion Constructors

        #region Read-Only Properties

        public abstract string PointTypeDisplay { get; }
        #endregion Read-Only Properties
        /// <summary>
        /// Compares Name with ordinal string equality, not ID as FieldPointComparer does. The other
        /// point must be non-null.
        /// </summary>
        public bool Equals(IFieldPoint other)
        {
            return this.Name == other.Name;
        }

    }
}
