/*
 * Wraps a single object in a mutable reference holder.
 */
namespace ProjectHermes.Features.Common
{
    public class BindingObject
    {
        public BindingObject(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
