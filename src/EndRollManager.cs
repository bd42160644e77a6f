/*
 * Checks the end-roll animator every 0.1 seconds until the current state on layer 0 reaches
 * normalized time 1. It then runs the transitioner's 1.5 second FadeIn, loads the title scene when
 * that completes, and runs FadeOut.
 */
using System;
using GoogleMobileAds;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EndRollManager : MonoBehaviour
{
    [SerializeField] private Animator _animator;

	void Start()
	{
        Observable.Interval(TimeSpan.FromSeconds(0.1f))
            .TakeWhile(_ => _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            .DoOnCompleted(
                () =>
                {
                    FadeManager.Instance.Transitioner.FadeIn(1.5f).DoOnCompleted(() =>
                    {
                        SceneManager.LoadScene("title");
                    }).Concat(FadeManager.Instance.Transitioner.FadeOut(1.5f)).Subscribe();
                }).Subscribe();
	}
}
