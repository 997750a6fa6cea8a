using System;
using System.Collections.Generic;
using System.Reflection;

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// Remembers the writable static fields of some types (and their nested types) and puts them
    /// back on Dispose, so a test can change the code's statics and leave them as it found them.
    /// </summary>
    public sealed class StaticState : IDisposable
    {
        private readonly List<KeyValuePair<FieldInfo, object>> m_Saved = new List<KeyValuePair<FieldInfo, object>>();

        public StaticState(params Type[] types)
        {
            foreach (Type type in types)
            {
                Save(type);
            }
        }

        private void Save(Type type)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                {
                    m_Saved.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                }
            }
            foreach (Type nested in type.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!nested.IsGenericTypeDefinition)
                {
                    Save(nested);
                }
            }
        }

        public void Add(StaticState other)
        {
            m_Saved.AddRange(other.m_Saved);
        }

        public static void Set(Type type, string field, object value)
        {
            type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
        }

        public void Dispose()
        {
            foreach (KeyValuePair<FieldInfo, object> saved in m_Saved)
            {
                saved.Key.SetValue(null, saved.Value);
            }
        }
    }
}
