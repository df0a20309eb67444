namespace Others.Extension
{
    /// <summary>
    /// Lower-case helpers for user names.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// True when the text has no upper-case letter. A null text counts as lower case.
        /// </summary>
        public static bool IsLower(this string text)
        {
            if (text == null)
                return true;
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The lower-case text. A text that is already lower case is returned as it is, without a
        /// copy.
        /// </summary>
        public static string ToLowerMemOpti(this string text)
        {
            if (text == null || text.IsLower())
                return text;
            return text.ToLowerInvariant();
        }
    }
}
