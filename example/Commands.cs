/*
 * Parses one typed line into a command and drives the running game through Engine. It can call a
 * component's method by reflection, set an input field, press a key, set a joystick, advance time,
 * list what is on screen, read or write the database, and switch the network state. Components are
 * found by class name among the active objects. The click, type and key commands finish with one
 * Engine.Frame, so the scripts react before the answer is built. Program feeds Run one line at a
 * time and stops when it returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Firebase.Database;
using Firebase.Extensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The typed commands of the start, one a line: what a player's touches, keys and buttons would do, and what
/// another device would write into the database.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Run returns this text for any word it does not know, and Program prints it once at the
    /// start.
    /// </summary>
    public const string help = "click TYPE METHOD [ARG] | type TYPE.FIELD TEXT | key NAME | stick left|right X Y | wait SECONDS | show [WORD] | db get|set|rm PATH [JSON] | net on|off | net delay SECONDS | quit";

    /// <summary>
    /// Engine.Objects gives only active objects, in creation order, so this is the first enabled
    /// component whose class name matches exactly. It returns null when there is none, and every
    /// caller turns that null into a usage message.
    /// </summary>
    static MonoBehaviour Find(string type)
    {
        return Engine.Objects().SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.enabled && c.GetType().Name == type);
    }

    /// <summary>
    /// Invariant culture makes "0.5" read the same in every locale; text that is not a number makes
    /// float.Parse throw.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>Carries out one command and says what came of it; null after quit.</summary>
    public static string Run(string line)
    {
        // What follows " #" is a note.
        string[] w = line.Split(" #")[0].Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // A blank line, or a line that holds only a note, answers with an empty string, not null,
        // so Program's loop keeps reading. The split keeps at most three pieces: "click custom
        // select 2" gives ["click", "custom", "select 2"].
        if (w.Length == 0) return string.Empty;
        switch (w[0])
        {
            case "click":
                {
                    // A type name alone is not enough; without a method piece both c and method
                    // stay null and the usage message follows.
                    MonoBehaviour c = w.Length > 2 ? Find(w[1]) : null;
                    string[] m = w.Length > 2 ? w[2].Split(' ', 2) : new string[0];
                    // GetMethods lists public methods, inherited ones too; the first with the name
                    // and at most one parameter is taken.
                    MethodInfo method = c == null ? null : c.GetType().GetMethods().FirstOrDefault(x => x.Name == m[0] && x.GetParameters().Length <= 1);
                    if (method == null) return "no active " + (w.Length > 1 ? w[1] : "TYPE") + " with a button method " + (m.Length > 0 ? m[0] : "METHOD");
                    ParameterInfo[] ps = method.GetParameters();
                    object[] args = null;
                    // With no argument given, a string parameter gets "" and any other type gets
                    // "0"; "select abc" for an int parameter raises FormatException and answers
                    // with the wanted type.
                    try { if (ps.Length == 1) args = new[] { Convert.ChangeType(m.Length > 1 ? m[1] : ps[0].ParameterType == typeof(string) ? "" : "0", ps[0].ParameterType, CultureInfo.InvariantCulture) }; }
                    catch (FormatException) { return m[0] + " takes a " + ps[0].ParameterType.Name; }
                    // An exception thrown by the method is caught and logged by the loop, so click
                    // still answers "clicked".
                    Engine.Do(() => method.Invoke(c, args));
                    Action also;
                    // The key is TYPE.METHOD, as Scenes fills it; "health.heartResurrect" also
                    // hides the resurrect panel.
                    if (Scenes.alsoOnClick.TryGetValue(w[1] + "." + m[0], out also)) Engine.Do(also);
                    Engine.Frame();
                    return "clicked " + w[1] + "." + m[0];
                }
            case "type":
                {
                    // TYPE.FIELD must split into exactly two parts, and the field must be a public
                    // instance field holding an InputField.
                    string[] tf = w.Length > 1 ? w[1].Split('.') : new string[0];
                    MonoBehaviour c = tf.Length == 2 ? Find(tf[0]) : null;
                    InputField field = c == null ? null : c.GetType().GetField(tf[1])?.GetValue(c) as InputField;
                    if (field == null) return "no input field " + (w.Length > 1 ? w[1] : "TYPE.FIELD");
                    // The third piece keeps its spaces, so "type menuManager.nameInp Big Bob" sets
                    // "Big Bob".
                    string text = w.Length > 2 ? w[2] : string.Empty;
                    // Setting the text alone fires nothing, so onEndEdit is called by hand with
                    // the same text, as the end of an edit would.
                    Engine.Do(() => { field.text = text; if (field.onEndEdit != null) field.onEndEdit(text); });
                    Engine.Frame();
                    // The text is read after the frame, so the answer shows what the scripts left
                    // in the field.
                    return w[1] + " = " + field.text;
                }
            case "key":
                {
                    KeyCode key;
                    // Case does not matter, so "key space" finds KeyCode.Space; a missing or
                    // unknown name lists every key name.
                    if (w.Length < 2 || !Enum.TryParse(w[1], true, out key)) return "keys: " + string.Join(" ", Enum.GetNames(typeof(KeyCode)));
                    // The key goes down and up within the coming frame, so one press gives both a
                    // down and an up event.
                    Engine.Press(key);
                    Engine.Frame();
                    return "pressed " + key;
                }
            case "stick":
                {
                    string[] xy = w.Length > 2 ? w[2].Split(' ') : new string[0];
                    DualJoystickPlayerController p = (DualJoystickPlayerController)Find("DualJoystickPlayerController");
                    // The player controller exists only in the match scene, so the menu gets the
                    // usage text.
                    if (p == null || xy.Length != 2 || (w[1] != "left" && w[1] != "right")) return "stick left|right X Y, in a match";
                    (w[1] == "left" ? p.leftJoystick : p.rightJoystick).direction = new Vector3(Number(xy[0]), Number(xy[1]), 0);
                    // No frame runs here; the direction holds until another stick command changes
                    // it, and wait frames move the player.
                    return w[1] + " stick at " + xy[0] + " " + xy[1];
                }
            case "wait":
                // One second is 50 frames of 0.02 s; no number means one second.
                Engine.Run(w.Length > 1 ? Number(w[1]) : 1);
                return "time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture);
            case "show":
                // The words after show are joined again; with none, every active object is listed.
                return Show(string.Join(" ", w.Skip(1)));
            case "db":
                {
                    if (w.Length < 2) return "db get|set|rm PATH [JSON]";
                    string[] pj = w.Length > 2 ? w[2].Split(' ', 2) : new[] { string.Empty };
                    DatabaseReference r = FirebaseDatabase.DefaultInstance.RootReference.Child(pj[0]);
                    string answer = "no answer";
                    // answer is filled by the continuation only if it has run by the time
                    // Engine.Do returns; otherwise "no answer" is returned.
                    if (w[1] == "get") Engine.Do(() => r.GetValueAsync().ContinueWithOnMainThread(t => answer = t.Result.GetRawJsonValue()));
                    else if (w[1] == "set" && pj.Length == 2) Engine.Do(() => r.SetRawJsonValueAsync(pj[1]));
                    else if (w[1] == "rm") Engine.Do(() => r.RemoveValueAsync());
                    else return "db get|set|rm PATH [JSON]";
                    return w[1] == "get" ? answer : "done";
                }
            case "net":
                if (w.Length == 2 && (w[1] == "on" || w[1] == "off"))
                    Application.internetReachability = w[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                else if (w.Length == 3 && w[1] == "delay") FirebaseDatabase.answerDelay = Number(w[2]);
                else return "net on|off | net delay SECONDS";
                return "net " + string.Join(" ", w.Skip(1));
            case "quit":
                // Prefs are saved here, and null tells Program's loop to stop.
                PlayerPrefs.Save();
                return null;
            default:
                return help;
        }
    }

    /// <summary>The active objects whose name holds word, with what each shows.</summary>
    public static string Show(string word)
    {
        StringBuilder s = new StringBuilder();
        foreach (GameObject g in Engine.Objects())
        {
            Text t = g.GetComponent<Text>();
            InputField i = g.GetComponent<InputField>();
            Slider b = g.GetComponent<Slider>();
            // Only the direct parent goes into the name, so "shop/hero1" matches both "shop" and
            // "hero1".
            string name = (g.transform.parent != null ? g.transform.parent.name + "/" : "") + g.name;
            if (!name.Contains(word)) continue;
            s.Append(name);
            if (t != null) s.Append(": " + t.text);
            if (i != null) s.Append(": " + i.text);
            if (b != null) s.Append(": " + b.value + "/" + b.maxValue);
            // Only objects tagged as players or bots get a position.
            if (g.tag == "Player" || g.tag == "ai" || g.tag == "conPlayer") s.Append(" at " + g.transform.position);
            s.AppendLine();
        }
        // TrimEnd drops the last line break; when nothing matches the answer is empty.
        return s.ToString().TrimEnd();
    }
}
