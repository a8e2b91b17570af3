// Stand-in for the Unity engine: ScriptableObject, a data asset that lives outside scenes. Created
// with CreateInstance (Awake and OnEnable run, as in Unity) or loaded by Resources.Load.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = CreateInstanceWithoutMessages(type);
            if (instance != null) Engine.SendCreationMessages(instance);
            return instance;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static ScriptableObject CreateInstanceWithoutMessages(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type.Name + " couldn't be created because it is not a ScriptableObject or is abstract.");
                return null;
            }
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = string.Empty;
            return instance;
        }
    }
}
