/*
 * Holds one process-wide Windsor container, created by the first Init call and reused afterwards.
 * Each Init call scans each given assembly only once. It turns every concrete class carrying
 * IocRegisterAttribute into a Windsor registration through CreateRegistration and registers the
 * whole batch at once. Resolve reads from the same container and throws if Init has not run. The
 * lock covers creating the container and the assembly bookkeeping, so concurrent Init calls still
 * register each assembly at most once.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Castle.Core;
using Castle.Facilities.Startable;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.Releasers;
using Castle.Windsor;

namespace Miverio.IA.Infrastructure.Core.Ioc
{
    /// <summary>
    /// 程序的 IOC 容器（Castle Windsor）。Init 注册程序集中标有 [IocRegister] 的类，
    /// 并启动其中实现 Castle.Core.IStartable 的组件。
    /// </summary>
    public static class Container
    {
        private static readonly object lockObj = new object();
        private static IWindsorContainer current;
        /// <summary>
        /// Assemblies already scanned. A false result from Add is what filters out repeats in Init.
        /// </summary>
        private static readonly HashSet<Assembly> registered = new HashSet<Assembly>();

        /// <summary>
        /// 当前容器；Init 之前为 null。
        /// </summary>
        public static IWindsorContainer Current
        {
            get { return current; }
        }

        /// <summary>
        /// 建立容器（首次调用时），并注册给定程序集中标有 [IocRegister] 的类；每个程序集只注册一次。
        /// 一次调用的全部注册完成后，启动其中的 IStartable 组件。
        /// </summary>
        public static void Init(params Assembly[] assemblies)
        {
            lock (lockObj)
            {
                var container = current;
                if (container == null)
                {
                    container = new WindsorContainer();
                    // 瞬时组件不由容器跟踪（不必 Release），反复解析不会在容器中累积。
                    container.Kernel.ReleasePolicy = new NoTrackingReleasePolicy();
                    // 全部注册完成后再启动，启动组件的构造参数可以是之后才注册的组件。
                    container.AddFacility<StartableFacility>(f => f.DeferredStart());
                    // 启动组件的 Start 中可以用 Container.Resolve。
                    current = container;
                }
                // ToList runs registered.Add on every assembly before any type is scanned.
                // Duplicates within one call are removed by Distinct first.
                var registrations = assemblies.Distinct().Where(registered.Add).ToList()
                    .SelectMany(GetTypes)
                    .Where(t => t.IsClass && !t.IsAbstract)
                    .Select(t => new { Type = t, Attr = GetRegister(t) })
                    .Where(t => t.Attr != null)
                    .Select(t => (IRegistration)CreateRegistration(t.Type, t.Attr))
                    .ToArray();
                container.Register(registrations);
            }
        }

        /// <summary>
        /// 按服务类型解析组件，构造参数由容器提供。
        /// </summary>
        public static T Resolve<T>()
        {
            var container = current;
            if (container == null)
            {
                throw new InvalidOperationException("IOC容器尚未初始化，请先调用Container.Init。");
            }
            return container.Resolve<T>();
        }

        private static ComponentRegistration<object> CreateRegistration(Type type, IocRegisterAttribute attr)
        {
            // 也以类本身注册：组件的构造参数可以是另一个组件的类（如 CacheBillStartable）。
            var services = new List<Type> { attr.ServiceType ?? type, type };
            if (attr.RegisterAllInterfaces)
            {
                services.AddRange(type.GetInterfaces());
            }
            // Each component is named by its full type name. Distinct drops repeats when
            // ServiceType is the class itself or one of its interfaces.
            var registration = Component.For(services.Distinct()).ImplementedBy(type).Named(type.FullName);
            // Example: a class marked Singleton without a lifestyle, or any IStartable without
            // one, becomes Singleton. An explicit LifeStyle always wins, even Transient on an
            // IStartable.
            var lifeStyle = attr.HasLifeStyle ? attr.LifeStyle
                : (attr.IsSingletonComponent || typeof(IStartable).IsAssignableFrom(type) ? LifeStyle.Singleton : LifeStyle.Transient);
            // Only LifeStyle.Singleton maps to a singleton. Transient, Instance, Class and
            // InstancePerCallContext all become transient.
            switch (lifeStyle)
            {
                case LifeStyle.Singleton:
                    return registration.LifestyleSingleton();
                default:
                    return registration.LifestyleTransient();
            }
        }

        private static IocRegisterAttribute GetRegister(Type type)
        {
            try
            {
                return type.GetCustomAttribute<IocRegisterAttribute>(false);
            }
            catch (FileNotFoundException)
            {
                // A type whose other attributes come from an assembly that is not there (WPF under Mono) is no registered class.
                return null;
            }
        }

        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // A partly loadable assembly still contributes the types that did load. ex.Types
                // holds null for the rest.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
