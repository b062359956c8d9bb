// Stand-in for Unity's scene deserializer: after the start has built a scene's (or a prefab's) objects, every
// serialized reference still null is filled as the scene file would have it: the one scene object of that type if
// there is one, else a new child object named after the field; a missing asset is a blank placeholder,
// a [Serializable] class a new instance, a string empty and a list or array empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SceneLoader
    {
        private const int MaxDepth = 4;

        internal static void FillReferences(List<GameObject> scene, Runtime.Liveness liveness)
        {
            var queue = new Queue<(object, GameObject, int)>();
            foreach (Component c in scene.SelectMany(g => g.Components).Where(c => !(c is Transform)).ToList())
            {
                queue.Enqueue((c, c.gameObject, 0));
            }

            while (queue.Count > 0)
            {
                (object target, GameObject owner, int depth) = queue.Dequeue();
                foreach (FieldInfo field in Serialization.SerializedFields(target.GetType()))
                {
                    if (field.GetValue(target) == null || (field.GetValue(target) is Object o && o == null))
                    {
                        field.SetValue(target, Make(field, owner, depth, scene, queue, liveness));
                    }
                }
            }
        }

        private static object Make(FieldInfo field, GameObject owner, int depth, List<GameObject> scene, Queue<(object, GameObject, int)> queue, Runtime.Liveness liveness)
        {
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                return string.Empty;
            }

            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }

            if (depth >= MaxDepth || type.IsAbstract || type.IsInterface)
            {
                return null;
            }

            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type != typeof(GameObject))
                {
                    List<Component> existing = scene.Where(g => !g.destroyed).SelectMany(g => g.Components).Where(type.IsInstanceOfType).ToList();
                    if (existing.Count == 1)
                    {
                        return existing[0];
                    }
                }

                var child = new GameObject(field.Name, liveness);
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }

                Component made = child.GetComponent(type) ?? child.AddComponentInternal(type);
                queue.Enqueue((made, child, depth + 1));
                return made;
            }

            if (typeof(Object).IsAssignableFrom(type) || Serialization.IsSerializableClass(type))
            {
                object made = Activator.CreateInstance(type, true);
                if (made is Object asset)
                {
                    asset.name = field.Name;
                }

                queue.Enqueue((made, owner, depth + 1));
                return made;
            }

            return null;
        }
    }
}
