// Stand-in for the service locator adapter of Unity's service-location package, which no registry
// serves (see README.md): every lookup is handed on to the Unity container.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Unity
{
    public class UnityServiceLocator : ServiceLocatorImplBase
    {
        private readonly IUnityContainer m_Container;

        public UnityServiceLocator(IUnityContainer container)
        {
            m_Container = container ?? throw new ArgumentNullException(nameof(container));
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return m_Container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return m_Container.ResolveAll(serviceType);
        }
    }
}
