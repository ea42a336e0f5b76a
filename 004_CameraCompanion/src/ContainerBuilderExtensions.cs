/*
 * Widens Autofac's constructor search, which by default sees only public constructors, to every
 * instance constructor a type declares. This lets internal constructors such as App's be used for
 * injection.
 */
using System.Reflection;
using Autofac;
using Autofac.Builder;

namespace CameraCompanion
{
	internal static class ContainerBuilderExtensions
	{
		public static IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> FindAllConstructors<TLimit,
			TReflectionActivatorData, TStyle>(
			this IRegistrationBuilder<TLimit, TReflectionActivatorData, TStyle> registration)
			where TReflectionActivatorData : ReflectionActivatorData
		{
			return registration.FindConstructorsWith(t =>
				t.GetConstructors(
					BindingFlags.DeclaredOnly |
					BindingFlags.Instance | 
					BindingFlags.Public | 
					BindingFlags.NonPublic));
		}
	}
}
