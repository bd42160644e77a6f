/*
 * Button handler that makes the engine jump to the scenario label set in the inspector.
 */
using Utage;
using UnityEngine;

//ジャンプさせるボタンの作成
[AddComponentMenu("Utage/ADV/Examples/SampleJumpButton")]
public class SampleJumpButton : MonoBehaviour
{
    [SerializeField]
    protected AdvEngine engine;
    /// <summary>
    /// Falls back to a scene search and caches the engine it finds.
    /// </summary>
    public AdvEngine Engine => engine ?? (engine = FindObjectOfType<AdvEngine>());

    //ジャンプするシナリオラベル
    public string scenarioLabel;

    //ボタンを押したら、指定したシナリオラベルにジャンプさせる
    public void OnClickJump()
    {
        Engine.JumpScenario(scenarioLabel);
    }
}
