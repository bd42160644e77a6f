using GoogleMobileAds;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the ads across scene loads: the banner is shown once made, and an interstitial on each
/// scene load while CanShowInterstital is true.
/// </summary>
public class AdManager : SingletonMonoBehaviour<AdManager>
{
    public bool CanShowInterstital;

    public GoogleAds GoogleAds { get; private set; }

    protected void Start()
    {
        DontDestroyOnLoad(gameObject);
        GoogleAds = new GoogleAds();
        GoogleAds.Banner.ShowBannerAsObservable(true)
            .Subscribe(_ => { }, error => Debug.Log("Banner: " + error.Message));

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (CanShowInterstital)
        {
            GoogleAds.Interstitial.ShowInterstitialAsObservable()
                .Subscribe(_ => { }, error => Debug.Log("Interstitial: " + error.Message));
        }
    }
}
