/*
 * Answers whether a device can run each VMD variant. VMD 2, 3 and 4 are judged from the parsed
 * embedded development version, a port/view flag, multi-configuration support and product type,
 * and VMD Lite from the raw parameters. The minimum versions for VMD 2, 3 and 4 come from injected
 * settings. The VMD 3 and 4 tests share one rule and differ only in their minimum version.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using System;
using System.Collections.Specialized;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
  internal class VmdSupportService : IVmdSupportService
  {
    private const string NetworkVideoEncoder = "Network Video Encoder";
    private const string Yes = "yes";
    private readonly IMinAcapVmd2Setting minAcapVmd2Setting;
    private readonly IMinAcapVmd3Setting minAcapVmd3Setting;
    private readonly IMinAcapVmd4Setting minAcapVmd4Setting;

    public VmdSupportService(IMinAcapVmd2Setting minAcapVmd2Setting, IMinAcapVmd3Setting minAcapVmd3Setting, IMinAcapVmd4Setting minAcapVmd4Setting)
    {
      this.minAcapVmd2Setting = minAcapVmd2Setting;
      this.minAcapVmd3Setting = minAcapVmd3Setting;
      this.minAcapVmd4Setting = minAcapVmd4Setting;
    }

    public bool IsVmd2Supported(Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView)
    {
      Axis.Core.Contracts.Parameter.RequiresNotNull(embeddedDevelopmentVersion);

      // For example, with a minimum of 1.0, version 2.1 on a single-port device passes. Any
      // version fails on a device with several ports and one view, and VMD 2 has no
      // multi-configuration exception.
      return embeddedDevelopmentVersion >= this.minAcapVmd2Setting.MinVersion && !isMultiplePortButNotMultipleView;
    }

    public bool IsVmd3Supported(Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView, bool supportsMultipleConfiguration, string productType)
    {
      Axis.Core.Contracts.Parameter.RequiresNotNull(embeddedDevelopmentVersion);

      if (embeddedDevelopmentVersion < this.minAcapVmd3Setting.MinVersion)
      {
        return false;
      }

      // A device with several ports and one view qualifies only if it supports multiple
      // configurations and its product type is not exactly "Network Video Encoder". Every other
      // device needs only the version.
      return !isMultiplePortButNotMultipleView || (supportsMultipleConfiguration && (productType != NetworkVideoEncoder));
    }

    public bool IsVmd4Supported(Version embeddedDevelopmentVersion, bool isMultiplePortButNotMultipleView, bool supportsMultipleConfiguration, string productType)
    {
      Axis.Core.Contracts.Parameter.RequiresNotNull(embeddedDevelopmentVersion);

      if (embeddedDevelopmentVersion < this.minAcapVmd4Setting.MinVersion)
      {
        return false;
      }

      return !isMultiplePortButNotMultipleView || (supportsMultipleConfiguration && (productType != NetworkVideoEncoder));
    }

    public bool IsVmdLiteSupported(NameValueCollection paramResult)
    {
      var hasVmdLiteSupport = paramResult[Axis.Vapix.Parameters.Properties.Motion.VMDLite];
      // A missing parameter reads as null and means no support, and the null check also keeps the
      // extension call from running on null.
      return hasVmdLiteSupport != null && hasVmdLiteSupport.EqualsIgnoreCase(Yes);
    }
  }
}
