/*
 * A debug panel that, on one button press, opens five separate yes/no dialogs on the Canvas-Test
 * object. Each Yes edits chapter progress over a fixed chapter-number range, then saves. Every
 * dialog has its own subscription, so each can be confirmed or refused on its own.
 */
using System;
using UnityEngine;
using UniRx;

public class Unlock : MonoBehaviour
{
    private Transform _testCanvas;

    public void OnUnlockButton() {

        // The Find result is cached, so the lookup runs only on the first press.
        if (_testCanvas == null) {
			_testCanvas = GameObject.Find("Canvas-Test").transform;
		}
		Dialog.ShowAsObservable(_testCanvas, "奇憶の迷路編を全てアンロック・クリア", "はい", "いいえ")
				.SelectMany(dialog => dialog.OnClickYesAsObservable)
				.Subscribe(_ => {
					// Chapters 16 to 23 inclusive are marked unlocked and completed.
					GameManager.Storage.ProgressDataList.FindAll(p => 16 <= p.ChapterNumber && p.ChapterNumber <= 23).ForEach(p => {
						p.IsCompleted = true;
                        p.IsUnlock = true;
                    });
					GameManager.Instance.DataSave();
				});

		Dialog.ShowAsObservable(_testCanvas, "おきつねさま編を全てアンロック・クリア", "はい", "いいえ")
				.SelectMany(dialog => dialog.OnClickYesAsObservable)
				.Subscribe(_ => {
					// Chapters 10 to 15 inclusive are marked unlocked and completed.
					GameManager.Storage.ProgressDataList.FindAll(p => 10 <= p.ChapterNumber && p.ChapterNumber <= 15).ForEach(p => {
						p.IsCompleted = true;
                        p.IsUnlock = true;
                    });
					GameManager.Instance.DataSave();
				});

		Dialog.ShowAsObservable(_testCanvas, "欠片編を全てアンロック・クリア", "はい", "いいえ")
				.SelectMany(dialog => dialog.OnClickYesAsObservable)
				.Subscribe(_ => {
					// Chapters 24 to 35 inclusive are marked unlocked and completed.
					GameManager.Storage.ProgressDataList.FindAll(p => 24 <= p.ChapterNumber && p.ChapterNumber <= 35).ForEach(p => {
						p.IsCompleted = true;
                        p.IsUnlock = true;
                    });
					GameManager.Instance.DataSave();
				});

		Dialog.ShowAsObservable(_testCanvas, "事件編のデッドエンドをON", "はい", "いいえ")
				.SelectMany(dialog => dialog.OnClickYesAsObservable)
				.Subscribe(_ => {
					// Only chapters up to 8 that have a non-empty DeadEndMessage get IsDeadEnd;
					// unlock and completion stay as they were.
					GameManager.Storage.ProgressDataList.FindAll(p => p.ChapterNumber <= 8 && !string.IsNullOrEmpty(p.DeadEndMessage)).ForEach(p => {
						p.IsDeadEnd = true;
                    });
					GameManager.Instance.DataSave();
				});

		Dialog.ShowAsObservable(_testCanvas, "事件編を全てアンロック・クリア", "はい", "いいえ")
				.SelectMany(dialog => dialog.OnClickYesAsObservable)
				.Subscribe(_ => {
					// Every chapter numbered 8 or below is unlocked and completed, and DataSave
					// runs even when no entry matches.
					GameManager.Storage.ProgressDataList.FindAll(p => p.ChapterNumber <= 8).ForEach(p => {
						p.IsCompleted = true;
                        p.IsUnlock = true;
                    });
					GameManager.Instance.DataSave();
				});
	}
}
