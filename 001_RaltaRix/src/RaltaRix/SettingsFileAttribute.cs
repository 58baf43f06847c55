using System;

namespace RaltaRix
{
    /// <summary>
    /// storageKey is the path relative to a Resources folder, without extension.
    /// </summary>
    public class SettingsFileAttribute : Attribute
    {
        /// <summary>
        /// Resource name of the settings asset, loaded from a Resources folder.
        /// </summary>
        public string storageKey;
    }
}
