using UnityEngine;

public class WaitAnimator : MonoBehaviour
{
    [SerializeField] Animator animator;

    // Use this for initialization
    protected void Start()
    {

    }

    // Update is called once per frame
    protected void Update()
    {
        // Hides this object once the current layer-0 state has played past one full length.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
        {
            gameObject.SetActive(false);
        }
    }
}
