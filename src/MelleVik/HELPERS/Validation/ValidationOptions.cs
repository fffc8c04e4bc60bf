/*
 * Holds four validation switches, all off by default; turning on hanger validation also forces
 * family-symbol validation on.
 */
namespace MelleVik.HELPERS.Validation
{
	public class ValidationOptions
	{
		private bool validateFamilySymbols = false;
		private bool validateHangers = false;
		private bool validateMarks = false;
		private bool validatePrefabIds = false;

        public bool ValidateFamilySymbols
        {
            get
            {
				// Reads true whenever ValidateHangers is set, even if false was stored; the setter
				// changes only the stored flag, so clearing it has no effect while ValidateHangers
				// stays true.
				bool result = validateFamilySymbols;
                if (validateHangers)
				{
					result = true;
				}
				return result;
            }
            set => validateFamilySymbols = value;
        }

        public bool ValidateHangers
        {
            get => validateHangers;
            set => validateHangers = value;
        }

        public bool ValidateMarks
        {
            get => validateMarks;
            set => validateMarks = value;
        }

        public bool ValidatePrefabIds
        {
            get => validatePrefabIds;
            set => validatePrefabIds = value;
        }
    }
}
