/*
 * Read-only conduit data for a pull calculation, such as run endpoints, wires, diameters, length,
 * slope, bend geometry and friction, plus one method that stores the result.
 */
using SydeNor.MepSystems.Electrical;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
    public interface IConduit
    {
        /// <summary>
        /// Receives the starting tension with the pull results; the initialize flag is passed
        /// through to the implementation.
        /// </summary>
        void SetPullCalculationResult(double tensionStart, ConduitPullResults conduitPullResults, bool initialize);
        string RunDescription { get; }
        string From { get; }
        string To { get; }
        bool IsStart { get; }
        List<IWire> Wires { get; }
        double NominalDiameter { get; }
        double DiameterOutside { get; }
        double DiameterInside { get; }
        double Length { get; }
        double SlopeAngle { get; }
        double BendAngle { get; }
        double BendRadius { get; }
        double CoefficientOfFriction { get; }
    }
}
