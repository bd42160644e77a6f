// Stand-in for UnityEngine.SceneManagement: scenes are built by code that the Player registers
// by name, in place of Unity's scene files.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers the code that builds a scene's objects (the Player's scene builders).</summary>
        public static void Register(string sceneName, Action build) => Builders[sceneName] = build;

        internal static void Reset() => sceneLoaded = null;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded");
                return;
            }
            if (mode == LoadSceneMode.Single) foreach (var loaded in PlayerLoop.scenes.ToList()) PlayerLoop.Unload(loaded);
            var scene = new PlayerLoop.SceneData { name = sceneName };
            PlayerLoop.scenes.Add(scene);
            if (mode == LoadSceneMode.Single || PlayerLoop.activeScene == null) PlayerLoop.activeScene = scene;
            // Builds the scene's objects at once, inside this call, unlike Unity, where a scene
            // given to LoadScene only finishes loading in the next frame.
            PlayerLoop.Build(scene, build);
            foreach (var handler in sceneLoaded?.GetInvocationList() ?? new Delegate[0])
            {
                PlayerLoop.Guard(() => ((UnityAction<Scene, LoadSceneMode>)handler)(new Scene { name = sceneName }, mode));
            }
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = PlayerLoop.scenes.LastOrDefault(s => s.name == sceneName);
            if (scene != null) PlayerLoop.Unload(scene);
            return new AsyncOperation();
        }

        public static Scene GetActiveScene() => new Scene { name = PlayerLoop.activeScene?.name };
    }
}
