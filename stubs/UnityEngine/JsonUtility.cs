// Stand-in for UnityEngine.JsonUtility, following Unity's serializer rules: fields that are public or
// [SerializeField] (not static, readonly or [NonSerialized]) of primitive, string, enum (as a number),
// [Serializable] class/struct, or array/List<T> of these; other fields (Dictionary, DateTime, ...) are left out.
// Properties are never written. Null strings are written "", null lists [] and null serializable classes as
// default objects. FromJson keeps the constructor's values for fields the JSON lacks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            using var doc = JsonDocument.Parse(json);
            if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            // Unity throws an ArgumentException when the type derives from MonoBehaviour or
            // ScriptableObject. This stub has no such check and builds the instance with
            // Activator, so those types deserialize here.
            var obj = Activator.CreateInstance(type, true);
            Fill(obj, doc.RootElement, 0);
            return obj;
        }

        static IEnumerable<FieldInfo> Fields(Type t)
        {
            var chain = new List<Type>();
            for (; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("SerializeField")))
                            && Supported(f.FieldType, true));
        }

        /// <summary>
        /// Types deriving from UnityEngine.Object count as unsupported in this stub, so fields of
        /// those types are left out of the JSON and are not read back. Unity instead writes such
        /// references as an instance ID.
        /// </summary>
        static bool IsSerializableType(Type t) => (t.IsClass || (t.IsValueType && !t.IsPrimitive && !t.IsEnum)) && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
                                                  && t != typeof(string) && !t.IsGenericType && !t.IsArray && t.Namespace?.StartsWith("System") != true;

        static bool IsScalar(Type t) => t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t.IsEnum || t == typeof(string);

        static Type ElementType(Type t) => t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool Supported(Type t, bool allowList)
        {
            var e = ElementType(t);
            if (e != null) return allowList && Supported(e, false);
            return IsScalar(t) || IsSerializableType(t);
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Fields(obj.GetType()))
            {
                if (depth >= MaxDepth && IsSerializableType(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
        {
            var e = ElementType(t);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null) foreach (var item in (IEnumerable)v) WriteValue(w, e, item, depth);
                w.WriteEndArray();
            }
            else if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
            else if (t == typeof(float)) w.WriteNumberValue((float)v);
            else if (t == typeof(double)) w.WriteNumberValue((double)v);
            else if (t == typeof(char)) w.WriteNumberValue((char)v);
            else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
            else WriteObject(w, v ?? Activator.CreateInstance(t, true), depth + 1);
        }

        static void Fill(object obj, JsonElement el, int depth)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (!el.TryGetProperty(f.Name, out var v)) continue;
                if (TryRead(f.FieldType, v, f.GetValue(obj), depth, out var value)) f.SetValue(obj, value);
            }
        }

        static bool TryRead(Type t, JsonElement v, object current, int depth, out object value)
        {
            value = null;
            var e = ElementType(t);
            if (e != null)
            {
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (var item in v.EnumerateArray())
                        list.Add(TryRead(e, item, null, depth, out var x) ? x : Default(e));
                else if (v.ValueKind != JsonValueKind.Null) return false;
                if (t.IsArray) { var arr = Array.CreateInstance(e, list.Count); list.CopyTo(arr, 0); value = arr; }
                else value = list;
                return true;
            }
            if (t == typeof(string))
            {
                if (v.ValueKind == JsonValueKind.String) value = v.GetString();
                else if (v.ValueKind == JsonValueKind.Null) value = "";
                return value != null;
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) value = v.GetBoolean();
                return value != null;
            }
            if (t.IsEnum || t.IsPrimitive)
            {
                if (v.ValueKind != JsonValueKind.Number) return false;
                if (t.IsEnum) value = Enum.ToObject(t, v.TryGetInt64(out var l) ? l : (long)v.GetDouble());
                else value = Convert.ChangeType(t == typeof(float) || t == typeof(double) ? v.GetDouble() : v.TryGetInt64(out var n) ? n : Math.Truncate(v.GetDouble()), t);
                return true;
            }
            if (v.ValueKind != JsonValueKind.Object || depth >= MaxDepth) return false;
            value = current ?? Activator.CreateInstance(t, true);
            Fill(value, v, depth + 1);
            return true;
        }

        static object Default(Type t) => t == typeof(string) ? "" : t.IsValueType ? Activator.CreateInstance(t) : IsSerializableType(t) ? Activator.CreateInstance(t, true) : null;
    }
}
