/*
 * Checks that a string is shaped like an email address using one regular expression, and supplies
 * a localised message for when the check fails.
 */
using System.Text.RegularExpressions;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    /// <summary>
    /// A null value always fails.
    /// </summary>
    public class EmailRule : ValidationRule<string>
    {
        public override string ValidationMessage { get; set; } = Localisation.Common.InvalidEmailAddress;

        private readonly Regex _emailRegex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$",
            RegexOptions.Compiled);

        public override bool ValidateValue(string value)
        {
            if (value == null)
            {
                return false;
            }

            return _emailRegex.Match(value).Success;
        }
    }
}
