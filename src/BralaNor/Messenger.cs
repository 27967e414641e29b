using System;

namespace BralaNor
{
    /// <summary>
    /// Every method returns silently for a null message; extension methods can be called on a null
    /// reference, so no NullReferenceException comes from the call itself.
    /// </summary>
    public static class IMessagerObjectExt
    {
        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="message">消息内容</param>
        public static void Publish(this IMessengerObject message)
        {
            if (message == null)
                return;

            // Routed by the runtime type of the message, not the static type of the variable it
            // was called on.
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

            // The cast makes the call bind with static type object rather than IMessengerObject.
            Messenger.PublishAndCache((object)message);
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

            // Same binding as above, with ignore passed through unchanged.
            Messenger.PublishAndCache((object)message, ignore);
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
    /// 发布属性
    /// </summary>
    public class CachedMessage : Attribute
    {
        public bool OnePerType { get; set; }
    }
}
