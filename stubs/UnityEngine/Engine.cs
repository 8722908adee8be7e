/*** Stand-in for Unity (UnityEngine): the frame loop that runs the scripts, time, saved preferences and the editor's debugging aids.
 *   Engine is the host's own part, outside Unity's API: run frames, clear the scene. ***/
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		internal static int frames;
		/// <summary>
		/// Time counts frames at a fixed 0.02 s each, so 50 frames make a second. Unity measures
		/// time, and its deltaTime varies with the frame rate.
		/// </summary>
		public static float time { get { return frames / 50f; } }
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public static class Debug
	{
		/*** pauses the editor; there is no editor here ***/
		public static void Break() { }
	}

	public static class Gizmos
	{
		/*** editor drawing: nothing to draw outside an editor ***/
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}

	/*** kept in a file beside the running assembly, so it lasts between runs ***/
	public static class PlayerPrefs
	{
		static readonly string file = Path.Combine(Path.GetDirectoryName(typeof(PlayerPrefs).Assembly.Location), "PlayerPrefs.txt");
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => Uri.UnescapeDataString(p[1])) : new Dictionary<string, string>();
				return values;
			}
		}

		public static void SetString(string key, string value) { Values[key] = value; }
		public static string GetString(string key) { string value; return Values.TryGetValue(key, out value) ? value : ""; }
		public static void DeleteAll() { Values.Clear(); }
		/// <summary>
		/// Only Save writes the file. Unity also writes preferences when the application quits, but
		/// here a value set without a Save is gone when the process ends.
		/// </summary>
		public static void Save() { File.WriteAllLines(file, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value))); }
	}

	public static class Engine
	{
		/*** an Invoke, or a coroutine when routine is set ***/
		internal class Call
		{
			public readonly MonoBehaviour owner;
			public readonly string name;
			public readonly IEnumerator routine;
			public float time, repeatRate;
			public bool cancelled;
			public Call(MonoBehaviour owner, string name, IEnumerator routine, float time, float repeatRate) { this.owner = owner; this.name = name; this.routine = routine; this.time = time; this.repeatRate = repeatRate; }
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Call> calls = new List<Call>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		#region Host

		/*** one frame: Start, FixedUpdate, physics, Update, due invokes and coroutines, destroys, renderers no longer seen ***/
		public static void Frame()
		{
			Time.frames++;
			foreach (MonoBehaviour b in All<MonoBehaviour>())
				if (!b.started && b.Live)
				{
					b.started = true;
					Send(b, "Start");
				}
			// FixedUpdate runs exactly once a frame here, whereas Unity runs it zero or more times
			// a frame, as elapsed time requires.
			foreach (MonoBehaviour b in All<MonoBehaviour>())
				if (b.started && b.Live)
					Send(b, "FixedUpdate");
			Physics.Step();
			foreach (MonoBehaviour b in All<MonoBehaviour>())
				if (b.started && b.Live)
					Send(b, "Update");

			foreach (Call call in calls.ToList())
			{
				if (call.cancelled || call.time > Time.time)
					continue;
				if (call.owner.destroyed || !call.owner.gameObject.activeInHierarchy)
					calls.Remove(call);
				else if (call.routine != null)
					Step(call);
				else
				{
					if (call.repeatRate < 0)
						calls.Remove(call);
					call.time += call.repeatRate;
					Send(call.owner, call.name);
				}
			}

			foreach (var pair in destroys.Where(d => d.Value <= Time.time).ToList())
			{
				destroys.Remove(pair);
				DestroyNow(pair.Key);
			}

			foreach (Renderer r in All<Renderer>())
			{
				if (r.seen && !r.isVisible && r.gameObject.activeInHierarchy)
					Broadcast(r.gameObject, "OnBecameInvisible", null);
				r.seen = r.isVisible;
			}
		}

		public static void Run(float seconds)
		{
			for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
				Frame();
		}

		/*** empties the scene, as a new level or test begins ***/
		public static void Clear()
		{
			foreach (GameObject o in objects)
			{
				o.destroyed = true;
				o.components.ForEach(c => c.destroyed = true);
			}
			objects.Clear();
			calls.Clear();
			destroys.Clear();
			Physics.Clear();
			Time.frames = 0;
		}

		#endregion

		/*** a snapshot of the scene's components of a type ***/
		internal static List<T> All<T>() where T : Component { return objects.SelectMany(o => o.components).OfType<T>().ToList(); }

		/*** calls a script's message by name, private ones too; an exception is reported and the frame goes on, as in Unity ***/
		internal static object Send(MonoBehaviour target, string name, params object[] args)
		{
			string key = target.GetType().FullName + "." + name;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (Type t = target.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
				methods[key] = method;
			}
			if (method == null)
				return null;
			try
			{
				return method.Invoke(target, args.Take(method.GetParameters().Length).ToArray());
			}
			catch (TargetInvocationException e)
			{
				Console.Error.WriteLine(e.InnerException);
				return null;
			}
		}

		internal static void Broadcast(GameObject target, string name, object arg)
		{
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
				Send(b, name, arg);
		}

		/*** Awake for the scripts that an active object holds and that have not had it ***/
		internal static void Wake(GameObject target)
		{
			if (!target.activeInHierarchy)
				return;
			foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
				if (!b.awoken)
				{
					b.awoken = true;
					Send(b, "Awake");
				}
			foreach (Transform child in target.transform.children.ToList())
				Wake(child.gameObject);
		}

		#region Invokes and coroutines

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Call call = new Call(owner, name, routine, Time.time, 0);
			calls.Add(call);
			Step(call);
			return new Coroutine();
		}

		static void Step(Call call)
		{
			try
			{
				if (!call.routine.MoveNext())
					calls.Remove(call);
				else
					call.time = Time.time + (call.routine.Current is WaitForSeconds ? ((WaitForSeconds)call.routine.Current).seconds : Time.deltaTime / 2);
			}
			catch (Exception e)
			{
				calls.Remove(call);
				Console.Error.WriteLine(e);
			}
		}

		internal static void Cancel(MonoBehaviour owner, string name, bool routines)
		{
			foreach (Call call in calls.Where(c => c.owner == owner && (name == null || c.name == name) && (c.routine != null) == routines).ToList())
			{
				call.cancelled = true;
				calls.Remove(call);
			}
		}

		#endregion

		#region Copies and destruction

		/*** copies the object with its children: the scripts' public fields and the stand-ins' state, references inside the copy pointing at the copy ***/
		internal static Object Clone(Object original)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = source.transform.position;
			copy.transform.rotation = source.transform.rotation;
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				CopyFields((Component)pair.Key, (Component)pair.Value, map);
			Wake(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.parentTransform = parent;
			if (parent != null)
				parent.children.Add(copy.transform);
			foreach (Component c in source.components.Skip(1))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType());
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool standIn = from.GetType().Assembly == typeof(Engine).Assembly;
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (standIn || f.IsPublic)
						f.SetValue(to, MapValue(f.GetValue(from), map));
			if (from is Behaviour)
				((Behaviour)to).enabled = ((Behaviour)from).enabled;
			to.Cloned();
		}

		static object MapValue(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Array array = value as Array;
			if (!ReferenceEquals(o, null))
				return map.ContainsKey(o) ? map[o] : o;
			if (array == null)
				return value;
			array = (Array)array.Clone();
			for (int i = 0; i < array.Length; i++)
				array.SetValue(MapValue(array.GetValue(i), map), i);
			return array;
		}

		/// <summary>
		/// A destroy called between frames takes effect only after the next frame's Start and
		/// Update. Unity removes an object destroyed with no delay at the end of the current frame.
		/// </summary>
		internal static void Destroy(Object target, float delay)
		{
			if (target)
				destroys.Add(new KeyValuePair<Object, float>(target, Time.time + delay));
		}

		static void DestroyNow(Object target)
		{
			if (!target)
				return;
			GameObject o = target as GameObject;
			if (o == null)
			{
				Component c = (Component)target;
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
					Send((MonoBehaviour)c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in o.transform.children.ToList())
				DestroyNow(child.gameObject);
			// Only OnDestroy is sent, whereas Unity sends OnDisable first to enabled scripts.
			foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken))
				Send(b, "OnDestroy");
			if (o.transform.parent != null)
				o.transform.parent.children.Remove(o.transform);
			o.destroyed = true;
			o.components.ForEach(c => c.destroyed = true);
			objects.Remove(o);
		}

		#endregion
	}
}
