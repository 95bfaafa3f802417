namespace ProjectHermes.Features.Settings
{
    /// <summary>
    /// Glyphs of the FontAwesomeSolid font that the settings tab shows.
    /// </summary>
    public static class IconFont
    {
        public const string Cog = "\uf013";
        public const string Globe = "\uf0ac";
        public const string Scale = "\uf24e";
        public const string Message = "\uf075";
        public const string Newspaper = "\uf1ea";
        public const string Star = "\uf005";
    }
}
