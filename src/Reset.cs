/*
 * Wipes every PlayerPrefs key and GameManager's state, then fades back to the title scene.
 */
using System;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

public class Reset : MonoBehaviour {

    /// <summary>
    /// リセットボタンクリック時メソッド
    /// </summary>
    public void OnResetButton() {

        // データの削除
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        // データの削除
        GameManager.Instance.Reset();

        // UniRxによるシーン遷移
        FadeManager.Instance.Transitioner.FadeIn( 0.5f )
				.DoOnCompleted( () => SceneManager.LoadScene( "title" ) )
				.Concat( FadeManager.Instance.Transitioner.FadeOut( 0.5f ) )
				.Subscribe();
    }
}
