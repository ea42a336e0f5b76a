// Stand-in for the maker's devices keeping their own state: the program's run leaves the simulated
// devices' addresses, accounts, parameters, certificates (with their keys), applications, clocks and tables in a file beside its machine-wide settings
// (the common application data folder named by company and product) and finds them there at its next start. Started with the container
// (Autofac IStartable); tests start from the seed unless one sets SimulatedDevices.StateFile.
namespace Axis.Vapix.Simulation
{
    using System;
    using System.IO;
    using System.Reflection;
    using Autofac;
    using Axis.Core.DependencyInjection;

    [SingleInstance]
    public sealed class SimulatedDevicesState : IStartable
    {
        public void Start()
        {
            var program = Assembly.GetEntryAssembly();
            var company = program?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
            var product = program?.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            if (string.IsNullOrEmpty(company) || string.IsNullOrEmpty(product))
            {
                return;
            }

            SimulatedDevices.StateFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company, product, SimulatedDevices.DataFileName);
            SimulatedDevices.Reset();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => SimulatedDevices.SaveState();
        }
    }
}
