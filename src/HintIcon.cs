/*
 * Switches a hint icon between a hidden look that blocks no clicks and a shown, clickable look
 * whose sprite reflects the current chapter's hint progress.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HintIcon : MonoBehaviour {
    [SerializeField]
    private GameObject icon;

    [SerializeField]
    private Color HideColor;

    [SerializeField]
    private Color ShowColor;

    public void Hide() {
        icon.GetComponent<Image>().color       = HideColor;
        icon.GetComponent<Image>().raycastTarget = false;
    }

    public void Show() {
        // Chapters past the end of the stored hint list leave the icon unchanged; for example,
        // with 5 entries, chapter 5 returns here because 5 - 1 < 5.
        if (GameManager.Storage.HintDataList.Count - 1 < DataManager.ChapterNumber) {
            return;
        }

        var hintImage = icon.GetComponent<Image>();
        hintImage.color = ShowColor;
        hintImage.raycastTarget = true;

        var hint = GameManager.Storage.HintDataList[DataManager.ChapterNumber];

        if (hint != null) {
            // Level 0 picks the first sprite in HintManager's list, and any other level picks the
            // last.
            hintImage.sprite = hint.Level == 0
                                   ? HintManager.Instance.HintButtonImage.First()
                                   : HintManager.Instance.HintButtonImage.Last();
        }
    }
}
