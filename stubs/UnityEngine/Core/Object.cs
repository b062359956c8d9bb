// Stand-in for Unity's UnityEngine.Object: names, Instantiate (clones a hierarchy and remaps the references
// inside it), Destroy, and the "== null once destroyed" comparison that Unity code relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        private string objectName;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : this.objectName; }
            set
            {
                if (this is Component c && c.gameObject != null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    this.objectName = value;
                }
            }
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // This stub uses the short type name, so a cube prints as "Cube (GameObject)", unlike
            // Unity, which prints the full name, as in "Cube (UnityEngine.GameObject)".
            return this.name + " (" + this.GetType().Name + ")";
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }

            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return (T)Cloner.CloneAsset(original);
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Cloner.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            Cloner.CopyFields(map);
            copy.transform.SetParent(parent, worldPositionStays);
            Runtime.Wake(copy, Runtime.Liveness.Live);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            Runtime.DestroyAtEndOfFrame(obj);
        }

        public static void Destroy(Object obj, float delay)
        {
            // The delay is ignored, so the object goes at the end of this frame, unlike Unity,
            // which destroys it only after delay seconds.
            Runtime.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Runtime.DestroyNow(obj);
        }

        /// <summary>
        /// This stub does nothing here, unlike Unity, where the root object is kept alive when a
        /// new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject>() returns an empty
            // array here, unlike Unity, which returns the active GameObjects.
            return Runtime.LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.Components).OfType<T>().ToArray();
        }
    }

    /// <summary>
    /// Copies objects the way Unity's Instantiate does: serialized fields are copied, references to objects
    /// inside the cloned hierarchy point at their copies, everything else keeps its initial value.
    /// </summary>
    internal static class Cloner
    {
        internal static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, Runtime.Liveness.Pending);
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform.CopyState(source.transform, copy.transform);
            foreach (Component c in source.Components)
            {
                if (c is Transform)
                {
                    continue;
                }

                Component clone = copy.AddComponentInternal(c.GetType());
                map[c] = clone;
            }

            foreach (Transform child in source.transform)
            {
                CloneHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        internal static void CopyFields(Dictionary<object, object> map)
        {
            foreach (KeyValuePair<object, object> pair in map.ToList())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerialized(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
        }

        internal static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopySerialized(original, copy, original.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static void CopySerialized(object from, object to, Type type, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in Serialization.SerializedFields(type))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, map));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<object, object> map)
        {
            if (value == null || type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }

            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }

            if (value is Array array)
            {
                Type element = type.GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
                }

                return copy;
            }

            if (value is IList list && type.IsGenericType)
            {
                Type element = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, element, map));
                }

                return copy;
            }

            if (Serialization.IsSerializableClass(type))
            {
                object copy = Activator.CreateInstance(value.GetType(), true);
                CopySerialized(value, copy, value.GetType(), map);
                return copy;
            }

            // Any other value, such as a Dictionary or a class without [Serializable], ends up
            // shared by reference between the original and the copy, unlike Unity, where such a
            // field keeps the clone's own initial value.
            return value;
        }
    }

    /// <summary>
    /// Which fields Unity's serializer keeps: public or [SerializeField] instance fields, not [NonSerialized].
    /// </summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, List<FieldInfo>> cache = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out List<FieldInfo> fields))
                {
                    return fields;
                }

                fields = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly;
                        if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            fields.Add(f);
                        }
                    }
                }

                cache[type] = fields;
                return fields;
            }
        }

        internal static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
                && !(type.Namespace ?? string.Empty).StartsWith("System")
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }
    }
}
