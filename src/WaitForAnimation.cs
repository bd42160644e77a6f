/*
 * A yield instruction that holds a coroutine on an Animator layer until the state current at
 * construction either changes or plays through once.
 */
using UnityEngine;

public class WaitForAnimation : CustomYieldInstruction
{
    Animator m_animator;
    int m_lastStateHash;
    int m_layerNo;

    public WaitForAnimation(Animator animator, int layerNo)
    {
        // Records the layer's current full-path hash as the state to wait on.
        Init(animator, layerNo, animator.GetCurrentAnimatorStateInfo(layerNo).fullPathHash);
    }

    void Init(Animator animator, int layerNo, int hash)
    {
        m_layerNo = layerNo;
        m_animator = animator;
        m_lastStateHash = hash;
    }

    public override bool keepWaiting
    {
        get {
            var st = m_animator.GetCurrentAnimatorStateInfo(m_layerNo);
            // In the same state at normalizedTime 0.4 it keeps waiting; at 1.0, or once any other
            // state is current, the wait ends.
            return st.fullPathHash == m_lastStateHash && st.normalizedTime < 1.0f;
        }
    }
}
