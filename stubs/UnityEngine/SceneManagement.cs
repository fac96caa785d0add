// Stands in for the Unity engine: UnityEngine.SceneManagement (scenes registered by the host and built in code).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A loaded scene.
    /// </summary>
    public struct Scene
    {
        private readonly string _name;
        private readonly int _buildIndex;

        internal Scene(string name, int buildIndex)
        {
            _name = name;
            _buildIndex = buildIndex;
        }

        public string name
        {
            get { return _name; }
        }

        public int buildIndex
        {
            get { return _buildIndex; }
        }
    }

    /// <summary>
    /// Loads the scenes the host registered: a load destroys every object of the current scene and calls the
    /// scene's build method.
    /// </summary>
    public static class SceneManager
    {
        #region Data Members
        private sealed class SceneEntry
        {
            public string name;
            public int buildIndex;
            public Action build;
        }

        private sealed class LoadOperation : AsyncOperation
        {
            public SceneEntry entry;
        }

        private static readonly List<SceneEntry> scenes = new List<SceneEntry>();
        private static readonly List<LoadOperation> operations = new List<LoadOperation>();
        private static SceneEntry active;
        private static SceneEntry pending;
        #endregion

        #region Host API
        /// <summary>
        /// Not Unity API: registers a scene by name and build index with the method that builds it.
        /// </summary>
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            scenes.RemoveAll(s => s.name == name || s.buildIndex == buildIndex);
            scenes.Add(new SceneEntry { name = name, buildIndex = buildIndex, build = build });
        }
        #endregion

        #region Loading
        public static Scene GetActiveScene()
        {
            return active == null ? new Scene(string.Empty, -1) : new Scene(active.name, active.buildIndex);
        }

        /// <summary>
        /// Loads the scene at the end of the frame (at once when called outside a frame).
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            LoadScene(Find(sceneName, -1));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(Find(null, sceneBuildIndex));
        }

        private static void LoadScene(SceneEntry entry)
        {
            if (entry == null)
            {
                return;
            }
            if (EngineLoop.InTick)
            {
                pending = entry;
            }
            else
            {
                Load(entry);
            }
        }

        /// <summary>
        /// Loads in the background: progress reaches 0.9 after a frame and stays there while
        /// allowSceneActivation is false; then the scene replaces the current one and isDone is true.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            SceneEntry entry = Find(sceneName, -1);
            if (entry == null)
            {
                return null;
            }
            LoadOperation operation = new LoadOperation { entry = entry };
            operations.Add(operation);
            return operation;
        }

        private static SceneEntry Find(string name, int buildIndex)
        {
            SceneEntry entry = scenes.Find(s => name != null ? s.name == name : s.buildIndex == buildIndex);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been registered.");
            }
            return entry;
        }

        private static void Load(SceneEntry entry)
        {
            EngineLoop.DestroyAll();
            active = entry;
            entry.build();
        }

        /// <summary>
        /// End of a frame: the scene load asked for during the frame, and the background loads.
        /// </summary>
        internal static void ProcessPending()
        {
            if (pending != null)
            {
                SceneEntry entry = pending;
                pending = null;
                Load(entry);
            }
            foreach (LoadOperation operation in operations.ToArray())
            {
                if (operation.progressInternal < 0.9f)
                {
                    operation.progressInternal = 0.9f;
                }
                if (operation.allowSceneActivation)
                {
                    operations.Remove(operation);
                    Load(operation.entry);
                    operation.doneInternal = true;
                }
            }
        }

        internal static void ResetInternal()
        {
            operations.Clear();
            pending = null;
            active = null;
        }
        #endregion
    }
}
