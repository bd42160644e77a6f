/*
 * Fades the screen in over half a second, then unloads the scene named by _sceneName, or the
 * active scene when that is empty, and fades out over half a second.
 */
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
public class CloseScene : MonoBehaviour
{
    [SerializeField]  
    private string _sceneName;

    public void OnCloseScene()
    {
        FadeManager.Instance.Transitioner.FadeIn(0.5f)
        .DoOnCompleted(() =>
        {
            string sceneName =  string.IsNullOrEmpty(_sceneName) ? SceneManager.GetActiveScene().name : _sceneName;
            SceneManager.UnloadSceneAsync(sceneName).AsAsyncOperationObservable().Subscribe();
        })
        .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
        .Subscribe();
    }
}
