/*
 * Sorts each listed form type into one group through a lookup built once, on first use of the
 * class, and answers each group question (straight, multi-direction, joint, flange, tap, olet,
 * angled tap, tee or wye) with one lookup in it. GetFormType settles a part's form type by trying
 * sources in a fixed order and stopping at the first that gives a value: the user's override, the
 * part type, the words of the description, and last the connector count. Description matching
 * turns both the part's description and each form type's description into lowercase words with
 * single spaces between them, so a match is always on whole words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;

namespace Elements
{
    /// <summary>
    /// The rules that sort form types into groups (straight, joint, tee or wye, ...) and that
    /// work out the form type of a part from what is known of it.
    /// </summary>
    public static class FormTypes
    {
        /// <summary>
        /// Built by buildGroups during static initialisation. Every group test in the class reads
        /// it, and a form type missing from it counts as group None.
        /// </summary>
        public static readonly Dictionary<FormType, FormTypeGroup> FormTypeGroupByFormType = buildGroups();

        private static Dictionary<FormType, FormTypeGroup> buildGroups()
        {
            // Keyed by group so that each group's members read together. FormType.None is not
            // listed (UserSpecified_None is), so it reaches group None only through the fallback
            // in GetFormTypeGroup.
            var groups = new Dictionary<FormTypeGroup, FormType[]>
            {
                { FormTypeGroup.None, new[] { FormType.UserSpecified_None } },
                { FormTypeGroup.Accessory, new[] { FormType.Accessory, FormType.AccessPanel, FormType.Actuator, FormType.Adapter, FormType.Aerator, FormType.Attenuator,
                    FormType.BirdScreen, FormType.CircuitSetter, FormType.Cleanout, FormType.Damper, FormType.Diffuser, FormType.FireDamper, FormType.FlexConnector,
                    FormType.Gauge, FormType.MeshScreen, FormType.MeteringStation, FormType.Outlet, FormType.OutletBox, FormType.PTrap, FormType.Receptor, FormType.Strainer,
                    FormType.SuctionDiffuser, FormType.TubBox, FormType.Valve, FormType.ValveBox, FormType.Vent, FormType.WaterHammerArrestor, FormType.UserSpecified_Accessory } },
                { FormTypeGroup.AngledTap, new[] { FormType.AngledTap, FormType.UserSpecified_AngledTap } },
                { FormTypeGroup.Bend, new[] { FormType.Bend3PointSaddle, FormType.Bend4PointSaddle, FormType.BendKick90, FormType.BendOffset, FormType.BendStub90 } },
                { FormTypeGroup.Cap, new[] { FormType.Cap, FormType.Plug, FormType.UserSpecified_Cap } },
                { FormTypeGroup.Coupling, new[] { FormType.Coupling, FormType.HalfCoupling, FormType.Bushing, FormType.Union, FormType.UserSpecified_Coupling } },
                { FormTypeGroup.Cross, new[] { FormType.Cross, FormType.CrossCoupling, FormType.UserSpecified_Cross } },
                { FormTypeGroup.Elbow, new[] { FormType.Elbow, FormType.GooseNeck, FormType.ReturnBend, FormType.StubOutElbow, FormType.UserSpecified_Elbow } },
                { FormTypeGroup.Equipment, new[] { FormType.Equipment, FormType.AirHandlingUnit, FormType.DeAerator, FormType.DistributionUnit, FormType.DrainPan,
                    FormType.ElectricalPanel, FormType.Fan, FormType.HeaterBattery, FormType.Pump, FormType.SwitchGear, FormType.TerminalUnit, FormType.Transformer,
                    FormType.UserSpecified_Equipment } },
                { FormTypeGroup.Flange, new[] { FormType.Flange, FormType.BlindFlange, FormType.FlangeBand, FormType.FlangeWasher, FormType.Gasket, FormType.BoltSet,
                    FormType.StubEnd, FormType.UserSpecified_Flange } },
                { FormTypeGroup.Hanger, new[] { FormType.Hanger, FormType.HangerBearer, FormType.HangerPart, FormType.HoldRite, FormType.PipeSaddle, FormType.StrutClamp,
                    FormType.UBolt, FormType.Anchor, FormType.Attachment, FormType.UserSpecified_Hanger } },
                { FormTypeGroup.Joint, new[] { FormType.Joint, FormType.Braze, FormType.Groove, FormType.Press, FormType.Solder, FormType.Solvent, FormType.Thread,
                    FormType.UserSpecified_Joint } },
                { FormTypeGroup.MultiDirection, new[] { FormType.Breeches, FormType.Manifold } },
                { FormTypeGroup.Ignorable, new[] { FormType.Ignore, FormType.Canvas, FormType.CalciumShield, FormType.ScrewSet, FormType.Nut, FormType.UserSpecified_Ignorable } },
                { FormTypeGroup.Offset, new[] { FormType.Offset, FormType.UserSpecified_Offset } },
                { FormTypeGroup.OLet, new[] { FormType.OLet, FormType.Anvilet, FormType.Sockolet, FormType.Threadolet, FormType.Weldolet, FormType.UserSpecified_OLet } },
                { FormTypeGroup.Point, new[] { FormType.Point, FormType.UserSpecified_Point } },
                { FormTypeGroup.ReducerConcentric, new[] { FormType.ReducerConcentric, FormType.Transition, FormType.TransitionProfileChange, FormType.SweatBullet,
                    FormType.UserSpecified_ReducerConcentric } },
                { FormTypeGroup.ReducerEccentric, new[] { FormType.ReducerEccentric, FormType.UserSpecified_ReducerEccentric } },
                { FormTypeGroup.Straight, new[] { FormType.Straight, FormType.Nipple, FormType.Sleeve, FormType.UserSpecified_Straight } },
                { FormTypeGroup.Support, new[] { FormType.SeismicSupport, FormType.Bracket, FormType.Pad, FormType.Stanchion, FormType.SupplementalSteel, FormType.WallAnchor,
                    FormType.WeldLug, FormType.UserSpecified_Support } },
                { FormTypeGroup.Tap, new[] { FormType.Tap, FormType.FishMouth, FormType.UserSpecified_Tap } },
                { FormTypeGroup.TeeOrWye, new[] { FormType.Tee, FormType.PulledTee, FormType.UprightWye, FormType.Wye, FormType.UserSpecified_TeeOrWye } },
                { FormTypeGroup.Weld, new[] { FormType.Weld, FormType.ButtWeld, FormType.FieldWeld, FormType.MigWeld, FormType.OrbitalWeld, FormType.ShopWeld,
                    FormType.SocketWeld, FormType.UserSpecified_Weld } },
            };
            // Flattens the groups to (form type, group) pairs and keys them by form type.
            // ToDictionary throws on a duplicate key, so a form type listed under two groups stops
            // the class from initialising on first use, e.g. Nipple listed under Coupling as well
            // as Straight.
            return groups.SelectMany(g => g.Value.Select(f => (f, g.Key))).ToDictionary(x => x.f, x => x.Key);
        }

        /// <summary>
        /// An unlisted form type, FormType.None among them, gives FormTypeGroup.None rather than
        /// throwing, so each Is* test below is false for it.
        /// </summary>
        public static FormTypeGroup GetFormTypeGroup(this FormType formType)
            => FormTypeGroupByFormType.TryGetValue(formType, out FormTypeGroup group) ? group : FormTypeGroup.None;

        /// <summary>
        /// True for Straight, Nipple, Sleeve and UserSpecified_Straight, the members of the
        /// Straight group.
        /// </summary>
        public static bool IsStraight(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.Straight;

        /// <summary> Fittings whose ends point different ways (elbows, bends, tees, crosses, angled taps), whose centre is where their connector axes meet. </summary>
        public static bool IsMultiDirection(this FormType formType)
        {
            // Besides the fitting groups named above, the MultiDirection group (Breeches,
            // Manifold) counts as well. The Tap and OLet groups do not, so a tap or an olet gives
            // false here.
            switch (formType.GetFormTypeGroup())
            {
                case FormTypeGroup.Elbow:
                case FormTypeGroup.Bend:
                case FormTypeGroup.TeeOrWye:
                case FormTypeGroup.Cross:
                case FormTypeGroup.AngledTap:
                case FormTypeGroup.MultiDirection:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary> Joints and welds: what joins two parts end to end. </summary>
        public static bool IsJoint(this FormType formType)
            => formType.GetFormTypeGroup() == FormTypeGroup.Joint || formType.GetFormTypeGroup() == FormTypeGroup.Weld;

        public static bool IsFlange(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.Flange;

        /// <summary>
        /// AngledTap is its own group, so IsTap is false for an angled tap; IsAngledTap is the test
        /// for that.
        /// </summary>
        public static bool IsTap(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.Tap;

        public static bool IsOLet(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.OLet;

        public static bool IsAngledTap(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.AngledTap;

        public static bool IsTeeOrWye(this FormType formType) => formType.GetFormTypeGroup() == FormTypeGroup.TeeOrWye;

        /// <summary> Revit part types that name a form type other than their own name. </summary>
        private static readonly Dictionary<string, FormType> formTypeByPartType = new Dictionary<string, FormType>(StringComparer.OrdinalIgnoreCase)
        {
            { "TapPerpendicular", FormType.Tap }, { "TapAdjustable", FormType.AngledTap }, { "SpudPerpendicular", FormType.Tap }, { "SpudAdjustable", FormType.AngledTap },
            { "LateralTee", FormType.Wye }, { "LateralCross", FormType.Cross }, { "Pants", FormType.Breeches }, { "MultiPort", FormType.Manifold },
            { "ValveNormal", FormType.Valve }, { "ValveBreaksInto", FormType.Valve }, { "PipeFlange", FormType.Flange }, { "JunctionBox", FormType.OutletBox },
            { "PanelBoard", FormType.ElectricalPanel }, { "SwitchBoard", FormType.SwitchGear }, { "OtherPanel", FormType.ElectricalPanel },
        };

        /// <summary> Words of part descriptions that name a form type other than by its own description. </summary>
        private static readonly (string Words, FormType FormType)[] descriptionAliases =
        {
            ("concentric reducer", FormType.ReducerConcentric), ("eccentric reducer", FormType.ReducerEccentric), ("reducer", FormType.ReducerConcentric),
            ("pipe", FormType.Straight), ("duct", FormType.Straight), ("tube", FormType.Straight), ("conduit", FormType.Straight), ("cable tray", FormType.Straight),
            ("bearer", FormType.HangerBearer), ("rod", FormType.HangerPart), ("clevis", FormType.Hanger), ("olet", FormType.OLet),
        };

        /// <summary>
        /// The form type of a part. In order: a user's choice (formTypeOverride, a form type name
        /// or description, taken as its UserSpecified_ form where there is one); the Revit part type
        /// (partType, a PartType name); the words of its description (the longest form type
        /// description found in it, else an alias such as "pipe" or "reducer"); the number of its
        /// connectors (1 a cap, 3 a tee, 4 a cross). None when nothing tells. cadTypeId and
        /// elementId only name the part in the log; revitElementType (the content's source) and
        /// mappingProfile ("Default", the one mapping there is) don't change the rules.
        /// </summary>
        public static FormType GetFormType(string formTypeOverride, int connectorCount, int elementId, int cadTypeId, string description,
                                           string revitElementType, string partType, string mappingProfile)
        {
            // A blank or whitespace override is skipped. An override that names no form type in
            // either of the forms tried also falls through to the part type, and no log entry is
            // written for it.
            if (!string.IsNullOrWhiteSpace(formTypeOverride))
            {
                // The UserSpecified_ form is tried first with spaces removed, e.g. "Tee Or Wye"
                // becomes "UserSpecified_TeeOrWye". Only when that gives no value is the override
                // tried as written, spaces kept. Unlike the part type step, a result of None is
                // not rejected here.
                FormType? chosen = ("UserSpecified_" + formTypeOverride.Replace(" ", "")).GetEnum<FormType>() ?? formTypeOverride.GetEnum<FormType>();
                if (chosen.HasValue)
                    return chosen.Value;
            }

            if (!string.IsNullOrWhiteSpace(partType))
            {
                // The table of part types is checked before the enum names and ignores case, e.g.
                // "lateraltee" gives Wye and "MultiPort" gives Manifold.
                if (formTypeByPartType.TryGetValue(partType, out FormType byPart))
                    return byPart;
                FormType? named = partType.GetEnum<FormType>();
                // A part type that parses as FormType.None counts as no answer, so the description
                // and the connector count still get a say.
                if (named.HasValue && named.Value != FormType.None)
                    return named.Value;
            }

            // Reached only when neither the override nor the part type gave a form type.
            FormType? byDescription = fromDescription(description);
            if (byDescription.HasValue)
                return byDescription.Value;

            // The last resort goes by connector count alone: 1 gives Cap, 3 gives Tee and 4 gives
            // Cross. A count of 0, 2, or 5 and more decides nothing and ends in None.
            switch (connectorCount)
            {
                case 1: return FormType.Cap;
                case 3: return FormType.Tee;
                case 4: return FormType.Cross;
            }

            // Logged only on this path, so each part left without a form type leaves one debug
            // line naming it.
            Log.Instance.Debug($"No form type for element {elementId} (CID {cadTypeId}, \"{description}\", {revitElementType}, {partType})");
            return FormType.None;
        }

        private static FormType? fromDescription(string description)
        {
            // A null, empty or whitespace description gives null, which sends the caller on to the
            // connector count.
            if (string.IsNullOrWhiteSpace(description))
                return null;
            // Lowercases the text, turns each run of characters other than a to z and 0 to 9 into
            // one space, and pads both ends with a space. For example, "90° Elbow-LR" becomes " 90
            // elbow lr ".
            string text = " " + Regex.Replace(description.ToLowerInvariant(), @"[^a-z0-9]+", " ") + " ";
            // Only whole words match, because the searched words must sit between spaces. "elbow"
            // is found in " 90 elbow lr " but "elbo" is not, and "pipe" is not found in " pipeline
            // ".
            bool has(string words) => text.Contains(" " + words + " ");

            FormType? best = null;
            int bestLength = 0;
            // Scans every form type and keeps the one whose normalised description is the longest
            // found, so a more specific name beats a shorter one that it contains.
            foreach (FormType formType in EnumExtensions.GetEnumValues<FormType>())
            {
                // None and the UserSpecified_ members are skipped, so a description alone never
                // yields a user-specified form type.
                if (formType == FormType.None || formType.ToString().StartsWith("UserSpecified_"))
                    continue;
                // Normalised like the text but trimmed, since has adds its own spaces. A
                // description that normalises to nothing has length 0 and can never win.
                string words = Regex.Replace(formType.GetDescription().ToLowerInvariant(), @"[^a-z0-9]+", " ").Trim();
                // The strictly longer match wins, so on equal length the form type met first in
                // enum order stays. If one form type's words were "tee" (3 characters) and
                // another's "pulled tee" (10), then " pulled tee 2 " would give the second.
                if (words.Length > bestLength && has(words))
                {
                    best = formType;
                    bestLength = words.Length;
                }
            }
            // The aliases are consulted only when no form type description matched at all.
            if (best.HasValue)
                return best;
            // Aliases are taken in array order and the first hit wins, which is why the two
            // qualified reducers come before plain "reducer". Once the aliases are reached,
            // "eccentric reducer 4x2" gives ReducerEccentric while "reducer 4x2" gives
            // ReducerConcentric.
            foreach (var alias in descriptionAliases)
                if (has(alias.Words))
                    return alias.FormType;
            // Null when neither stage matched; GetFormType then falls back on the connector count.
            return null;
        }
    }
}
