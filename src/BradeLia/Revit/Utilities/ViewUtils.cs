using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    public static class ViewUtils
    {
        /// <summary> The name of the 3D view the add-in keeps for its own geometry queries (ray casts, hanger placement). </summary>
        public const string FPHangerViewName = "FP Hanger View";

        /// <summary> The add-in's 3D view (FPHangerViewName), made when the model has none. </summary>
        public static View3D GetHangerView(this Document doc)
        {
            View3D view = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>()
                .FirstOrDefault(x => !x.IsTemplate && x.Name == FPHangerViewName);
            if (view != null)
                return view;
            ViewFamilyType type = new FilteredElementCollector(doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>()
                .FirstOrDefault(x => x.ViewFamily == ViewFamily.ThreeDimensional);
            if (type == null)
                return null;
            doc.WrapInTransaction_NoErrorCatching(() =>
            {
                view = View3D.CreateIsometric(doc, type.Id);
                view.Name = FPHangerViewName;
            }, "Create " + FPHangerViewName);
            return view;
        }

        /// <summary> The view templates of doc. </summary>
        public static List<View> GetViewTemplates(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().Where(x => x.IsTemplate).ToList();

        /// <summary> The schedule view templates of doc. </summary>
        public static List<View> GetViewScheduleTemplates(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<View>().Where(x => x.IsTemplate).ToList();

        private static readonly char[] invalidNameChars = { '{', '}', '[', ']', ':', '\\', '|', ';', '<', '>', '?', '`', '~' };

        /// <summary>
        /// name when it is a valid view name no other view has, else name without the characters a
        /// view name may not hold, numbered on (" 2", " 3", ...) until no view has it.
        /// </summary>
        public static string GetNextValidViewName(Document doc, string name)
        {
            var views = new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>().ToList();
            string valid = new string((name ?? string.Empty).Where(c => !invalidNameChars.Contains(c)).ToArray()).Trim();
            if (valid.Length == 0)
                valid = "View";
            if (valid == name && views.Count(x => x.Name == name) <= 1)
                return name;
            var taken = new HashSet<string>(views.Select(x => x.Name));
            string candidate = valid;
            for (int i = 2; taken.Contains(candidate); i++)
                candidate = valid + " " + i;
            return candidate;
        }
    }
}
