// Stand-in for Unity's scene manager (UnityEngine.SceneManagement): the host registers how each scene
// is built; a load asked for in one frame is built at the start of the next, an unload takes the
// scene's objects away at the end of the next.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public class Scene
    {
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal int requested;
        internal int unloadRequested = -1;

        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> scenes = new List<Scene>();
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static Scene active;
        internal static Scene building;

        public static int sceneCount => scenes.Count;

        /// <summary>
        /// Host: how the scene of this name is built.
        /// </summary>
        public static void Register(string name, Action build)
        {
            builders[name] = build;
        }

        public static Scene GetSceneAt(int index)
        {
            return scenes[index];
        }

        public static Scene GetSceneByName(string name)
        {
            return scenes.LastOrDefault(scene => scene.name == name);
        }

        public static Scene[] GetAllScenes()
        {
            return scenes.ToArray();
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // The mode is ignored, so Single acts as Additive and no loaded scene is unloaded,
            // unlike Unity, where Single first unloads the others.
            scenes.Add(new Scene { name = sceneName, requested = Engine.frame });
        }

        public static void UnloadSceneAsync(string sceneName)
        {
            Scene scene = GetSceneByName(sceneName);
            if (scene.unloadRequested < 0)
            {
                scene.unloadRequested = Engine.frame;
            }
        }

        public static bool SetActiveScene(Scene scene)
        {
            // The scene becomes active even when it is not loaded; Unity refuses an unloaded scene
            // and keeps the old active one.
            active = scene;
            return scene.isLoaded;
        }

        internal static void FinishLoads()
        {
            foreach (Scene scene in scenes.Where(s => !s.isLoaded && s.requested < Engine.frame).ToList())
            {
                building = scene;
                builders[scene.name]();
                building = null;
                scene.isLoaded = true;
                active ??= scene;
                scene.roots.ToList().ForEach(root => root.Sync());
            }
        }

        internal static void FinishUnloads()
        {
            scenes.Where(s => s.unloadRequested >= 0 && s.unloadRequested < Engine.frame).ToList().ForEach(Unload);
        }

        internal static void Unload(Scene scene)
        {
            scene.isLoaded = false;
            scene.roots.ToList().ForEach(root => root.DestroyNow());
            scenes.Remove(scene);
            if (active == scene)
            {
                active = scenes.FirstOrDefault(s => s.isLoaded);
            }
        }
    }
}
