/*
 * Keeps one static instance per component type T, configured by an optional SingletonOptions
 * attribute read through reflection on each access. The Instance getter either finds an existing
 * component or builds a new GameObject for one. Awake registers the first instance and may destroy
 * later copies, and OnDestroy clears the slot.
 */
using System;
using UnityEngine;
using System.Reflection;

/// <summary>
/// Singleton.
/// Inherit from this class to create a singleton. e.g. public class MyClassName : Singleton<MyClassName> {}
/// </summary>
public class Singleton<T> : MonoBehaviour
    where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            SingletonOptions options = GetSingletonOptions();

            bool createInstanceAutomatically = options.CreateInstanceAutomatically;

            // Options are never null here, since GetSingletonOptions falls back to defaults. With
            // automatic creation off, a missing component leaves Instance null.
            if (instance == null && !createInstanceAutomatically)
                instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
            else if (instance == null)
            {
                GameObject obj = new GameObject("_" + typeof(T).ToString());
                instance = obj.AddComponent<T>();
            }
           
            return instance;
        }
    }

    public static bool IsSpawned
    {
        get { return (instance != null); }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            OnSingletonAwake();
        }
        else
        {
            // A duplicate is destroyed only for persistent types while playing. Otherwise it
            // survives, but instance keeps pointing at the first.
            bool persistent = false;

            SingletonOptions options = GetSingletonOptions();

            if (options != null)
                persistent = options.DontDestroyOnLoad;

            if (Application.isPlaying && persistent)
            {
                Destroy(gameObject);
                return;
            }
        }
    }

    private static SingletonOptions GetSingletonOptions()
    {
        SingletonOptions options = null;

        Type type = typeof(T);
        // The true flag lets a subclass inherit the attribute. The first match wins, and having
        // none yields defaults: not persistent, created automatically.
        object[] attributes = type.GetCustomAttributes(typeof(SingletonOptions), true);

        if (attributes.Length > 0)
        {
            options = (SingletonOptions)attributes[0];
        }
        else
        {
            options = new SingletonOptions();
        }

        return options;
    }

    public virtual void OnSingletonAwake()
    {
        SingletonOptions options = GetSingletonOptions();

        // Persistence is applied only to the registered first instance, never to duplicates.
        if (options.DontDestroyOnLoad)
            DontDestroyOnLoad(gameObject);
    }

    public virtual void OnDestroy()
    {
        // Clearing the field lets the next Instance access find or create a fresh one. A destroyed
        // duplicate leaves the live instance in place.
        if (instance == this)
            instance = null;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class SingletonOptions : Attribute
{
    public bool DontDestroyOnLoad = false;
    public bool CreateInstanceAutomatically = true;

    public override string ToString()
    {
        return string.Format("[DontDestroyOnLoad:{0}, CreateInstanceAutomatically:{1}]", DontDestroyOnLoad, CreateInstanceAutomatically);
    }
}
