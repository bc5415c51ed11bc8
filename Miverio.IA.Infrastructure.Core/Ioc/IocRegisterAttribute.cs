/*
 * Marks classes for Container.Init and carries the choices CreateRegistration reads: the service
 * type, whether to add the class's interfaces as services, and the lifestyle. Of the many
 * IocComponentType members, only two groups change anything, through RegisterAllInterfaces and
 * IsSingletonComponent; every other member behaves like DefaultComponent. HasLifeStyle lets
 * Container tell an explicit LifeStyle apart from the field's default value.
 */
using System;
using Miverio.IA.Infrastructure.Core.Ioc;

namespace Miverio.IA.Infrastructure.Core
{
    /// <summary>
    /// 标记一个类由容器注册（Container.Init 按此特性注册程序集中的类）。
    /// 类以 ServiceType 和类本身注册；LifeStyle 未给出时，启动组件（IStartable）和单例类的组件
    /// 为 Singleton，其余为 Transient。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class IocRegisterAttribute : Attribute
    {
        /// <summary>
        /// Transient here is only what the getter returns while HasLifeStyle is false. Container
        /// ignores it in that case.
        /// </summary>
        private LifeStyle lifeStyle = LifeStyle.Transient;

        public IocRegisterAttribute(Type serviceType)
        {
            // serviceType may be null, and Container then uses the class itself as the service.
            ServiceType = serviceType;
        }

        public IocRegisterAttribute(Type serviceType, IocComponentType componentType)
            : this(serviceType)
        {
            ComponentType = componentType;
        }

        public IocRegisterAttribute(Type serviceType, LifeStyle lifeStyle)
            : this(serviceType)
        {
            LifeStyle = lifeStyle;
        }

        public IocRegisterAttribute(Type serviceType, IocComponentType componentType, LifeStyle lifeStyle)
            : this(serviceType, componentType)
        {
            LifeStyle = lifeStyle;
        }

        /// <summary>服务类型</summary>
        public Type ServiceType { get; private set; }

        /// <summary>组件类型</summary>
        public IocComponentType ComponentType { get; set; }

        /// <summary>生命周期（HasLifeStyle 为 false 时未给出）</summary>
        public LifeStyle LifeStyle
        {
            get { return lifeStyle; }
            // Setting the property, whether through a constructor or as a named attribute
            // argument, is the only way HasLifeStyle becomes true.
            set { lifeStyle = value; HasLifeStyle = true; }
        }

        /// <summary>是否显式给出了生命周期</summary>
        public bool HasLifeStyle { get; private set; }

        /// <summary>
        /// 注册时是否也以该类实现的全部接口注册
        /// </summary>
        public bool RegisterAllInterfaces
        {
            get
            {
                // ClassInterfaces, Interfaces and All add every interface of the class. Any other
                // member adds none.
                return ComponentType == IocComponentType.ClassInterfaces
                    || ComponentType == IocComponentType.Interfaces
                    || ComponentType == IocComponentType.All;
            }
        }

        /// <summary>是否单例类的组件（未给出生命周期时为 Singleton）</summary>
        public bool IsSingletonComponent
        {
            get
            {
                switch (ComponentType)
                {
                    // Any of these five makes the class Singleton when no lifestyle is given.
                    case IocComponentType.Singleton:
                    case IocComponentType.Singletion:
                    case IocComponentType.Single:
                    case IocComponentType.SingletonNotLazy:
                    case IocComponentType.Persitent:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }

    /// <summary>
    /// 组件类型
    /// </summary>
    public enum IocComponentType
    {
        /// <summary>默认组件：以服务类型和类本身注册</summary>
        DefaultComponent = 0,
        Normal,
        Component,
        Service,
        Interface,
        Integrated,
        Multiple,
        Startable,
        TransientComponent,
        /// <summary>也以类实现的全部接口注册</summary>
        Interfaces,
        /// <summary>也以类实现的全部接口注册</summary>
        ClassInterfaces,
        All,
        /// <summary>单例组件（未给出生命周期时为 Singleton）</summary>
        Singleton,
        Singletion,
        Single,
        SingletonNotLazy,
        Persitent,
    }
}
