/*
 * Models one segment of a hanger name. The segment's text is either the literal TextEntryValue or
 * the HangerPartProperty string, followed by a delimiter. Order drives sorting through CompareTo.
 */
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace ObroLix.Hangers
{
    public class HangerNamePart : IViewModel, IComparable<HangerNamePart>
    {
        /// <summary>
        /// Each setter names DisplayValue alongside the change, because DisplayValue is composed
        /// from these values rather than stored.
        /// </summary>
        public bool IsTextEntry { get { return Get<bool>("IsTextEntry", null, true); } set { SetNotifyValidate(value, "DisplayValue"); } }
        public string TextEntryValue { get { return Get<string>("TextEntryValue", null, "H"); } set { SetNotifyValidate(value, "DisplayValue"); } }
        public string HangerPartProperty { get { return Get<string>("HangerPartProperty", null, null); } set { SetNotifyValidate(value, "DisplayValue"); } }
        public string Delimiter { get { return Get<string>("Delimiter", null, "-"); } set { SetNotifyValidate(value, "DisplayValue"); } }
        public int Order { get { return Get<int>("Order", null, 0); } set { SetNotifyValidate(value, "DisplayValue"); } }

        public HangerNamePart()
        {

        }

        public HangerNamePart Clone()
        {
            return CloneFields<HangerNamePart>();
        }

        public int CompareTo(HangerNamePart other)
        {
            // Sorts by Order alone, so equal orders compare as ties. Other must be non-null, since
            // its Order is read directly.
            return Order.CompareTo(other.Order);
        }

        [XmlIgnore]
        public string DisplayValue
        {
            get
            {
                // With IsTextEntry true, TextEntryValue "H" and Delimiter "-", this yields "H-".
                // The delimiter is appended on every part.
                return (IsTextEntry ? TextEntryValue : HangerPartProperty) + Delimiter;
            }
        }

        [XmlIgnore]
        public bool IsSelected { get { return Get<bool>("IsSelected", null, true); } set { SetNotifyValidate(value, (List<string>)null); } }
    }
}
