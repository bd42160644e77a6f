/*
 * Singleton that gives access to the scene's Transitioner, which other classes use for fade
 * transitions.
 */
using UnityEngine;

namespace GoogleMobileAds
{
	public class FadeManager : SingletonMonoBehaviour<FadeManager>
	{
		[SerializeField]
		private Transitioner _transitioner = null;

		public Transitioner Transitioner => _transitioner;
	}
}
