namespace DichiarazioniOfflineWPF2017.Properties
{
    using System.Configuration;

    /// <summary>
    /// Application settings, read from the applicationSettings section of the app's config.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Campaign year of the declarations; the reminders (solleciti) are of the year before.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("2017")]
        public int AnnoCampagna
        {
            get { return (int)this["AnnoCampagna"]; }
        }

        /// <summary>
        /// Last issue year accepted for a declaration string.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("2017")]
        public int AnnoValidita
        {
            get { return (int)this["AnnoValidita"]; }
        }

        /// <summary>
        /// Year that the digit in position 16 of the declaration string is added to.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("2010")]
        public int AnnoPartenza
        {
            get { return (int)this["AnnoPartenza"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("1.0")]
        public string VersioneXSD
        {
            get { return (string)this["VersioneXSD"]; }
        }

        /// <summary>
        /// Schema file, under XSD\, that a package is checked against.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("InvCiv_2017_V1.xsd")]
        public string InvCivCurrentSchema
        {
            get { return (string)this["InvCivCurrentSchema"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("ManualeUtente.pdf")]
        public string ManualeUtente
        {
            get { return (string)this["ManualeUtente"]; }
        }
    }
}
