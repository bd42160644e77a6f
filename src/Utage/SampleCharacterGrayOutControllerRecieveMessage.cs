/*
 * Handles a scenario message by replacing the gray-out controller's list of characters exempt from
 * darkening with the names in the row's Arg3 cell.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utage
{

    //立ち絵の暗く表示する制限をシナリオから設定するサンプル
    //AdvEngineに対するBroadcastCommandから、弾くコンポーネントの設定を取得しています
    [AddComponentMenu("Utage/ADV/Examples/CharacterGrayOutControllerRecieveMessage")]
    public class SampleCharacterGrayOutControllerRecieveMessage : MonoBehaviour
    {
        //明るさを変えないキャラを設定
        void ChangeNoGrayoutCharancter(AdvCommandSendMessageByName message)
        {
            // Requires the controller on the same GameObject.
            var controller = this.GetComponent<AdvCharacterGrayOutController>();
            // A missing Arg3 yields an empty array, which clears the list.
            var characters = message.RowData.ParseCellOptionalArray<string>("Arg3", new string[0]);
            controller.NoGrayoutCharacters = new List<string>(characters);
        }
    }
}
