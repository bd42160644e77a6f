using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the chapter's name and title on its panel for one play of the animation.
/// </summary>
public class ChapterStart : MonoBehaviour {
    [SerializeField]
    GameObject Panel;
    [SerializeField]
    Text ChapterName;
    [SerializeField]
    Text ChapterTitle;
    [SerializeField]
    Animator animator;
    const string AnimationName = "ChapterStart";

    public IEnumerator Show(int chapterNumber) {
        var progress = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == chapterNumber);
        if (progress != null) {
            ChapterName.text = progress.ChapterName;
            ChapterTitle.text = progress.ChapterTitle;
        }

        Panel.SetActive(true);
        animator.Play(AnimationName, 0, 0f);
        yield return null;
        // 再生し終わるまで待つ
        yield return new WaitForAnimation(animator, 0);
        Panel.SetActive(false);
    }
}
