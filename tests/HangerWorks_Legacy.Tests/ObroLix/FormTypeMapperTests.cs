/*
 * Builds a model with two elbow types, one placed twice, and one accessory type, and seeds saved
 * settings with a kept override for the accessory. It then checks that
 * FormTypeMapperDataModel_Revit makes one row per family type, calculates Elbow for the elbows,
 * carries over the kept override on a separate row object, and lists the distinct calculated form
 * types as filters.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.XMLSettings;
using Elements;
using global::ObroLix.DrawingAndProductivity.DataModel;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> The form type mapper's rows: a row a family type, its calculated form type, the form type kept for it. </summary>
    public class FormTypeMapperTests
    {
        /// <summary>
        /// Four instances span three family types; the two "90" elbows must collapse into one row.
        /// </summary>
        const string Fittings = @"{
  'title': 'Fittings',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'Elbow', 'category': 'OST_PipeFitting', 'symbols': [ { 'name': '90', 'partType': 'Elbow' }, { 'name': '45', 'partType': 'Elbow' } ] },
    { 'name': 'Widget', 'category': 'OST_PipeAccessory', 'symbols': [ { 'name': 'A' } ] } ],
  'instances': [
    { 'family': 'Elbow', 'symbol': '90', 'location': [0, 0, 0] }, { 'family': 'Elbow', 'symbol': '90', 'location': [5, 0, 0] },
    { 'family': 'Elbow', 'symbol': '45', 'location': [9, 0, 0] }, { 'family': 'Widget', 'symbol': 'A', 'location': [12, 0, 0] } ]
}";

        [Fact]
        public void FamilyTypesGetOneRowEachAndKeepTheirMappedFormType()
        {
            Document doc = Models.Open(Fittings);
            var elements = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElements().ToList();
            // A fresh folder per run, so no settings saved by another run are read back.
            string folder = Path.Combine(Path.GetTempPath(), "obrolix-formtypes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var settings = new SettingsXML<FormTypeMapperSettings>(folder, "Model");
            // The category name is taken from the Widget instance, last in collector order, so the
            // seeded row names the category as the model does.
            string accessories = elements.Last().Category.Name;
            settings.XMLSettings.Families.Add(new FamilyView { Category = accessories, FamilyName = "Widget", Type = "A", CalculatedFormType = FormTypeGroup.None, FormTypeOverride = FormTypeGroup.Flange });

            var model = new FormTypeMapperDataModel_Revit(elements, settings);

            // Rows: Elbow 90, Elbow 45, Widget A.
            Assert.Equal(3, model.Families.Count);
            Assert.All(model.Families.Where(x => x.FamilyName == "Elbow"), x => Assert.Equal(FormTypeGroup.Elbow, x.CalculatedFormType));
            FamilyView widget = model.Families.Single(x => x.FamilyName == "Widget");
            Assert.Equal(FormTypeGroup.Flange, widget.FormTypeOverride);
            Assert.NotSame(settings.XMLSettings.Families[0], widget);   // edited apart from the kept row until saved
            // Filters hold Elbow and None, sorted here so the model's own order does not matter.
            Assert.Equal(new[] { FormTypeGroup.Elbow, FormTypeGroup.None }, model.FamiliesCalculatedFormTypeFilters.OrderByDescending(x => x).ToArray());
        }
    }
}
