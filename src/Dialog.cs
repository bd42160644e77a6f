/*
 * Creates a yes/no dialog from a prefab under a given parent. The prefab is loaded from Resources
 * once and then kept in a static field. If the prefab is cached, ShowAsObservable builds the
 * dialog at once and emits it as a single value. Otherwise it loads the prefab asynchronously,
 * stores it, and calls itself again to take the cached path. A labelled button destroys the dialog
 * shortly after it is clicked, and callers subscribe to the click streams to act on the choice.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour
{
	/// <summary>
	/// The click streams come straight from the buttons, so a caller's subscription runs alongside
	/// the self-destroy subscription made in ShowAsObservable.
	/// </summary>
	public IObservable<Unit> OnClickYesAsObservable => _btnYes.OnClickAsObservable();
	public IObservable<Unit> OnClickNoAsObservable => _btnNo.OnClickAsObservable();

	[SerializeField]
	private Text _txtTitle = null;
	[SerializeField]
	private DialogButton _btnYes = null;
	[SerializeField]
	private DialogButton _btnNo = null;

	public static IObservable<Dialog> ShowAsObservable(Transform parent, string title, string yes = "", string no = "")
	{
		// キャッシュがある場合は即時返す
		if (DialogPrefabCache != null)
		{
			var dialog = Instantiate<Dialog>(DialogPrefabCache, parent);
			dialog.transform.localScale = Vector3.one;
			dialog._txtTitle.text = title;

			// An empty yes label keeps the prefab's button text and also leaves that button
			// without the self-destroy hook.
			if (!string.IsNullOrEmpty(yes))
			{
				dialog._btnYes.TitleString = yes;
				dialog._btnYes.OnClickAsObservable()
					.Do(_ => Destroy(dialog.gameObject, 0.01f))
					.Subscribe()
					.AddTo(dialog);
			}

			// Passing null hides the no button. An empty string keeps the button and its prefab
			// label, and a click still closes the dialog.
			if(no != null)
			{
				if (!string.IsNullOrEmpty(no))
				{
					dialog._btnNo.TitleString = no;
				}
				dialog._btnNo.OnClickAsObservable()
					.Do(_ => Destroy(dialog.gameObject, 0.01f))
					.Subscribe()
					.AddTo(dialog);
			}
			else
			{
				dialog._btnNo.gameObject.SetActive(false);
			}

			return Observable.Return<Dialog>(dialog);
		}
		else
		{
			// Only the finished operation passes the filter, and the recursive call then finds the
			// cache set.
			return Resources.LoadAsync<Dialog>("Prefabs/Dialog").AsAsyncOperationObservable()
				.Where(operation => operation.isDone)
				.Select(operation => operation.asset as Dialog)
				.SelectMany(dialogPrefab =>
				{
					DialogPrefabCache = dialogPrefab;
					return ShowAsObservable(parent, title, yes, no);
				});
		}
	}

	/// <summary>
	/// This cache is shared by all calls and stays null until the first load finishes.
	/// </summary>
	private static Dialog DialogPrefabCache = null;
}
