// Typed input: one line is one pointer action on a named object, delivered as Unity's EventSystem would.
// Names with spaces go in double quotes: click "Hand (Player)".
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using EditorAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public static class PlayerInput
{
    private const string Usage = "click NAME | hold NAME | drag NAME TARGET | type NAME TEXT | button NAME METHOD | show NAME | point NAME WORD | quit";

    public static void Run(string line)
    {
        MatchCollection words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)");
        string verb = words.Count > 0 ? words[0].Value : "";
        if (verb == "quit")
        {
            Host.quitting = true;
            return;
        }
        int needed = verb == "drag" || verb == "button" || verb == "point" ? 3 : 2;
        if (Array.IndexOf(new[] { "click", "hold", "drag", "type", "button", "show", "point" }, verb) < 0 || words.Count < needed)
        {
            Console.WriteLine(Usage);
            return;
        }
        GameObject go = Find(Word(words[1]));
        GameObject target = verb == "drag" ? Find(Word(words[2])) : go;
        if (go == null || target == null || (verb != "show" && verb != "button" && (Blocked(go) || Blocked(target))))
        {
            return;
        }
        switch (verb)
        {
            case "click":
                Press(go, 0.1f);
                break;
            case "hold":
                Press(go, 0.8f);
                break;
            case "drag":
                Drag(go, target);
                break;
            case "type":
                TMP_InputField field = go.GetComponent<TMP_InputField>();
                if (field == null)
                {
                    Console.WriteLine(go.name + " has no input field");
                    return;
                }
                field.text = line.Substring(words[1].Index + words[1].Length).Trim();
                break;
            case "button":
                PressInspectorButton(go, Word(words[2]));
                break;
            case "show":
                Show(go);
                break;
            case "point":
                Point(go, Word(words[2]));
                break;
        }
    }

    private static string Word(Match word)
    {
        return word.Groups[1].Success ? word.Groups[1].Value : word.Value;
    }

    // Among active objects, as GameObject.Find; "PARENT/NAME" takes the NAME under PARENT (cards of one name).
    private static GameObject Find(string name)
    {
        int slash = name.LastIndexOf('/');
        GameObject go = slash < 0 ? GameObject.Find(name) : Under(GameObject.Find(name.Substring(0, slash))?.transform, name.Substring(slash + 1));
        if (go == null)
        {
            Console.WriteLine("unknown object " + name);
        }
        return go;
    }

    private static GameObject Under(Transform parent, string name)
    {
        for (int i = 0; parent != null && i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            GameObject found = child.gameObject.activeInHierarchy && child.name == name ? child.gameObject : Under(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    // The raycaster skips what sits under a CanvasGroup that blocks no raycasts (hidden panels).
    private static bool Blocked(GameObject go)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts)
            {
                Console.WriteLine(go.name + " takes no pointer now (" + t.name + " is hidden)");
                return true;
            }
        }
        return false;
    }

    // Pointer down, held for some seconds of frames, up, then the click (a Button's onClick among its handlers).
    private static void Press(GameObject go, float seconds)
    {
        PointerEventData data = Pointer(go);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Frames(seconds);
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
    }

    // Down, begin drag, drag over the target, then at release: up, drop on the target, end drag.
    private static void Drag(GameObject go, GameObject target)
    {
        PointerEventData data = Pointer(go);
        Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
        Frames(0.1f);
        Send<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
        data.position = target.transform.position;
        data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
        Input.mousePosition = data.position;
        Send<IDragHandler>(go, h => h.OnDrag(data));
        Frames(0.3f);
        Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
        Send<IDropHandler>(target, h => h.OnDrop(data));
        Send<IEndDragHandler>(go, h => h.OnEndDrag(data));
    }

    // The pointer moves onto the object.
    private static PointerEventData Pointer(GameObject go)
    {
        Input.mousePosition = go.transform.position;
        return new PointerEventData { position = go.transform.position, pointerCurrentRaycast = new RaycastResult { gameObject = go } };
    }

    // The pointer moves onto the middle of the first WORD of the object's text, where the text lays it out.
    private static void Point(GameObject go, string word)
    {
        TMP_Text text = go.GetComponent<TMP_Text>();
        int index = text == null ? -1 : Array.FindIndex(text.textInfo.wordInfo, w => w.GetWord() == word);
        if (index < 0)
        {
            Console.WriteLine(go.name + " shows no word " + word);
            return;
        }
        TMP_WordInfo at = text.textInfo.wordInfo[index];
        Vector3 position = go.transform.position + new Vector3((at.column + at.characterCount / 2f) * TMP_Text.CharacterWidth, -(at.line + 0.5f) * TMP_Text.LineHeight, 0);
        Input.mousePosition = position;
        PointerEventData data = new PointerEventData { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = go } };
        Send<IPointerMoveHandler>(go, h => h.OnPointerMove(data));
    }

    // Every active and enabled component of the object that handles the event; an exception is logged, as in Unity.
    private static void Send<T>(GameObject go, Action<T> handle)
    {
        foreach (T handler in go.GetComponents<T>())
        {
            if (handler is Behaviour behaviour && !behaviour.isActiveAndEnabled)
            {
                continue;
            }
            try
            {
                handle(handler);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }

    private static void Frames(float seconds)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        do
        {
            Thread.Sleep(1000 / 60);
            Engine.Frame();
        }
        while (clock.Elapsed.TotalSeconds < seconds);
    }

    // The inspector's button: the method a [ButtonField] names, on a component of the object.
    private static void PressInspectorButton(GameObject go, string method)
    {
        foreach (MonoBehaviour component in go.GetComponents<MonoBehaviour>())
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<ButtonFieldAttribute>()?.FunctionName != method)
                    {
                        continue;
                    }
                    try
                    {
                        object result = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes).Invoke(component, null);
                        (result as Task)?.ContinueWith(task => Debug.LogError(task.Exception.InnerException), TaskContinuationOptions.OnlyOnFaulted);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogError(e.InnerException);
                    }
                    return;
                }
            }
        }
        Console.WriteLine(go.name + " has no inspector button " + method);
    }

    // The object's texts and those of its active children, one a line, with the object names.
    private static void Show(GameObject go)
    {
        foreach (TMP_Text text in go.GetComponents<TMP_Text>())
        {
            Console.WriteLine(go.name + ": " + text.text);
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf)
            {
                Show(child);
            }
        }
    }
}
