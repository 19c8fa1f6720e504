// Stand-in for the Ninject dependency-injection container (Ninject 3.x API, not served here): only the members
// the first commit uses (StandardKernel with modules, Bind/Rebind, To/ToMethod, InSingletonScope, Get).
// A type with no binding is built like Ninject's implicit self-binding: concrete classes by their largest
// constructor whose parameters can all be resolved; interfaces by the convention IName -> Name (the one class
// that implements the interface in the loaded assemblies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Activation;
using Ninject.Modules;
using Ninject.Syntax;

namespace Ninject
{
    public interface IKernel
    {
        IBindingToSyntax<T> Bind<T>();
        IBindingToSyntax<T> Rebind<T>();
        T Get<T>();
        object Get(Type service);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly object _lock = new object();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules ?? new INinjectModule[0])
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            lock (_lock)
            {
                List<Binding> bindings;
                if (!_bindings.TryGetValue(typeof(T), out bindings))
                {
                    bindings = new List<Binding>();
                    _bindings[typeof(T)] = bindings;
                }

                var binding = new Binding(typeof(T));
                bindings.Add(binding);
                return new BindingBuilder<T>(binding);
            }
        }

        public IBindingToSyntax<T> Rebind<T>()
        {
            lock (_lock)
            {
                var binding = new Binding(typeof(T));
                _bindings[typeof(T)] = new List<Binding> { binding };
                return new BindingBuilder<T>(binding);
            }
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            return Resolve(service, new Stack<Type>());
        }

        private object Resolve(Type service, Stack<Type> chain)
        {
            if (chain.Contains(service))
            {
                // Ninject reports a cyclical dependency, and its other activation failures, with
                // an ActivationException; this stub throws InvalidOperationException instead.
                throw new InvalidOperationException("Dependência circular ao ativar " + service.FullName);
            }

            Binding binding = null;
            lock (_lock)
            {
                List<Binding> bindings;
                if (_bindings.TryGetValue(service, out bindings))
                {
                    if (bindings.Count > 1)
                    {
                        throw new InvalidOperationException("Mais de um vínculo para " + service.FullName);
                    }

                    binding = bindings[0];
                }
            }

            chain.Push(service);
            try
            {
                if (binding == null)
                {
                    return Create(ImplicitImplementation(service), chain);
                }

                if (binding.Singleton)
                {
                    lock (binding)
                    {
                        if (!binding.HasInstance)
                        {
                            binding.Instance = Activate(binding, service, chain);
                            binding.HasInstance = true;
                        }

                        return binding.Instance;
                    }
                }

                return Activate(binding, service, chain);
            }
            finally
            {
                chain.Pop();
            }
        }

        private object Activate(Binding binding, Type service, Stack<Type> chain)
        {
            if (binding.Method != null)
            {
                return binding.Method(new Context(this, service));
            }

            return Create(binding.Implementation ?? service, chain);
        }

        private static Type ImplicitImplementation(Type service)
        {
            if (!service.IsInterface && !service.IsAbstract)
            {
                return service;
            }

            // Ninject itself throws an ActivationException for an interface or abstract class that
            // has no binding, since only concrete classes are self-bindable there.
            var candidates = Implementations(service);
            if (candidates.Count == 0 && LoadApplicationAssemblies())
            {
                candidates = Implementations(service);
            }

            var conventionName = service.IsInterface && service.Name.StartsWith("I") ? service.Name.Substring(1) : null;
            var byName = candidates.Where(t => t.Name == conventionName).ToList();
            if (byName.Count == 1)
            {
                return byName[0];
            }

            if (candidates.Count == 1)
            {
                return candidates[0];
            }

            throw new InvalidOperationException("Nenhum vínculo disponível para " + service.FullName);
        }

        private static List<Type> Implementations(Type service)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(LoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && service.IsAssignableFrom(t))
                .ToList();
        }

        private static bool _applicationAssembliesLoaded;

        // The implementations may be in assemblies of the program not loaded yet: load the ones beside it, once.
        private static bool LoadApplicationAssemblies()
        {
            if (_applicationAssembliesLoaded)
            {
                return false;
            }

            _applicationAssembliesLoaded = true;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (!loaded.Contains(name.Name))
                    {
                        Assembly.Load(name);
                    }
                }
                catch (Exception)
                {
                    // not a .NET assembly, or one that can't be loaded here
                }
            }

            return true;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private object Create(Type implementation, Stack<Type> chain)
        {
            // An [Inject] attribute gets no preference here, whereas Ninject picks a constructor
            // marked with it first. Properties marked with [Inject] are not filled either.
            var constructors = implementation.GetConstructors().OrderByDescending(c => c.GetParameters().Length);
            Exception last = null;
            foreach (var constructor in constructors)
            {
                try
                {
                    var args = constructor.GetParameters().Select(p => Resolve(p.ParameterType, chain)).ToArray();
                    return constructor.Invoke(args);
                }
                catch (InvalidOperationException e)
                {
                    last = e;
                }
            }

            throw new InvalidOperationException("Não foi possível ativar " + implementation.FullName, last);
        }
    }

    internal class Binding
    {
        public Binding(Type service)
        {
            Service = service;
        }

        public Type Service { get; }
        public Type Implementation { get; set; }
        public Func<IContext, object> Method { get; set; }
        public bool Singleton { get; set; }
        public bool HasInstance { get; set; }
        public object Instance { get; set; }
    }

    internal class BindingBuilder<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
    {
        private readonly Binding _binding;

        public BindingBuilder(Binding binding)
        {
            _binding = binding;
        }

        public IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            return new BindingBuilder<TImplementation>(_binding);
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Method = c => method(c);
            return this;
        }

        public void InSingletonScope()
        {
            _binding.Singleton = true;
        }
    }
}

namespace Ninject.Syntax
{
    using Ninject.Activation;

    public interface IBindingToSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<TImplementation> To<TImplementation>() where TImplementation : T;
        IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method);
    }

    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        void InSingletonScope();
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
        Type Service { get; }
    }

    internal class Context : IContext
    {
        public Context(IKernel kernel, Type service)
        {
            Kernel = kernel;
            Service = service;
        }

        public IKernel Kernel { get; }
        public Type Service { get; }
    }
}
