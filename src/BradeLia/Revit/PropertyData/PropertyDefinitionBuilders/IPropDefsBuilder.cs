/*
 * Builds the list of element property definitions for a given Revit element.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace BradeLia.Revit.PropertyData.PropertyDefinitionBuilders
{
    public interface IPropDefsBuilder
    {
        List<IElementPropertyDefinition> BuildDefintions(Element element);
    }
}
