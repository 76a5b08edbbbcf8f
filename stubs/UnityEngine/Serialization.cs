// A plain stand-in for the engine's serialization, Instantiate and Resources (UnityEngine), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using YamlDotNet.RepresentationModel;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The fields that are public or [SerializeField], and not [NonSerialized], of the type and its bases.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Field types are not checked, so a Dictionary field or any other type Unity cannot
            // serialize is still returned and copied; Unity skips such fields.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var field in t.GetFields(Fields))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && (field.Attributes & FieldAttributes.NotSerialized) == 0 && !field.IsInitOnly)
                        yield return field;
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name, Fields);
                if (field != null) return field;
            }
            return null;
        }

        /// <summary>Copies the hierarchy with its components' fields; references into it point at the copy.</summary>
        internal static GameObject CloneHierarchy(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CloneObjects(original, null, map);
            foreach (var pair in map)
            {
                if (!(pair.Key is Component source)) continue;
                foreach (var field in SerializedFields(source.GetType()))
                    field.SetValue(pair.Value, CloneValue(field.GetValue(source), map));
            }
            if (copy.activeInHierarchy) GameObject.SendActivation(copy, true, true);
            return copy;
        }

        static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name; Unity's Instantiate adds "(Clone)" to the name of
            // the root copy.
            var copy = new GameObject(source.name, false) { layer = source.layer, m_ActiveSelf = source.m_ActiveSelf };
            map[source] = copy;
            if (source.transform.GetType() != typeof(Transform)) copy.ReplaceTransform((Transform)Activator.CreateInstance(source.transform.GetType(), true));
            map[source.transform] = copy.transform;
            copy.transform.m_Parent = parent;
            parent?.m_Children.Add(copy.transform);
            foreach (var component in source.m_Components.Skip(1))
                map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType(), true));
            foreach (var child in source.transform.m_Children) CloneObjects(child.gameObject, copy.transform, map);
            return copy;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                // Each event is replaced by a new, empty instance, so persistent listeners are
                // lost; Unity's Instantiate copies an event's serialized persistent calls.
                case UnityEventBase _: return Activator.CreateInstance(value.GetType(), true);
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (var i = 0; i < array.Length; i++) arrayCopy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) listCopy.Add(CloneValue(item, map));
                    return listCopy;
            }
            var type = value.GetType();
            if (type.IsValueType || (type.Attributes & TypeAttributes.Serializable) == 0) return value;
            var copy = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in SerializedFields(type)) field.SetValue(copy, CloneValue(field.GetValue(value), map));
            return copy;
        }

        /// <summary>
        /// Reads a prefab or asset in the engine's YAML text form: GameObject, Transform or RectTransform and
        /// MonoBehaviour documents, with their serialized fields. Objects read here are templates.
        /// </summary>
        internal static Object Read(string path)
        {
            var stream = new YamlStream();
            using (var reader = new StreamReader(path)) stream.Load(reader);

            var objects = new Dictionary<string, Object>();
            var bodies = new List<(Object obj, YamlMappingNode body)>();
            foreach (var document in stream.Documents)
            {
                var root = (YamlMappingNode)document.RootNode;
                var kind = ((YamlScalarNode)root.Children.Keys.First()).Value;
                var body = (YamlMappingNode)root.Children.Values.First();
                Object obj;
                if (kind == "GameObject") obj = new GameObject(Scalar(body, "m_Name"), true) { m_ActiveSelf = Scalar(body, "m_IsActive") != "0" };
                else
                {
                    // A script's type is found through m_EditorClassIdentifier; Unity resolves it
                    // through the guid in m_Script.
                    var type = kind == "MonoBehaviour" ? FindType(Scalar(body, "m_EditorClassIdentifier")) : FindType("UnityEngine::UnityEngine." + kind);
                    obj = (Object)Activator.CreateInstance(type, true);
                }
                objects[root.Anchor.Value] = obj;
                bodies.Add((obj, body));
            }

            Object Reference(YamlNode node)
            {
                // Only the fileID is read, so a reference resolves only to an object in this same
                // file; Unity also follows the guid to objects in other assets.
                var id = Scalar((YamlMappingNode)node, "fileID");
                return id == "0" ? null : objects[id];
            }

            foreach (var (obj, body) in bodies)
            {
                if (!(obj is Component component) || !body.Children.TryGetValue(new YamlScalarNode("m_GameObject"), out var owner)) continue;
                var go = (GameObject)Reference(owner);
                if (component is Transform transform) go.ReplaceTransform(transform);
                else go.Attach(component);
            }

            foreach (var (obj, body) in bodies)
            {
                foreach (var entry in body.Children)
                {
                    var key = ((YamlScalarNode)entry.Key).Value;
                    if (key == "m_Children")
                        foreach (var child in (YamlSequenceNode)entry.Value)
                        {
                            var childTransform = (Transform)Reference(child);
                            childTransform.m_Parent = (Transform)obj;
                            ((Transform)obj).m_Children.Add(childTransform);
                        }
                    else if (key != "m_GameObject" && key != "m_Father" && key != "m_EditorClassIdentifier" && !(obj is GameObject))
                        SetField(obj, key, entry.Value, Reference);
                }
            }
            return objects.Values.FirstOrDefault(obj => obj is GameObject go && go.transform.m_Parent == null || obj is ScriptableObject);
        }

        static void SetField(object target, string key, YamlNode node, Func<YamlNode, Object> reference)
        {
            if (key == "m_AnchoredPosition") key = "m_LocalPosition";
            var field = FindField(target.GetType(), key);
            if (field == null) throw new InvalidDataException($"{target.GetType()} has no field {key}");
            field.SetValue(target, Convert(node, field.FieldType, field.GetValue(target), reference));
        }

        static object Convert(YamlNode node, Type type, object current, Func<YamlNode, Object> reference)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                var obj = reference(node);
                if (obj is GameObject go && type != typeof(GameObject)) return go.GetComponent(type);
                return obj;
            }
            if (node is YamlScalarNode scalar)
            {
                var text = scalar.Value;
                if (type == typeof(string)) return text;
                if (type == typeof(bool)) return text != "0";
                if (type.IsEnum) return Enum.ToObject(type, int.Parse(text, CultureInfo.InvariantCulture));
                return System.Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
            }
            var value = current ?? Activator.CreateInstance(type, true);
            foreach (var entry in (YamlMappingNode)node)
            {
                var field = FindField(type, ((YamlScalarNode)entry.Key).Value);
                field.SetValue(value, Convert(entry.Value, field.FieldType, field.GetValue(value), reference));
            }
            return value;
        }

        static string Scalar(YamlMappingNode node, string key)
        {
            return node.Children.TryGetValue(new YamlScalarNode(key), out var value) ? ((YamlScalarNode)value).Value : null;
        }

        /// <summary>"Assembly::Full.Name", looked up by its full name among the loaded assemblies.</summary>
        static Type FindType(string identifier)
        {
            var fullName = identifier.Substring(identifier.IndexOf("::", StringComparison.Ordinal) + 2);
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                ?? throw new TypeLoadException("no class " + identifier);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        /// <summary>path.prefab or path.asset in any folder named Resources under the program's base directory; null when there is none.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!s_Loaded.TryGetValue(path, out var loaded))
            {
                var file = Directory.GetDirectories(AppContext.BaseDirectory, "Resources", SearchOption.AllDirectories)
                    .SelectMany(dir => new[] { Path.Combine(dir, path + ".prefab"), Path.Combine(dir, path + ".asset") })
                    .FirstOrDefault(File.Exists);
                loaded = file == null ? null : Serialization.Read(file);
                if (loaded != null) s_Loaded[path] = loaded;
            }
            if (loaded is GameObject go && !typeof(GameObject).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return loaded as T;
        }
    }
}
