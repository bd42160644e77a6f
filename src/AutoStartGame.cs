/*
 * Counts seconds since the object was enabled and, once the count passes timeLimit, calls the
 * title's tap-start handler.
 */
using UnityEngine;

//タイトル差し込みメッセージのサンプル
//一定時間たつと自動的にGameStart
[AddComponentMenu("Utage/ADV/Examples/AutoStartGame")]
public class AutoStartGame : MonoBehaviour
{
    public UtageUguiTitle title;
    public float timeLimit;

    void OnEnable()
    {
        time = 0;
    }


    float time;
    // Update is called once per frame
    void Update()
    {
        // The comparison is strict and time is added after it, so with timeLimit 0 the start call
        // first happens on the second frame.
        if (time > timeLimit)
        {
            title.OnTapStart();
        }
        time += Time.deltaTime;
    }
}
