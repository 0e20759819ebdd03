using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Posts named notifications to the observers registered under that name. An observer gets it
/// through its own method of that name, private ones too, and is dropped once its object is gone.
/// </summary>
public class NotificationCenter {

	private static NotificationCenter defaultCenter;

	private Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter {
		get {
			if (defaultCenter == null) {
				defaultCenter = new NotificationCenter();
			}
			return defaultCenter;
		}
	}

	public class Notification {
		public Component sender;
		public string name;
		public Hashtable data;

		public Notification(Component sender, string name, Hashtable data) {
			this.sender = sender;
			this.name = name;
			this.data = data;
		}
	}

	public void AddObserver(Component observer, string name) {
		if (!observers.ContainsKey(name)) {
			observers[name] = new List<Component>();
		}
		if (!observers[name].Contains(observer)) {
			observers[name].Add(observer);
		}
	}

	public void PostNotification(Component sender, string name) {
		PostNotification(sender, name, null);
	}

	public void PostNotification(Component sender, string name, Hashtable data) {
		if (!observers.ContainsKey(name)) {
			return;
		}
		Notification notification = new Notification(sender, name, data);

		// Observers whose objects were destroyed, for example by a scene load, are dropped.
		observers[name].RemoveAll(observer => observer == null);
		foreach (Component observer in observers[name].ToArray()) {
			MethodInfo method = observer.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(Notification) }, null);
			if (method != null) {
				method.Invoke(observer, new object[] { notification });
			}
		}
	}
}
