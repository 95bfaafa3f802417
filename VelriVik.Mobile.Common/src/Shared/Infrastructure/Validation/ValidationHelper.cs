/*
 * Extension that finds, by reflection, every IValidatable held in a public property of an object,
 * validates each one and reports whether all of them are valid.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation
{
    public static class ValidationHelper {

        public static bool IsValid(this object viewModel)
        {
            var result = true;
            var validatables = GetValidatableProperties(viewModel);
            foreach (var validatable in validatables)
            {
                if (validatable != null)
                {
                    // Each one is validated without stopping at the first failure, so every field
                    // gets its error state refreshed.
                    validatable.Validate();
                    result = result && validatable.IsValid;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets all the properties which implement IValidatable
        /// </summary>
        private static IEnumerable<IValidatable> GetValidatableProperties(object viewModel)
        {
            // Invokes every public property getter on the object, then keeps the non-null values
            // whose runtime type implements IValidatable.
            return viewModel.GetType().GetProperties()
                .Select(prop => prop.GetValue(viewModel))
                .Where(field => field != null && field.GetType().GetInterfaces().Any(i => i == typeof(IValidatable)))
                .Select(field => field as IValidatable);
        }
    }
}
