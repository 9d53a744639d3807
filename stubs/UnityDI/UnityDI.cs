// Small working replacement for the UnityDI dependency-injection library, which no package registry
// serves: a marker for injected fields, the post-injection callback, and one container of instances
// registered by type and name.
using System;
using System.Collections.Generic;

namespace UnityDI
{
    /// <summary>Marks a field that is filled by injection.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
    }

    /// <summary>Called once all of the object's dependencies are filled.</summary>
    public interface IDependent
    {
        void OnInjected();
    }

    /// <summary>Instances registered by type and optional name.</summary>
    public class Container
    {
        private readonly Dictionary<(Type, string), object> _instances = new Dictionary<(Type, string), object>();

        /// <summary>Registers the instance under T and the name, replacing an earlier one.</summary>
        public void RegisterInstance<T>(T instance, string name = null)
        {
            _instances[(typeof(T), name ?? string.Empty)] = instance;
        }

        /// <summary>The instance registered under T and the name, or default(T) when there is none.</summary>
        public T Resolve<T>(string name)
        {
            return (T)Resolve(typeof(T), name);
        }

        /// <summary>The instance registered under the type and the name, or null when there is none.</summary>
        public object Resolve(Type type, string name)
        {
            object instance;
            return _instances.TryGetValue((type, name ?? string.Empty), out instance) ? instance : null;
        }
    }

    /// <summary>The container that the program shares.</summary>
    public static class ContainerHolder
    {
        public static Container Container { get; set; } = new Container();
    }
}
