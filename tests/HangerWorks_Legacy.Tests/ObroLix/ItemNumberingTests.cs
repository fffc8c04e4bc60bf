/*
 * Stores a target parameter for the Runs model, then builds the item numbering data model and
 * checks what it offers. It gets a two-pipe selection, every item with the pipe type mixed in, and
 * a previous dialog state with the pipe category unchecked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Revit.Application;
using BradeLia.XMLSettings;
using global::ObroLix.DrawingAndProductivity.DataModel;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> What the item numbering dialog offers to number: the items by category, their parameters, the kept target. </summary>
    public class ItemNumberingTests
    {
        [Fact]
        public void SelectionIsNumberedByCategoryWithTheModelsTargetParameter()
        {
            RevitRunTime.SettingsFileLocation = Path.Combine(Path.GetTempPath(), "obrolix-numbering-" + Guid.NewGuid().ToString("N"));
            // The folder has to exist because the kept settings are serialized into it before the
            // data model is built.
            Directory.CreateDirectory(RevitRunTime.SettingsFileLocation);
            Document doc = Models.Open(Models.Runs);
            List<Element> pipes = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).ToElements().ToList();
            List<Element> attachments = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElements().ToList();
            var kept = new SettingsXML<ItemNumberingSettings>(RevitRunTime.SettingsFileLocation, doc.Title);
            kept.XMLSettings.TargetParameterName = "Insulation Thickness";
            kept.SerializeToXML();

            string category = pipes[0].Category.Name;
            var previous = new List<ItemStructure> { new ItemStructure { Id = category, IsChecked = false } };
            // Runs holds three pipes and four family instances, so with the pipe type the full
            // list has eight elements.
            var model = new NumberItemsDataModel_Revit(doc, pipes.Take(2).ToList(), pipes.Concat(attachments).Concat(new[] { doc.GetElement(pipes[0].GetTypeId()) }).ToList(),
                null, null, null, previous);

            Assert.True(model.UseSelection);
            Assert.Equal(2, model.GetIds(model.ItemsListStructure).Count);
            Assert.Equal(7, model.LocalStorage.Count);               // the pipe type is no item
            // Pipes and the Generic Model attachments make the two categories.
            Assert.Equal(2, model.ActiveViewStructure.Count);
            // With the pipe category unchecked, only the four instances' ids come back.
            Assert.Equal(attachments.Count, model.GetIds(model.ActiveViewStructure).Count);   // the last dialog's unchecked pipes stay unchecked
            // The name is the one serialized into the kept settings under the model's title before
            // the data model was built.
            Assert.Equal("Insulation Thickness", model.TargetParameter?.Name);
        }
    }
}
