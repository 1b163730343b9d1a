using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace EVLAZA.PDMObjects
{
    /// <summary>
    /// Declares the allowed firmware version window for an enum member.
    /// Inclusive bounds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class FirmwareRangeAttribute : Attribute
    {
        /// <summary>Lowest firmware version (inclusive) this token is valid for.</summary>
        public int Since { get; }
        /// <summary>Highest (inclusive). Defaults to int.MaxValue (“until further notice”).</summary>
        public int Until { get; }

        /// <summary>Valid from given firmware onwards.</summary>
        public FirmwareRangeAttribute(int since) : this(since, int.MaxValue) { }

        /// <summary>Valid within the inclusive range given.</summary>
        public FirmwareRangeAttribute(int since, int until)
        {
            Since = since;
            Until = until;
        }

        /// <summary>
        /// Both ends are inclusive, so a range of (1, 1) matches firmware 1 only; a Since above
        /// Until matches nothing.
        /// </summary>
        public bool IsInRange(int fw) => fw >= Since && fw <= Until;
    }

    /// <summary>
    /// Typed, cached, cheap capability checks. You do NOT need to
    /// introduce change to existing enums you can join these up later.
    /// </summary>
    public static class Capability
    {
        /// <summary>
        /// Keyed by boxed enum value, so equal values of different enum types stay separate
        /// entries; only members carrying the attribute are ever added.
        /// </summary>
        private static readonly ConcurrentDictionary<Enum, FirmwareRangeAttribute> _map = new();

        /// <summary>
        /// Stays 1 until Initialise runs, and Initialise also falls back to 1 when no attributed
        /// member is found.
        /// </summary>
        public static int MaxKnownObjectVersion { get; private set; } = 1; // fallback safe minimum

        /// <summary>
        /// Call once at startup. Pass the assembly that contain the PDM enums (eg., EVLAZA or firmware comms assembly).
        /// </summary>
        public static void Initialise(Assembly objectsAssembly)
        {
            //scan all enums for FirmwareRangeAttribute
            foreach (Type t in objectsAssembly.GetTypes().Where(t => t.IsEnum))
            {
                // Enum members are public static fields, so this picks up every declared member
                // but no instance fields.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (f.GetCustomAttribute<FirmwareRangeAttribute>() is not { } attr)
                        continue;

                    // Aliased members share one value, so the last one scanned overwrites the
                    // earlier range.
                    var value = (Enum)f.GetValue(null)!;
                    // Calling Initialise again overwrites entries rather than duplicating them,
                    // but never removes any.
                    _map[value] = attr;
                }
            }

            //compute max known object version (for DeviceInfo UI token)
            MaxKnownObjectVersion = _map.Values.Select(a => a.Since).DefaultIfEmpty(1).Max();
        }

        /// <summary>
        /// Fast boolean query, identify the token represents a function, property, attribute or whatever
        /// that is valid for that firmware version..
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool IsSupported(Enum token, int fw) =>
            _map.TryGetValue(token, out var a) && a.IsInRange(fw);

        /// <summary>
        /// List enum values supported by firmware.
        /// </summary>
        public static IReadOnlyList<Enum> Supported(Type enumType, int fw) =>
            Enum.GetValues(enumType).Cast<Enum>().Where(e => IsSupported(e, fw)).ToList();

        /// <summary>
        /// List enum values supported by firmware
        /// </summary>
        public static IReadOnlyList<TEnum> Supported<TEnum>(int fw) where TEnum : Enum =>
            Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Where(e => IsSupported(e, fw)).ToList();
    }
}
