/*
 * Sets up Firebase Analytics at startup and provides static helpers that log ad-watch,
 * chapter-start and chapter-end events. Start checks the dependencies and, if they are not
 * Available, asks Firebase to fix them and checks again. It initializes only once the status is
 * Available. Readiness is published through a reactive boolean. The static logging helpers do not
 * read that flag.
 */
using System;
using UniRx;
using UnityEngine;
using Firebase.Analytics;
using Firebase;

public class FirebaseManager : SingletonMonoBehaviour<FirebaseManager>
{
	private DependencyStatus _dependencyStatus = DependencyStatus.UnavailableOther;
	private readonly BoolReactiveProperty _firebaseInitialized = new BoolReactiveProperty(false);

	/// <summary>
	/// As a reactive property it replays its current value, so a subscriber that arrives after
	/// setup still receives true.
	/// </summary>
	public IObservable<bool> InitializAsObservable
	{
		get { return _firebaseInitialized; }
	}

	public void Start()
	{
		_dependencyStatus = FirebaseApp.CheckDependencies();
		if (_dependencyStatus != DependencyStatus.Available)
		{
			// The continuation runs after the fix attempt whatever its outcome, and it decides by
			// checking the status again rather than by inspecting the task.
			FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
			{
				_dependencyStatus = FirebaseApp.CheckDependencies();
				if (_dependencyStatus == DependencyStatus.Available)
				{
					InitializeFirebase();
				}
				else
				{
					Debug.LogError("Could not resolve all Firebase dependencies: " + _dependencyStatus);
				}
			});
		}
		else
		{
			InitializeFirebase();
		}
	}

	private void InitializeFirebase()
	{
		// Once the flag is set, later calls return here and do nothing.
		if (_firebaseInitialized.Value) return;

		// enable analytics
		Debug.Log("Enabling data collection.");
		FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

		// Set initial properties
		Debug.Log("Set user properties.");

		// Set default session duration values.
		FirebaseAnalytics.SetMinimumSessionDuration(new TimeSpan(0, 0, 10));
		FirebaseAnalytics.SetSessionTimeoutDuration(new TimeSpan(0, 30, 0));

		// Forcing the notification pushes true to subscribers even when the value was already
		// true.
		_firebaseInitialized.SetValueAndForceNotify(true);
	}

	/// <summary>
	/// Logs EventWatchAd with where the ad was watched and what it led to. For example, the
	/// dead-end screen sends DeadEnd with ChapterRestart or TrueChapterStart.
	/// </summary>
	public static void WatchAd(string placement, string action)
	{
		var parameters = new[]
		{
			new Firebase.Analytics.Parameter("WatchPlace", placement),
			new Firebase.Analytics.Parameter("WatchAction", action),
		};

		FirebaseAnalytics.LogEvent("EventWatchAd", parameters);
	}

	/// <summary>
	/// Logs Firebase's standard level-start event, with the chapter number as the level and its
	/// name as the level name. EndChapter does the same with the level-end event.
	/// </summary>
	public static void StartChapter(int chapterNumber, string chapterName)
	{
		var parameters = new[]
		{
			new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, chapterNumber),
			new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevelName, chapterName),
		};

		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelStart, parameters);
	}

	public static void EndChapter(int chapterNumber, string chapterName)
	{
		var parameters = new[]
		{
			new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, chapterNumber),
			new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevelName, chapterName),
		};

		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelEnd, parameters);
	}
}
