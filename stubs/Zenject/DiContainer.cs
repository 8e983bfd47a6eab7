// Zenject (replacement, not served): a container with the bind calls the installers use, constructor and
// [Inject] field injection, installers, and a scene context that runs a scene's installers and then builds
// the NonLazy bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Only fields and methods can carry this attribute here, while Zenject's InjectAttribute also
    /// applies to constructors, properties and parameters; this stub never injects properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute { }

    public class DiContainer
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly Dictionary<Type, object> _singles = new Dictionary<Type, object>();
        private readonly List<Binding> _all = new List<Binding>();

        public DiContainer() => BindInstance(this);

        public Binding Bind<TContract>() => Bind(typeof(TContract), new[] { typeof(TContract) });
        public Binding BindInterfacesTo<T>() => Bind(typeof(T), typeof(T).GetInterfaces());
        public Binding BindInterfacesAndSelfTo<T>() => Bind(typeof(T), typeof(T).GetInterfaces().Append(typeof(T)));
        public Binding BindInstance<T>(T instance) => Bind<T>().FromInstance(instance);
        public void DeclareSignal<TSignal>() => Bind<TSignal>().AsSingle();

        private Binding Bind(Type concrete, IEnumerable<Type> contracts)
        {
            var binding = new Binding(concrete);
            foreach (var contract in contracts)
            {
                if (!_bindings.TryGetValue(contract, out var list)) _bindings[contract] = list = new List<Binding>();
                list.Add(binding);
            }
            _all.Add(binding);
            return binding;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        /// <summary>One binding's instance; a List of a contract gets the instances of all its bindings.</summary>
        public object Resolve(Type contract)
        {
            if (contract.IsGenericType && contract.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(contract);
                var element = contract.GetGenericArguments()[0];
                foreach (var each in _bindings.TryGetValue(element, out var all) ? all : new List<Binding>()) list.Add(Get(each));
                return list;
            }
            if (!_bindings.TryGetValue(contract, out var bindings))
                throw new InvalidOperationException($"Unable to resolve '{contract.FullName}': it is not bound");
            // With several bindings the first one bound is returned here; Zenject instead throws
            // when a single-instance resolve matches more than one binding.
            return Get(bindings[0]);
        }

        private object Get(Binding binding)
        {
            if (binding.Instance != null) return binding.Instance;
            if (binding.Getter != null) return binding.Getter(this);
            if (!binding.Single) return Instantiate(binding.Concrete);
            if (!_singles.TryGetValue(binding.Concrete, out var single))
                _singles[binding.Concrete] = single = Instantiate(binding.Concrete);
            return single;
        }

        public T Instantiate<T>() => (T)Instantiate(typeof(T));

        public object Instantiate(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            Inject(instance);
            return instance;
        }

        public void Inject(object instance)
        {
            for (var type = instance.GetType(); type != null; type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsDefined(typeof(InjectAttribute)))
                        field.SetValue(instance, Resolve(field.FieldType));
            foreach (var method in instance.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (method.IsDefined(typeof(InjectAttribute)))
                    method.Invoke(instance, method.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        /// <summary>Injects the bound instances, then builds every NonLazy binding.</summary>
        internal void ResolveRoots()
        {
            foreach (var binding in _all.Where(b => b.Instance != null && b.Instance != this)) Inject(binding.Instance);
            foreach (var binding in _all.Where(b => b.IsNonLazy)) Resolve(binding.Concrete);
        }

        public class Binding
        {
            internal readonly Type Concrete;
            internal object Instance;
            internal Func<DiContainer, object> Getter;
            internal bool Single;
            internal bool IsNonLazy;

            internal Binding(Type concrete) => Concrete = concrete;

            public Binding FromInstance(object instance)
            {
                Instance = instance;
                return this;
            }

            public Binding FromResolveGetter<TObj>(Func<TObj, object> getter)
            {
                Getter = container => getter(container.Resolve<TObj>());
                return this;
            }

            public Binding AsSingle()
            {
                Single = true;
                return this;
            }

            public void NonLazy() => IsNonLazy = true;
        }
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container;
        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] protected DiContainer Container;
        public abstract void InstallBindings();
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived> { }

    /// <summary>Holds a scene's installers; Run installs them into one container and builds its roots.</summary>
    public class SceneContext : MonoBehaviour
    {
        public readonly DiContainer Container = new DiContainer();
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        public void Run()
        {
            foreach (var installer in ScriptableObjectInstallers.Cast<object>().Concat(Installers))
            {
                Container.Inject(installer);
                if (installer is MonoInstaller mono) mono.InstallBindings();
                else ((ScriptableObjectInstaller)installer).InstallBindings();
            }
            Container.ResolveRoots();
        }
    }
}
