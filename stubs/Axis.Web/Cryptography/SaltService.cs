// Stand-in for the maker's Axis.Web cryptography library: asks the REST host the program's
// web-service setting names (the cloud stand-in on 127.0.0.1) for a new salt. An unreachable host
// or an error answer is an AxisWebException.
namespace Axis.Web.Cryptography
{
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Web.WebService;
    using Newtonsoft.Json.Linq;

    public class SaltService : ISaltService
    {
        private readonly IAxisWebServiceHostsService hostsService;

        public SaltService(IAxisWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public async Task<Salt> GetSaltAsync(CancellationToken ct)
        {
            var text = await RestCall.SendAsync(hostsService, "GET", "salt", null, null, ct).ConfigureAwait(false);
            return new Salt(JObject.Parse(text).Value<string>("salt"));
        }
    }
}
