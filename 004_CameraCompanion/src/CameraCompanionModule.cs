/*
 * Builds the application's Autofac registrations by scanning a fixed list of assemblies. Settings
 * (ISetting) become shared instances that are given the settings service when first activated.
 * Types marked SingleInstance become shared instances disposed with the container. All other
 * types, except those marked ExcludeRegistration, are created per resolve. Open generics and a few
 * hand-picked services are registered afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Axis.Core.DependencyInjection;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.Private;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.NonCameraDevices.Private;
using CameraCompanion.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Private;
using Common.Settings;

namespace CameraCompanion
{
	internal class CameraCompanionModule : Autofac.Module
	{
		protected override void Load(ContainerBuilder builder)
		{
			base.Load(builder);
			// Load runs when the container is built. A missing assembly therefore makes
			// Assembly.Load throw inside Program.BuildApplication, and startup ends through its
			// FailFast path.
			RegisterAssemblyTypes(builder, Assembly.Load("Axis.Core"), 
				Assembly.Load("Axis.Vapix"), 
				Assembly.Load("Telvonex.Dewarp"), 
				Assembly.Load("Axis.Web"), 
				Assembly.Load("Axis.UI"), 
				Assembly.Load("Axis.Themes"),
				Assembly.Load("Axis.MediaStreaming"),
				Assembly.Load("Telvonex.Firmware"),
				Assembly.Load("Axis.Bits"),
				Assembly.Load("Axis.Telemetry"),
				Assembly.Load("ObbeVia"),
				Assembly.Load("Common"),
				Assembly.Load("NorraRia"));
		}

		private static void RegisterAssemblyTypes(ContainerBuilder builder, params Assembly[] assemblies)
		{
			// ExternallyOwned means the container never disposes these per-resolve instances, so
			// whoever resolves a disposable type must dispose it.
			builder
				.RegisterAssemblyTypes(assemblies)
				.FindAllConstructors()
				.Where(t => !IsSingleInstance(t) && !t.IsAssignableTo<ISetting>() && !ShouldBeExcluded(t))
				.AsSelf()
				.AsImplementedInterfaces()
				.ExternallyOwned();

			builder
				.RegisterAssemblyTypes(assemblies)
				.FindAllConstructors()
				.Where(t => IsSingleInstance(t) && !t.IsAssignableTo<ISetting>())
				.AsSelf()
				.AsImplementedInterfaces()
				.SingleInstance()
				.OwnedByLifetimeScope();

			// ISetting types are kept out of the first two scans so that each setting is
			// registered only here. OnActivating hands it the settings service before any caller
			// receives it.
			builder
				.RegisterAssemblyTypes(assemblies)
				.FindAllConstructors()
				.Where(t => t.IsAssignableTo<ISetting>())
				.AsSelf()
				.AsImplementedInterfaces()
				.SingleInstance()
				.OwnedByLifetimeScope()
				.OnActivating(e => ((ISetting)e.Instance).SetSettingsService(e.Context.Resolve<ISettingsService>()));

			RegisterGenericTypes(builder, assemblies);

			builder.RegisterType<SiteService>()
	            .As<ISiteService>()
	            .SingleInstance();

			builder.RegisterType<SiteListSettingService>()
				.As<ISiteListSettingService>()
				.SingleInstance();

            builder.RegisterType<CameraListSettingService>()
                .As<ICameraListSettingService>()
                .SingleInstance();

			// FilteredDiscoveryService derives from DiscoveryService, so the scan registers it for
			// IDiscoveryService too; its callers get the unfiltered search.
			builder.RegisterType<DiscoveryService>()
				.As<IDiscoveryService>()
				.ExternallyOwned();

		    // The OnActivating cast requires NonCameraDeviceList to implement ISetting; otherwise
		    // activation throws InvalidCastException.
		    builder.RegisterType<NonCameraDeviceList>()
		        .As<INonCameraDeviceListSetting>()
		        .SingleInstance()
		        .OwnedByLifetimeScope()
		        .OnActivating(e => ((ISetting)e.Instance).SetSettingsService(e.Context.Resolve<ISettingsService>()));
		}

		/// <summary>
		/// The marker counts on the type itself or on any interface it implements, inherited ones
		/// included. For example, class A : IB with [SingleInstance] on IB makes A a singleton.
		/// </summary>
		private static bool IsSingleInstance(Type type)
		{
			return HasSingleInstanceAttribute(type) || type.GetInterfaces().Any(HasSingleInstanceAttribute);
		}

		private static bool HasSingleInstanceAttribute(Type type)
		{
			return type.GetCustomAttributes(false).FirstOrDefault(obj => obj is SingleInstanceAttribute) != null;
		}

	    private static bool ShouldBeExcluded(Type type)
	    {
	        return type.GetCustomAttributes(false).FirstOrDefault(obj => obj is ExcludeRegistrationAttribute) != null;
	    }

		/// <summary>
		/// Registers each non-abstract open generic type, such as Repo&lt;&gt;, once for every
		/// generic interface it implements, such as IRepo&lt;&gt;.
		/// </summary>
		private static void RegisterGenericTypes(ContainerBuilder builder, IEnumerable<Assembly> assemblies)
		{
		    foreach (var assembly in assemblies)
		    {
		        foreach (var genericType in assembly.GetTypes().Where(t => t.IsGenericType && !t.IsAbstract))
		        {
		            // IEnumerable<> is skipped so that these types do not take over
		            // IEnumerable<T>, which Autofac otherwise resolves as all registrations of T.
		            foreach (var @interface in genericType.GetInterfaces()
		                .Where(t => t.IsGenericType && t.GetGenericTypeDefinition() != typeof(IEnumerable<>)))
		            {
		                builder.RegisterGeneric(genericType)
		                    .FindAllConstructors()
		                    .As(@interface)
		                    .ExternallyOwned();
		            }
		        }
		    }
		}
	}
}
