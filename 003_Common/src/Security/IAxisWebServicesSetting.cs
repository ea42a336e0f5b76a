namespace Common.Security
{
    using Common.Settings;

    /// <summary>
    /// Setting that holds the hosts of the maker's web services.
    /// </summary>
    public interface IAxisWebServicesSetting : IReadSetting<WebServiceHosts>
    {
    }
}
