// The start: stands in for Unity's player. It loads the game's scene (Scene.cs) and plays it from commands on
// standard input, one a line; README.md lists them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads commands from standard input, one per line, and prints what Game.Run returns for each,
/// after Game.Start has registered and loaded the scene and played one frame. Run turns the first
/// word into engine input, such as a reflected method call on a script, a slider value, mouse
/// movement, a button press or release, a scroll or a wait, then plays frames so the scripts react.
/// The show command reads the scene back, as a tree of active objects or as one object's public
/// component state. Errors raised while a command runs come back as one error line, so the loop
/// keeps reading.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Game.Start();
        Console.WriteLine("Ready: click, slide, mouse, down, up, scroll, wait, show.");
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            Console.Write(Game.Run(line));
        }
    }
}

public static class Game
{
    // A new run: the scene is loaded and its first frame played
    public static void Start()
    {
        Engine.Register(Scene.Name, Scene.Build);
        Engine.Boot(Scene.Name);
        Engine.Frame();
    }

    // Runs one command and at least one frame; returns what it prints
    public static string Run(string line)
    {
        // Removing empty entries lets words be split by several spaces. A blank line or a first
        // word starting with # returns at once, before any frame is played.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return "";
        }
        string output = "";
        try
        {
            // Every command but wait plays exactly one frame after its input is set, and that
            // frame is when the scripts see the press, click or new value.
            int frames = 1;
            switch (words[0])
            {
                // Words after the method name are the method's arguments, still as strings; Click
                // converts them.
                case "click": Click(Active(Word(words, 1)), Word(words, 2), words.Skip(3).ToArray()); break;
                case "slide": Active(Word(words, 1)).GetComponent<Slider>().value = Number(Word(words, 2)); break;
                case "mouse": Input.MoveMouse(Number(Word(words, 1)), Number(Word(words, 2))); break;
                case "down": Input.Press(Button(Word(words, 1))); break;
                case "up": Input.Release(Button(Word(words, 1))); break;
                case "scroll": Input.Scroll(Number(Word(words, 1))); break;
                // Seconds become frames at the fixed step of 0.02: "wait 1" plays 1 / 0.02 = 50
                // frames, and "wait 0.001" rounds to 0 and is raised to 1.
                case "wait": frames = Math.Max(1, (int)Math.Round(Number(Word(words, 1)) / Time.deltaTime)); break;
                case "show": break;
                default: throw new ArgumentException("unknown command '" + words[0] + "'");
            }
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
            // The show output is built after the frame, so it reflects the state that frame left.
            if (words[0] == "show")
            {
                output = words.Length > 1 ? Describe(Any(words[1])) : Show();
            }
        }
        catch (Exception e)
        {
            // Methods called through reflection have their exceptions wrapped in
            // TargetInvocationException, so the inner exception is used to print the script's own
            // message.
            return output + "error: " + (e is TargetInvocationException t ? t.InnerException : e).Message + "\n";
        }
        return output;
    }

    static string Word(string[] words, int index)
    {
        if (index >= words.Length)
        {
            throw new ArgumentException("'" + words[0] + "' needs more words");
        }
        return words[index];
    }

    static float Number(string word)
    {
        // The invariant culture makes "0.5" parse the same under any locale; NumberStyles.Float
        // also accepts a sign and an exponent.
        if (!float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
        {
            throw new ArgumentException("'" + word + "' is not a number");
        }
        return value;
    }

    static int Button(string word)
    {
        // Only the exact strings "0" and "1" pass, so "2" or "01" is refused before it can index
        // the two-slot button arrays in Input.
        if (word != "0" && word != "1")
        {
            throw new ArgumentException("the button is 0 (left) or 1 (right)");
        }
        return int.Parse(word);
    }

    static GameObject Active(string name)
    {
        // The first matching object in scene order wins; objects with the name that are inactive
        // in the hierarchy are passed over.
        return Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? throw new ArgumentException("no active object '" + name + "'");
    }

    static GameObject Any(string name)
    {
        // Looks first for an active object, then for an inactive one, then for a prefab. Prefabs
        // have been taken out of Engine.Objects, so "show Cube" finds the Cube prefab only through
        // Scene.prefabs.
        GameObject go = Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? Engine.Objects.FirstOrDefault(g => g.name == name);
        if (go == null && !Scene.prefabs.TryGetValue(name, out go))
        {
            throw new ArgumentException("no object or prefab '" + name + "'");
        }
        return go;
    }

    // The player presses a button: a public method of a script on the object
    static void Click(GameObject go, string method, string[] args)
    {
        foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                ParameterInfo[] ps = m.GetParameters();
                // A method fits when it can take the given number of words: no more than its
                // parameters and no fewer than its required ones. A method (int a, bool b = false)
                // fits one or two words; the first fitting method found is called and the rest are
                // ignored.
                if (m.Name == method && ps.Length >= args.Length && ps.Count(p => !p.IsOptional) <= args.Length)
                {
                    // Each given word is converted to its parameter's type; parameters past the
                    // given words take their declared default values.
                    m.Invoke(script, ps.Select((p, i) => i < args.Length ? Argument(p.ParameterType, args[i]) : p.DefaultValue).ToArray());
                    return;
                }
            }
        }
        throw new ArgumentException("no method '" + method + "' with " + args.Length + " arguments on '" + go.name + "'");
    }

    static object Argument(Type type, string word)
    {
        if (type == typeof(string)) return word;
        // The word is parsed as a float and truncated toward zero, so "2.7" gives 2 and "-2.7"
        // gives -2.
        if (type == typeof(int)) return (int)Number(word);
        if (type == typeof(float)) return Number(word);
        if (type == typeof(bool)) return bool.Parse(word);
        // Any other type names an object or prefab, found as Any finds it. A GameObject parameter
        // gets the object itself; a component type gets GetComponent of that type, called through
        // reflection because the type is only known at run time, and a missing component is an
        // error.
        GameObject go = Any(word);
        if (type == typeof(GameObject)) return go;
        return typeof(GameObject).GetMethod("GetComponent").MakeGenericMethod(type).Invoke(go, null) ?? throw new ArgumentException("'" + word + "' has no " + type.Name);
    }

    // What the player sees: the active objects under their parents, with texts, fills, colours and piece positions
    static string Show()
    {
        var text = new StringBuilder("(volume " + Format(AudioListener.volume) + ")\n");
        // Roots are active objects with no parent, in scene order; each is printed with its active
        // children below it.
        foreach (GameObject go in Engine.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
        {
            Show(go, "", text);
        }
        return text.ToString();
    }

    static void Show(GameObject go, string indent, StringBuilder text)
    {
        text.Append(indent).Append(go.name);
        if (go.GetComponent<Text>() is Text label) text.Append(" \"").Append(label.text).Append('"');
        if (go.GetComponent<Image>() is Image image)
        {
            // Fill is printed only when it is not full and colour only when it is not plain white,
            // so a bar drained to half shows " fill 0.5" and default images print nothing extra.
            if (image.fillAmount != 1f) text.Append(" fill ").Append(Format(image.fillAmount));
            if (image.color.r != 1f || image.color.g != 1f || image.color.b != 1f || image.color.a != 1f) text.Append(' ').Append(image.color);
        }
        // The animator's last trigger, when it has one, shows which animation was asked for.
        if (go.GetComponent<Animator>() is Animator animator && animator.lastTrigger != null) text.Append(" [").Append(animator.lastTrigger).Append(']');
        // Positions are printed only for objects with both a Rigidbody and a BuildingObject
        // script, which are the placed pieces.
        if (go.GetComponent<Rigidbody>() != null && go.GetComponent<BuildingObject>() != null) text.Append(" at ").Append(go.transform.position);
        text.Append('\n');
        for (int i = 0; i < go.transform.childCount; i++)
        {
            // The parent is already active in the hierarchy here, so a child's own active flag
            // decides whether it is visible.
            if (go.transform.GetChild(i).gameObject.activeSelf)
            {
                Show(go.transform.GetChild(i).gameObject, indent + "  ", text);
            }
        }
    }

    // One object's components with the values of their public fields and properties
    static string Describe(GameObject go)
    {
        var text = new StringBuilder(go.name + (go.activeInHierarchy ? "" : " (inactive)") + " tag " + go.tag + " layer " + go.layer + "\n");
        foreach (Component c in go.GetComponents<Component>())
        {
            text.Append("  ").Append(c.GetType().Name).Append('\n');
            // Walks from the component's own class up to, but not including, Component.
            // DeclaredOnly lists each member once, at the class that declares it, and members of
            // Component and its bases are left out.
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (MemberInfo m in t.GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    object value;
                    // Fields and properties without index parameters are read; indexers would need
                    // arguments, and methods and events are skipped.
                    if (m is FieldInfo f) value = f.GetValue(c);
                    else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0) value = p.GetValue(c);
                    else continue;
                    text.Append("    ").Append(m.Name).Append(" = ").Append(Format(value)).Append('\n');
                }
            }
        }
        return text.ToString();
    }

    static string Format(object value)
    {
        switch (value)
        {
            case null: return "null";
            // Strings must be matched before IEnumerable, or they would print as lists of
            // characters.
            case string s: return "\"" + s + "\"";
            // Up to three decimals in the invariant culture: 0.33333 prints "0.333" and 1 prints
            // "1".
            case float f: return f.ToString("0.###", CultureInfo.InvariantCulture);
            // A Unity object that converts to false, such as a destroyed one, prints "null" rather
            // than its name.
            case UnityEngine.Object o: return o ? o.name : "null";
            // Dictionaries come before IEnumerable so their entries print as key: value pairs,
            // with each value formatted by the same rules.
            case IDictionary d: return "{" + string.Join(", ", d.Keys.Cast<object>().Select(k => k + ": " + Format(d[k]))) + "}";
            case IEnumerable e: return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
            default: return value.ToString();
        }
    }
}
