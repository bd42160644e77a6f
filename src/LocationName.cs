/*
 * Shows a location name. Change starts a coroutine that waits until the location button is active,
 * then reveals the name text, sets it and replays the Location animation from its start; Hide only
 * deactivates the text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LocationName : MonoBehaviour {
    [SerializeField]
    private GameObject LocationButton;

    [SerializeField]
    private GameObject NameTextObject;

    [SerializeField]
    private Animator animator;

    private const string AnimationName = "Location";

    // Start is called before the first frame update
    protected void Start() {}

    // Update is called once per frame
    protected void Update() {}

    public void Change(string name) {
        StartCoroutine(ChangeCoroutine(name));
    }

    public IEnumerator ChangeCoroutine(string name) {
        // Checked every frame; if the button never becomes active, the name is never shown, and
        // each Change starts its own waiting coroutine.
        yield return new WaitUntil(() => LocationButton.activeSelf);

        NameTextObject.SetActive(true);

        NameTextObject.GetComponentInChildren<Text>().text = name;

        // Layer 0 at normalized time 0 restarts the clip even if it is already playing.
        animator.Play(AnimationName, 0, 0f);
    }

    public void Hide() {
        NameTextObject.SetActive(false);
    }
}
