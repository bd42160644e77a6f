/*
 * Shows the logo only on the first title load of a run, and allows interstitial ads five seconds
 * later.
 */
using UnityEngine;
using System;
using UniRx;

public class TitleManager : MonoBehaviour
{
    [SerializeField]
    GameObject _logoCanvas;
    /// <summary>
    /// Being static, the flag survives scene reloads, so returning to the title hides the logo
    /// canvas.
    /// </summary>
    static bool IsInitialized;

    void Awake() {
        if ( IsInitialized ) {
            _logoCanvas.SetActive( false );
        }
        IsInitialized = true;
        // AddTo ties the timer to this object, so leaving the scene within five seconds drops the
        // flag change.
        Observable.Timer(TimeSpan.FromSeconds(5))
            .Subscribe(_ => AdManager.Instance.CanShowInterstital = true)
            .AddTo(this);
    }
}
