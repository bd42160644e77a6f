using UnityEngine;

public class TestButton : MonoBehaviour
{
    // Start is called before the first frame update
    protected void Start()
    {        
    }

    // Update is called once per frame
    protected void Update()
    {
    }

    public void OnTestButton() {
        // Test entry that jumps the scenario straight to the test label.
        GameManager.Instance.CallScenario( CallScenario.Mode.StartLabel, "*テスト" );
    }
}
