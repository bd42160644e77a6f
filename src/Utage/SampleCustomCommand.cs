/*
 * Hooks the command parser at boot so that rows with the id DebugLog become
 * SampleAdvCommandDebugLog commands. Each command reads its Text cell when it is constructed and
 * writes that string to the Unity log when it executes.
 */
using UnityEngine;

namespace Utage
{

    /// <summary>
    /// カスタムコマンドのサンプル
    /// </summary>
	[AddComponentMenu("Utage/ADV/Examples/CustomCommand")]
    public class SampleCustomCommand : AdvCustomCommandManager
    {
        /// <summary>
        /// The handler is added here and is not removed in OnClear.
        /// </summary>
        public override void OnBootInit()
        {
            //独自コマンドを作成したい時は、このように処理してください
            AdvCommandParser.OnCreateCustomCommandFromID += CreateCustomCommand;
        }

        public override void OnClear()
        {
        }

        //コマンドの作成
        public void CreateCustomCommand( string id,  StringGridRow row, AdvSettingDataManager dataManager,ref AdvCommand command)
        {
            // Only DebugLog is handled; any other id leaves the ref command exactly as it was
            // passed in.
            switch (id)
            {
                //新規にデバッグログを出すコマンド追加
                case "DebugLog":
                    command = new SampleAdvCommandDebugLog(row);
                    break;
			}
        }
    }
        

    ///DebugLogに文字列を出力するだけのサンプル
    ///@param (Text) 文字列
    public class SampleAdvCommandDebugLog : AdvCommand
    {
        string log;

        public SampleAdvCommandDebugLog(StringGridRow row)
            : base(row)
        {
            // The text is read once at parse time, so DoCommand logs the cell value as it was when
            // the row was parsed.
            this.log = this.ParseCell<string>(AdvColumnName.Text);
        }

        public override void DoCommand(AdvEngine engine)
        {
            //デバッグログ出力
            Debug.Log(log);
        }
    }
    
    
    ///カスタムテキスト表示コマンドサンプル
    ///@param (Text) 出力する文字列
    internal class SampleCustomAdvCommandText : AdvCommand
    {
        string log;

        public SampleCustomAdvCommandText(StringGridRow row)
            : base(row)
        {
            // Like the DebugLog command, it stores the Text cell and only logs it when executed.
            this.log = this.ParseCell<string>(AdvColumnName.Text);
        }

        public override void DoCommand(AdvEngine engine)
        {
            //デバッグログ出力
            Debug.Log(log);
        }
    }
}
