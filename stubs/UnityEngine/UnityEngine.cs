// Stand-in for the Unity engine (UnityEngine), which is not rebuilt here: only the members that the
// shared logic uses, so that its code builds and runs outside the engine.
using System;

namespace UnityEngine
{
    /// <summary>Base of the scripts that the engine attaches to scene objects; here a plain class.</summary>
    public class MonoBehaviour
    {
    }

    public static class Debug
    {
        /// <summary>Writes the message to standard output, where the engine writes it to its log.</summary>
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>Marks a field that the engine serializes.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeFieldAttribute : Attribute
    {
    }

    /// <summary>The engine calls these around its own serialization of the object.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }
}
