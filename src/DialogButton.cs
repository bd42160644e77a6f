/*
 * A Button whose label can be set through TitleString. It writes to the assigned Text if there is
 * one, and otherwise to the first Text found among its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogButton : Button
{
	private Text TxtTitle => _txtTitle != null ? _txtTitle : GetComponentInChildren<Text>();
	public string TitleString
	{
		set => TxtTitle.text = value;
	}

	[SerializeField]
	private Text _txtTitle = null;
}
