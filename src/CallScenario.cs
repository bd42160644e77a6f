using UnityEngine;

/// <summary>
/// Opens, when the game scene starts, the scenario that GameManager.CallScenario asked for through
/// DataManager.
/// </summary>
public class CallScenario : MonoBehaviour
{
    public enum Mode
    {
        StartLabel
    }

    [SerializeField]
    private UtageUguiMainGame _mainGame;

    protected void Start()
    {
        // Nothing was asked for when the scene is opened without GameManager.CallScenario.
        if (DataManager.CallLabel == null)
        {
            return;
        }

        switch (DataManager.CallMode)
        {
            case Mode.StartLabel:
                _mainGame.OpenStartLabel(DataManager.CallLabel);
                break;
        }
    }
}
