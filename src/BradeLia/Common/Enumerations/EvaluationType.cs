/*
 * Comparison operators, each with Description text; None is zero. Numeric comparisons come first,
 * then Contains, Begins With and Ends With tests, each followed by its negation.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum EvaluationType
	{
		[Description("None")]
		None,
		/// <summary>
		/// Values run from EqualTo as 1 up to DoesNotEndWith as 12.
		/// </summary>
		[Description("Is Equal To")]
		EqualTo,
		[Description("Is Not Equal To")]
		NotEqualTo,
		[Description("Is Greater Than")]
		IsGreaterThan,
		[Description("Is Greater Than Or Equal To")]
		IsGreaterThanOrEqualTo,
		[Description("Is Less Than")]
		IsLessThan,
		[Description("Is Less Than Or Equal To")]
		IsLessThanOrEqualTo,
		[Description("Contains")]
		Contains,
		[Description("Does Not Contain")]
		DoesNotContain,
		[Description("Begins With")]
		BeginsWith,
		[Description("Does Not Begin With")]
		DoesNotBeginWith,
		[Description("Ends With")]
		EndsWith,
		[Description("Does Not End With")]
		DoesNotEndWith
	}
}
