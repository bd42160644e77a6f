/*
 * One gallery row, which displays the MuseumData held in its reactive property and turns button
 * clicks into that data for MuseumManager.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MuseumRow : MonoBehaviour {
    [SerializeField]
    private Button _btnContents; // ボタン

    [SerializeField]
    private Text _textTitle;

    [SerializeField]
    private Image _imageBackgound;
    
    [SerializeField]
    private Color _disabledColor = Color.gray;

    /// <summary>資料データ</summary>
    public ReactiveProperty<MuseumData> MuseumDataProperty = new ReactiveProperty<MuseumData>();

    /// <summary>
    /// Each click emits whichever entry the property holds at that moment.
    /// </summary>
    public IObservable<MuseumData> OnClickButtonAsObservable =>
        _btnContents.OnClickAsObservable().Select(_ => MuseumDataProperty.Value);

    private void Start() {
        // A ReactiveProperty delivers its current value on subscribe, so data set right after
        // Instantiate, before Start, is still shown. The condition is checked first, so an
        // unlocked entry whose condition is not met displays as not achieved.
        MuseumDataProperty.Subscribe(data => {
            // 未達成
            if (!data.IsConditionClear()) {
                _textTitle.text                = "条件未達成";
                _imageBackgound.color          = _disabledColor;
            }
            // 解禁済み
            else if (data.IsUnlock) {
                _textTitle.text                = data.Title;
                _imageBackgound.color          = Color.white;
            }
            // 未解禁
            else {
                _textTitle.text                = "解禁可能";
                _imageBackgound.color          = _disabledColor;
            }
        });
    }
}
