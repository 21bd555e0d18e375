using System.Configuration;

namespace InsertBlocks.Properties
{
    /// <summary>User settings of the heads dialog, kept between sessions.</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting, DefaultSettingValue("1")]
        public string scaleSetting { get => (string)this[nameof(scaleSetting)]; set => this[nameof(scaleSetting)] = value; }
    }
}
