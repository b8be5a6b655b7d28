/*
 * Wraps an existing container so that a call with no name for one of the listed types is
 * redirected to that type's registration under the given tag. Named calls and all other types pass
 * through unchanged. This lets several wrappers over one container keep separate tagged
 * registrations of the same interfaces, as the on-prem and Azure subsystems do. Extensions, child
 * containers, ResolveAll and Dispose go straight to the wrapped container.
 */
using Unity; using Unity.Extension; using Unity.Lifetime; using Unity.Injection; using Unity.Resolution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.AccessManager
{
	/// <summary>
	/// Wraps a container so that registrations and resolutions of the overridden types use a default
	/// registration name when no name is given.
	/// </summary>
	internal class UnityContainerWithDefaultRegistrationName : IUnityContainer, IDisposable
	{
		private readonly string m_defaultRegistrationName;
		private readonly IUnityContainer m_wrapped;
		private readonly IEnumerable<Type> m_overridden;

		public UnityContainerWithDefaultRegistrationName(IUnityContainer wrapped, IEnumerable<Type> overridden, string tag)
		{
			m_wrapped = wrapped;
			m_overridden = overridden;
			m_defaultRegistrationName = tag;
		}

		/// <summary>
		/// Type matching is by exact equality. For example, with IUnitAddServer listed and tag
		/// "OnPrem", a null name for IUnitAddServer becomes "OnPrem". A null name for any unlisted
		/// type stays null, which means the default registration.
		/// </summary>
		private string InstanceNameFor(Type t)
		{
			if (m_overridden.Any(r => r == t))
			{
				return m_defaultRegistrationName;
			}

			return null;
		}

		public IUnityContainer Parent => m_wrapped.Parent;

		/// <summary>
		/// Lists every registration in the wrapped container, not only those under this wrapper's
		/// tag.
		/// </summary>
		public IEnumerable<IContainerRegistration> Registrations => m_wrapped.Registrations;

		public bool IsRegistered(Type t, string name)
		{
			// The ?? applies only when name is null, so an explicit name always wins over the tag.
			return m_wrapped.IsRegistered(t, name ?? InstanceNameFor(t));
		}

		public IUnityContainer AddExtension(UnityContainerExtension extension)
		{
			return m_wrapped.AddExtension(extension);
		}

		public object BuildUp(Type t, object existing, string name, params ResolverOverride[] resolverOverrides)
		{
			return m_wrapped.BuildUp(t, existing, name ?? InstanceNameFor(t), resolverOverrides);
		}

		public object Configure(Type configurationInterface)
		{
			return m_wrapped.Configure(configurationInterface);
		}

		public IUnityContainer CreateChildContainer()
		{
			return m_wrapped.CreateChildContainer();
		}

		public void Dispose()
		{
			// Disposing the wrapper disposes the wrapped container, which other wrappers may also
			// use.
			m_wrapped.Dispose();
		}

		public IUnityContainer RegisterInstance(Type t, string name, object instance, IInstanceLifetimeManager lifetime)
		{
			return m_wrapped.RegisterInstance(t, name ?? InstanceNameFor(t), instance, lifetime);
		}

		public IUnityContainer RegisterType(Type from, Type to, string name, ITypeLifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
		{
			// The tag is chosen by the service type 'from', not the implementation type 'to'.
			return m_wrapped.RegisterType(from, to, name ?? InstanceNameFor(from), lifetimeManager, injectionMembers);
		}

		public IUnityContainer RegisterFactory(Type t, string name, Func<IUnityContainer, Type, string, object> factory, IFactoryLifetimeManager lifetimeManager)
		{
			return m_wrapped.RegisterFactory(t, name ?? InstanceNameFor(t), factory, lifetimeManager);
		}

		public object Resolve(Type t, string name, params ResolverOverride[] resolverOverrides)
		{
			return m_wrapped.Resolve(t, name ?? InstanceNameFor(t), resolverOverrides);
		}

		public IEnumerable<object> ResolveAll(Type t, params ResolverOverride[] resolverOverrides)
		{
			// ResolveAll takes no name, so the tag plays no part and every registration of the
			// type in the wrapped container is considered.
			return m_wrapped.ResolveAll(t, resolverOverrides);
		}
	}
}
