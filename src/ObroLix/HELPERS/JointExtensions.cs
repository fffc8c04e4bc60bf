using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.ElementDistillation;
using Elements;

namespace ObroLix.HELPERS
{
    /// <summary> Whether a part only joins two others end to end, which walks through connected runs step over. </summary>
    internal static class JointExtensions
    {
        internal static bool IsCoupling(this Element element) => formType(element).GetFormTypeGroup() == FormTypeGroup.Coupling;

        internal static bool IsWeldOrJoint(this Element element) => formType(element).IsJoint();

        private static FormType formType(Element element) => ElementIdentification.GetFormType(element, ElementIdentification.GetRevitElementType(element), false);
    }
}
