/*
 * Shows one chapter entry of the chart from a Progress value pushed into ChapterData. When its
 * button is clicked, it hands that value back. Each non-null value sets whether the button is
 * interactable and recolors the title, clear, dead-end, character and condition elements. The
 * colors and release conditions come from ChartManager.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EventChart : MonoBehaviour
{
	public ReactiveProperty<Progress> ChapterData = new ReactiveProperty<Progress>(null);

	[SerializeField] private Button _button = null;
	[SerializeField] private Text _txtTitle = null;
	[SerializeField] private Text _txtCondition = null;
	[SerializeField] private Text _txtClear = null;
	[SerializeField] private Text _txtDeadEnd = null;
	[SerializeField] private Image _imgCharacter = null;

	/// <summary>
	/// The value is read at click time, so the stream reports the latest ChapterData.
	/// </summary>
	public IObservable<Progress> OnClickButtonAsObservable => _button.OnClickAsObservable().Select(_ => ChapterData.Value);

	void Start()
	{
		ChapterData.Where(data => data != null).Subscribe(
			data =>
			{
				// A chapter counts as open if it is unlocked or completed. Otherwise its title is
				// masked and its button disabled.
				var isComplete = data.IsUnlock || data.IsCompleted;

				var title = (isComplete) ? data.ChapterTitle : "？ ？ ？ ？";
				_txtTitle.text = title;
				_txtTitle.color = (isComplete) ? Color.white : ChartManager.TitleColor;

				_button.interactable = isComplete;

				// ルートを追加する場合、上の条件で"選択不可能"になるので下記コードでフォローする
				if (data.ChapterNumber <= 8)
				{
					if (_txtClear != null)
					{
						_txtClear.color = (data.IsCompleted) ? Color.white : ChartManager.TitleColor;
					}

					if (_txtDeadEnd != null)
					{
						_txtDeadEnd.color = (data.IsDeadEnd) ? Color.white : ChartManager.TitleColor;
					}

					if (_imgCharacter != null)
					{
						_imgCharacter.color = (data.IsUnlock) ? Color.white : Color.black;
					}
				}
				else if(24 <= data.ChapterNumber && data.ChapterNumber <= 35)
				{
					// Chapters 24 to 35 stay selectable even when locked, which overrides the
					// interactable value set above.
					_button.interactable = true;
				}

				// Find returns null when no release condition names this chapter, and then the
				// condition text keeps its current color.
				var condition = ChartManager.PieceReleaseConditions.Find(c => c.ChapterNumber == data.ChapterNumber);
				if (condition != null)
				{
					var progressData = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == condition.DeadEndChapterNumber);
					// A dead-end condition lights up when the chapter it points to has hit a dead
					// end. A clear condition lights up once the normal route is cleared.
					if (!condition.IsClearCondition() && progressData.IsDeadEnd)
					{
						_txtCondition.color = Color.white;
					}
					else
					{
						if (condition.IsClearCondition() && ChartManager.IsNormalCleared)
						{
							_txtCondition.color = Color.white;
						}
					}
				}
			});
	}
}
