// Stand-in for the maker's Axis.Vapix device API: the parameter client (param.cgi) of a device.
namespace Axis.Vapix.Param
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;
    using Axis.Vapix.Param.ParameterDefinitions;

    public interface IParamClient
    {
        Task<NameValueCollection> GetAllParametersAsync(VapixDevice device, UserGroup userGroup, CancellationToken ct);

        Task<NameValueCollection> GetParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct, TimeSpan? httpTimeout = null);

        Task SetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct);

        Task TrySetParametersAsync(VapixDevice device, UserGroup userGroup, NameValueCollection parameters, CancellationToken ct);

        Task<string> AddParametersAsync(VapixDevice device, UserGroup userGroup, string parentGroup, string parameterTemplate, NameValueCollection parameters, CancellationToken ct);

        Task RemoveParametersAsync(VapixDevice device, UserGroup userGroup, IList<string> parameters, CancellationToken ct);

        Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, string filter, CancellationToken ct);

        Task<ParameterTree> GetParameterDefinitionsAsync(VapixDevice device, UserGroup userGroup, IReadOnlyList<string> parameters, CancellationToken ct);
    }
}
