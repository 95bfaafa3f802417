namespace VelriVik.Common.ExtensionMethods
{
    public enum TextCaseType
    {
        None,
        UpperCase,
        LowerCase,
        TitleCase,
    }
}
