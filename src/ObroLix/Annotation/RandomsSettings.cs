/*
 * Defines one rule of the randoms settings and the XML-serialized container holding the rules and
 * the custom length and end-prep choices. RandomsRule stores its values through the Get/SetNotify
 * helpers of its view-model base, so UI bindings see changes. Properties marked XmlIgnore are not
 * written to the settings file. A rule's identity is its ID alone: Equals, GetHashCode and the
 * operators compare only the Guid. Two rules with the same values but different IDs are therefore
 * unequal.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Enumerations;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;

namespace ObroLix.Annotation
{
    public class RandomsRule : IViewModel, IBIMProSettingsRuleExpandable, IEquatable<RandomsRule>
    {
        public bool HasExpandedCard => true;

        /// <summary>
        /// Each new instance gets a fresh Guid; on deserialization the public setter restores the
        /// saved ID.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();
        public string RuleName 
        { 
            get => Get<string>();
            set => SetNotifyValidate(value);
        }

        public bool IsSelected 
        {
            get => Get<bool>();
            set => SetNotify(value); 
        }

        [XmlIgnore]
        public bool IsBeingEdited
        {
            get => Get<bool>();
            set => SetNotify(value); 
        }


        // end preps

        public string CustomLength
        {
            get => Get<string>();
            set => SetNotifyValidate(value); 
        }

        public bool AddRandomToLength
        {
            get => Get<bool>();
            set => SetNotify(value); 
        }

        public EndPrepsReadingOptions EndPrepsOption
        {
            get => Get<EndPrepsReadingOptions>();
            set => SetNotify(value);
        }

        public bool UseInterpretedEndPreps
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public string CustomEndPrep 
        {
            get => Get<string>();
            set => SetNotifyValidate(value);
        }

        public ArrowGrid.Direction SelectedDirection
        {
            // Falls back to RightToLeft when no value has been stored yet.
            get => Get<ArrowGrid.Direction>(nameof(SelectedDirection), null, ArrowGrid.Direction.RightToLeft); 
            set => SetNotify(value);
        }

        [XmlIgnore]
        public System.Numerics.Vector3 VectorDirection
        {
            get => Get<System.Numerics.Vector3>();
            set => SetNotify(value);
        }

        public RandomsRule()
        {
        }
        
        /// <summary>
        /// Copies every setting except ID and IsBeingEdited; because the new rule makes its own
        /// Guid, the clone never equals its source.
        /// </summary>
        public RandomsRule CloneRandomsRule()
        {
            return new RandomsRule()
            {
                RuleName = this.RuleName,
                IsSelected = this.IsSelected,

                EndPrepsOption = this.EndPrepsOption,
                UseInterpretedEndPreps = this.UseInterpretedEndPreps,
                CustomEndPrep = this.CustomEndPrep,
                CustomLength = this.CustomLength,
                SelectedDirection = this.SelectedDirection,
                VectorDirection = this.VectorDirection,
                AddRandomToLength = this.AddRandomToLength
            };
        }

        public System.Windows.Controls.UserControl GetCollapsedCard()
        {
            return new UI.RandomsCollapsedControl();
        }

        public System.Windows.Controls.UserControl GetExpandedCard()
        {
            return new UI.RandomsExpandedControl();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RandomsRule);
        }

        /// <summary>
        /// Equality rests on ID only, so edits to a rule's other values don't change whether it
        /// matches.
        /// </summary>
        public bool Equals(RandomsRule other)
        {
            return other != null &&
                   ID.Equals(other.ID);
        }

        public override int GetHashCode()
        {
            // Hashes only the ID, matching Equals, so a rule stays findable in hash sets after its
            // other values change.
            return 1213502048 + ID.GetHashCode();
        }

        IBIMProSettingsRuleBase ICloneable<IBIMProSettingsRuleBase>.Clone()
        {
            return CloneRandomsRule();
        }

        public static bool operator ==(RandomsRule left, RandomsRule right)
        {
            // The default comparer treats two nulls as equal, a null and a rule as unequal, and
            // otherwise calls Equals(RandomsRule).
            return EqualityComparer<RandomsRule>.Default.Equals(left, right);
        }

        public static bool operator !=(RandomsRule left, RandomsRule right)
        {
            return !(left == right);
        }
    }

    public class RandomsSettings : ISettingsXML
    {
        /// <summary>
        /// These lists start empty, so settings that never set them still give empty lists and not
        /// null.
        /// </summary>
        public List<RandomsRule> Rules { get; set; } = new List<RandomsRule>();
        public List<string> CustomLengths { get; set; } = new List<string>();
        public List<string> CustomEndPreps { get; set; } = new List<string>();
        public BRADELIA_Version SettingsVersion { get; set; }
    }
}
