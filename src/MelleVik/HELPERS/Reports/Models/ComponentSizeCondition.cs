/*
 * Decides whether a trade size falls inside an optional lower bound and an optional upper bound,
 * each with its own comparison operator. AppliesTo rounds the size to four decimal places, tests
 * the minimum bound, and tests the maximum bound only if the minimum test passed. An operator of
 * None leaves the result true, and the constructor sets None on both sides, so a default instance
 * accepts every size.
 */
using System;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Express a range of trade sizes that a condition rule should be applied to.
    /// </summary>
    public class ComponentSizeCondition
    {
        public double MinimumTradeSize { get; set; }
        public ComponentSizeConditionOperator MinimumTradeSizeOperator { get; set; }
        public double MaximumTradeSize { get; set; }
        public ComponentSizeConditionOperator MaximumTradeSizeOperator { get; set; }

        /// <summary>
        /// Both operators start as None, so neither bound takes part in AppliesTo until an operator
        /// is set; the zero sizes are then ignored.
        /// </summary>
        public ComponentSizeCondition()
        {
            this.MinimumTradeSize = 0.0;
            this.MinimumTradeSizeOperator = ComponentSizeConditionOperator.None;
            this.MaximumTradeSize = 0.0;
            this.MaximumTradeSizeOperator = ComponentSizeConditionOperator.None;
        }

        /// <summary>
        /// Returns true unless an active bound rejects the size. Either bound may use any operator,
        /// so the "minimum" side can also be written as a less-than test.
        /// </summary>
        internal bool AppliesTo(double tradeSize)
        {
            var retVal = true;
            //Round to 4 decimal places to account for inch->feet->inch prescision loss
            tradeSize = Math.Round(tradeSize, 4);

            // The operator is applied with the trade size on the left, so GreaterThan with a
            // MinimumTradeSize of 1.0 accepts 1.0001 and rejects 1.0.
            switch (this.MinimumTradeSizeOperator)
            {
                case ComponentSizeConditionOperator.GreaterThan:
                    retVal = tradeSize > MinimumTradeSize;
                    break;
                case ComponentSizeConditionOperator.GreaterThanOrEqualTo:
                    retVal = tradeSize >= MinimumTradeSize;
                    break;
                case ComponentSizeConditionOperator.LessThan:
                    retVal = tradeSize < MinimumTradeSize;
                    break;
                case ComponentSizeConditionOperator.LessThanOrEqualTo:
                    retVal = tradeSize <= MinimumTradeSize;
                    break;
                // None and any unlisted operator leave retVal true, so the minimum bound is
                // skipped.
                default:
                    break;
            }

            // Example: min 0.5 with GreaterThanOrEqualTo and max 2 with LessThan accepts 0.5 and
            // 1.9999 but rejects 2.0 (and 1.99999, which rounds to 2.0).
            if (retVal)
            {
                // Reached only when the minimum test passed, so its result replaces retVal and
                // both bounds must hold together.
                switch (this.MaximumTradeSizeOperator)
                {
                    case ComponentSizeConditionOperator.None:
                        //IGNORE
                        break;
                    case ComponentSizeConditionOperator.GreaterThan:
                        retVal = tradeSize > MaximumTradeSize;
                        break;
                    case ComponentSizeConditionOperator.GreaterThanOrEqualTo:
                        retVal = tradeSize >= MaximumTradeSize;
                        break;
                    case ComponentSizeConditionOperator.LessThan:
                        retVal = tradeSize < MaximumTradeSize;
                        break;
                    case ComponentSizeConditionOperator.LessThanOrEqualTo:
                        retVal = tradeSize <= MaximumTradeSize;
                        break;
                    default:
                        break;
                }
            }

            return retVal;
        }
    }
}
