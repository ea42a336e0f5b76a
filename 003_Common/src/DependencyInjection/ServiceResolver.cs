namespace Common.DependencyInjection
{
    using System;
    using System.Collections.Generic;
    using Autofac;
    using Autofac.Core;

    /// <summary>
    /// Class that is used to resolve services from DI container.
    /// </summary>
    public static class ServiceResolver
    {
        /// <summary>
        /// This is null until SetContainer is called, so any Resolve before that throws
        /// NullReferenceException.
        /// </summary>
        private static IContainer container;

        /// <summary>
        /// Resolves a service as specified type from DI container.
        /// </summary>
        /// <typeparam name="T">The type of the services that needs to be resolved from DI container.</typeparam>
        /// <remarks>
        /// Note: Check whether there are registered services with name or key using <see cref="IIndex{TKey,TValue}"/>  or <see cref="IEnumerable{T}"/>
        /// when multiple services are registered for the same type.
        /// </remarks>
        /// <exception cref="Autofac.Core.Registration.ComponentNotRegisteredException">Thrown when DI container doesn't contain services of specified type.</exception>
        /// <returns>Service retrieved from DI container.</returns>
        public static T Resolve<T>()
            where T : class
        {
            // The as-cast yields null rather than throwing if the resolved object is not a T.
            return container.Resolve(typeof(T)) as T;
        }

        /// <summary>
        /// Resolves a service as specified type from DI container.
        /// </summary>
        /// <param name="serviceType">Type of service to resolve.</param>
        /// <exception cref="Autofac.Core.Registration.ComponentNotRegisteredException">Thrown when DI container doesn't contain services of specified type.</exception>
        /// <returns>Services retrieved from DI container.</returns>
        public static object Resolve(Type serviceType)
        {
            return container.Resolve(serviceType);
        }

        /// <summary>
        /// Resolves a service as specified type from DI container.
        /// </summary>
        /// <param name="serviceType">Type of service to resolve.</param>
        /// <param name="parameters">Parameters that will be passed to service constructor.</param>
        /// <exception cref="Autofac.Core.Registration.ComponentNotRegisteredException">Thrown when DI container doesn't contain services of specified type.</exception>
        /// <returns>Services retrieved from DI container.</returns>
        public static object Resolve(Type serviceType, IEnumerable<Parameter> parameters)
        {
            return container.Resolve(serviceType, parameters);
        }

        /// <summary>
        /// Sets the <see cref="IContainer"/> instance to resolve services from.
        /// </summary>
        /// <param name="containerToSet">The <see cref="IContainer"/> instance.</param>
        public static void SetContainer(IContainer containerToSet)
        {
            // This replaces the container for all static callers. The previous container is not
            // disposed here.
            container = containerToSet;
        }
    }
}
