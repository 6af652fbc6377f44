using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's part: typed commands that hold keys, move the pointer, click, drag and type, run the
/// frames, and show what the screen would show.
/// </summary>
public static class Commands
{
    public static void Run(string line)
    {
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        float Number(int i, float fallback) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : fallback;
        try
        {
            switch (words[0])
            {
                case "wait":
                    Frames((int)Number(1, 1));
                    break;
                case "key":
                    var key = Enum.Parse<KeyCode>(words[1]);
                    Input.Press(key);
                    Frames((int)Number(2, 1));
                    Input.Release(key);
                    break;
                case "hold":
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "release":
                    Input.Release(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "mouse":
                    Input.mousePosition = new Vector3(Number(1, 0), Number(2, 0));
                    break;
                case "scroll":
                    Input.mouseScrollDelta = new Vector2(0, Number(1, 0));
                    break;
                case "click":
                    Click(Find(words[1]), words.Length > 2 && words[2] == "right");
                    Engine.Frame();
                    break;
                case "drag":
                    Drag(Find(words[1]), Find(words[2]));
                    Engine.Frame();
                    break;
                case "type":
                    Find(words[1]).GetComponent<TMP_InputField>().text = string.Join(" ", words.Skip(2));
                    break;
                case "pick":
                    Find(words[1]).GetComponent<TMP_Dropdown>().value = (int)Number(2, 0);
                    break;
                case "show":
                    foreach (var root in words.Length > 1 ? new[] { Find(words[1]) } : Engine.Roots)
                        Show(root, 0);
                    break;
                default:
                    Console.WriteLine("Unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is KeyNotFoundException)
        {
            Console.WriteLine($"Cannot run '{line.Trim()}': {e.Message}");
        }
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame();
    }

    static GameObject Find(string path) => GameObject.Find(path) ?? throw new KeyNotFoundException("no active object " + path);

    // As the event system does: the pointer is over the object, and the event goes to the first
    // handler on it or its parents.
    static T Handler<T>(GameObject go) where T : class
    {
        for (var t = go.transform; t != null; t = t.parent)
            if (t.GetComponent<T>() is T handler) return handler;
        return null;
    }

    static void Click(GameObject target, bool right)
    {
        Input.mousePosition = target.transform.position;
        var data = new PointerEventData { button = right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left };
        Handler<IPointerClickHandler>(target)?.OnPointerClick(data);
    }

    static void Drag(GameObject dragged, GameObject target)
    {
        var data = new PointerEventData { button = PointerEventData.InputButton.Left, pointerDrag = dragged };
        Input.mousePosition = dragged.transform.position;
        Handler<IBeginDragHandler>(dragged)?.OnBeginDrag(data);
        Input.mousePosition = target.transform.position;
        Handler<IDragHandler>(dragged)?.OnDrag(data);
        Handler<IDropHandler>(target)?.OnDrop(data);
        Handler<IEndDragHandler>(dragged)?.OnEndDrag(data);
    }

    // One line an active object, indented by depth: its position and what the screen would show.
    static void Show(GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        var p = go.transform.position;
        var parts = new List<string> { new string(' ', 2 * depth) + go.name, $"({p.x:0.##}, {p.y:0.##})" };
        foreach (var c in go.GetComponents<Component>())
        {
            switch (c)
            {
                case SpriteRenderer r:
                    parts.Add(Look(r.sprite, r.color) + " order " + r.sortingOrder);
                    break;
                case Image i:
                    parts.Add(Look(i.sprite, i.color));
                    break;
                case Text t:
                    parts.Add(Quote(t.text));
                    break;
                case TMP_Text t:
                    parts.Add(Quote(t.text));
                    break;
                case TMP_InputField f:
                    parts.Add("input " + Quote(f.text));
                    break;
                case TMP_Dropdown d:
                    parts.Add("value " + d.value);
                    break;
                case Button b when !b.interactable:
                    parts.Add("(not interactable)");
                    break;
                case WorldDroppedItem d:
                    parts.Add("x" + d.Quantity.Value);
                    break;
            }
            if (c is Behaviour behaviour && !behaviour.enabled) parts.Add("[" + c.GetType().Name + " off]");
        }
        Console.WriteLine(string.Join(" ", parts));
        foreach (Transform child in go.transform)
            Show(child.gameObject, depth + 1);
    }

    static string Look(Sprite sprite, Color color) =>
        (sprite != null ? sprite.name : "-") + (color.a < 1 ? $" alpha {color.a:0.##}" : "");

    static string Quote(string text) => "\"" + text.Replace("\n", "\\n") + "\"";
}
