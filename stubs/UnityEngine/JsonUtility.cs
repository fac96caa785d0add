// Stands in for the Unity engine: JsonUtility.FromJson with Unity's rules (public and [SerializeField] fields by exact
// name, nested [Serializable] classes, generic classes, List<T> and arrays, enums as numbers, unknown keys ignored,
// missing keys keep the constructor's values, nested class and list fields are never null).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly object Skip = new object();
        private const int MaxDepth = 10;

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (json == null)
            {
                throw new ArgumentNullException("json");
            }
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
            using (document)
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                {
                    throw new ArgumentException("JSON must represent an object type.");
                }
                // Unity's FromJson throws an ArgumentException for types derived from
                // UnityEngine.Object, such as MonoBehaviour or ScriptableObject, because it cannot
                // make new instances of them. This stub has no such check:
                // Activator.CreateInstance builds any type that has a constructor, even a
                // non-public one.
                object result = Activator.CreateInstance(type, true);
                Fill(result, document.RootElement, 0);
                return result;
            }
        }

        /// <summary>
        /// Sets the serialized fields whose names are keys of the JSON object; then makes class and list fields
        /// that are still null empty ones.
        /// </summary>
        private static object Fill(object target, JsonElement element, int depth)
        {
            foreach (FieldInfo field in Cloner.SerializedFields(target.GetType()))
            {
                if (IsEngineReference(field.FieldType))
                {
                    continue;
                }
                JsonElement value;
                if (element.TryGetProperty(field.Name, out value))
                {
                    object read = Read(value, field.FieldType, depth + 1);
                    if (read != Skip)
                    {
                        field.SetValue(target, read);
                    }
                }
                if (field.GetValue(target) == null && depth < MaxDepth)
                {
                    object empty = NewEmpty(field.FieldType, depth + 1);
                    if (empty != null)
                    {
                        field.SetValue(target, empty);
                    }
                }
            }
            return target;
        }

        /// <summary>
        /// Engine objects and events: JSON neither sets nor makes them.
        /// </summary>
        private static bool IsEngineReference(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) || typeof(Events.UnityEventBase).IsAssignableFrom(type);
        }

        private static object NewEmpty(Type type, int depth)
        {
            if (type == typeof(string) || type.IsValueType)
            {
                return null;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            object instance = Activator.CreateInstance(type, true);
            if (!(instance is IList) && depth < MaxDepth)
            {
                foreach (FieldInfo field in Cloner.SerializedFields(type))
                {
                    if (field.GetValue(instance) == null && !IsEngineReference(field.FieldType))
                    {
                        field.SetValue(instance, NewEmpty(field.FieldType, depth + 1));
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// The JSON value as that type; Skip when it doesn't fit (the field keeps its value).
        /// </summary>
        private static object Read(JsonElement value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                switch (value.ValueKind)
                {
                    case JsonValueKind.String:
                        return value.GetString();
                    case JsonValueKind.Number:
                    case JsonValueKind.True:
                    case JsonValueKind.False:
                        return value.GetRawText();
                    case JsonValueKind.Null:
                        return null;
                    default:
                        return Skip;
                }
            }
            if (type == typeof(bool))
            {
                if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
                {
                    return value.GetBoolean();
                }
                if (value.ValueKind == JsonValueKind.Number)
                {
                    return value.GetDouble() != 0;
                }
                return Skip;
            }
            if (type.IsEnum)
            {
                if (value.ValueKind != JsonValueKind.Number)
                {
                    return Skip;
                }
                return Enum.ToObject(type, (long)value.GetDouble());
            }
            if (type.IsPrimitive)
            {
                try
                {
                    return ReadNumber(value, type);
                }
                catch (OverflowException)
                {
                    return Skip;
                }
            }
            if (depth > MaxDepth)
            {
                return Skip;
            }
            Type elementType = Cloner.ElementType(type);
            if (elementType != null)
            {
                if (value.ValueKind == JsonValueKind.Null)
                {
                    return NewEmpty(type, depth);
                }
                if (value.ValueKind != JsonValueKind.Array)
                {
                    return Skip;
                }
                IList list = type.IsArray ? (IList)new ArrayList() : (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in value.EnumerateArray())
                {
                    object read = Read(item, elementType, depth + 1);
                    list.Add(read == Skip ? Default(elementType) : read);
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                return list;
            }
            if (value.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Skip : NewEmpty(type, depth);
            }
            if (value.ValueKind != JsonValueKind.Object)
            {
                return Skip;
            }
            return Fill(Activator.CreateInstance(type, true), value, depth);
        }

        private static object ReadNumber(JsonElement value, Type type)
        {
            double number;
            if (value.ValueKind == JsonValueKind.Number)
            {
                long whole;
                if (value.TryGetInt64(out whole) && type != typeof(float) && type != typeof(double))
                {
                    return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                }
                number = value.GetDouble();
            }
            else if (value.ValueKind != JsonValueKind.String
                || !double.TryParse(value.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return Skip;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(Math.Truncate(number), type, CultureInfo.InvariantCulture);
        }

        private static object Default(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            return type == typeof(string) ? null : NewEmpty(type, MaxDepth);
        }
    }
}
