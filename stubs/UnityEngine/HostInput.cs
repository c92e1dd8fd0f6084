// Stand-in for the EventSystem and the device's screen: what a player's finger does (tap a
// button, call a button's persistent listener, type into an input field) and a text dump of
// what is shown. Used by player/ and by the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class HostInput
    {
        static bool Interactable(Selectable s)
        {
            if (!s.isActiveAndEnabled || !s.interactable) return false;
            // Every CanvasGroup up to the root is checked here, whereas Unity's Selectable stops
            // climbing at a group whose ignoreParentGroups is set, so a non-interactable group
            // above that point still blocks the control in this stub.
            for (Transform t = s.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable) return false;
            }
            return true;
        }

        /// <summary>The topmost (last drawn) active object with this name (or this end of its path,
        /// "parent/name") that carries T; "NAME#N" the N-th (from 1) of them.</summary>
        static T FindTop<T>(string name) where T : Component
        {
            int n = 0, hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n)) name = name.Substring(0, hash);
            T found = null;
            foreach (var go in Host.AllObjects(false))
            {
                Transform t = go.transform;
                bool match = true;
                foreach (var part in name.Split('/').Reverse())
                {
                    if (t == null || t.name != part) { match = false; break; }
                    t = t.parent;
                }
                if (!match) continue;
                var c = go.GetComponent<T>();
                if (c != null) found = c;
                if (c != null && --n == 0) break;
            }
            return found;
        }

        /// <summary>Clicks the active Button on the active object NAME: its listeners run.</summary>
        public static bool Tap(string name)
        {
            var button = FindTop<Button>(name);
            if (button == null) { Debug.LogWarning("tap: no active button named " + name); return false; }
            if (!Interactable(button)) { Debug.LogWarning("tap: " + name + " is not interactable"); return false; }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Calls a public method on the active component of that type, as a button's persistent listener does.</summary>
        public static bool Press(string typeAndMethod, string arg)
        {
            int dot = typeAndMethod.LastIndexOf('.');
            if (dot <= 0) { Debug.LogWarning("press: expected TYPE.METHOD"); return false; }
            string typeName = typeAndMethod.Substring(0, dot), methodName = typeAndMethod.Substring(dot + 1);
            var type = Serialization.FindType(typeName);
            if (type == null) { Debug.LogWarning("press: no component type " + typeName); return false; }
            Component target = null;
            foreach (var c in Host.AllComponents(false))
                if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled)) target = c;
            if (target == null) { Debug.LogWarning("press: no active " + typeName); return false; }
            int argc = arg == null ? 0 : 1;
            var method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == argc);
            if (method == null) { Debug.LogWarning("press: no public " + methodName + " with " + argc + " argument(s) on " + typeName); return false; }
            object[] args = argc == 0 ? null : new[] { Serialization.Parse(method.GetParameters()[0].ParameterType, arg) };
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Host.LogException(e.InnerException, target); }
            return true;
        }

        /// <summary>Sets the active InputField NAME and ends the edit.</summary>
        public static bool Type(string name, string text)
        {
            var field = FindTop<InputField>(name);
            if (field == null || !Interactable(field)) { Debug.LogWarning("type: no active input field named " + name); return false; }
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        /// <summary>The active objects that show something, with their texts and values.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("[scene " + Host.ActiveScene + "]");
            foreach (var root in Host.Roots.ToArray())
                if (root.activeInHierarchy) Dump(root.transform, 0, sb);
            return sb.ToString();
        }

        static bool Dump(Transform t, int depth, StringBuilder sb)
        {
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append(t.name);
            bool shown = depth == 0 || (t.parent != null && t.parent.parent == null);
            foreach (var c in t.gameObject.LiveComponents())
            {
                string s = Describe(c);
                if (s == null) continue;
                line.Append("  ").Append(s);
                shown = true;
            }
            var children = new StringBuilder();
            foreach (Transform child in t)
                if (child.gameObject.activeSelf && Dump(child, depth + 1, children)) shown = true;
            if (!shown) return false;
            sb.AppendLine(line.ToString());
            sb.Append(children);
            return true;
        }

        static string Describe(Component c)
        {
            var text = c as Text;
            if (text != null) return text.text.Length == 0 ? null : "\"" + text.text.Replace("\n", "\\n") + "\"";
            var input = c as InputField;
            if (input != null) return "[input \"" + input.text + "\"]";
            var button = c as Button;
            if (button != null) return Interactable(button) ? "[button]" : "[button, disabled]";
            var slider = c as Slider;
            if (slider != null) return "[slider " + slider.value.ToString("0.##") + "]";
            var toggle = c as Toggle;
            if (toggle != null) return toggle.isOn ? "[on]" : "[off]";
            var animator = c as Animator;
            if (animator != null) return animator.CurrentStateName.Length == 0 ? null : "[anim " + animator.CurrentStateName + "]";
            var image = c as Image;
            if (image != null && image.fillAmount < 1f) return "[fill " + image.fillAmount.ToString("0.##") + "]";
            if (image != null && image.enabled && image.sprite != null && image.sprite.name != "") return "[image " + image.sprite.name + "]";
            return null;
        }
    }
}
