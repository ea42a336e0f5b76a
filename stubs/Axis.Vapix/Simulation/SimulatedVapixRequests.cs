// Stand-in for the maker's Axis.Vapix library taking the program's request hooks: the library's clients build each
// request's address with the program's IUriBuilderProvider and send its IHeaderProvider headers, as the container hands
// them over. Started with the container (Autofac IStartable), it hands them to SimulatedDevices, through which every
// client of the stand-in reaches its device; clients made by hand (tests) reach the address as it is.
namespace Axis.Vapix.Simulation
{
    using Autofac;
    using Axis.Core.DependencyInjection;
    using Axis.Vapix.Common.Net;

    [SingleInstance]
    public sealed class SimulatedVapixRequests : IStartable
    {
        private readonly IUriBuilderProvider uriBuilderProvider;
        private readonly IHeaderProvider headerProvider;

        public SimulatedVapixRequests(IUriBuilderProvider uriBuilderProvider, IHeaderProvider headerProvider)
        {
            this.uriBuilderProvider = uriBuilderProvider;
            this.headerProvider = headerProvider;
        }

        public void Start() => SimulatedDevices.UseRequestBuilders(uriBuilderProvider, headerProvider);
    }
}
