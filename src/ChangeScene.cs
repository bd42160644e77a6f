using GoogleMobileAds;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour
{
    public void ChangeSceneName(string sceneName)
    {
        FadeManager.Instance.Transitioner.FadeIn(0.5f)
            .DoOnCompleted(() => SceneManager.LoadScene(sceneName))
            .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
            .Subscribe();
    }
}
