namespace Common.Localization.Private
{
    using Common.OS;

    /// <summary>
    /// Reads the language that the installer was run in, which it keeps beside the track id.
    /// </summary>
    internal class LanguageRegistryReader : ILanguageRegistryReader
    {
        private const string ApplicationKeyName = @"SOFTWARE\Telvonex Communications\TELVONEX Companion";
        private const string LanguageValueName = "InstallationLanguage";
        private readonly IRegistryReader registryReader;

        public LanguageRegistryReader(IRegistryReader registryReader)
        {
            this.registryReader = registryReader;
        }

        public string GetInstallationLanguage()
        {
            return registryReader.ReadLocalMachine(ApplicationKeyName, LanguageValueName) as string;
        }
    }
}
