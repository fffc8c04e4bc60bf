/*
 * Round-trips the ConfigurationManager singleton's Excel import configurations through
 * SaveToXmlNode and LoadFromXmlNode. There are two configurations: a default one with a worksheet
 * map and a mapped equipment origin column, and one with only a name. After loading, the saved
 * values must come back and the name-only configuration must have no worksheet map. Mappings never
 * set must still be present under their catalogue keys, with no target. The shared list is cleared
 * at the start and at the end, because the singleton outlives this test.
 */
using System.Linq;
using SydeNor.MepSystems.FeederSchedule;
using Xunit;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    public class FeederScheduleTests
    {
        [Fact]
        public void ImportConfigurationsSaveToXmlAndLoadBackWithEveryMappingPresent()
        {
            var catalogue = new ColumnHeaderMapper().ColumnHeaderMap;
            // The origin mapping starts from the catalogue entry for COLUMN_KEY_EQUIPMENT_ORIGIN.
            // It is then given column 2, header "From" and parameter name "Origin".
            var origin = catalogue.First(m => m.MappingProperty == ColumnHeaderMapper.COLUMN_KEY_EQUIPMENT_ORIGIN).Clone();
            origin.Target = new ColumnHeader { ColumnIndex = 2, HeaderText = "From" };
            origin.ParameterName = "Origin";
            var manager = ConfigurationManager.Instance;
            manager.ExcelImportConfigurations.Clear();
            manager.ExcelImportConfigurations.Add(new ExcelImportConfiguration
            {
                Name = "Site A",
                IsDefault = true,
                WorksheetMap = new WorksheetMap { WorksheetName = "Feeders", ColumnHeaderStartRow = 3, EquipmentOriginMapping = origin }
            });
            manager.ExcelImportConfigurations.Add(new ExcelImportConfiguration { Name = "Empty" });

            manager.LoadFromXmlNode(manager.SaveToXmlNode());

            var loaded = manager.ExcelImportConfigurations[0];
            Assert.Equal(2, manager.ExcelImportConfigurations.Count);
            Assert.Equal("Site A", loaded.Name);
            Assert.True(loaded.IsDefault);
            Assert.False(manager.ExcelImportConfigurations[1].IsDefault);
            Assert.Null(manager.ExcelImportConfigurations[1].WorksheetMap);
            var map = loaded.WorksheetMap;
            Assert.Equal("Feeders", map.WorksheetName);
            Assert.Equal(3, map.ColumnHeaderStartRow);
            Assert.Equal(2, map.EquipmentOriginMapping.Target.ColumnIndex);
            // Only the origin mapping was given a parameter name, so it is the only name listed.
            Assert.Equal(new[] { "Origin" }, map.GetAllMappedParameterNames());
            Assert.Equal(ColumnHeaderMapper.COLUMN_KEY_STATUS, map.StatusMapping.MappingProperty);
            Assert.Equal(ColumnHeaderMapper.COLUMN_KEY_GROUND_QUANTITY, map.GroundQuantityMapping.MappingProperty);
            Assert.Null(map.Custom9Mapping.Target);
            manager.ExcelImportConfigurations.Clear();
        }
    }
}
