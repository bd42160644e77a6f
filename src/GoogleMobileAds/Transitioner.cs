using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace GoogleMobileAds
{
	/// <summary>
	/// Fades a full-screen image; each fade is cold, starts when subscribed, and emits once done.
	/// </summary>
	public class Transitioner : MonoBehaviour
	{
		[SerializeField]
		private Image _image = null;

		// 画面を覆う
		public IObservable<Unit> FadeIn(float duration) => Fade(0f, 1f, duration).ToObservable();

		// 画面を戻す
		public IObservable<Unit> FadeOut(float duration) => Fade(1f, 0f, duration).ToObservable();

		private IEnumerator Fade(float from, float to, float duration)
		{
			for (var time = 0f; time < duration; time += Time.deltaTime)
			{
				SetAlpha(from + (to - from) * time / duration);
				yield return null;
			}
			SetAlpha(to);
		}

		private void SetAlpha(float alpha)
		{
			var color = _image.color;
			color.a = alpha;
			_image.color = color;
		}
	}
}
