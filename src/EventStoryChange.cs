/*
 * Toggle callback that sets this object's sprite to the selected or unselected image according to
 * the toggle state. Whatever the state, it shows MyStoryView and hides OtherStoryView.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class EventStoryChange : MonoBehaviour
{
	[SerializeField]
	private Sprite SelectedButton = null;
	[SerializeField]
	private Sprite UnSelectedButton = null;
	[SerializeField]
	private GameObject MyStoryView = null;
	[SerializeField]
	private GameObject OtherStoryView = null;
	[SerializeField]
	private ToggleGroup toggleGroup = null;

	public void OnStoryToggle(bool change)
	{
		Image thisButton = this.gameObject.GetComponent<Image>();
		thisButton.sprite = (change) ? SelectedButton : UnSelectedButton;
		MyStoryView.SetActive(true);
		OtherStoryView.SetActive(false);
	}
}
