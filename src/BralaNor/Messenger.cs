/*
 * Runs an in-process publish/subscribe hub keyed by exact message type. Handlers come either from
 * [Subscribe] methods found by reflection or from Action<T> delegates through Messenger<T>; both
 * go through Messenger.Add, which stores a Handler and replays any cached message of that type.
 * Publish calls each active handler of the type, optionally skipping one target, and
 * PublishAndCache also keeps the message so later subscribers receive it. The extension methods
 * let a message publish itself by its runtime type and drop null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BralaNor
{
    public static class IMessengerObjectExt
    {
        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="message">消息内容</param>
        public static void Publish(this IMessengerObject message)
        {
            if (message == null)
                return;

            // Routing uses the runtime type, so a handler registered for a base class or interface
            // does not receive it.
            Messenger.Publish(message.GetType(), message);
        }

        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="message">发布消息对象</param>
        /// <param name="ignore"></param>
        public static void Publish(this IMessengerObject message, object ignore)
        {
            if (message == null)
                return;

            // Handlers whose target is ignore are skipped; for [Subscribe] handlers the target is
            // the subscriber, and for Messenger<T> it is the delegate's Target.
            Messenger.Publish(message.GetType(), message, ignore);
        }

        /// <summary>
        /// 发布并缓存
        /// </summary>
        /// <param name="message">发布消息对象</param>
        public static void PublishAndCache(this IMessengerObject message)
        {
            if (message == null)
                return;

            Messenger.PublishAndCache(message);
        }

        /// <summary>
        /// 发布并缓存
        /// </summary>
        /// <param name="message">发布消息对象</param>
        /// <param name="ignore"></param>
        public static void PublishAndCache(this IMessengerObject message, object ignore)
        {
            if (message == null)
                return;

            Messenger.PublishAndCache(message, ignore);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="message">消息</param>
        public static void RemoveCache(this IMessengerObject message)
        {
            if (message == null)
                return;

            Messenger.RemoveCache(message);
        }
    }

    /// <summary>
    /// 消息对象
    /// </summary>
    public interface IMessengerObject
    {
    }

    /// <summary>
    /// 订阅属性: a method with one parameter that handles messages of that parameter's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SubscribeAttribute : Attribute
    {
    }

    /// <summary>
    /// 消息中心: handlers by message type, and the messages kept by PublishAndCache.
    /// </summary>
    public static class Messenger
    {
        /// <summary>
        /// One registration: mDelegate is set only for Messenger&lt;T&gt; handlers, so the two
        /// kinds can be removed separately, and mInvoke makes the call.
        /// </summary>
        internal class Handler
        {
            public object mTarget;
            public Delegate mDelegate;
            public Action<object> mInvoke;
            /// <summary>
            /// Cleared on removal so a handler already copied into a running Publish or replay is
            /// not called after it unsubscribes.
            /// </summary>
            public bool mActive = true;
        }

        private static Dictionary<Type, List<Handler>> mHandlers = new Dictionary<Type, List<Handler>>();
        /// <summary>
        /// Cached messages in publish order; Add replays them to each new handler.
        /// </summary>
        private static List<object> mCache = new List<object>();

        /// <summary>
        /// 订阅 every [Subscribe] method of the subscriber
        /// </summary>
        public static void Subscribe(object subscriber)
        {
            // Public and non-public instance methods of the runtime type; a [Subscribe] method
            // with no parameter or with more than one is skipped.
            foreach (MethodInfo method in subscriber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (method.IsDefined(typeof(SubscribeAttribute), true) && parameters.Length == 1)
                {
                    Type type = parameters[0].ParameterType;
                    // The parameter type is the key, so OnLogin(LoginMsg m) receives only messages
                    // whose runtime type is exactly LoginMsg; subscribing the same object twice
                    // registers its methods twice.
                    Add(type, subscriber, null, message => method.Invoke(subscriber, new[] { message }));
                }
            }
        }

        /// <summary>
        /// 取消订阅 the subscriber's [Subscribe] methods
        /// </summary>
        public static void Unsubscribe(object subscriber)
        {
            // Removes only this object's reflection handlers (null mDelegate); its Messenger<T>
            // handlers stay.
            Remove(handler => handler.mDelegate == null && handler.mTarget == subscriber);
        }

        internal static void Add(Type type, object target, Delegate action, Action<object> invoke)
        {
            List<Handler> handlers;
            if (!mHandlers.TryGetValue(type, out handlers))
            {
                handlers = mHandlers[type] = new List<Handler>();
            }
            Handler handler = new Handler { mTarget = target, mDelegate = action, mInvoke = invoke };
            handlers.Add(handler);
            // The cache is copied so a handler that caches a message during the replay does not
            // disturb the loop, and mActive stops the replay if the handler unsubscribes itself
            // meanwhile.
            foreach (object message in mCache.ToArray())
            {
                if (message.GetType() == type && handler.mActive)
                {
                    invoke(message);
                }
            }
        }

        internal static void Remove(Predicate<Handler> match)
        {
            // Every list is searched because one target can handle several types; FindAll returns
            // a copy, so removing inside the loop is allowed.
            foreach (List<Handler> handlers in mHandlers.Values)
            {
                foreach (Handler handler in handlers.FindAll(match))
                {
                    handler.mActive = false;
                    handlers.Remove(handler);
                }
            }
        }

        /// <summary>
        /// 发布 to each handler of the type, except those whose target is ignore
        /// </summary>
        public static void Publish(Type type, object message, object ignore = null)
        {
            List<Handler> handlers;
            if (!mHandlers.TryGetValue(type, out handlers))
            {
                return;
            }
            // The copy lets handlers subscribe or unsubscribe while being called; a handler added
            // meanwhile is not called by this loop.
            foreach (Handler handler in handlers.ToArray())
            {
                if (handler.mActive && (ignore == null || handler.mTarget != ignore))
                {
                    handler.mInvoke(message);
                }
            }
        }

        /// <summary>
        /// 发布并缓存: later subscribers of the type receive the kept message at once
        /// </summary>
        public static void PublishAndCache(object message, object ignore = null)
        {
            // Without CachedMessage, or with OnePerType false, messages build up in the cache
            // until RemoveCache; with OnePerType an older message of the same type is dropped
            // first.
            CachedMessage cached = (CachedMessage)Attribute.GetCustomAttribute(message.GetType(), typeof(CachedMessage));
            if (cached != null && cached.OnePerType)
            {
                mCache.RemoveAll(kept => kept.GetType() == message.GetType());
            }
            // Cached before publishing, so a handler that subscribes during this publish still
            // gets the message once, through the replay in Add.
            mCache.Add(message);
            Publish(message.GetType(), message, ignore);
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        public static void RemoveCache(object message)
        {
            // Removes the first equal entry only; handlers already called keep what they received.
            mCache.Remove(message);
        }
    }

    /// <summary>
    /// 按类型订阅
    /// </summary>
    public static class Messenger<T>
    {
        public static void Subscribe(Action<T> handler)
        {
            // handler.Target is null for a static method, so an ignore argument never skips it.
            Messenger.Add(typeof(T), handler.Target, handler, message => handler((T)message));
        }

        public static void Unsubscribe(Action<T> handler)
        {
            // Delegate equality needs the same method on the same target, so a separately written
            // lambda does not match the one subscribed; every matching registration is removed.
            Messenger.Remove(kept => handler.Equals(kept.mDelegate));
        }
    }

    /// <summary>
    /// 发布属性
    /// </summary>
    public class CachedMessage : Attribute
    {
        /// <summary>
        /// When true, PublishAndCache keeps only the newest message of the marked type.
        /// </summary>
        public bool OnePerType { get; set; }
    }
}
