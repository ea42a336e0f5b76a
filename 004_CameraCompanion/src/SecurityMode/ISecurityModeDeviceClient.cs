using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Axis.Vapix;
using Axis.Vapix.Param;

namespace CameraCompanion.SecurityMode;

/// <summary>
/// Reads and parses a device's security mode parameters.
/// </summary>
public interface ISecurityModeDeviceClient
{
    /// <summary>
    /// Get a list of parameter names in the format {groupName}.{paramName} for all paramters needed for gettting and setting 
    /// </summary>
    IReadOnlyList<string> GetRequiredParametersList();
    
    /// <summary>
    /// Get the security mode info
    /// </summary>
    Task<SecurityModeInfo> GetSecurityModeInfoAsync(VapixDevice vapixDevice, CancellationToken ct,UserGroup userGroup = default);
    
    /// <summary>
    /// Parse security mode info from the response
    /// </summary>
    SecurityModeInfo ParseSecurityModeInfo(NameValueCollection response, VapixDevice vapixDevice);
   
    /// <summary>
    /// This overload works from a raw address and HTTPS port, so no VapixDevice is needed.
    /// </summary>
    Task<SecurityModePolicies> GetSecurityModePolicyAsync(string address, uint httpsPort,
        CancellationToken ct, UserGroup userGroup = default);
}
