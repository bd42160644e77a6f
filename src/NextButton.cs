using System;
using GoogleMobileAds;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

public class NextButton : MonoBehaviour
{
    [SerializeField] string SceneName;
    // 遷移中のタップは受け付けない
    bool _isChanging;

    // Start is called before the first frame update
    protected void Start()
    {
    }

    // Update is called once per frame
    protected void Update()
    {
        if ( !_isChanging && Input.GetMouseButtonDown(0) ) {
            _isChanging = true;
            // The scene loads only after the fade-in finishes, then the fade-out plays over the
            // newly loaded scene.
            FadeManager.Instance.Transitioner.FadeIn(0.5f)
                .DoOnCompleted(() => SceneManager.LoadScene(SceneName))
                .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
                .Subscribe();
        }
    }
}
