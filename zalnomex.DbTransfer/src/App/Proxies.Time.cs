/*
 * Wraps DateTime, TimeSpan and Math operations in static methods that only forward their
 * arguments, so ranges, rounding and time-zone rules are the framework's; some classes give one
 * call two names.
 */
using System;

namespace App
{
    // One-line forwards to DateTime, TimeSpan and Math members. A ref parameter stands for the
    // instance a member of a value type is called on.

    internal static class DateFactory
    {
        /// <summary>
        /// Overwrites the caller's variable with midnight of that date, Kind Unspecified; an
        /// invalid date such as February 30 throws ArgumentOutOfRangeException.
        /// </summary>
        internal static void Invoke(ref DateTime value, int year, int month, int day) { value = new DateTime(year, month, day); }
    }

    internal static class DateSubtractor
    {
        internal static TimeSpan Invoke(DateTime left, DateTime right) { return left - right; }
        internal static TimeSpan Call(DateTime left, DateTime right) { return left - right; }
    }

    internal static class Holder054
    {
        /// <summary>
        /// ToBinary keeps the Kind; Sentinel058 reverses it, and a Local value comes back adjusted
        /// to the reading machine's time zone.
        /// </summary>
        internal static long Create(ref DateTime value) { return value.ToBinary(); }
        internal static long Invoke(ref DateTime value) { return value.ToBinary(); }
    }

    internal static class Sentinel035
    {
        internal static bool Invoke(DateTime left, DateTime right) { return left > right; }
    }

    internal static class Sentinel058
    {
        internal static DateTime Invoke(long value) { return DateTime.FromBinary(value); }
        internal static DateTime Call(long value) { return DateTime.FromBinary(value); }
    }

    internal static class Sentinel118
    {
        /// <summary>
        /// Whole days, truncated toward zero: 1 day 23 hours gives 1, and minus 1.5 days gives -1.
        /// </summary>
        internal static int Invoke(ref TimeSpan value) { return value.Days; }
    }

    internal static class SingletonHolder031
    {
        internal static DateTime Invoke(ref DateTime value) { return value.Date; }
    }

    internal static class SingletonHolder048
    {
        internal static DateTime Invoke() { return DateTime.Now; }
        internal static DateTime Call() { return DateTime.Now; }
    }

    internal static class SingletonHolder62
    {
        /// <summary>
        /// Fractional days count: 0.5 adds twelve hours, and a negative count goes back.
        /// </summary>
        internal static DateTime Invoke(ref DateTime value, double days) { return value.AddDays(days); }
    }

    internal static class StaticHolder087
    {
        internal static double Call(double value) { return Math.Abs(value); }
    }

    internal static class StaticHolder1053
    {
        internal static bool Invoke(DateTime left, DateTime right) { return left > right; }
    }

    internal static class StaticHolder137
    {
        internal static DateTime Invoke() { return DateTime.Now; }
    }

    internal static class StaticHolder27
    {
        /// <summary>
        /// Compares Ticks only, so equal clock readings of different Kind count as equal.
        /// </summary>
        internal static bool Invoke(DateTime left, DateTime right) { return left == right; }
    }

    internal static class StaticHolder87
    {
        internal static long Invoke(ref DateTime value) { return value.Ticks; }
    }

    internal static class ValueHolderDelta
    {
        internal static long Create(ref TimeSpan value) { return value.Ticks; }
    }

    internal static class ValueHolderGolf
    {
        /// <summary>
        /// Fractional hours: 90 minutes gives 1.5.
        /// </summary>
        internal static double Call(ref TimeSpan value) { return value.TotalHours; }
    }
}
