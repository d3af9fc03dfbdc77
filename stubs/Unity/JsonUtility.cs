// Stand-in for the Unity engine's JSON serializer (UnityEngine.JsonUtility): reads JSON into the fields Unity serializes.
// Those are the public or [SerializeField] instance fields that are not readonly or [NonSerialized], of primitive, enum
// (written as numbers), string, [Serializable] class or struct types and arrays or lists of them. Names match exactly;
// unknown names are skipped. As Unity's serializer does, it leaves no such string, array, list or class field null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;
            if (type.IsPrimitive || type == typeof(string) || type.IsArray || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            // Malformed JSON throws System.Text.Json's JsonException here, whereas Unity reports a
            // JSON parse error as an ArgumentException, so code that catches ArgumentException
            // around FromJson will not catch it in this stub.
            using var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            var obj = Create(type);
            Fill(obj, doc.RootElement, 0);
            return obj;
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                chain.Insert(0, t);
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
#pragma warning disable SYSLIB0050 // [NonSerialized] is how Unity code marks fields to skip
                    if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
#pragma warning restore SYSLIB0050
                        yield return f;
        }

        private static bool Serializable(Type t)
        {
            var element = ElementType(t);
            if (element != null)
                return ElementType(element) == null && Serializable(element);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) ||
                   (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && t.Assembly != typeof(object).Assembly &&
                    !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t));
        }

        /// <summary>Runs the parameterless constructor if the type has one, as Unity does; otherwise no constructor.</summary>
        private static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        private static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        private static object Fill(object obj, JsonElement json, int depth)
        {
            foreach (var f in Fields(obj.GetType()))
            {
                if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(f.Name, out var value) && value.ValueKind != JsonValueKind.Null)
                    f.SetValue(obj, Read(value, f.FieldType, f.GetValue(obj), depth));
                else if (!f.FieldType.IsValueType && f.GetValue(obj) == null && depth < MaxDepth)
                    f.SetValue(obj, Empty(f.FieldType, depth));
            }
            return obj;
        }

        private static object Empty(Type t, int depth)
        {
            if (t == typeof(string))
                return "";
            if (t.IsArray)
                return Array.CreateInstance(t.GetElementType(), 0);
            var o = Create(t);
            return ElementType(t) != null ? o : Fill(o, default, depth + 1);
        }

        private static object Read(JsonElement v, Type t, object current, int depth)
        {
            var element = ElementType(t);
            if (element != null)
            {
                if (v.ValueKind != JsonValueKind.Array)
                    return current ?? Empty(t, depth);
                var items = new List<object>();
                foreach (var item in v.EnumerateArray())
                    items.Add(item.ValueKind == JsonValueKind.Null ? Default(element, depth) : Read(item, element, null, depth));
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items)
                    list.Add(item);
                return list;
            }
            if (t == typeof(string))
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool))
                return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
            if (t.IsEnum)
            {
                if (v.ValueKind == JsonValueKind.String)
                    return Enum.TryParse(t, v.GetString(), out var named) ? named : current;
                return Enum.ToObject(t, Convert.ChangeType(Number(v), Enum.GetUnderlyingType(t), CultureInfo.InvariantCulture));
            }
            if (t.IsPrimitive)
                return t == typeof(char) ? (object)(v.ValueKind == JsonValueKind.String ? (v.GetString() + "\0")[0] : (char)Number(v))
                    : Convert.ChangeType(t == typeof(float) || t == typeof(double) ? Number(v) : Math.Truncate(Number(v)), t, CultureInfo.InvariantCulture);
            if (v.ValueKind != JsonValueKind.Object)
                return current ?? Default(t, depth);
            return Fill(current ?? Create(t), v, depth + 1);
        }

        private static double Number(JsonElement v) =>
            v.ValueKind == JsonValueKind.Number ? v.GetDouble()
            : v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;

        private static object Default(Type t, int depth) => t.IsValueType ? Activator.CreateInstance(t) : depth < MaxDepth ? Empty(t, depth) : null;
    }
}
