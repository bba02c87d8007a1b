// Stands in for the Unity engine: Application (scene loading, data folder, quit) and AsyncOperation.
using System;
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public static class Application
    {
        /// <summary>Always false: the player is never the editor here (a purchase check depends on it).</summary>
        public static bool isEditor { get { return false; } }

        /// <summary>Env var GAME_DATA_DIR if set, else ~/.puzzle-game-data; the folder is created.</summary>
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-game-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static int targetFrameRate { get; set; }

        public static string loadedLevelName { get; internal set; }

        /// <summary>Destroys the roots not kept by DontDestroyOnLoad, runs the scene's builder and
        /// wakes its objects, all at once; the operation it returns is already done.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            Engine.LoadScene(levelName);
            return new AsyncOperation { isDone = true, progress = 1f };
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            PlayerPrefs.Save();
            Engine.quitRequested = true;
        }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }
}
