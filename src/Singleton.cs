/*
 * Lazily creates a GameObject carrying T, named by its hash code, on the first GetInstance call,
 * and keeps it across scene loads; the string overload only renames that object.
 */
using UnityEngine;

public abstract class Singleton<T> : UnityEngine.MonoBehaviour where T : UnityEngine.MonoBehaviour {
    static T _instance;

    protected Singleton() { }

    public static T GetInstance() {
        // Unity's null check also treats a destroyed instance as null, so a fresh object is made
        // in that case.
        if (_instance != null) {
            return _instance;
        } else {
            var obj = new GameObject();
            obj.name = obj.GetHashCode().ToString();
            _instance = obj.AddComponent<T>();
            DontDestroyOnLoad(_instance.gameObject);
            return _instance;
        }
    }

    public static T GetInstance(string gameObjectName) {
        GetInstance().gameObject.name = gameObjectName;
        return _instance;
    }
}
