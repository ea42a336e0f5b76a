/*
 * Builds the view model for a VMD configuration by matching its runtime type against five
 * configuration classes and calling the factory delegate injected for that class. The factories
 * arrive through the constructor, so this class creates no view models itself and passes the
 * configuration straight through. A null configuration is rejected by the contract check, and a
 * type matching none of the cases raises an ArgumentException.
 */
using CameraCompanion.Recordings.MotionDetection.Private.Vmd1;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd2;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd3;
using CameraCompanion.Recordings.MotionDetection.Private.Vmd4;
using CameraCompanion.Recordings.MotionDetection.Private.VmdLite;
using System;

namespace CameraCompanion.Recordings.MotionDetection.Private
{
  internal class VmdConfigControlViewModelProvider : IVmdConfigControlViewModelProvider
  {
    /// <summary>
    /// This factory pairs with Vmd1Configuration despite its unnumbered name.
    /// </summary>
    private readonly Func<Vmd1Configuration, IVmd1ConfigControlViewModel> vmdConfigProvider;
    /// <summary>
    /// The MotionDetection prefix resolves to CameraCompanion.Recordings.MotionDetection.VmdN,
    /// which pins these types to those namespaces rather than leaving them to the Private.VmdN
    /// usings above.
    /// </summary>
    private readonly Func<MotionDetection.Vmd2.Vmd2Configuration, IVmd2ConfigControlViewModel> vmd2ConfigProvider;
    private readonly Func<MotionDetection.Vmd3.Vmd3Configuration, IVmd3ConfigControlViewModel> vmd3ConfigProvider;
    private readonly Func<MotionDetection.Vmd4.Vmd4Configuration, IVmd4ConfigControlViewModel> vmd4ConfigProvider;
    private readonly Func<VmdLiteConfiguration, IVmdLiteConfigControlViewModel> vmdLiteConfigProvider;

    public VmdConfigControlViewModelProvider(Func<Vmd1Configuration, IVmd1ConfigControlViewModel> vmdConfigProvider, Func<MotionDetection.Vmd2.Vmd2Configuration, IVmd2ConfigControlViewModel> vmd2ConfigProvider, Func<MotionDetection.Vmd3.Vmd3Configuration, IVmd3ConfigControlViewModel> vmd3ConfigProvider, Func<MotionDetection.Vmd4.Vmd4Configuration, IVmd4ConfigControlViewModel> vmd4ConfigProvider, Func<VmdLiteConfiguration, IVmdLiteConfigControlViewModel> vmdLiteConfigProvider)
    {
      this.vmdConfigProvider = vmdConfigProvider;
      this.vmd2ConfigProvider = vmd2ConfigProvider;
      this.vmd3ConfigProvider = vmd3ConfigProvider;
      this.vmd4ConfigProvider = vmd4ConfigProvider;
      this.vmdLiteConfigProvider = vmdLiteConfigProvider;
    }

    public IVmdConfigControlViewModel Provide(IVmdConfiguration vmdConfiguration)
    {
      Axis.Core.Contracts.Parameter.RequiresNotNull(vmdConfiguration);

      // Each case hands over the configuration already cast to its concrete type, so every factory
      // receives exactly the class it was registered for.
      switch (vmdConfiguration)
      {
        case Vmd1Configuration vmd1Config:
          return this.vmdConfigProvider(vmd1Config);
        case MotionDetection.Vmd2.Vmd2Configuration vmd2Config:
          return this.vmd2ConfigProvider(vmd2Config);
        case MotionDetection.Vmd3.Vmd3Configuration vmd3Config:
          return this.vmd3ConfigProvider(vmd3Config);
        case MotionDetection.Vmd4.Vmd4Configuration vmd4Config:
          return this.vmd4ConfigProvider(vmd4Config);
        case VmdLiteConfiguration vmdLite:
          return this.vmdLiteConfigProvider(vmdLite);
      }

      // This is reached only when no case matched, for example an IVmdConfiguration implementation
      // that has no case and factory added here.
      throw new ArgumentException("parameter is not of any known implementation of " + typeof(IVmdConfiguration).Name, nameof(vmdConfiguration));
    }
  }
}
