/*
 * Pairs the calculated FormTypeGroup with a FormType the user specified.
 */
using Elements;
using BradeLia.Common.Enumerations;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    internal interface IFormTypeOverride
    {
        FormTypeGroup CalculatedFormType { get; }
        FormType UserSpecifiedFormType { get; }
    }
}
