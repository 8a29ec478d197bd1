/*
 * Drives the game without touches, one typed line at a time. Start sets up the data and Resources
 * folders and routes every scene load back to Load, which builds the scene and runs one frame. Run
 * points Engine.Out at a buffer, runs the line through Exec and returns everything written
 * meanwhile, turning any exception into an "error:" line. The tap, type and print commands find
 * their target with One, which needs exactly one component of the named type; Walk, Member and
 * Index then follow the path by reflection. Dt is shared by the dt and frames commands, and Start
 * resets it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

namespace Host
{
	// The typed lines that stand in for touches: frames, dt, tap, axis, type, print, screen, quit.
	public static class Shell
	{
		/// <summary>
		/// Seconds handed to Engine.Frame for each frame, both by frames and by Load.
		/// </summary>
		public static float Dt = 0.02f;
		static bool quit;
		/// <summary>
		/// True once the quit command ran or the game itself asked to quit.
		/// </summary>
		public static bool Quit { get { return quit || Engine.QuitRequested; } }
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// FlattenHierarchy exposes only inherited public statics, so Member still walks BaseType
		/// itself to reach private fields of base classes.
		/// </summary>
		const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		// Data folder, Resources, the scene and its first frame.
		public static void Start(string data)
		{
			Directory.CreateDirectory(data);
			Engine.DataPath = Path.GetFullPath(data);
			Engine.ResourcesPath = Path.Combine(Program.RepoRoot(), "Resources");
			// The loader ignores the requested scene, so any scene load rebuilds this same scene.
			Engine.SceneLoader = i => Load();
			quit = false;
			Dt = 0.02f;
			Load();
		}

		// (re)builds the scene and runs its first frame, as the player shows a loaded scene
		static void Load()
		{
			Scene.Build();
			Engine.Frame(Dt);
		}

		// Runs one typed line; returns what it printed (its own output and the game's log lines).
		public static string Run(string line)
		{
			// Both the shell's own writes and the game's log lines go to Engine.Out, so both land
			// in sw.
			StringWriter sw = new StringWriter(Inv);
			TextWriter old = Engine.Out;
			Engine.Out = sw;
			try {
				Exec(line.Trim());
			} catch (Exception e) {
				sw.WriteLine("error: " + Describe(e));
			} finally {
				// Restored in finally, so the previous writer comes back even when the line fails.
				Engine.Out = old;
			}
			return sw.ToString();
		}

		static void Exec(string line)
		{
			if (line.Length == 0 || line.StartsWith("#")) {
				return;
			}
			// A null separator splits on any whitespace; a command missing its argument throws on
			// w[1], and Run reports that as an error.
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			TextWriter o = Engine.Out;
			switch (w[0]) {
			case "frames":
				int n = int.Parse(w[1], Inv);
				// Stops early when the game asks to quit, so "frames 100" with a quit request on
				// the third frame runs three frames.
				for (int i = 0; i < n && !Engine.QuitRequested; i++) {
					Engine.Frame(Dt);
				}
				break;
			case "dt":
				Dt = float.Parse(w[1], Inv);
				break;
			case "tap":
				Tap(w[1], w.Skip(2).ToArray(), o);
				break;
			case "axis":
				// the name may hold spaces ("Mouse Y"); the value is the last word
				CrossPlatformInputManager.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), float.Parse(w[w.Length - 1], Inv));
				break;
			case "type":
				int dot = w[1].IndexOf('.');
				Component c = One(w[1].Substring(0, dot));
				InputField field = (InputField)Member(c, w[1].Substring(dot + 1));
				// The text is the raw rest of the line after the target word, inner spacing kept;
				// the search starts after the command word so the target can't match inside it.
				field.text = line.Substring(line.IndexOf(w[1], w[0].Length, StringComparison.Ordinal) + w[1].Length).Trim();
				break;
			case "print":
				o.WriteLine(Format(Walk(w[1]), 0));
				break;
			case "screen":
				if (Scene.UI != null) {
					Screen(Scene.UI.transform, 0, o);
				}
				break;
			case "quit":
				quit = true;
				break;
			default:
				throw new ArgumentException("unknown command '" + w[0] + "' (frames, dt, tap, axis, type, print, screen, quit)");
			}
		}

		static string Describe(Exception e)
		{
			// Unwraps reflection wrappers so the error names what the tapped method threw.
			while (e is TargetInvocationException && e.InnerException != null) {
				e = e.InnerException;
			}
			string at = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
			// The first stack frame is added except for ArgumentException, the type the shell
			// throws for bad input.
			return e.GetType().Name + ": " + e.Message + (at.Length > 0 && !(e is ArgumentException) ? " " + at : string.Empty);
		}

		// tap Type.Method args...: a public method of the scene's one Type component, as a UI button calls it.
		static void Tap(string target, string[] args, TextWriter o)
		{
			// a handler that a toggle calls is touched through its toggle: "Type.Method value" sets it, "Type.Method arg" turns it on
			Toggle toggle;
			// A toggle registered under "Type.Method arg" is turned on; otherwise one registered
			// under "Type.Method" takes the argument as a bool.
			if (args.Length == 1 && Scene.Toggles.TryGetValue(target + " " + args[0], out toggle)) {
				toggle.isOn = true;
				return;
			}
			if (args.Length == 1 && Scene.Toggles.TryGetValue(target, out toggle)) {
				toggle.isOn = (bool)Convert(args[0], typeof(bool));
				return;
			}
			// LastIndexOf lets the type part be a dotted full name.
			int dot = target.LastIndexOf('.');
			Component c = One(target.Substring(0, dot));
			string name = target.Substring(dot + 1);
			MethodInfo[] methods = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == name).ToArray();
			if (methods.Length == 0) {
				throw new ArgumentException(c.GetType().Name + " has no public method " + name);
			}
			// Overloads with the right argument count are tried in turn; the first whose arguments
			// all convert is invoked. Other conversion exceptions, such as OverflowException, end
			// the command.
			foreach (MethodInfo m in methods.Where(m => m.GetParameters().Length == args.Length)) {
				object[] values;
				try {
					values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
				} catch (FormatException) {
					continue;
				} catch (ArgumentException) {
					continue;
				}
				object result = m.Invoke(c, values);
				// A returned IEnumerator is started as a coroutine on the component, so it runs
				// over later frames.
				if (result is IEnumerator && c is MonoBehaviour) {
					((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
				} else if (m.ReturnType != typeof(void)) {
					o.WriteLine(Format(result, 0));
				}
				return;
			}
			// With no fitting overload the message lists every signature, e.g. "Buy takes (Int32
			// count) or (String name, Int32 count)".
			throw new ArgumentException(name + " takes " + string.Join(" or ", methods.Select(m => "(" + string.Join(", ", m.GetParameters().Select(p => p.ParameterType.Name + " " + p.Name)) + ")")));
		}

		static object Convert(string s, Type t)
		{
			if (t == typeof(string)) {
				return s;
			}
			if (t == typeof(bool)) {
				// "1" and "0" are accepted besides true and false.
				return s == "1" || (s != "0" && bool.Parse(s));
			}
			if (t.IsEnum) {
				return Enum.Parse(t, s, true);
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(t)) {
				// Unity objects are named by GameObject name; for a component type, GetComponent
				// may return null if that object lacks it.
				GameObject go = Scene.Objects().FirstOrDefault(g => g.name == s);
				if (go == null) {
					throw new ArgumentException("no object named " + s);
				}
				return t == typeof(GameObject) ? (object)go : go.GetComponent(t);
			}
			// Invariant culture, so "1.5" parses the same on any machine locale.
			return System.Convert.ChangeType(s, t, Inv);
		}

		static Type FindType(string name)
		{
			// The game's assembly is searched before Unity's, so a game type wins a name clash;
			// the first short or full name match is used.
			foreach (Assembly a in new[] { typeof(LevelController).Assembly, typeof(GameObject).Assembly }) {
				Type t = a.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name);
				if (t != null) {
					return t;
				}
			}
			throw new ArgumentException("no type " + name);
		}

		// The scene's one component of that type (active or not).
		public static Component One(string type)
		{
			Type t = FindType(type);
			List<Component> all = Scene.Components(t);
			// Zero matches fail as well as several, e.g. "2 Toggle components in the scene".
			if (all.Count != 1) {
				throw new ArgumentException(all.Count + " " + t.Name + " components in the scene");
			}
			return all[0];
		}

		// print PATH: Type then .member and [index, ...] steps.
		public static object Walk(string path)
		{
			int i = 0;
			// For "LevelController.fields[0].is_purchased", Ident reads "LevelController", then
			// the loop applies ".fields", "[0]" and ".is_purchased".
			object v = One(Ident(path, ref i));
			string at = path.Substring(0, i);
			while (i < path.Length) {
				// The Unity comparison also catches destroyed objects, which are not C# null.
				if (v == null || (v is UnityEngine.Object && (UnityEngine.Object)v == null)) {
					throw new ArgumentException(at + " is null");
				}
				if (path[i] == '.') {
					i++;
					v = Member(v, Ident(path, ref i));
				} else if (path[i] == '[') {
					int end = path.IndexOf(']', i);
					// Keys split on commas, so "[2, 3]" gives two indices.
					v = Index(v, path.Substring(i + 1, end - i - 1).Split(',').Select(x => x.Trim()).ToArray());
					i = end + 1;
				} else {
					throw new ArgumentException("bad path at " + path.Substring(i));
				}
				at = path.Substring(0, i);
			}
			return v;
		}

		static string Ident(string path, ref int i)
		{
			int start = i;
			// Stops at the first character that is not a letter, digit or underscore; "a..b"
			// yields an empty name, which Member rejects.
			while (i < path.Length && (char.IsLetterOrDigit(path[i]) || path[i] == '_')) {
				i++;
			}
			return path.Substring(start, i - start);
		}

		static object Member(object o, string name)
		{
			// At each level of the hierarchy a field is tried before a property; indexed
			// properties are skipped.
			for (Type t = o.GetType(); t != null; t = t.BaseType) {
				FieldInfo f = t.GetField(name, Members);
				if (f != null) {
					return f.GetValue(f.IsStatic ? null : o);
				}
				PropertyInfo p = t.GetProperty(name, Members);
				if (p != null && p.GetIndexParameters().Length == 0) {
					return p.GetValue(o);
				}
			}
			throw new ArgumentException(o.GetType().Name + " has no member " + name);
		}

		static object Index(object o, string[] keys)
		{
			Array a = o as Array;
			if (a != null) {
				// Arrays take one integer key per dimension; an IList uses only the first key.
				return a.GetValue(keys.Select(k => int.Parse(k, Inv)).ToArray());
			}
			IList l = o as IList;
			if (l != null) {
				return l[int.Parse(keys[0], Inv)];
			}
			// Otherwise the first property whose index parameter count matches is used, its keys
			// converted like tap arguments.
			PropertyInfo p = o.GetType().GetProperties().FirstOrDefault(x => x.GetIndexParameters().Length == keys.Length);
			if (p == null) {
				throw new ArgumentException(o.GetType().Name + " has no indexer");
			}
			return p.GetValue(o, p.GetIndexParameters().Select((x, i) => Convert(keys[i], x.ParameterType)).ToArray());
		}

		public static string Format(object v, int depth)
		{
			if (v == null) {
				return "null";
			}
			UnityEngine.Object u = v as UnityEngine.Object;
			// ReferenceEquals tests real null; Unity's == then tells a destroyed object from a
			// live one, which prints its name.
			if (!ReferenceEquals(u, null)) {
				return u == null ? "null (destroyed)" : u.name;
			}
			if (v is string) {
				return (string)v;
			}
			// Enums are left out so they print their names through ToString.
			if (v is IFormattable && !(v is Enum)) {
				return ((IFormattable)v).ToString(null, Inv);
			}
			Array a = v as Array;
			if (a != null && a.Rank > 1) {
				// Multidimensional arrays show only type and sizes, e.g. "Single[256,256]".
				return a.GetType().GetElementType().Name + "[" + string.Join(",", Enumerable.Range(0, a.Rank).Select(a.GetLength)) + "]";
			}
			IEnumerable e = v as IEnumerable;
			// Only the top level of a collection is expanded; strings returned earlier. With 40
			// items, 32 are shown, then ", ... 40 items]".
			if (e != null && depth == 0) {
				List<object> items = e.Cast<object>().ToList();
				string s = "[" + string.Join(", ", items.Take(32).Select(x => Format(x, 1)));
				return s + (items.Count > 32 ? ", ... " + items.Count + " items]" : "]");
			}
			return v.ToString();
		}

		// screen: the active UI objects under the UI root, in words; a panel shows with what shows in it.
		static void Screen(Transform t, int depth, TextWriter o)
		{
			for (int i = 0; i < t.childCount; i++) {
				Transform c = t.GetChild(i);
				// An inactive object hides its whole subtree.
				if (!c.gameObject.activeSelf) {
					continue;
				}
				string s = Describe(c.gameObject);
				StringWriter inner = new StringWriter(Inv);
				// Children are rendered into a buffer first, so an object without a description is
				// printed only when something under it is, indented two spaces per level.
				Screen(c, depth + 1, inner);
				if (s != null || inner.GetStringBuilder().Length > 0) {
					o.WriteLine(new string(' ', depth * 2) + c.name + (s != null ? ": " + s : string.Empty));
					o.Write(inner.ToString());
				}
			}
		}

		static string Describe(GameObject g)
		{
			// The first matching control wins, so an object with both a Button and a Text shows as
			// "button".
			InputField input = g.GetComponent<InputField>();
			if (input != null) {
				return "input \"" + input.text + "\"";
			}
			Slider slider = g.GetComponent<Slider>();
			if (slider != null) {
				return "slider " + slider.value.ToString(Inv);
			}
			Toggle toggle = g.GetComponent<Toggle>();
			if (toggle != null) {
				return "toggle " + (toggle.isOn ? "on" : "off");
			}
			if (g.GetComponent<Button>() != null) {
				return "button";
			}
			Text text = g.GetComponent<Text>();
			if (text != null) {
				return "\"" + text.text + "\"";
			}
			return null;
		}
	}
}
