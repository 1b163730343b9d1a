/*
 * Base for byte-coded enumerations in which each constant is a public static field holding an
 * instance of its own private nested subclass. GetAll finds the constants by reflection and
 * FromValue maps a byte back to one, while equality requires the same runtime type and Value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EVLAZA.Comms.Messages.Enumerations
{
    public abstract class Enumeration : IComparable
    {
        public string Description { get; private set; }
        public string Name { get; private set; }
        public byte Value { get; private set; }

        protected Enumeration() { }

        protected Enumeration(byte value, string name) : this (value, name, null) { }

        protected Enumeration(byte value, string name, string description)
        {
            Value = value;
            Name = name;
            Description = description;
        }

        public override string ToString()
        {
            // Description stays null when the two-argument constructor is used, so ToString then
            // returns Name.
            return Description ?? Name;
        }

        /// <summary>
        /// Reads the fields at each call; every public static field declared on T must hold a T, or
        /// Cast throws InvalidCastException.
        /// </summary>
        public static IEnumerable<T> GetAll<T>() where T : Enumeration =>
            typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                     .Select(f => f.GetValue(null))
                     .Cast<T>();
        
        public static bool operator ==(Enumeration lhs, Enumeration rhs)
        {
            if (lhs is null)
            {
                if (rhs is null)
                    return true;
                return false;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Enumeration lhs, Enumeration rhs) => !(lhs == rhs);

        public override bool Equals(object obj)
        {
            var otherValue = obj as Enumeration;
            if (otherValue is null)
                return false;

            // MessageClass.Tables and TablesCommand.GetTable both have Value 1 but differ in
            // runtime type, so they compare unequal, though GetHashCode, built from Value alone,
            // gives both the same hash.
            var typeMatches = GetType().Equals(obj.GetType());
            var valueMatches = Value.Equals(otherValue.Value);

            return (typeMatches && valueMatches);
        }

        /// <summary>
        /// Compares Value only, across types.
        /// </summary>
        public int CompareTo(object other) => Value.CompareTo(((Enumeration)other).Value);

        public override int GetHashCode()
        {
            return -1937169414 + Value.GetHashCode();
        }

        public static implicit operator byte(Enumeration e) => e.Value;

        /// <summary>
        /// Returns the first constant of T whose Value matches, or throws when none does.
        /// </summary>
        public static T FromValue<T>(byte value) where T : Enumeration
        {
            var matchingItem = GetAll<T>()?.Where(item => item.Value == value);
            if (matchingItem != null && matchingItem.Count() > 0)
                return matchingItem.First();
            
            throw new InvalidOperationException("Enumeration type not found.");

        }
    }
}
