/*
 * Finds the next element along a Revit pipe or duct run and sorts elements into inventory kinds.
 * GetNextConnectedElement follows a connector's references. It steps over couplings and welds by
 * recursing through their own connectors. It records each element it passes or settles on in a
 * caller-owned id list, so later calls do not walk back over it. nextConnector is the filter that
 * decides which references the walk ignores. GetType maps an element to an ITEM_TYPE using type
 * checks and the category predicates below. IsBuildingMaterial ORs twelve of those predicates
 * together. Each category predicate reads the element's category id, so a null element or category
 * gives false.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using BIM_Resources_HW;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;

namespace ObroLix.ProjectManagement
{
    class InventoryUtils
    {

        /// <summary>
        /// Returns the element reached through _Conn, or null if every reference is filtered out or
        /// leads nowhere. elementIds is both input and output: it lists owners to skip and gains
        /// each element passed or found. Example: pipe A, then coupling C, then pipe B, called with
        /// A's connector and A as _PrevElem. The reference to C's connector is a coupling, so A's
        /// id is added. The walk then recurses over C's connectors with C as the previous element.
        /// The connector back to A is skipped because A is now listed. The one to pipe B returns B,
        /// so B is the result.
        /// </summary>
        public static Element GetNextConnectedElement(Connector _Conn, Element _PrevElem, ref List<ElementId> elementIds, bool _StepOverCouplings = true, bool _StepOverWelds = true)
        {
            //  move lElems over couplings and until we encounter a Pipe, Fabpart or an Accessory
            Element retElem = null;
            // This flag stops the outer loop once a result is set. The inner loops over a
            // stepped-over part's connectors do not check it, so if several of those connectors
            // lead on, the last one found is kept.
            var e2Found = false;

            foreach (Connector conn in _Conn.AllRefs)
            {
                if (e2Found) break;
                // Refs back to the previous element, refs in undefined or cable tray/conduit
                // domains, and already visited owners are skipped.
                if (nextConnector(conn, _PrevElem, elementIds))
                {
                    // A skipped reference just moves on to the next one, so a connector whose
                    // every reference is filtered out yields null.
                    continue;
                }
               
                if (conn.Owner is FamilyInstance familyInst)
                {
                    if (familyInst.IsCoupling() && _StepOverCouplings || 
                        familyInst.IsWeldOrJoint() && _StepOverWelds)
                    {
                        // Adding the previous element before recursing lets the nested walk's
                        // nextConnector reject the way back.
                        elementIds.Add(_PrevElem.Id);

                        var connectors = FamilyUtils.GetConnectors(familyInst);
                        if (connectors != null)
                        {
                            // step over couplings but recursivly check the nested FI
                            foreach (var cIEnum in connectors)
                            {
                                // The nested walk always steps over both couplings and welds,
                                // whatever flags the caller passed in.
                                var posNextElem = GetNextConnectedElement((Connector)cIEnum, familyInst, ref elementIds, true
                                                        , true); // step over joints and couplings only                                

                                if (posNextElem != null)
                                {
                                    // Drops a result that points back at where this call came
                                    // from, or at the stepped-over part itself.
                                    if (posNextElem.Id != _PrevElem.Id && posNextElem.Id != familyInst.Id)
                                    {
                                        elementIds.Add(posNextElem.Id);
                                        retElem = posNextElem;
                                        e2Found = true;
                                    }
                                }
                            }
                        }
                    }
                    else // couplings or welds to not count when determining whether they are the end elements in a BOM
                    {
                        // Any family instance that is not being stepped over ends the walk. With
                        // _StepOverCouplings false, a coupling itself is returned.
                        elementIds.Add(familyInst.Id);
                        retElem = familyInst;
                        e2Found = true;
                    }
                }
                else if (conn.Owner is FabricationPart fabPart)
                {
                    if (fabPart.IsCoupling() && _StepOverCouplings ||
                        fabPart.IsWeldOrJoint() && _StepOverWelds)
                    {
                        elementIds.Add(_PrevElem.Id);

                        var connectorSet = FabPartUtils.GetConnectors(fabPart);

                        if (connectorSet != null)
                        {
                            // step over joints, welds, and couplings but recursivly check the nested Fabpart
                            foreach (var cIEnum in connectorSet)
                            {
                                // Same recursion as the family-instance branch, but over the
                                // fabrication part's connectors with the part as the previous
                                // element.
                                var posNextElem = GetNextConnectedElement((Connector)cIEnum,
                                    fabPart, ref elementIds, true, true);
                                
                                if (posNextElem != null)
                                {
                                    var id1 = posNextElem.Id;
                                    var id2 = posNextElem.Id;
                                    if (id1 != _PrevElem.Id && id2 != fabPart.Id)
                                    {
                                        elementIds.Add(id1);
                                        retElem = posNextElem;
                                        e2Found = true;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        elementIds.Add(fabPart.Id);
                        retElem = fabPart;
                        e2Found = true;
                    }
                }
                else if (conn.Owner is Pipe || conn.Owner is Duct)
                {
                    // A Pipe or Duct returns at once, regardless of the step-over flags.
                    elementIds.Add(conn.Owner.Id);
                    return retElem = conn.Owner;
                }
            }

            // Still null when no reference passed the filter or the owner matched none of the
            // three branches.
            return retElem;
        }

        /// <summary>
        /// The order of the checks decides overlapping cases. A FabricationPart in a duct category
        /// returns FAB_PART because that test comes first. A duct fitting family instance returns
        /// DUCTWORK before the FamilyInstance branch is reached. A null element falls through every
        /// branch to OTHER.
        /// </summary>
        public static ITEM_TYPE GetType(Autodesk.Revit.DB.Element _Elt)
        {
            if (_Elt is Pipe)
                return ITEM_TYPE.PIPE;
            else if (_Elt is FabricationPart)
                return ITEM_TYPE.FAB_PART;
            else if (InventoryUtils.IsDuctwork(_Elt))
                return ITEM_TYPE.DUCTWORK;
            else if (_Elt is FamilyInstance)
            {
                if (InventoryUtils.IsBuildingMaterial(_Elt))
                {
                    return ITEM_TYPE.BUILDING_MATERIAL;
                }
                else
                    return ITEM_TYPE.FAMILY_INSTANCE;
            }
            else if (_Elt is AssemblyInstance)
            {
                return ITEM_TYPE.SPOOL;
            }
            else
            {
                // Non-family elements such as walls or floors reach this branch, so they can still
                // be classed as building material.
                if (InventoryUtils.IsBuildingMaterial(_Elt))
                {
                    return ITEM_TYPE.BUILDING_MATERIAL;
                }
            }
            return ITEM_TYPE.OTHER;
        }

        /// <summary>
        /// Returns true when a reference must be skipped: its owner is the previous element (by
        /// reference or by id), its domain is undefined or cable tray/conduit, or its owner is
        /// already listed. It reads _PrevElem.Id, so the previous element must not be null.
        /// </summary>
        private static bool nextConnector(Connector _Conn, Autodesk.Revit.DB.Element _PrevElem, List<ElementId> lId)
        {
            if (_Conn.Owner == _PrevElem
                     || _Conn.Owner.Id == _PrevElem.Id 
                     || _Conn.Domain == Domain.DomainUndefined
                     || _Conn.Domain == Domain.DomainCableTrayConduit
                     || lId.Contains(_Conn.Owner.Id))
            {
                return true;
            }
                    return false;
        }
        public static bool IsBeam(Autodesk.Revit.DB.Element _Elt)
        {
            // A missing element or category gives 0, which matches no BuiltInCategory value, so
            // the category tests fail.
            int catId = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (_Elt is BeamSystem ||
                catId == ((int)BuiltInCategory.OST_StructuralFraming) || //-2001320
                catId == ((int)BuiltInCategory.OST_StructuralFramingSystem) ||
                catId == ((int)BuiltInCategory.OST_StructuralFramingOther) ||
                catId == ((int)BuiltInCategory.OST_PipeColumns) ||
                catId == ((int)BuiltInCategory.OST_StructConnections) ||
                catId == ((int)BuiltInCategory.OST_RebarHostedSubElems) ||
                catId == ((int)BuiltInCategory.OST_FabricReinforcement))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The predicates are evaluated left to right and stop at the first match.
        /// </summary>
        public static bool IsBuildingMaterial(Autodesk.Revit.DB.Element _Elt)
        {
            return InventoryUtils.IsWall(_Elt)
                    || InventoryUtils.IsHanger(_Elt)
                    || IsStairs(_Elt)
                    || IsBeam(_Elt)
                    || IsCeiling(_Elt)
                    || IsFloor(_Elt)
                    || IsDoor(_Elt)
                    || IsWindow(_Elt)
                    || IsRailing(_Elt)
                    || IsRamp(_Elt)
                    || IsColumn(_Elt)
                    || IsTruss(_Elt);
        }

        public static bool IsCeiling(Autodesk.Revit.DB.Element _Elt)
        {
            int catId = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (catId == ((int)BuiltInCategory.OST_Roofs) ||
                catId == ((int)BuiltInCategory.OST_Ceilings) ||
                catId == ((int)BuiltInCategory.OST_RoofSoffit))
                return true;

            return false;
        }

        public static bool IsColumn(Autodesk.Revit.DB.Element _Elt)
        {
            int categoryID = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (categoryID == ((int)BuiltInCategory.OST_Columns) ||  //-2000100
                categoryID == ((int)BuiltInCategory.OST_PipeFitting) ||
                categoryID == ((int)BuiltInCategory.OST_PipeAccessory) ||
                categoryID == ((int)BuiltInCategory.OST_FabricationHangerHostRods) ||
                categoryID == ((int)BuiltInCategory.OST_StructuralColumns)) //-2001330
                return true;

            return false;
        }

        public static bool IsDoor(Autodesk.Revit.DB.Element _Elt)
        {
            int categoryID = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (categoryID == ((int)BuiltInCategory.OST_Doors))
                return true;

            return false;
        }

        public static bool IsDuctwork(Autodesk.Revit.DB.Element _Elt)
        {
            int categoryID = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (_Elt is Duct ||
                categoryID == ((int)BuiltInCategory.OST_DuctAccessory) || //-2008016
                categoryID == ((int)BuiltInCategory.OST_DuctCurves) || //-2008000
                categoryID == -2008062 ||
                categoryID == ((int)BuiltInCategory.OST_DuctFitting) || //-2008010
                categoryID == ((int)BuiltInCategory.OST_DuctSystem) || //-2008015
                categoryID == ((int)BuiltInCategory.OST_DuctTerminal) || //-2008013
                categoryID == ((int)BuiltInCategory.OST_FlexDuctCurves)) //-2008020
                return true;

            return false;
        }

        public static bool IsFloor(Autodesk.Revit.DB.Element _Elt)
        {
            int categoryID = _Elt?.Category?.Id?.IntegerValue ?? 0;

            if (categoryID == ((int)BuiltInCategory.OST_Floors) ||
                categoryID == ((int)BuiltInCategory.OST_StructuralFoundation))
                return true;

            return false;
        }

        /// <summary>
        /// Only family instances qualify, and only if the element's name contains "Hanger" with
        /// exactly that case. Category is not consulted.
        /// </summary>
        public static bool IsHanger(Autodesk.Revit.DB.Element _Elt)
        {
            if (_Elt is FamilyInstance fi)
            {
                if (fi.Name.Contains("Hanger"))
                    return true;
                else if (_Elt.Name.Contains("Hanger"))
                    return true;
            }

            return false;
        }

        public static bool IsRailing(Autodesk.Revit.DB.Element _Elt)
        {
            // A null element or category makes the left side null, and the comparison is then
            // false.
            if (_Elt?.Category?.Id?.IntegerValue == -2000175)
                return true;

            return false;
        }

        public static bool IsRamp(Autodesk.Revit.DB.Element _Elt)
        {
            if (_Elt?.Category?.Id?.IntegerValue == ((int)BuiltInCategory.OST_Ramps))
                return true;

            return false;
        }

        public static bool IsStairs(Autodesk.Revit.DB.Element _Elt)
        {
            if (_Elt?.Category?.Id?.IntegerValue == ((int)BuiltInCategory.OST_Stairs))
                return true;

            return false;
        }

        public static bool IsTruss(Autodesk.Revit.DB.Element _Elt)
        {
            int categoryID = _Elt?.Category?.Id?.IntegerValue ?? 0;
            if (categoryID == ((int)BuiltInCategory.OST_GenericModel) ||
                    categoryID == ((int)BuiltInCategory.OST_StructuralFraming) ||
                    categoryID == ((int)BuiltInCategory.OST_StructConnections) ||
                    categoryID == ((int)BuiltInCategory.OST_StructuralTruss) || //-2001336
                    categoryID == ((int)BuiltInCategory.OST_RebarShape) ||
                    categoryID == ((int)BuiltInCategory.OST_Rebar) ||
                    categoryID == ((int)BuiltInCategory.OST_FabricReinforcement) ||
                    categoryID == ((int)BuiltInCategory.OST_FabricReinforcementWire) ||
                    categoryID == ((int)BuiltInCategory.OST_Truss))
                return true;

            return false;
        }

        public static bool IsWall(Autodesk.Revit.DB.Element _Elt)
        {
            // Matches either a Wall object or the raw category id, so a wall-category element that
            // is not a Wall type still counts.
            if ((_Elt is Wall) || (_Elt?.Category?.Id?.IntegerValue == -2000581))
            {
                return true;
            }

            return false;
        }

        public static bool IsWindow(Autodesk.Revit.DB.Element _Elt)
        {
            if (_Elt?.Category?.Id?.IntegerValue == ((int)BuiltInCategory.OST_Windows))
                return true;

            return false;
        }
    }
}
