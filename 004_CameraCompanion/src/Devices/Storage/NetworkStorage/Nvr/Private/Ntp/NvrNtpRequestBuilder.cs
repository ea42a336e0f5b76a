/*
 * Turns the NTP operations into recorder request URIs. It passes a fixed CGI path, plus query
 * parameters for the set case, to the general recorder URI builder, which owns the host, port and
 * scheme.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Contracts.Private;

namespace CameraCompanion.Devices.Storage.NetworkStorage.Nvr.Private.Ntp
{
    internal class NvrNtpRequestBuilder : INvrNtpRequestBuilder
    {
        public NvrNtpRequestBuilder(INvrRequestBuilder nvrRequestBuilder)
        {
            this.nvrRequestBuilder = nvrRequestBuilder;
        }

        /// <summary>
        /// The returned task comes straight from the shared builder and is not awaited here. Any
        /// failure in building the URI surfaces to the caller that awaits it.
        /// </summary>
        public Task<Uri> CreateSetNtpConfigurationRequestAsync(Device device, string ntpAddress)
        {
            return
                this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/network/setntpconfig.cgi",
                    GetSetNtpServerCgiParameters(ntpAddress));
        }

        public Task<Uri> CreateGetNtpConfigurationRequestAsync(Device device)
        {
            return this.nvrRequestBuilder.BuildUriAsync(device, "/axis-cgi/nvr/network/getntpconfig.cgi");
        }

        /// <summary>
        /// A new dictionary is built on every call. Only ntpaddr varies; usentp is always "yes" and
        /// ntpaddrdhcp is always "no".
        /// </summary>
        private static IReadOnlyDictionary<string, string> GetSetNtpServerCgiParameters(string ntpAddress)
        {
            return new Dictionary<string, string>
            {
                {"ntpaddr", ntpAddress},
                {"usentp", "yes"},
                {"ntpaddrdhcp", "no"}
            };
        }

        private readonly INvrRequestBuilder nvrRequestBuilder;
    }
}
