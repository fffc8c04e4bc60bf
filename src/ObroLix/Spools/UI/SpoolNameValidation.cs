/*
 * Validates a spool name for a WPF binding. Null or empty input fails, as does text the name
 * validator flags, with the offending characters listed; anything else passes.
 */
using System.Globalization;
using System.Windows.Controls;
using BradeLia.Net.Utilities.StringValidators;

namespace ObroLix.Spools.UI
{
    public class SpoolNameValidation : ValidationRule
    {

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string becomes null and fails the empty check.
            var spoolNameCandidate = value as string;
            
            if (string.IsNullOrEmpty(spoolNameCandidate))
            {
                return new ValidationResult(false, "Spool Name cannot be empty");
            }

            if (BradeLiaFabClient_NameValidator.IsInvalid(spoolNameCandidate))
            {
                return new ValidationResult(false, $"Cannot contain invalid characters {string.Join(" ", BradeLiaFabClient_NameValidator.GetInvalidChars(spoolNameCandidate))}");
            }

            return new ValidationResult(true, null);
        }
    }
}
