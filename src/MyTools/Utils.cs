using System;
using System.Reflection;
using TaleWorlds.Core;

namespace MyTools
{
    public static class Utils
    {
        private const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Milliseconds since 1970.
        /// </summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Calls an instance method, private or public; ref and out values come back in args.
        /// </summary>
        public static T InvokeMethod<T>(object instance, string name, object[] args)
        {
            return (T)instance.GetType().GetMethod(name, InstanceFlags).Invoke(instance, args);
        }

        /// <summary>
        /// Reads an instance field, private or public.
        /// </summary>
        public static T InvokeField<T>(object instance, string name)
        {
            return (T)instance.GetType().GetField(name, InstanceFlags).GetValue(instance);
        }

        public static void DisplayMessage(string text)
        {
            InformationManager.DisplayMessage(text);
        }
    }
}
