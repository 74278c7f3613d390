// Stand-in for UnityEngine.SceneManagement: scenes are built in code by a builder that the host
// registers per name; the registered scenes are the build's scene list. LoadScene destroys the
// scene's objects (not DontDestroyOnLoad ones) at the end of the frame and then runs the builder;
// statics survive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => "Assets/" + SceneManager.BuildSceneName(buildIndex) + ".unity";
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        static Scene active;
        static string pending;

        /// <summary>The host registers the code that builds the scene of that name.</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders.RemoveAll(b => b.name == name);
            builders.Add((name, build));
        }

        public static int sceneCount => 1;
        /// <summary>The build's scenes are the ones the host registered, in that order.</summary>
        public static int sceneCountInBuildSettings => builders.Count;
        internal static string BuildSceneName(int index) => builders[index].name;
        public static Scene GetActiveScene() => active;
        public static Scene GetSceneAt(int index) => active;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(builders[sceneBuildIndex].name);
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.Any(b => b.name == sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"); return; }
            if (pending == null) Engine.onEndOfFrame += LoadPending;
            pending = sceneName;
        }

        /// <summary>Loads a scene at once (the host's first load).</summary>
        public static void LoadSceneNow(string sceneName)
        {
            foreach (GameObject go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
            int index = builders.FindIndex(b => b.name == sceneName);
            active = new Scene { name = sceneName, buildIndex = index };
            Time.LevelLoaded();
            builders[index].build();
        }

        static void LoadPending()
        {
            Engine.onEndOfFrame -= LoadPending;
            string name = pending;
            pending = null;
            LoadSceneNow(name);
        }
    }
}

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public Type m_Type0; public RequireComponent(Type type) { m_Type0 = type; } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
}

// The game's files name these two engine modules in `using` lines without calling a member.
namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
