/*
 * Marks a class for container registration with the given lifetime. It yields exactly one
 * descriptor that maps the class to itself.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;

namespace RalneLin.Agent.Core.Services
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class InjectAttribute : Attribute
    {
        public InjectAttribute(ServiceLifetime lifetime)
        {
            Lifetime = lifetime;
        }

        public ServiceLifetime Lifetime { get; }

        internal IEnumerable<ServiceDescriptor> GetServiceDescriptors(Type targetClass)
        {
            // Service and implementation are the same type, so consumers resolve the concrete
            // class.
            yield return new ServiceDescriptor(targetClass, targetClass, Lifetime);
        }
    }
}
