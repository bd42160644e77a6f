/*
 * Viewer for one gallery image: Show activates the panel and sets its sprite, and the close button
 * deactivates the panel again.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MuseumPanel : MonoBehaviour {
    [SerializeField]
    private Button _buttonClose;

    [SerializeField]
    private Image _imageGraphics;

    private void Start() {
        _buttonClose.OnClickAsObservable().Subscribe(_ => { gameObject.SetActive(false); });
    }

    public void Show(Sprite sprite) {
        gameObject.SetActive(true);

        _imageGraphics.sprite = sprite;
    }
}
