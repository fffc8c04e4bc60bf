using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Electrical
{
    /// <summary>
    /// Wires, WiresQuantity and WiresReelResistance are parallel by index. Methods that find the
    /// lengths differ fall back to 0, null, Unknown or 1.
    /// </summary>
    public class ConduitPullSettings
    {
        /// <summary>
        /// Construct usable defaults or empty variables.
        /// </summary>
        public ConduitPullSettings()
        {
            Wires = new List<WireRecord>();
            WiresQuantity = new List<int>();
            WiresReelResistance = new List<double>();
            // Shown as "60.0%" in OutputText.
            SafetyFactor = 0.6;
            MaximumTotalBendAngle = 270;
            UseReelResistanceMultiplier = true;
            ReelResistanceMultiplier = 25;
            ConduitInsideDiameter = 0; //Wire configuration stays Unknown while left at 0.
        }

        /// <summary>
        /// Generate the string representation of the current pulling settings for debugging purposes.
        /// </summary>
        /// <returns>
        /// String representation of the current pulling settings
        /// </returns>
        public string OutputText()
        {
            string output = "";

            // The ID stays empty when no wire has a positive quantity.
            if (WireWithLowestTensileStrength() != null)
            {
                output = WireWithLowestTensileStrength().ID;
            }

            string wires = "";
            foreach (var wire in Wires)
            {
                if (!string.IsNullOrEmpty(wires))
                {
                    wires += ";";
                }
                wires += wire.ID;
            }

            string text = "\nSETTINGS:  LowestStrengthWire=" + output + "  Wires=" + wires + "  NumberOfWires=" + TotalWireQuantity().ToString()
                + "  SafetyFactor=" + (SafetyFactor * 100).ToString("F1") + "%  WireConfiguration=" + WireConfiguration()
                + "  MaxTotalBend=" + MaximumTotalBendAngle;
            if (UseReelResistanceMultiplier)
            {
                text += " deg  ReelMultiplier=" + ReelResistanceMultiplier;
            }
            else
            {
                text += " deg  ReelResistance=" + TotalReelResistance() + " lbs";
            }
            return text;
        }

        /// <summary>
        /// Stores all the wire types being pulled.
        /// </summary>
        public List<WireRecord> Wires { get; private set; }

        /// <summary>
        /// Stores the quantity of each wire type being simultaneously pulled.
        /// The two wire inputs would be the pulled wire description and quantity.
        /// </summary>
        public List<int> WiresQuantity { get; private set; }

        /// <summary>
        /// Stores the projected pound force due to reel and spool inefficiency.
        /// The two wire inputs would be the pulled wire description and reel setup force.
        /// </summary>
        public List<double> WiresReelResistance { get; private set; }

        /// <summary>
        /// Fraction of the wire strength that is allowed during the pull.
        /// </summary>
        public double SafetyFactor { get; set; }

        /// <summary>
        /// Stores the maximum allowed total bend angle of the pull, in degrees.
        /// </summary>
        public double MaximumTotalBendAngle { get; set; }

        /// <summary>
        /// Determines if the ReelResistanceMultiplier is checked (true), or the reel resistance control is checked (false).
        /// </summary>
        public bool UseReelResistanceMultiplier { get; set; }

        /// <summary>
        /// If the checkbox is checked, then use Multipler, else UI control with reel resistance
        /// </summary>
        public double ReelResistanceMultiplier { get; set; }

        /// <summary>
        /// Track the pulling conduit's inside duct diameter to determine the wire configuration that is optimal.
        /// </summary>
        public double ConduitInsideDiameter { get; set; }

        /// <summary>
        /// Total number of wires pulled simultaneously over all wire types.
        /// </summary>
        /// <returns></returns>
        public int TotalWireQuantity()
        {
            // Mismatched list lengths give 0, which also makes WireConfiguration Unknown and the
            // correction factor 1.
            if (Wires.Count == WiresQuantity.Count)
            {
                return WiresQuantity.Sum(x => x);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Determines the wire arrangement in the conduit from the wire quantity and the ratio of the
        /// conduit inside diameter to the largest wire outside diameter.
        /// Complex = more than 4 wires
        /// </summary>
        /// <returns></returns>
        public MepSystems.Model.WireConfigurationType WireConfiguration()
        {
            MepSystems.Model.WireConfigurationType wireConfiguration = MepSystems.Model.WireConfigurationType.Unknown;
            int iWireQuantity = TotalWireQuantity();
            WireRecord widestWire = WireWithLargestOutsideDiameter();
            // Unknown is kept when no wire has a positive quantity, when the diameter is still 0,
            // or when the total quantity is not positive.
            if (widestWire != null && ConduitInsideDiameter > 0 && iWireQuantity > 0)
            {
                switch (iWireQuantity)
                {
                    case 1: wireConfiguration = MepSystems.Model.WireConfigurationType.Single; break;
                    case 2: wireConfiguration = MepSystems.Model.WireConfigurationType.Triangular; break;
                    case 3:
                        // Both diameters must be in the same unit. For example, 4.0 / 1.5 ≈ 2.67
                        // gives Cradled.
                        if (ConduitInsideDiameter / widestWire.Diameter < 2.5)
                        {
                            wireConfiguration = MepSystems.Model.WireConfigurationType.Triangular;
                        }
                        else
                        {
                            wireConfiguration = MepSystems.Model.WireConfigurationType.Cradled;
                        }
                        break;
                    case 4:
                        if (ConduitInsideDiameter / widestWire.Diameter < 3.0)
                        {
                            wireConfiguration = MepSystems.Model.WireConfigurationType.Diamond;
                        }
                        else
                        {
                            wireConfiguration = MepSystems.Model.WireConfigurationType.Cradled;
                        }
                        break;
                    // Five or more wires give Complex regardless of diameter.
                    default: wireConfiguration = MepSystems.Model.WireConfigurationType.Complex; break;
                }
            }
            return wireConfiguration;
        }

        /// <summary>
        /// Get the wire with the lowest tensile strength.
        /// </summary>
        public WireRecord WireWithLowestTensileStrength()
        {
            WireRecord wireRecord = null;

            if (Wires.Count == WiresQuantity.Count)
            {
                for (int i = 0; i < Wires.Count; i++)
                {
                    // Wire types with quantity 0 are ignored. On a tie the earlier wire is kept,
                    // because the comparison is strict.
                    if (WiresQuantity[i] > 0)
                    {
                        if (wireRecord == null || Wires[i].TensileStrength < wireRecord.TensileStrength)
                        {
                            wireRecord = Wires[i];
                        }
                    }
                }
            }
            if (wireRecord == null)
            {
                BradeLia.Logging.Log.Instance.Debug("WireWithLowestTensileStrength() is failing");
            }
            return wireRecord;
        }

        /// <summary>
        /// Get the wire with the lowest sidewall strength.
        /// </summary>
        public WireRecord WireWithLowestSidewallStrength()
        {
            WireRecord wireRecord = null;

            if (Wires.Count == WiresQuantity.Count)
            {
                for (int i = 0; i < Wires.Count; i++)
                {
                    if (WiresQuantity[i] > 0)
                    {
                        if (wireRecord == null || Wires[i].SidewallStrength < wireRecord.SidewallStrength)
                        {
                            wireRecord = Wires[i];
                        }
                    }
                }
            }
            if (wireRecord == null)
            {
                BradeLia.Logging.Log.Instance.Debug("WireWithLowestSidewallStrength() is failing");
            }
            return wireRecord;
        }

        /// <summary>
        /// Get the wire with the Largest Outside Diameter which is required to determine worst case sidewall pressure.
        /// </summary>
        /// <returns></returns>
        public WireRecord WireWithLargestOutsideDiameter()
        {
            WireRecord wireRecord = null;

            if (Wires.Count == WiresQuantity.Count)
            {
                for (int i = 0; i < Wires.Count; i++)
                {
                    if (WiresQuantity[i] > 0)
                    {
                        if (wireRecord == null || Wires[i].Diameter > wireRecord.Diameter)
                        {
                            wireRecord = Wires[i];
                        }
                    }
                }
            }
            if (wireRecord == null)
            {
                BradeLia.Logging.Log.Instance.Error("WireWithLargestOutsideDiameter() is failing");
            }
            return wireRecord;
        }

        /// <summary>
        /// Calculate the initial resistance of the wire when wrapped about the reel.
        /// </summary>
        public double TotalReelResistance()
        {
            double totalReelResistance = 0;

            // The reel list must also match in length, otherwise the result is 0. With the
            // multiplier, 3 wires · 25 · 0.5 lbs/ft = 37.5 lbs.
            if (Wires.Count == WiresQuantity.Count && Wires.Count == WiresReelResistance.Count)
            {
                for (int i = 0; i < Wires.Count; i++)
                {
                    if (UseReelResistanceMultiplier)
                    {
                        totalReelResistance += WiresQuantity[i] * ReelResistanceMultiplier * Wires[i].WeightPerFoot;
                    }
                    else
                    {
                        totalReelResistance += WiresQuantity[i] * WiresReelResistance[i];
                    }
                }
            }
            return totalReelResistance;
        }

        /// <summary>
        /// Calculate the combined weight per foot of simultaneously pulled wires.
        /// </summary>
        public double TotalWeightPerFoot()
        {
            double totalWeightPerFoot = 0;

            if (Wires.Count == WiresQuantity.Count)
            {
                for (int i = 0; i < Wires.Count; i++)
                {
                    totalWeightPerFoot += WiresQuantity[i] * Wires[i].WeightPerFoot; 
                }
            }
            return totalWeightPerFoot;
        }

        /// <summary>
        /// As simultaneously pulled wires affect each others sidewall pressure in the termination.
        /// </summary>
        /// <returns>
        /// Average weighted factor of the wires' degree of jamming in the conduit cross-section.
        /// </returns>
        public double CombinedWeightCorrectionFactor()
        {
            double combinedWeightCorrectionFactor = 1;

            if (Wires.Count == WiresQuantity.Count && TotalWireQuantity() > 0 && ConduitInsideDiameter > 0)
            {
                //Average weighted factor of the wires' degree of jamming in the conduit cross-section.
                double weightPerFootFactor = 0;

                for (int i = 0; i < Wires.Count; i++)
                {
                    if (WiresQuantity[i] > 0)
                    {
                        // The configuration depends only on totals, so every wire type here uses
                        // the same case.
                        switch (WireConfiguration())
                        {
                            // Triangular: 1/√(1 − (d/(D−d))²). For example, d = 1 and D = 3 give
                            // 1/√0.75 ≈ 1.155. When D ≤ 2d the root is of zero or a negative
                            // number, giving infinity or NaN.
                            case MepSystems.Model.WireConfigurationType.Triangular: weightPerFootFactor += WiresQuantity[i] * (1 / Math.Sqrt(1 - Math.Pow(Wires[i].Diameter / (ConduitInsideDiameter - Wires[i].Diameter), 2))); break;
                            // Cradled: 1 + 4/3·(d/(D−d))². For example, a ratio of 0.5 gives ≈
                            // 1.333.
                            case MepSystems.Model.WireConfigurationType.Cradled: weightPerFootFactor += WiresQuantity[i] * (1 + (4.0 / 3.0) * Math.Pow(Wires[i].Diameter / (ConduitInsideDiameter - Wires[i].Diameter), 2)); break;
                            // Diamond: 1 + 2·(d/(D−d))². For example, a ratio of 0.5 gives 1.5.
                            case MepSystems.Model.WireConfigurationType.Diamond: weightPerFootFactor += WiresQuantity[i] * (1 + 2 * Math.Pow(Wires[i].Diameter / (ConduitInsideDiameter - Wires[i].Diameter), 2)); break;
                            case MepSystems.Model.WireConfigurationType.Complex: weightPerFootFactor += WiresQuantity[i] * 1.4; break; //Represents more than 4 cables.
                            case MepSystems.Model.WireConfigurationType.Single:
                            case MepSystems.Model.WireConfigurationType.Unknown: weightPerFootFactor += WiresQuantity[i]; break; //Assume no reduction.
                            default: break;
                        }
                    }
                }
                // This is a quantity-weighted average, and the divisor is above 0 because of the
                // guard. For example, two wires at 1.155 average to 1.155.
                combinedWeightCorrectionFactor = weightPerFootFactor / TotalWireQuantity();
            }
            return combinedWeightCorrectionFactor;
        }

        /// <summary>
        /// The total pulling tension allowed should consider the lowest tensile strength of any pulled wire multiplied by the safety factor.
        /// </summary>
        /// <returns>Total number of pounds of tension that the lowest strength wire can handle.</returns>
        public double AllowableTotalTension()
        {
            double allowableTotalTension = 0;

            WireRecord wireRecord = WireWithLowestTensileStrength();
            if (wireRecord != null)
            {
                // The weakest wire's strength is multiplied by the total wire count. For example,
                // 500 lbs · 3 · 0.6 = 900 lbs.
                allowableTotalTension = wireRecord.TensileStrength * TotalWireQuantity() * SafetyFactor;
            }
            return allowableTotalTension;
        }

        /// <summary>
        /// The total sidewall pressure allowed should consider the lowest sidewall strength of any pulled wire multiplied by the safety factor.
        /// </summary>
        /// <returns>Total number of pounds force that the lowest strength wire can handle for force normal to the direction of travel.</returns>
        public double AllowableSidewallPressure()
        {
            double allowableSidewallPressure = 0;

            WireRecord wireRecord = WireWithLowestSidewallStrength();
            if (wireRecord != null)
            {
                // This is not scaled by wire count. For example, 1000 lbs/ft · 0.6 = 600 lbs/ft.
                allowableSidewallPressure = wireRecord.SidewallStrength * SafetyFactor;
            }
            return allowableSidewallPressure;
        }
    }
}
