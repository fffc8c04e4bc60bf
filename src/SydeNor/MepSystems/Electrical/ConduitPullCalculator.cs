using BradeLia.Logging;
using System;
using System.Linq;

namespace SydeNor.MepSystems.Electrical
{
    /// <summary>
    /// Generate pulling results from a wire pulling tree and known wires being pulled.
    /// </summary>
    public class ConduitPullCalculator
    {
        private MepSystems.Model.SystemGraph _SystemGraph;
        private ConduitPullSettings _ConduitPullSettings;
        private ConduitPullResults _ConduitPullResults;

        /// <summary>
        /// Constructor storing the pulling geometry, the settings and the results to fill in.
        /// </summary>
        /// <param name="systemGraph">Contains the conduit pulling geometry and all connection parts</param>
        /// <param name="conduitPullSettings">Contains the wires/cables to be pulled and their physical reel condition</param>
        /// <param name="conduitPullResults">Contains the pulling tension and wire sidewall pressure</param>
        public ConduitPullCalculator(MepSystems.Model.SystemGraph systemGraph, ConduitPullSettings conduitPullSettings, ref ConduitPullResults conduitPullResults)
        {
            _SystemGraph = systemGraph;
            _ConduitPullSettings = conduitPullSettings;
            _ConduitPullResults = conduitPullResults;
        }

        /// <summary>
        /// Generates the pulling tension and related information.
        /// </summary>
        /// <returns>
        /// Full string representation of the wire pull calculation
        /// </returns>
        public string CalculatePull()
        {
            string sOutput = "";

            sOutput += _ConduitPullSettings.OutputText(); //Appends information for display.
            _ConduitPullResults.PullSettings = _ConduitPullSettings.OutputText();

            // Display information.
            sOutput += _SystemGraph.OutputTextShort();
            _ConduitPullResults.SystemDescription = _SystemGraph.OutputTextShort();

            foreach (var wireRecord in _ConduitPullSettings.Wires) //All wires should have quantity of at least 1.
            {
                sOutput += wireRecord.OutputText();
                _ConduitPullResults.WireData = wireRecord.OutputText();
            }
            _ConduitPullResults.TotalReelResistance = _ConduitPullSettings.TotalReelResistance();
            sOutput += "\nTOTAL REEL RESISTANCE = " + _ConduitPullResults.TotalReelResistance.ToString("F1") + " lbs";
            _ConduitPullResults.AllowableTotalTension = _ConduitPullSettings.AllowableTotalTension();
            sOutput += "\nALLOWABLE TOTAL TENSION = " + _ConduitPullResults.AllowableTotalTension.ToString("F1") + " lbs";
            _ConduitPullResults.AllowableSidewallPressure = _ConduitPullSettings.AllowableSidewallPressure();
            sOutput += "\nALLOWABLE SIDEWALL PRESSURE = " + _ConduitPullResults.AllowableSidewallPressure.ToString("F1") + " lbs/ft";
            _ConduitPullResults.AllowableTotalBendAngle = _ConduitPullSettings.MaximumTotalBendAngle;
            sOutput += "\nALLOWABLE TOTAL BEND ANGLE = " + _ConduitPullResults.AllowableTotalBendAngle.ToString("F1") + " degrees";
            
            sOutput += "\nPART  TENSION [lbs]   SIDEWALL [lbs/ft]   TOTAL BEND [degrees]   ( * indicates Failure )"; //Header for the following output table.

            // Placeholder until the results are filled in by calculations.
            _ConduitPullResults.TensionResult = "Acceptable";
            _ConduitPullResults.SidewallPressureResult = "Acceptable";
            _ConduitPullResults.TotalBendAngleResult = "Acceptable";
            _ConduitPullResults.Settings = _ConduitPullSettings.OutputText().Replace("\n", "");

            // Walk the pulling tree and include all conduit elements.
            CalculatePullAtNodeOrConnection(_SystemGraph.SystemNode, null, _ConduitPullSettings.TotalReelResistance(), ref sOutput);
            sOutput += "\nTOTAL TENSION = " + _ConduitPullResults.MaxTension.ToString("F1") + " lbs - " + _ConduitPullResults.TensionResult;
            sOutput += "\nSIDEWALL PRESSURE = " + _ConduitPullResults.MaxSidewallPressure.ToString("F1") + " lbs/ft - " + _ConduitPullResults.SidewallPressureResult;
            sOutput += "\nTOTAL BEND ANGLE = " + _ConduitPullResults.TotalBendAngle.ToString("F1") + " degrees - " + _ConduitPullResults.TotalBendAngleResult;
            sOutput += "\nTOTAL LENGTH = " + _ConduitPullResults.TotalLength.ToString("F2") + " ft";

            return sOutput;
        }

        /// <summary>
        /// This function is called for the system graph starting at the termination. 
        /// The function iterates through SingleConnections then the ChildNodes,
        /// updating the tension along each conduit. 
        /// Any value determined to be a failure due to exceeding maximum stress/strain is indicated with *.
        /// When the function returns the maximum tension value in the graph object it is called from.
        /// When no conduit is found, the starting tension is carried on to the connections and child nodes and returned.
        /// </summary>
        private double CalculatePullAtNodeOrConnection(MepSystems.Model.SystemNode systemNode, MepSystems.Model.Connection connection, double dPullStart, ref string sOutput)
        {
            _ConduitPullSettings.WireWithLowestTensileStrength();
            _ConduitPullSettings.WireWithLowestSidewallStrength();
            _ConduitPullSettings.WireWithLargestOutsideDiameter();

            MepSystems.Model.IConnectable anchorConnectable = null;
            MepSystems.Model.IConduit anchorConduit = null;

            // Input is either a node object or a connection object; a node takes precedence.

            if (systemNode != null)
            {
                anchorConnectable = systemNode.AnchorConnectable;
                anchorConduit = systemNode.AnchorConnectable as MepSystems.Model.IConduit;
            }
            else if ( connection != null )
            {
                anchorConnectable = connection.Connectable2;
                anchorConduit = connection.Connectable2 as MepSystems.Model.IConduit;
            }
        
            if (anchorConduit != null && anchorConduit.Length > 0.0001)
            {
                // Iterate down the graph.
                double dWireWeightCorrectionFactor = _ConduitPullSettings.CombinedWeightCorrectionFactor();
                var conduitPullResultsRow = new ConduitPullResultsRow(anchorConnectable);
                conduitPullResultsRow.TensionStart = dPullStart;
                _ConduitPullResults.Rows.Add(conduitPullResultsRow);
                conduitPullResultsRow.Length = anchorConduit.Length;
                _ConduitPullResults.TotalLength += anchorConduit.Length;
                
                if (anchorConduit.BendAngle > 0) //In general there is one elbow per segment.
                {
                    conduitPullResultsRow.Type = "Elbow";
                    conduitPullResultsRow.BendAngle = anchorConduit.BendAngle * 180 / Math.PI; //Convert to degrees.
                    _ConduitPullResults.TotalBendAngle += conduitPullResultsRow.BendAngle;
                    conduitPullResultsRow.TensionEnd = dPullStart * Math.Exp(dWireWeightCorrectionFactor * anchorConduit.CoefficientOfFriction * anchorConduit.BendAngle); //Capstan Equation.
                    _ConduitPullResults.MaxTension = conduitPullResultsRow.TensionEnd;
                    double dBendRadius = anchorConduit.BendRadius - anchorConduit.DiameterOutside / 12 / 2 + (anchorConduit.DiameterOutside - anchorConduit.DiameterInside) / 12 / 2; //Changes bend axis radius (to inner wall) to outer wall (in feet).
                    
                    switch (_ConduitPullSettings.WireConfiguration())
                    {
                        case MepSystems.Model.WireConfigurationType.Single:
                            conduitPullResultsRow.SidewallPressure = _ConduitPullResults.MaxTension / dBendRadius;
                            break;
                        case MepSystems.Model.WireConfigurationType.Triangular:
                            conduitPullResultsRow.SidewallPressure = dWireWeightCorrectionFactor * _ConduitPullResults.MaxTension / (2 * dBendRadius);
                            break;
                        case MepSystems.Model.WireConfigurationType.Cradled:
                            conduitPullResultsRow.SidewallPressure = (3 * dWireWeightCorrectionFactor - 2) * _ConduitPullResults.MaxTension / (3 * dBendRadius);
                            break;
                        case MepSystems.Model.WireConfigurationType.Diamond:
                            conduitPullResultsRow.SidewallPressure = (dWireWeightCorrectionFactor - 1) * _ConduitPullResults.MaxTension / dBendRadius;
                            break;
                        case MepSystems.Model.WireConfigurationType.Complex:
                            conduitPullResultsRow.SidewallPressure = (dWireWeightCorrectionFactor) * _ConduitPullResults.MaxTension / (2 * dBendRadius);
                            break;
                        case MepSystems.Model.WireConfigurationType.Unknown: //Do no calculation.
                            conduitPullResultsRow.SidewallPressure = 0;
                            break;
                    }
                    _ConduitPullResults.MaxSidewallPressure = Math.Max(_ConduitPullResults.MaxSidewallPressure, conduitPullResultsRow.SidewallPressure);
                }
                else //Straight conduit parts may have a slope. For vertical conduit the slope angle is +- PI/2. Slope direction is not important.
                {
                    conduitPullResultsRow.Type = "Straight";
                    if ((anchorConduit.SlopeAngle > 0.00001 || anchorConduit.SlopeAngle < -0.00001)) //If not effectively horizontal.
                    {
                        conduitPullResultsRow.TensionEnd = dPullStart + _ConduitPullSettings.TotalWeightPerFoot() * anchorConduit.Length * (Math.Sin(anchorConduit.SlopeAngle) + dWireWeightCorrectionFactor * anchorConduit.CoefficientOfFriction * Math.Cos(anchorConduit.SlopeAngle));
                    }
                    else //If conduit is horizontal or nearly horizontal then assume no bending travel and sidewall pressure.
                    {
                        conduitPullResultsRow.TensionEnd = dPullStart + _ConduitPullSettings.TotalWeightPerFoot() * anchorConduit.Length * (dWireWeightCorrectionFactor * anchorConduit.CoefficientOfFriction);
                    }
                    _ConduitPullResults.MaxTension = conduitPullResultsRow.TensionEnd;
                }

                conduitPullResultsRow.BendAngleResult = "Acceptable";
                conduitPullResultsRow.TensionStartResult = "Acceptable";
                conduitPullResultsRow.TensionEndResult = "Acceptable";
                conduitPullResultsRow.SidewallPressureResult = "Acceptable";

                //Store the results separately for the row with starting tension as well as QC checks on total.
                if (dPullStart > _ConduitPullSettings.AllowableTotalTension())
                {
                    conduitPullResultsRow.TensionStartResult = "Failure";
                    //Do not increment the failure counter, because this was already reported where this tension end threshold was initially crossed.
                }
                if (_ConduitPullResults.MaxTension > _ConduitPullSettings.AllowableTotalTension())
                {
                    conduitPullResultsRow.TensionEndResult = "Failure";
                    _ConduitPullResults.TensionResult = "Failure";

                }
                if (conduitPullResultsRow.SidewallPressure > _ConduitPullSettings.AllowableSidewallPressure())
                {
                    conduitPullResultsRow.SidewallPressureResult = "Failure";
                    _ConduitPullResults.SidewallPressureResult = "Failure";
                }
                if (_ConduitPullResults.TotalBendAngle < 0 || _ConduitPullResults.TotalBendAngle > _ConduitPullSettings.MaximumTotalBendAngle) //Negative sign can be from ordering connections as entering from the 360degree side rather than the left.
                {
                    conduitPullResultsRow.BendAngleResult = "Failure";
                    _ConduitPullResults.TotalBendAngleResult = "Failure";
                }

                anchorConduit.SetPullCalculationResult(dPullStart, _ConduitPullResults, _ConduitPullResults.PartCount == 0);
                _ConduitPullResults.PartCount++;
                conduitPullResultsRow.Index = _ConduitPullResults.PartCount;

                sOutput = sOutput + Environment.NewLine + " " + _ConduitPullResults.PartCount + "\t" + _ConduitPullResults.MaxTension.ToString("F1");
                if (_ConduitPullResults.TensionResult == "Failure")
                {
                    sOutput += "*";
                }
                sOutput += "\t\t" + _ConduitPullResults.MaxSidewallPressure.ToString("F1");
                if (_ConduitPullResults.SidewallPressureResult == "Failure")
                {
                    sOutput += "*";
                }
                sOutput += "\t\t" + _ConduitPullResults.TotalBendAngle.ToString("F1");
                if (_ConduitPullResults.TotalBendAngleResult == "Failure")
                {
                    sOutput += "*";
                }
            }
            else //A part that is not conduit passes its starting tension on unchanged.
            {
                _ConduitPullResults.MaxTension = dPullStart;
            }

            if (systemNode != null)
            {
                // At the node traverse all of the connections cascading calculations down.
                foreach (MepSystems.Model.Connection subConnection in systemNode.SingleConnections)
                {
                    _ConduitPullResults.MaxTension = CalculatePullAtNodeOrConnection(null, subConnection, _ConduitPullResults.MaxTension, ref sOutput );
                }

                // At the node traverse all of the child nodes cascading calculations down.
                foreach (MepSystems.Model.SystemNode subSystemNode in systemNode.ChildNodes)
                {
                    if (subSystemNode.NodeType != MepSystems.Model.NodeType.Termination)
                    {
                        _ConduitPullResults.MaxTension = CalculatePullAtNodeOrConnection(subSystemNode, null, _ConduitPullResults.MaxTension, ref sOutput);
                    }
                }
            }

            return _ConduitPullResults.MaxTension;
        }
    }
}
