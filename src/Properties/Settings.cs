namespace Client.Properties
{
    using System.Configuration;

    /// <summary>
    /// The program's names and its mode, read from Client.exe.config (the defaults below apply
    /// when the file does not set them).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("Client")]
        public string ProgramName => (string)this["ProgramName"];

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int ProgramNameSelect => (int)this["ProgramNameSelect"];

        [ApplicationScopedSetting, DefaultSettingValue("Client.exe")]
        public string ProgramExeNamePlatform => (string)this["ProgramExeNamePlatform"];

        [ApplicationScopedSetting, DefaultSettingValue("Cloud.exe")]
        public string ProgramExeNameCloud => (string)this["ProgramExeNameCloud"];

        [ApplicationScopedSetting, DefaultSettingValue("PC.exe")]
        public string ProgramExeNamePC => (string)this["ProgramExeNamePC"];

        [ApplicationScopedSetting, DefaultSettingValue("Updater.exe")]
        public string ProgramUpdatorName => (string)this["ProgramUpdatorName"];

        [ApplicationScopedSetting, DefaultSettingValue("True")]
        public bool ClientTypeIsPC => (bool)this["ClientTypeIsPC"];

        [ApplicationScopedSetting, DefaultSettingValue("serveraddr.txt")]
        public string ServerAddrFile => (string)this["ServerAddrFile"];
    }
}
