// The Player: the engine's part of the game. It builds the scenes, runs the frames in real time (30 a second) and,
// between frames, takes input lines: tap PATH, type PATH TEXT, key NAME, show [PATH], wait SECONDS, away SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Slash.Unity.DataBind.Core.Data;
using Slash.Unity.DataBind.Core.Presentation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	public static class Program
	{
		const float FrameSeconds = 1f / 30f;

		/// <summary>The frames' clock: real time, less the time the app was away.</summary>
		static readonly Stopwatch Clock = new Stopwatch();

		public static int Main(string[] args)
		{
			var root = Scenes.FindRoot();
			var data = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(root, ".player");
			Scenes.Register(root, data);
			SceneManager.LoadScene("loading");

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			Clock.Start();
			double last = 0, waitUntil = 0;
			while (!Engine.QuitRequested)
			{
				var now = Clock.Elapsed.TotalSeconds;
				Engine.Step((float)(now - last));
				last = now;
				string line;
				while (!Engine.QuitRequested && Clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out line))
					waitUntil = Run(line.Trim(), Clock.Elapsed.TotalSeconds);
				if (lines.IsCompleted && Clock.Elapsed.TotalSeconds >= waitUntil) Application.Quit();
				var sleep = FrameSeconds - (Clock.Elapsed.TotalSeconds - last);
				if (sleep > 0) Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
			Console.Out.Flush();
			return 0;
		}

		/// <summary>Runs one input line; gives the time until which the next line waits.</summary>
		static double Run(string line, double now)
		{
			var parts = line.Split(new[] { ' ' }, 2);
			var arg = parts.Length > 1 ? parts[1].Trim() : "";
			switch (parts[0])
			{
				case "":
					break;
				case "tap":
					Tap(arg);
					break;
				case "type":
					var split = arg.Split(new[] { ' ' }, 2);
					Type(split[0], split.Length > 1 ? split[1] : "");
					break;
				case "show":
					Console.Out.Write(Show(arg));
					break;
				case "key":
					Key(arg);
					break;
				case "wait":
				case "away":
					float seconds;
					if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
						Console.Out.WriteLine(parts[0] + " takes seconds");
					else if (parts[0] == "wait") return now + seconds;
					else
					{
						// the player switches to another app and comes back: the wall clock runs, no frame does
						Clock.Stop();
						Engine.Away(seconds, () => Thread.Sleep(TimeSpan.FromSeconds(seconds)));
						Clock.Start();
					}
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Console.Out.WriteLine("unknown command: " + parts[0] + " (tap PATH, type PATH TEXT, key NAME, show [PATH], wait SECONDS, away SECONDS, quit)");
					break;
			}
			return now;
		}

		/// <summary>A tap on the active object at PATH: its Button, Toggle or pointer handlers. Where PATH ends in a method
		/// (a public one without parameters) of the context bound at the object before it (or of a context inside that one:
		/// Tip.OnClickText), or of a script on that object, that method, as the view's command binding or the button's
		/// inspector wiring would call it.</summary>
		public static bool Tap(string path)
		{
			var go = Find(path);
			if (go != null)
			{
				if (ExecuteEvents.Tap(go)) return true;
				Console.Out.WriteLine("tap: nothing at " + path + " takes a tap");
				return false;
			}
			string member;
			var owner = OwnerAt(path, out member);
			object context = ContextOf(owner);
			// a method of a context inside it (Tip.OnClickText), as a command bound to that path would call it
			var dot = member.LastIndexOf('.');
			if (context != null && dot > 0)
			{
				context = ((Context)context).GetValue(member.Substring(0, dot));
				member = member.Substring(dot + 1);
			}
			var target = context != null && Method(context, member) != null ? context : ScriptOf(owner, member);
			if (target == null) { Console.Out.WriteLine("tap: no active object, context method or script method " + path); return false; }
			Method(target, member).Invoke(target, null);
			return true;
		}

		static MethodInfo Method(object target, string name)
		{
			return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
		}

		/// <summary>The script on the object that has the public method named.</summary>
		static object ScriptOf(GameObject go, string member)
		{
			return go == null ? null : go.GetComponents<MonoBehaviour>().FirstOrDefault(m => Method(m, member) != null);
		}

		/// <summary>Holds the key NAME (a KeyCode: Escape, Home, Menu) down for the next frame.</summary>
		public static bool Key(string name)
		{
			KeyCode key;
			if (!Enum.TryParse(name, true, out key)) { Console.Out.WriteLine("key: no key " + name); return false; }
			Engine.PressKey(key);
			return true;
		}

		/// <summary>Typed text: into the InputField at PATH (its text is set and its edit ends), or, where PATH ends in a
		/// value of the context bound above the object before it, into that value.</summary>
		public static bool Type(string path, string text)
		{
			var go = Find(path);
			var field = go == null ? null : go.GetComponent<InputField>();
			if (field != null) { field.Type(text); return true; }
			string member;
			var context = ContextOf(OwnerAt(path, out member));
			if (context == null) { Console.Out.WriteLine("type: no active input field or context value " + path); return false; }
			context.SetValue(member, text);
			return true;
		}

		/// <summary>The active object of PATH less its last part, which names a member of what it carries.</summary>
		static GameObject OwnerAt(string path, out string member)
		{
			var slash = path.LastIndexOf('/');
			member = path.Substring(slash + 1);
			return slash < 0 ? null : Find(path.Substring(0, slash));
		}

		/// <summary>The active object at PATH, as GameObject.Find finds it; a part NAME#N names the N-th (from 0) of the active
		/// siblings named NAME, as the rows a list makes from one prefab are: ShopItemList(Clone)#1 is the second.</summary>
		public static GameObject Find(string path, Transform under = null)
		{
			var hash = path.IndexOf('#');
			if (hash < 0)
			{
				if (under == null) return GameObject.Find(path);
				var t = under.Find(path);
				return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
			}
			var end = path.IndexOf('/', hash);
			if (end < 0) end = path.Length;
			int n;
			var first = Find(path.Substring(0, hash), under);
			if (first == null || !int.TryParse(path.Substring(hash + 1, end - hash - 1), out n)) return null;
			var nth = first.transform.parent == null ? (n == 0 ? first.transform : null)
				: first.transform.parent.Cast<Transform>().Where(c => c.gameObject.activeSelf && c.name == first.name).ElementAtOrDefault(n);
			if (nth == null || end == path.Length) return nth == null ? null : nth.gameObject;
			return Find(path.Substring(end + 1), nth);
		}

		/// <summary>The context bound at the object.</summary>
		static Context ContextOf(GameObject go)
		{
			var holder = go == null ? null : ContextHolder.Of(go);
			return holder == null ? null : holder.Context as Context;
		}

		/// <summary>The screen: the active hierarchy (or the part at PATH), one object a line, with what its components show.</summary>
		public static string Show(string path)
		{
			var sb = new StringBuilder();
			if (path.Length > 0)
			{
				var go = Find(path);
				if (go == null) return "show: no active object " + path + "\n";
				Show(go.transform, 0, sb);
			}
			else
			{
				sb.AppendLine("scene " + SceneManager.GetActiveScene().name);
				foreach (var go in Engine.Roots().Where(g => g.activeSelf)) Show(go.transform, 0, sb);
			}
			return sb.ToString();
		}

		/// <summary>A context's values, by the names its view binds to: each Property backing field "nameProperty" as Name.</summary>
		static string ShowContext(object context)
		{
			var values = context.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => f.Name.EndsWith("Property") && f.Name.Length > 8)
				.Select(f =>
				{
					var name = char.ToUpperInvariant(f.Name[0]) + f.Name.Substring(1, f.Name.Length - 9);
					var value = f.GetValue(context);
					var property = value as Property;
					if (property != null) value = property.Value;
					var collection = value as Collection;
					return name + "=" + (collection != null ? "[" + collection.Count + "]" : value is Context ? "{" + ShowContext(value) + "}" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
				});
			return context.GetType().Name + ": " + string.Join(", ", values);
		}

		static void Show(Transform t, int depth, StringBuilder sb)
		{
			sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name);
			foreach (var c in t.gameObject.GetComponents<Component>())
			{
				var text = c as Text;
				if (text != null && text.enabled) sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
				var button = c as Button;
				if (button != null) sb.Append(button.IsInteractable() ? " [button]" : " [button, off]");
				var toggle = c as Toggle;
				if (toggle != null) sb.Append(toggle.isOn ? " [x]" : " [ ]").Append(toggle.IsInteractable() ? "" : " (off)");
				var input = c as InputField;
				if (input != null) sb.Append(" [input \"").Append(input.text).Append("\"]");
				var slider = c as Slider;
				if (slider != null) sb.Append(" [slider ").Append(slider.value).Append(" of ").Append(slider.maxValue).Append(']');
				if (c is MonoBehaviour && !(c is UIBehaviour)) sb.Append(" <").Append(c.GetType().Name).Append('>');
				var holder = c as ContextHolder;
				if (holder != null && holder.Context != null) sb.Append(" {").Append(ShowContext(holder.Context)).Append('}');
			}
			sb.AppendLine();
			foreach (Transform child in t)
				if (child.gameObject.activeSelf) Show(child, depth + 1, sb);
		}
	}
}
