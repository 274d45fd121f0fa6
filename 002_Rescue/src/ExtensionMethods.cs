/*
 * Parses and formats text with the shared Constants.CultureInfo, so results do not depend on the
 * machine's locale. It also routes log calls to Logger, with the calling object as the source. The
 * list helpers find items by ID with a linear scan.
 */
using System.Collections.Generic;
using Rescue.Engine;
using System;

namespace Rescue
{
    public static class ExtensionMethods
    {
        public static int ToInt(this string s)
        {
            // Malformed or out-of-range text throws, as int.Parse does; no fallback value is
            // returned.
            return int.Parse(s, Constants.CultureInfo);
        }

        public static float ToFloat(this string s)
        {
            return float.Parse(s, Constants.CultureInfo);
        }

        public static double ToDouble(this string s)
        {
            return double.Parse(s, Constants.CultureInfo);
        }

        public static string ToStr(this object o)
        {
            // Numbers and dates go through IFormattable so the fixed culture applies. Other
            // objects use their own ToString, and a null o throws at that call.
            if (o is IFormattable)
            {
                return ((IFormattable)o).ToString(null, Constants.CultureInfo);
            }
            else
            {
                return o.ToString();
            }
        }

        public static void LogError(this object o, string message)
        {
            Logger.Error(o, message);
        }
        public static void LogWarning(this object o, string message)
        {
            Logger.Warning(o, message);
        }
        public static void LogSuccess(this object o, string message)
        {
            Logger.Success(o, message);
        }

        public static void LogTest(this object o, string message)
        {
            Logger.Test(o, message);
        }

        /// <summary>
        /// Returns the first match, so when IDs repeat the earliest item wins. A miss is logged
        /// against the list and then throws.
        /// </summary>
        public static T GetByID<T>(this List<T> list, int id) where T : IHasID
        {
            foreach (T t in list)
            {
                if (t.ID == id)
                {
                    return t;
                }
            }
            list.LogError("the object with the id " + id + " couldn't found");
            throw new Exception();

        }

        /// <summary>
        /// Runs the same scan as GetByID but reports a miss as false, so it can guard a GetByID
        /// call.
        /// </summary>
        public static bool HasItemWithID<T>(this List<T> list, int id) where T : IHasID
        {
            foreach (T t in list)
            {
                if (t.ID == id)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
