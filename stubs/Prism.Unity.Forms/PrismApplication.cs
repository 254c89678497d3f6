// Stand-in for Prism.Unity.Forms: PrismApplication on the Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer)
        {
        }

        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();

        private class UnityContainerExtension : IContainerExtension
        {
            private readonly IUnityContainer container = new UnityContainer();

            public IContainerRegistry RegisterSingleton(Type from, Type to)
            {
                container.RegisterType(from, to, new ContainerControlledLifetimeManager());
                return this;
            }

            public IContainerRegistry Register(Type from, Type to, string name)
            {
                container.RegisterType(from, to, name);
                return this;
            }

            public object Resolve(Type type) => container.Resolve(type);

            public object Resolve(Type type, string name) => container.Resolve(type, name);

            public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
                => container.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());
        }
    }
}
