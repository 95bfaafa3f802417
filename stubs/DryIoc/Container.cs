// Stand-in for DryIoc: the container as the app calls it (registrations, transient and singleton reuse,
// delegates, instances, open generics, constructor injection with Lazy<T> arguments, disposal).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DryIoc
{
    public interface IResolver
    {
        object Resolve(Type serviceType, IfUnresolved ifUnresolved);
    }

    public interface IResolverContext : IResolver, IDisposable
    {
    }

    public interface IRegistrator
    {
        void Register(Type serviceType, Type implementationType, IReuse reuse = null, Made made = null);
        void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse = null);
        void UseInstance(Type serviceType, object instance);
    }

    public interface IContainer : IResolverContext, IRegistrator
    {
    }

    public enum IfUnresolved
    {
        Throw
    }

    public class Container : IContainer
    {
        /// <summary>
        /// The service types being built on this thread, outermost first: finds recursive dependencies
        /// and names the path in errors.
        /// </summary>
        [ThreadStatic]
        private static List<Type> _resolutionPath;

        private static readonly MethodInfo _createLazyMethod =
            typeof(Container).GetMethod(nameof(CreateLazy), BindingFlags.NonPublic | BindingFlags.Instance);

        private readonly Rules _rules;
        private readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();
        private readonly List<object> _madeSingletons = new List<object>();
        private bool _disposed;

        public Container() : this(rules => rules)
        {
        }

        public Container(Func<Rules, Rules> configure)
        {
            _rules = configure(new Rules());
        }

        #region Registration

        public void Register(Type serviceType, Type implementationType, IReuse reuse = null, Made made = null)
        {
            Add(serviceType, new Registration { ImplementationType = implementationType, Reuse = reuse, Made = made }, false);
        }

        public void RegisterDelegate(Type serviceType, Func<IResolverContext, object> factoryDelegate, IReuse reuse = null)
        {
            Add(serviceType, new Registration { FactoryDelegate = factoryDelegate, Reuse = reuse }, false);
        }

        public void UseInstance(Type serviceType, object instance)
        {
            Add(serviceType, new Registration { FactoryDelegate = context => instance }, true);
        }

        private void Add(Type serviceType, Registration registration, bool replace)
        {
            lock (_registrations)
            {
                if (replace || !_registrations.TryGetValue(serviceType, out var registrations))
                {
                    _registrations[serviceType] = registrations = new List<Registration>();
                }

                registrations.Add(registration);
            }
        }

        #endregion

        #region Resolution

        public object Resolve(Type serviceType, IfUnresolved ifUnresolved)
        {
            if (_disposed)
            {
                throw new ContainerException($"Container is disposed and can not resolve {serviceType}.", DescribePath(serviceType));
            }

            var registrations = FindRegistrations(serviceType);
            if (registrations.Count > 1)
            {
                throw new ContainerException($"Expecting a single default registration of {serviceType} but found {registrations.Count}.", DescribePath(serviceType));
            }

            if (registrations.Count == 1)
            {
                return Create(registrations[0], serviceType);
            }

            if (serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                return _createLazyMethod.MakeGenericMethod(serviceType.GetGenericArguments()).Invoke(this, null);
            }

            if (IsContainerService(serviceType))
            {
                return this;
            }

            throw new ContainerException($"Unable to resolve {serviceType}: it is not registered.", DescribePath(serviceType));
        }

        private Lazy<T> CreateLazy<T>()
        {
            return new Lazy<T>(() => (T)Resolve(typeof(T), IfUnresolved.Throw));
        }

        private static bool IsContainerService(Type serviceType)
        {
            return serviceType == typeof(IContainer) || serviceType == typeof(IResolverContext) ||
                   serviceType == typeof(IResolver) || serviceType == typeof(IRegistrator);
        }

        private List<Registration> FindRegistrations(Type serviceType)
        {
            lock (_registrations)
            {
                if (_registrations.TryGetValue(serviceType, out var registrations) ||
                    serviceType.IsConstructedGenericType && _registrations.TryGetValue(serviceType.GetGenericTypeDefinition(), out registrations))
                {
                    return registrations.ToList();
                }

                return new List<Registration>();
            }
        }

        internal bool IsResolvable(Type serviceType)
        {
            if (serviceType.IsGenericType && serviceType.GetGenericTypeDefinition() == typeof(Lazy<>))
            {
                return IsResolvable(serviceType.GetGenericArguments()[0]);
            }

            return FindRegistrations(serviceType).Count > 0 || IsContainerService(serviceType);
        }

        private object Create(Registration registration, Type serviceType)
        {
            // Any non-null reuse is a per-container singleton here. DryIoc's reuses with other
            // lifetimes, such as Reuse.Scoped and Reuse.Transient, are also non-null.
            if (registration.Reuse == null)
            {
                return Construct(registration, serviceType);
            }

            // One instance per container, and for an open generic one per closed service type.
            lock (registration)
            {
                if (!registration.Singletons.TryGetValue(serviceType, out var singleton))
                {
                    singleton = Construct(registration, serviceType);
                    registration.Singletons[serviceType] = singleton;
                    lock (_madeSingletons)
                    {
                        _madeSingletons.Add(singleton);
                    }
                }

                return singleton;
            }
        }

        private object Construct(Registration registration, Type serviceType)
        {
            var path = _resolutionPath ??= new List<Type>();
            if (path.Contains(serviceType))
            {
                throw new ContainerException($"Recursive dependency is detected when resolving {serviceType}.", DescribePath(serviceType));
            }

            path.Add(serviceType);
            try
            {
                if (registration.FactoryDelegate != null)
                {
                    return registration.FactoryDelegate(this);
                }

                if (registration.Made?.FactoryExpression != null)
                {
                    registration.CompiledExpression ??= registration.Made.FactoryExpression.Compile(_rules.UseInterpretation);
                    return registration.CompiledExpression.DynamicInvoke();
                }

                var implementationType = registration.ImplementationType.IsGenericTypeDefinition
                    ? registration.ImplementationType.MakeGenericType(serviceType.GetGenericArguments())
                    : registration.ImplementationType;
                var selector = registration.Made?.ConstructorSelector ?? FactoryMethod.SinglePublicConstructor;
                var constructor = selector(implementationType, CanResolve);
                var arguments = constructor.GetParameters()
                    .Select(parameter => parameter.HasDefaultValue && !IsResolvable(parameter.ParameterType)
                        ? parameter.DefaultValue
                        : Resolve(parameter.ParameterType, IfUnresolved.Throw))
                    .ToArray();

                try
                {
                    return constructor.Invoke(arguments);
                }
                catch (TargetInvocationException exception) when (exception.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                    throw;
                }
            }
            finally
            {
                path.RemoveAt(path.Count - 1);
            }
        }

        private bool CanResolve(ParameterInfo parameter)
        {
            return parameter.HasDefaultValue || IsResolvable(parameter.ParameterType);
        }

        private static string DescribePath(Type serviceType)
        {
            var path = _resolutionPath ?? new List<Type>();
            return "Resolution path: " + string.Join(" <- ", path.Append(serviceType).Reverse().Select(type => type.FullName));
        }

        #endregion

        /// <summary>
        /// Disposes the singletons this container made (not the instances it was given), the last made
        /// first.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            List<object> singletons;
            lock (_madeSingletons)
            {
                singletons = _madeSingletons.ToList();
                _madeSingletons.Clear();
            }

            var disposed = new HashSet<object>(ReferenceEqualityComparer.Instance) { this };
            for (var i = singletons.Count - 1; i >= 0; i--)
            {
                if (singletons[i] is IDisposable disposable && disposed.Add(disposable))
                {
                    disposable.Dispose();
                }
            }
        }

        private sealed class Registration
        {
            public Type ImplementationType;
            public Made Made;
            public Func<IResolverContext, object> FactoryDelegate;
            public IReuse Reuse;
            public Delegate CompiledExpression;
            public readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();
        }
    }

    public sealed class Rules
    {
        internal bool UseInterpretation { get; private set; }

        /// <summary>
        /// Factory expressions (Made.Of) are interpreted rather than compiled.
        /// </summary>
        public Rules WithUseInterpretation()
        {
            return new Rules { UseInterpretation = true };
        }
    }

    public class ContainerException : InvalidOperationException
    {
        private readonly string _details;

        public ContainerException(string message, string details) : base(message + Environment.NewLine + details)
        {
            _details = details;
        }

        public string TryGetDetails(IContainer container)
        {
            return _details;
        }
    }
}
