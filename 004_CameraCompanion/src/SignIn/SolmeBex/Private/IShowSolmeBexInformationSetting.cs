using Common.Settings;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
    /// <summary>
    /// Setting kept by <c>Settings.ShowSolmeBexInformationSetting</c>.
    /// </summary>
    internal interface IShowSolmeBexInformationSetting : IReadWriteSetting<bool>
    {
    }
}
