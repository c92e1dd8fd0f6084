// Stand-in for what Unity's serializer gives a scene or a prefab: objects built from one text line
// ("name  Component ...  field=value"), their serialized fields filled the way a saved prefab would
// fill them, and Instantiate as a deep copy whose references into the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const int MaxFillDepth = 3;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static Dictionary<string, Type> s_types;

        // ------------------------------------------------------------------ types by name

        internal static Type FindType(string name)
        {
            if (s_types == null)
            {
                s_types = new Dictionary<string, Type>();
                try { Assembly.Load("Senia"); } catch (Exception) { }
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string an = asm.GetName().Name;
                    if (an.StartsWith("System") || an.StartsWith("Microsoft") || an.StartsWith("xunit")) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                    {
                        if (!typeof(Object).IsAssignableFrom(t)) continue;
                        s_types[t.FullName] = t;
                        // The game's own (global) types win a clash of short names.
                        if (!s_types.ContainsKey(t.Name) || string.IsNullOrEmpty(t.Namespace)) s_types[t.Name] = t;
                    }
                }
            }
            Type found;
            return s_types.TryGetValue(name, out found) ? found : null;
        }

        // ------------------------------------------------------------------ building from a line

        /// <summary>
        /// Builds an object from "name  Comp Comp  [Comp.]field=value  tag=T layer=N active=false"
        /// (field=self: the component of the field's type on the object itself; event=Type.Method or
        /// Type.Method(arg): a persistent call on the nearest component of that type, as a button's
        /// OnClick holds it).
        /// The name may be a path; the object is named after its last part. Built as an asset.
        /// Lines for paths below it ("path/child/...  Comp ...") give those children their components
        /// and values; every component is added before any field is filled, so the fields named
        /// after those children find them.
        /// </summary>
        internal static GameObject BuildFromLine(string line, bool isPrefab, IEnumerable<string> childLines = null)
        {
            string path = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)[0];
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), true);
            var objects = new List<KeyValuePair<GameObject, string>> { new KeyValuePair<GameObject, string>(go, line) };
            foreach (var cl in (childLines ?? new string[0]).OrderBy(l => l.Split(' ', '\t')[0].Count(ch => ch == '/')))
            {
                Transform t = go.transform;
                foreach (var part in cl.Split(' ', '\t')[0].Substring(path.Length + 1).Split('/'))
                    t = ChildNamed(t, part);
                objects.Add(new KeyValuePair<GameObject, string>(t.gameObject, cl));
            }
            var values = objects.Select(o => AddComponents(o.Key, o.Value)).ToList();
            for (int i = 0; i < objects.Count; i++)
            {
                foreach (var c in objects[i].Key.m_components.ToArray()) { AddDefaultChildren(c); Fill(c, 1); }
                foreach (var v in values[i]) SetValue(objects[i].Key, v, objects[i].Value);
            }
            return go;
        }

        static List<string> AddComponents(GameObject go, string line)
        {
            var tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var values = new List<string>();
            for (int i = 1; i < tokens.Length; i++)
            {
                if (tokens[i].Contains("=")) { values.Add(tokens[i]); continue; }
                var type = FindType(tokens[i]);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                    throw new ArgumentException("Unknown component '" + tokens[i] + "' in line: " + line);
                if (go.GetComponent(type) == null || type == typeof(Transform)) go.AddComponent(type);
            }
            return values;
        }

        static void SetValue(GameObject go, string assignment, string line)
        {
            int eq = assignment.IndexOf('=');
            string key = assignment.Substring(0, eq), value = assignment.Substring(eq + 1);
            switch (key)
            {
                case "tag": go.tag = value; return;
                case "layer": go.layer = int.Parse(value); return;
                case "active": go.m_activeSelf = bool.Parse(value); return;
            }
            // "name.rest=value" sets rest on what the root field (or else the child) called name holds,
            // on each element of a list, and "name=+Comp" adds a component there: what a saved prefab
            // holds deeper down.
            int first = key.IndexOf('.');
            string head = first > 0 ? key.Substring(0, first) : key;
            object held = null;
            if ((first > 0 || value.StartsWith("+")) && !go.m_components.Any(x => x.GetType().Name == head))
                held = go.m_components.Select(c => SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == head)?.GetValue(c)).FirstOrDefault(x => x != null) ?? go.transform.Find(head);
            if (held != null)
            {
                foreach (var o in held is IEnumerable && !(held is Object) ? ((IEnumerable)held).Cast<object>() : new[] { held })
                {
                    var target = o as GameObject ?? (o as Component)?.gameObject;
                    if (target == null) continue;
                    if (first > 0) { SetValue(target, key.Substring(first + 1) + "=" + value, line); continue; }
                    var added = target.AddComponent(FindType(value.Substring(1)));
                    AddDefaultChildren(added);
                    Fill(added, 2);
                    // An added picture shows a blank sprite named after its object.
                    if (added is UI.Image) ((UI.Image)added).sprite = (Sprite)Resources.Blank(typeof(Sprite), target.name);
                }
                return;
            }
            string compName = null;
            int dot = key.LastIndexOf('.');
            if (dot > 0) { compName = key.Substring(0, dot); key = key.Substring(dot + 1); }
            foreach (var c in go.m_components)
            {
                if (compName != null && c.GetType().Name != compName) continue;
                var f = SerializedFields(c.GetType()).FirstOrDefault(x => x.Name == key);
                if (f == null) continue;
                if (value.StartsWith("@"))
                {
                    RemoveChild(c, f);
                    var owner = c; var field = f; string[] targets = value.Split(',');
                    s_links.Add(roots =>
                    {
                        Type e = ElementType(field.FieldType) ?? field.FieldType;
                        var found = targets.Select(x => x.Substring(1).Split(new[] { '/' }, 2))
                            .Select(p => p.Length == 1 ? roots.First(r => r.name == p[0]) : roots.First(r => r.name == p[0]).transform.Find(p[1]).gameObject)
                            .Select(go2 => e == typeof(GameObject) ? go2 : (object)go2.GetComponent(e)).ToList();
                        field.SetValue(owner, e != field.FieldType ? MakeCollection(field.FieldType, found) : found[0]);
                    });
                    return;
                }
                if (value == "self" && typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    SetValue(go, (compName == null ? "" : compName + ".") + key + "=-", line);
                    f.SetValue(c, go.GetComponent(f.FieldType));
                    return;
                }
                if (value == "-")
                {
                    RemoveChild(c, f);
                    f.SetValue(c, null);
                    return;
                }
                if (IsObjectCollection(f.FieldType))
                {
                    f.SetValue(c, MakeChildren(c, f, value));
                    return;
                }
                var ev = f.GetValue(c) as Events.UnityEventBase;
                if (ev != null)
                {
                    int paren = value.IndexOf('('), d = value.LastIndexOf('.', paren < 0 ? value.Length - 1 : paren);
                    Component target = null;
                    for (Transform t = go.transform; t != null && target == null; t = t.parent) target = t.gameObject.GetComponent(FindType(value.Substring(0, d)));
                    ev.m_PersistentCalls.Add(new Events.PersistentCall { target = target, methodName = paren < 0 ? value.Substring(d + 1) : value.Substring(d + 1, paren - d - 1),
                        argument = paren < 0 ? null : value.Substring(paren + 1, value.Length - paren - 2) });
                    return;
                }
                f.SetValue(c, Parse(f.FieldType, value));
                return;
            }
            throw new ArgumentException("No serialized field '" + key + "' in line: " + line);
        }

        static readonly List<Action<List<GameObject>>> s_links = new List<Action<List<GameObject>>>();

        /// <summary>Points the "field=@Root" values of the lines just built at those roots of the scene (or at the prefab just built).</summary>
        internal static void Link(List<GameObject> roots)
        {
            foreach (var link in s_links) link(roots);
            s_links.Clear();
        }

        static void RemoveChild(Component c, FieldInfo f)
        {
            var child = c.transform.Find(f.Name);
            if (child != null) { child.m_parent.m_children.Remove(child); child.gameObject.m_destroyed = true; }
        }

        internal static object Parse(Type t, string value)
        {
            if (t == typeof(string)) return value;
            if (t.IsEnum) return Enum.Parse(t, value);
            if (t == typeof(bool)) return bool.Parse(value);
            if (ElementType(t) != null) return MakeCollection(t, value.Split(',').Select(s => Parse(ElementType(t), s)).ToList());
            if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color))
            {
                var p = value.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                if (t == typeof(Vector2)) return new Vector2(p[0], p[1]);
                if (t == typeof(Vector3)) return new Vector3(p[0], p[1], p.Length > 2 ? p[2] : 0);
                return new Color(p[0], p[1], p[2], p.Length > 3 ? p[3] : 1);
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        // ------------------------------------------------------------------ filling

        static bool IsObjectCollection(Type t)
        {
            Type e = ElementType(t);
            return e != null && typeof(Object).IsAssignableFrom(e);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>"N": N children (N blank assets for a list of sprites ...); "A,B,...": one child a component type.</summary>
        static object MakeChildren(Component owner, FieldInfo f, string value)
        {
            Type e = ElementType(f.FieldType);
            int count;
            Type[] types = int.TryParse(value, out count) ? Enumerable.Repeat(e, count).ToArray() : value.Split(',').Select(FindType).ToArray();
            var items = new List<object>();
            for (int i = 0; i < types.Length; i++)
                items.Add(e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e) ? MakeChild(owner, f.Name + i, types[i], 1) : (object)Resources.Blank(types[i], f.Name + i));
            return MakeCollection(f.FieldType, items);
        }

        static object MakeCollection(Type t, IList<object> items)
        {
            Type e = ElementType(t);
            if (t.IsArray)
            {
                var arr = Array.CreateInstance(e, items.Count);
                for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                return arr;
            }
            var list = (IList)Activator.CreateInstance(t);
            foreach (var x in items) list.Add(x);
            return list;
        }

        static readonly Type[] s_concreteGraphics = { typeof(UI.Image), typeof(UI.Text), typeof(SpriteRenderer) };

        /// <summary>A child named after the field, carrying the wanted component; reused if present.</summary>
        static object MakeChild(Component owner, string childName, Type t, int depth)
        {
            if (t.IsAbstract)
            {
                t = s_concreteGraphics.FirstOrDefault(x => t.IsAssignableFrom(x));
                if (t == null) return null;
            }
            Transform child = ChildNamed(owner.transform, childName);
            if (t == typeof(GameObject)) return child.gameObject;
            if (typeof(Transform).IsAssignableFrom(t)) return child;
            var c = child.gameObject.GetComponent(t);
            if (c == null)
            {
                c = child.gameObject.AddComponent(t);
                AddDefaultChildren(c);
                if (depth < MaxFillDepth) Fill(c, depth + 1);
            }
            return c;
        }

        /// <summary>What Unity's own UI templates put on and under a control: a button's image and label, a
        /// dropdown's label, a scroll view's Viewport/Content.</summary>
        static void AddDefaultChildren(Component c)
        {
            var scroll = c as UI.ScrollRect;
            if (scroll != null && scroll.m_Content == null)
                scroll.m_Content = (RectTransform)MakeChild((Component)MakeChild(c, "Viewport", typeof(RectTransform), 1), "Content", typeof(RectTransform), 1);
            var dropdown = c as UI.Dropdown;
            if (dropdown != null && dropdown.m_CaptionText == null) dropdown.m_CaptionText = (UI.Text)MakeChild(c, "Label", typeof(UI.Text), 1);
            if (c is UI.Button && c.GetComponent<UI.Graphic>() == null) c.gameObject.AddComponent<UI.Image>();
            if (c is UI.Button && c.transform.Find("Text") == null) ChildNamed(c.transform, "Text").gameObject.AddComponent<UI.Text>();
        }

        /// <summary>The child of that name, made (as part of the asset being built) when there is none.</summary>
        static Transform ChildNamed(Transform parent, string name)
        {
            Transform child = parent.Find(name);
            if (child != null) return child;
            child = new GameObject(name, true).transform;
            child.m_parent = parent;
            parent.m_children.Add(child);
            return child;
        }

        /// <summary>Fills what a saved prefab would hold in the null serialized fields of a game script.</summary>
        internal static void Fill(Component c, int depth)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                if (f.FieldType.IsValueType || f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    if (depth <= MaxFillDepth) f.SetValue(c, MakeChild(c, f.Name, t, depth));
                }
                else f.SetValue(c, NewPlain(t, 0));
            }
        }

        /// <summary>Gives the null strings, lists and plain classes of an object their empty values.</summary>
        internal static void FillPlain(object obj)
        {
            foreach (var f in SerializedFields(obj.GetType()))
                if (!f.FieldType.IsValueType && f.GetValue(obj) == null) f.SetValue(obj, NewPlain(f.FieldType, 0));
        }

        static object NewPlain(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (ElementType(t) != null) return MakeCollection(t, new object[0]);
            if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || depth > 5) return null;
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return null;
            var obj = ctor.Invoke(null);
            foreach (var f in SerializedFields(t))
                if (!f.FieldType.IsValueType && f.GetValue(obj) == null) f.SetValue(obj, NewPlain(f.FieldType, depth + 1));
            return obj;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_fields.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType, true)) continue;
                    list.Add(f);
                }
            result = list.ToArray();
            s_fields[type] = result;
            return result;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            var e = ElementType(t);
            if (e != null) return allowCollection && (!t.IsArray || t.GetArrayRank() == 1) && IsSerializable(e, false);
            if (t.IsGenericTypeDefinition || t.IsAbstract) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            // Any type marked Serializable passes this check, generic ones included, so a
            // Dictionary field is treated as serialized in this stub, unlike Unity, which does not
            // serialize dictionaries.
            return t.IsSerializable && !t.IsGenericType || (t.IsGenericType && t.IsSerializable);
        }

        // ------------------------------------------------------------------ instantiate

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                // Instantiate on an object that is neither a GameObject nor a Component is a
                // MemberwiseClone here, so the copy shares the original's lists and plain class
                // objects, unlike Unity, which gives the copy its own copies of serialized data.
                var copy = (Object)CloneShallow(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var dstRoot = CloneTree(srcRoot, map);
            foreach (var pair in map.ToArray())
            {
                var src = pair.Key as Component;
                if (src == null) continue;
                CopyFields(src, pair.Value, map, 0);
            }
            dstRoot.name = srcRoot.name + "(Clone)";
            Host.MakeLive(dstRoot, parent);
            return map[original];
        }

        static object CloneShallow(object o)
        {
            var m = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            var copy = (Object)m.Invoke(o, null);
            copy.m_id = new Object().m_id;
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, true);
            dst.m_activeSelf = src.m_activeSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            map[src] = dst;
            foreach (var c in src.m_components)
            {
                if (c.m_destroyed) continue;
                if (c is Transform) { map[c] = dst.transform; continue; }
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = dst;
                dst.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.m_children)
            {
                if (child.gameObject.m_destroyed) continue;
                var dc = CloneTree(child.gameObject, map);
                dc.transform.m_parent = dst.transform;
                dst.transform.m_children.Add(dc.transform);
            }
            return dst;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum || v.GetType().IsValueType) return v;
            var o = v as Object;
            if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
            var t = v.GetType();
            if (ElementType(t) != null)
            {
                var items = new List<object>();
                foreach (var x in (IEnumerable)v) items.Add(CopyValue(x, map, depth + 1));
                return MakeCollection(t, items);
            }
            if (depth > 7) return null;
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null) return v;
            var copy = ctor.Invoke(null);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
