// Stand-in for DryIoc: the generic registration and resolution extensions, reuse and Made.
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DryIoc
{
    public static class Registrator
    {
        public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null, Made made = null)
            where TImplementation : TService
        {
            registrator.Register(typeof(TService), typeof(TImplementation), reuse, made);
        }

        public static void Register<TService>(this IRegistrator registrator, IReuse reuse = null, Made made = null)
        {
            registrator.Register(typeof(TService), typeof(TService), reuse, made);
        }

        /// <summary>
        /// Keyed by TService, which the compiler takes from the delegate's return type when it is not given.
        /// </summary>
        public static void RegisterDelegate<TService>(this IRegistrator registrator, Func<IResolverContext, TService> factoryDelegate, IReuse reuse = null)
        {
            registrator.RegisterDelegate(typeof(TService), context => factoryDelegate(context), reuse);
        }

        /// <summary>
        /// Keyed by the static type of the instance; the container does not dispose it.
        /// </summary>
        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance)
        {
            registrator.RegisterDelegate(typeof(TService), context => instance);
        }

        /// <summary>
        /// Like RegisterInstance, but replaces any earlier registration of TService.
        /// </summary>
        public static void UseInstance<TService>(this IRegistrator registrator, TService instance)
        {
            registrator.UseInstance(typeof(TService), instance);
        }
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver, IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            return (TService)resolver.Resolve(typeof(TService), ifUnresolved);
        }
    }

    public interface IReuse
    {
    }

    public static class Reuse
    {
        /// <summary>
        /// One instance per container, made on first resolve. No reuse (null) means transient.
        /// </summary>
        public static readonly IReuse Singleton = new SingletonReuse();

        private sealed class SingletonReuse : IReuse
        {
        }
    }

    /// <summary>
    /// Picks the constructor of an implementation type; the second argument tells whether a parameter can
    /// be resolved.
    /// </summary>
    public delegate ConstructorInfo FactoryMethodSelector(Type implementationType, Func<ParameterInfo, bool> canResolve);

    public static class FactoryMethod
    {
        public static readonly FactoryMethodSelector ConstructorWithResolvableArgumentsIncludingNonPublic = (type, canResolve) =>
            type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(constructor => constructor.GetParameters().All(canResolve))
                .OrderByDescending(constructor => constructor.GetParameters().Length)
                .FirstOrDefault()
            ?? throw new ContainerException($"Unable to find a constructor of {type} with all arguments resolvable.", type.FullName);

        internal static readonly FactoryMethodSelector SinglePublicConstructor = (type, canResolve) =>
        {
            var constructors = type.GetConstructors();
            if (constructors.Length != 1)
            {
                throw new ContainerException($"Unable to select a single public constructor of {type}: found {constructors.Length}.", type.FullName);
            }

            return constructors[0];
        };
    }

    public class Made
    {
        internal FactoryMethodSelector ConstructorSelector { get; private set; }
        internal LambdaExpression FactoryExpression { get; private set; }

        public static Made Of(FactoryMethodSelector factoryMethod)
        {
            return new Made { ConstructorSelector = factoryMethod };
        }

        /// <summary>
        /// The service is made by running the given expression.
        /// </summary>
        public static TypedMade<TService> Of<TService>(Expression<Func<TService>> serviceReturningExpr)
        {
            return new TypedMade<TService> { FactoryExpression = serviceReturningExpr };
        }

        public static implicit operator Made(FactoryMethodSelector factoryMethod)
        {
            return Of(factoryMethod);
        }

        public sealed class TypedMade<TService> : Made
        {
        }
    }
}
