/*
 * Small reflection, clock and message helpers: the invoke helpers reach public or non-public
 * instance members by name on the object's runtime type, and DisplayMessage forwards text to
 * InformationManager.
 */
using System;
using System.Reflection;
using TaleWorlds.Core;

namespace MyTools
{
    public static class Utils
    {
        private const BindingFlags InstanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        // ref and out values come back in args.
        public static T InvokeMethod<T>(object instance, string name, object[] args)
        {
            // Throws if no method has the name, since GetMethod then gives null, or if several
            // overloads share it.
            return (T)instance.GetType().GetMethod(name, InstanceFlags).Invoke(instance, args);
        }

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
