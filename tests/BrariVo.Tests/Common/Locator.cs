using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace BrariVo.Tests.Common
{
    /// <summary>
    /// Service locator answering each request with the first given object of the asked type.
    /// </summary>
    sealed class Locator : ServiceLocatorImplBase
    {
        readonly object[] _instances;

        Locator(object[] instances)
        {
            _instances = instances;
        }

        public static void Use(params object[] instances)
        {
            var locator = new Locator(instances);
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        protected override object DoGetInstance(Type serviceType, string key) => _instances.First(serviceType.IsInstanceOfType);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => _instances.Where(serviceType.IsInstanceOfType);
    }
}
