// Stand-in of Unity's Instantiate copying (part of the Unity engine stand-in): deep-copies serialized
// field values from a prefab to its clone, pointing references inside the prefab at the clone's counterparts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>A field value that copies itself for Instantiate (UnityEvent does); remap maps an
    /// object inside the prefab to its clone and leaves anything else as it is.</summary>
    internal interface ICloneable4Instantiate { object CloneWith(Func<object, object> remap); }

    internal sealed class Cloner
    {
        static readonly object Skip = new object();
        readonly Dictionary<Object, Object> map;
        readonly Dictionary<object, object> plain = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        readonly Func<object, object> remap;

        internal Cloner(Dictionary<Object, Object> map) { this.map = map; remap = Remap; }

        object Remap(object o) => o is Object uo && map.TryGetValue(uo, out var c) ? c : o;

        static bool IsEngine(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>Copies the serialized fields of one component (or other engine object) onto its clone.</summary>
        internal void CopyFields(object src, object dst)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    bool engine = IsEngine(t);
                    if (!engine && !((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && Serializable(f.FieldType))) continue;
                    object v = Copy(f.GetValue(src), engine);
                    if (v != Skip) f.SetValue(dst, v);
                }
        }

        // The field types Unity serializes in a script.
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(ICloneable4Instantiate).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract) return false;
            return IsEngine(t) || t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericType && t.Namespace?.StartsWith("System") != true;
        }

        object Copy(object v, bool engine)
        {
            // A null value stays null here, whereas Unity fills a null serialized array, list or
            // serializable class field with a new empty one.
            if (v == null) return null;
            if (v is Object) return Remap(v);
            if (v is ICloneable4Instantiate c) return c.CloneWith(remap);
            if (v is Delegate) return Skip;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            // A plain object reached twice is copied once, and both places get that same copy;
            // Unity's serializer, without SerializeReference, stores such objects inline, so they
            // come out as separate copies.
            if (plain.TryGetValue(v, out var done)) return done;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                plain[v] = n;
                for (int i = 0; i < a.Length; i++) { var e = Copy(a.GetValue(i), engine); n.SetValue(e == Skip ? null : e, i); }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                plain[v] = l;
                foreach (var e in (IList)v) { var x = Copy(e, engine); l.Add(x == Skip ? null : x); }
                return l;
            }
            if (t.Namespace?.StartsWith("System") == true && !t.IsValueType) return v; // framework objects are shared
            object copy = t.IsValueType ? RuntimeHelpers.GetObjectValue(v) : RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) plain[v] = copy;
            // Every field of a nested plain object is copied, NonSerialized and private ones
            // included, whereas Unity copies only the fields it would serialize.
            for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.FieldType.IsPrimitive || f.FieldType.IsEnum) { if (!t.IsValueType) f.SetValue(copy, f.GetValue(v)); continue; }
                    var x = Copy(f.GetValue(v), engine);
                    if (x != Skip) f.SetValue(copy, x);
                }
            return copy;
        }
    }
}
