/*
 * Extension methods on Revit parameters that convert between the values the code works in and the
 * values stored on the parameter. Each getter reads AsDouble and applies a constant factor, and
 * each setter applies the inverse factor before writing. The weight and bending-moment setters
 * write through ParameterHelper.SetParameterValueWithRetry and replace results larger in magnitude
 * than 1e100 with 0. SetWeight also writes 0 whenever GlobalSettings reports calculation disabled.
 */
using System;
using Autodesk.Revit.DB;
using SydeNor.Data;

namespace MelleVik.Common
{
    public static class ParameterExtensions
    {
        /// <summary>
        /// Magnitude limit for converted values; the setters store 0 instead of anything larger.
        /// </summary>
        private const double _LargestDouble = 1.0e100;
        private const double gravAccel = 32.174;
        private const double lbsPerKg = 2.2046226;
        private const double bendingConversionFactor = 1.2161567547509795; // Bending Strength (force * distance)
        private const double squareMetersPerSquareFoot = 0.092903;

        public static double AsElectricalPotentialInVolts(this Parameter parameter)
        {
            return parameter.AsDouble() * squareMetersPerSquareFoot;
        }

        public static bool SetElectricalPotential(this Parameter parameter, double electricalPotentialInVolts)
        {
            return parameter.Set(electricalPotentialInVolts / squareMetersPerSquareFoot);
        }

        public static double AsElectricalApparentPowerInWatts(this Parameter parameter)
        {
            return parameter.AsDouble() * squareMetersPerSquareFoot;
        }

        public static bool SetElectricalApparentPower(this Parameter parameter, double electricalPowerInWatts)
        {
            return parameter.Set(electricalPowerInWatts / squareMetersPerSquareFoot);
        }

        public static double AsWeightInKg(this Parameter parameter)
        {
            // Divides the stored value by gravAccel, so a stored 321.74 reads as 10.
            return parameter.AsDouble() / gravAccel;
        }

        public static void SetWeight(this Parameter parameter, double weightInKg)
        {
            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                // With calculation disabled, the parameter is zeroed and weightInKg is ignored.
                ParameterHelper.SetParameterValueWithRetry(parameter, 0, 4);
                return;
            }
            // Inverse of AsWeightInKg: 10 kg is written as 321.74.
            double value = weightInKg * gravAccel;
            if (Math.Abs(value) > _LargestDouble)
                value = 0;
            ParameterHelper.SetParameterValueWithRetry(parameter, value, 4);
        }

        public static double AsBendingMoment(this Parameter parameter)
        {
            // Divides by the factor, so a stored 12.161567547509795 reads as 10; SetBendingMoment
            // multiplies by the same factor.
            return parameter.AsDouble() / bendingConversionFactor;
        }

        public static void SetBendingMoment(this Parameter parameter, double bendingMoment)
        {
            double value = bendingMoment * bendingConversionFactor;
            if (Math.Abs(value) > _LargestDouble)
                value = 0;
            ParameterHelper.SetParameterValueWithRetry(parameter, value, 4);
        }
    }
}
