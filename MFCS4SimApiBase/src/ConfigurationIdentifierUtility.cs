namespace MFCS4SimApi.Base {
    /// <summary>
    /// Helpers for names that are written into a configuration.
    /// </summary>
    public static class ConfigurationIdentifierUtility {
        /// <summary>
        /// Escapes an identifier so that it can stand between double quotes in a
        /// configuration: a backslash is put before each backslash and each double
        /// quote. Every other character stays as it is.
        /// </summary>
        /// <param name="identifier">The identifier to escape.</param>
        /// <returns>The escaped identifier, or "" for null.</returns>
        public static string EscapeIdentifier(string identifier) {
            if (identifier == null) {
                return "";
            }
            return identifier.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }
}
