/*
 * Builds the lists of distinct fabrication parts and family types found in a set of Revit
 * elements, so that each can be mapped to a form type group. A fabrication part is keyed by item
 * custom id and family name, and a family instance by category, family name and type name; only
 * the first element with a given key adds a row. That row is a clone of the matching saved entry
 * in settings when one exists. Otherwise it is a new view whose calculated group is derived from
 * the element's form type. Afterwards, the distinct calculated groups of each list are stored as
 * filter choices.
 */
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Fabrication;

using Elements;
using ObroLix.HELPERS;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Common.Enumerations;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public class FormTypeMapperDataModel_Revit : FormTypeMapperDataModel
    {
        #region Properties
        public override ObservableCollection<FabPartView> FabParts
        {
            get { return Get<ObservableCollection<FabPartView>>(() => InitializeCollection<FabPartView>(FabParts_CollectionChanged)); }
            set { SetNotify(value); }
        }


        void FabParts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }


        public override ObservableCollection<FamilyView> Families
        {
            get { return Get<ObservableCollection<FamilyView>>(() => InitializeCollection<FamilyView>(Families_CollectionChanged)); }
            set { SetNotify(value); }
        }


        void Families_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }
        #endregion


        #region Constructors
        public FormTypeMapperDataModel_Revit(List<Element> elements, SettingsXML<FormTypeMapperSettings> settings) : base(settings)
        {
            // Every element is looked up in the first element's document; an empty list gives a
            // null document, but the loop below then does not run.
            Document doc = elements.FirstOrDefault()?.Document;

            foreach (Element e in elements)
			{
                if (e is FabricationPart)
				{
                    FabricationPart fabPart = e as FabricationPart;
                    var _itemCustomID = fabPart.ItemCustomId.ToString();
                    // The family name is null when the type id does not resolve to an ElementType,
                    // and null is still compared as part of the key.
                    var _familyName = (doc.GetElement(fabPart.GetTypeId()) as ElementType)?.FamilyName;

                    // A linear scan of the rows added so far keeps only the first element for each
                    // key.
                    if (!FabParts.Any(x => x.ItemCustomID == _itemCustomID && x.FamilyName == _familyName))
                    {
                        FabPartView fpv = settings.XMLSettings.FabParts
                            .FirstOrDefault(x => x.ItemCustomID == _itemCustomID && x.FamilyName == _familyName);
                        if(fpv == null)
                        {
                            FormType fType = ElementUtils.GetFormType(e, RevitElementType.FabricationPart, _ignoreFormTypeOverride: true);                            

                            fpv = new FabPartView()
                            {
                                ItemCustomID = _itemCustomID,
                                FamilyName = _familyName,
                                CalculatedFormType = FormTypes.FormTypeGroupByFormType.ContainsKey(fType) ? FormTypes.FormTypeGroupByFormType[fType] : FormTypeGroup.None,
                            };

                            FabParts.Add(fpv);
                        }
                        else
						{
                            // Adds a clone of the saved entry, not the saved instance itself.
                            FabParts.Add(fpv.CloneFabPartView());
                        }
                    }
                }
                else if (e is FamilyInstance)
				{
                    FamilyInstance fi = e as FamilyInstance;

                    // The key uses category, family and type names, so instances of the same type
                    // collapse into one row.
                    var _category = fi.Category.Name;
                    var _familyName = fi.Symbol.FamilyName;
                    var _type = fi.Symbol.Name;

                    if (!Families.Any(x => x.Category == _category && x.FamilyName == _familyName
                                    && x.Type == _type))
                    {
                        FamilyView fv = settings.XMLSettings.Families.FirstOrDefault(x => x.Category == _category
                                    && x.FamilyName == _familyName && x.Type == _type);
                        if (fv == null)
						{
                            FormType fType = ElementUtils.GetFormType(e, e.GetRevitElementType(), _ignoreFormTypeOverride: true);

                            fv = new FamilyView()
                            {
                                Category = _category,
                                FamilyName = _familyName,
                                Type = _type,
                                CalculatedFormType = FormTypes.FormTypeGroupByFormType.ContainsKey(fType) ? FormTypes.FormTypeGroupByFormType[fType] : FormTypeGroup.None,
                            };

                            Families.Add(fv);
                        }
                        else
						{
                            Families.Add(fv.CloneFamilyView());
                        }
                    }
                }
            }
            // Each list holds every calculated group once, in the order it was first seen.
            FabPartsCalculatedFormTypeFilters = FabParts.Select(x => x.CalculatedFormType).Distinct().ToList();
            FamiliesCalculatedFormTypeFilters = Families.Select(x => x.CalculatedFormType).Distinct().ToList();
        }
        #endregion
    }
}
