using System.Linq;
using BradeLia.Controllers;
using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary> A FabPro item as the drawings data validation list shows it and exports it to CSV. </summary>
    public class FabProObjectView
    {
        private readonly FabProObject _fabProObject;

        public FabProObjectView(FabProObject fabProObject)
        {
            _fabProObject = fabProObject;
        }

        public string Name => _fabProObject.DrawingName;
        public string Type => _fabProObject.ObjectType.GetDescription();
        public string Description => _fabProObject.Description;
        public string Size => _fabProObject.Size;
        public string MaterialName => _fabProObject.MaterialName;
        public string EndPrep1 => _fabProObject.EndPrep1;
        public string EndPrep2 => _fabProObject.EndPrep2;

        public FabProObject GetFabProObject() => _fabProObject;

        public static string CSVHeader => "Name,Type,Description,Size,Material,End Prep 1,End Prep 2,Element Id";

        /// <summary> The row's values, each quoted when it holds a comma or quote. </summary>
        public string GetCSVLine()
            => string.Join(",", new[] { Name, Type, Description, Size, MaterialName, EndPrep1, EndPrep2, _fabProObject.ElementId }
                .Select(x => x != null && (x.Contains(",") || x.Contains("\"")) ? "\"" + x.Replace("\"", "\"\"") + "\"" : x));
    }
}
