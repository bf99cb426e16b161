// Stand-in for Unity's JsonUtility.FromJson: fills public and [SerializeField] fields as Unity's serializer does.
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
        /// <summary>
        /// T may derive from Object here, and it is then created and filled by reflection. Unity's
        /// FromJson throws ArgumentException for such types and leaves them to FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return (T)Read(doc.RootElement, typeof(T), null);
            }
        }

        private static object Read(JsonElement e, Type t, object current)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return current;
            if (t == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool))
                return e.ValueKind == JsonValueKind.String ? e.GetString() == "true" : e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.Number && e.GetDouble() != 0;
            if (t.IsEnum)
                return Enum.ToObject(t, (long)Number(e));
            if (t.IsPrimitive || t == typeof(decimal))
                return Convert.ChangeType(Number(e), t, CultureInfo.InvariantCulture);
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement x in e.EnumerateArray())
                        list.Add(Read(x, et, null));
                if (!t.IsArray)
                    return list;
                Array a = Array.CreateInstance(et, list.Count);
                list.CopyTo(a, 0);
                return a;
            }
            if (e.ValueKind != JsonValueKind.Object)
                return current;
            object o = current ?? Activator.CreateInstance(t, true);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        && (f.FieldType == typeof(string) || !f.FieldType.IsClass || f.FieldType.IsSerializable)
                        && e.TryGetProperty(f.Name, out JsonElement v))
                        f.SetValue(o, Read(v, f.FieldType, f.GetValue(o)));
            return o;
        }

        private static double Number(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return 1;
                case JsonValueKind.String:
                    double d;
                    return double.TryParse(e.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
                default: return 0;
            }
        }
    }
}
