using System;
using MessagePack;

namespace DraviBex.SharedLogicBase
{
    /// <summary>
    /// Marks a module method that runs as a command; the description says what it is for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SharedCommandAttribute : Attribute
    {
        public string Description { get; }

        public SharedCommandAttribute()
        {
        }

        public SharedCommandAttribute(string description)
        {
            Description = description;
        }
    }

    /// <summary>
    /// Describes a field, property or method for the people who read the state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class DescriptionAttribute : Attribute
    {
        public string Text { get; }

        public DescriptionAttribute(string text)
        {
            Text = text;
        }
    }

    /// <summary>
    /// The state of a module that keeps none.
    /// </summary>
    [MessagePackObject]
    public class EmptyState
    {
    }

    public static class LordaraMathf
    {
        public static int Clamp(int value, int min, int max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static int Abs(int value)
        {
            return value < 0 ? -value : value;
        }

        /// <summary>Rounds to the nearest integer, halves to the even one.</summary>
        public static int RoundToInt(float value)
        {
            return (int)Math.Round(value);
        }
    }
}
