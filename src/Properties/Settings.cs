using System.Configuration;

namespace Nexo_Import_Towarow_XLS.Properties
{
    /// <summary>
    /// User settings of the main window, saved between runs.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// True: the file is loaded from a web address.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UI_TypAdresWww
        {
            get { return (bool)this["UI_TypAdresWww"]; }
            set { this["UI_TypAdresWww"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string UI_AdresWww
        {
            get { return (string)this["UI_AdresWww"]; }
            set { this["UI_AdresWww"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UI_AutomatycznieSkracaj
        {
            get { return (bool)this["UI_AutomatycznieSkracaj"]; }
            set { this["UI_AutomatycznieSkracaj"] = value; }
        }

        /// <summary>
        /// Text of the chosen item of rozpoznajCombo.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Symbol")]
        public string UI_RozpoznajWgNazwaPola
        {
            get { return (string)this["UI_RozpoznajWgNazwaPola"]; }
            set { this["UI_RozpoznajWgNazwaPola"] = value; }
        }

        /// <summary>
        /// 1, 2 or 3 for the timer's operation; 0 = none chosen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int UI_TimerRodzajOperacji
        {
            get { return (int)this["UI_TimerRodzajOperacji"]; }
            set { this["UI_TimerRodzajOperacji"] = value; }
        }

        /// <summary>
        /// The timer's interval in minutes.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("60")]
        public int UI_TimerCo
        {
            get { return (int)this["UI_TimerCo"]; }
            set { this["UI_TimerCo"] = value; }
        }
    }
}
