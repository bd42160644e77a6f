/*
 * Writes a boolean parameter named unity56OrNewer into the engine's parameters each time the
 * engine is cleared, so scenario branches can test it; Start must run first to register the clear
 * listener.
 */
using Utage;
using UnityEngine;
using UnityEngine.Events;

//Unity5.6が新しいかチェックして、エンジンのパラメータに上書きするサンプル
[AddComponentMenu("Utage/ADV/Examples/SampleCheckUnity56Newer")]
public class SampleCheckUnity56Newer : MonoBehaviour
{
    [SerializeField]
    protected AdvEngine engine;
    /// <summary>
    /// Uses the inspector reference when set, otherwise searches the scene and caches the first
    /// AdvEngine found.
    /// </summary>
    public AdvEngine Engine => engine ?? (engine = FindObjectOfType<AdvEngine>());

    bool IsInit { get; set; }

    // Use this for initialization
    void Start()
    {
        // Engine must resolve by Start, and the listener is never removed here.
        Engine.OnClear.AddListener(OnClear);
    }

    //Unity5.6以降かチェックする
    bool Unity56OrNewer
    {
        get
        {
            // Returns true unconditionally, so the parameter is always written as true.
            return true;
        }
    }

    //エンジンがクリアされた時に呼ばれる
    void OnClear(AdvEngine engine)
    {
        //「unity56OrNewerというパラメータが5.6以降かどうか」を返して
        bool result = Unity56OrNewer;

        //シナリオからはWhenという数式で条件分岐する
        //@text WhenParam(unity56OrNewer) != 0 *Label1
        //@text WhenParam(unity56OrNewer) == 0 *Label2
        //からシナリオが分岐する
        engine.Param.TrySetParameter("unity56OrNewer", result);
    }
}
