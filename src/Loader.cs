/*
 * Switches scenes in two steps: the static Load methods store the target and load either the
 * target itself or an intermediate scene. A Loader component's Start in that scene frees unused
 * assets, runs the garbage collector, then loads the stored target asynchronously. The target
 * fields are static so they outlive the first load.
 */
using UnityEngine;
using System.Collections;

public class Loader : MonoBehaviour
{
    static string SceneName = "MainScene";
    static int SceneIndex = -1;

    private AsyncOperation loadOperation;

    [SerializeField]
    private Transform rotationOmnitrix;

    [SerializeField, Range(0.0f, 10.0f)]
    private float amount = 0.5f;

    public static void Load(string sceneName, bool showScene = true)
    {
        SceneName = sceneName;
        SceneIndex = -1;
        Application.LoadLevel(showScene ? "CleanMemoryScene" : SceneName);
    }
    public static void Load(int sceneIndex, bool showScene = true)
    {
        SceneName = string.Empty;
        SceneIndex = sceneIndex;
        // For index loads, build index 2 serves as the intermediate scene.
        Application.LoadLevel(showScene ? 2 : SceneIndex);
    }
    
    IEnumerator Start()
    {
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
        // An empty name means Load(int) set the target, so the index is used.
        if (!string.IsNullOrEmpty(SceneName))
            loadOperation = Application.LoadLevelAsync(SceneName);
        else
            loadOperation = Application.LoadLevelAsync(SceneIndex);

        yield return loadOperation;
    }

    private void Update()
    {
        // Turns by a fixed amount each frame, so speed follows frame rate: 0.5 degrees at 60
        // frames a second is 30 degrees a second.
        rotationOmnitrix.Rotate(Vector3.forward * -amount);
    }
}
