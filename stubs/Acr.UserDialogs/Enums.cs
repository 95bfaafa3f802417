// Stand-in for Acr.UserDialogs: the option enums of the configs.
namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Gradient,
        Clear,
        None
    }

    public enum InputType
    {
        Default,
        Email,
        Name,
        Number,
        DecimalNumber,
        Password,
        NumericPassword,
        Phone,
        Url
    }

    public enum iOSPickerStyle
    {
        Auto,
        Compact,
        Inline,
        Wheels
    }
}
