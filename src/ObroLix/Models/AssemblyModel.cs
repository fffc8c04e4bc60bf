using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace ObroLix.Models
{
    /// <summary> An assembly (a spool) as the log records it: its id, name, naming category and members. </summary>
    internal class AssemblyModel
    {
        public AssemblyModel(AssemblyInstance assembly)
        {
            Id = assembly.Id.IntegerValue;
            Name = assembly.AssemblyTypeName;
            NamingCategory = assembly.NamingCategoryId.IntegerValue == -1 ? string.Empty : ((BuiltInCategory)assembly.NamingCategoryId.IntegerValue).ToString();
            MemberIds = assembly.GetMemberIds().Select(x => x.IntegerValue).ToList();
        }

        public int Id { get; }
        public string Name { get; }
        public string NamingCategory { get; }
        public List<int> MemberIds { get; }

        public string SerializeToJson() => JsonConvert.SerializeObject(this);
    }
}
