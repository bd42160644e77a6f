/*
 * Runs a yes/no answer popup over a Utage scenario, and switches between a normal and a red
 * message window. A scenario SendMessage command hands a target label to Answer. A later tap on
 * the message window may raise the popup. Yes jumps the scenario to the stored label once the
 * animation has waited, while No only closes the popup and leaves the label in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utage;

public class RedWindow : MonoBehaviour {
    [SerializeField]
    AdvEngine Engine;
    [SerializeField]
    UtageUguiMainGame MainGame;
    [SerializeField]
    GameObject DefaultWindowObject;
    [SerializeField]
    GameObject RedWindowObject;

    [SerializeField]
    GameObject Popup;

    [SerializeField]
    GameObject CanvasPopupFilter;

    [SerializeField]
    Animator animator; // ポップアップのアニメーター
    const string AnimationName = "Check_anim"; // アニメーションの名前
    const string AnimationNoName = "Check_No";
    static readonly int hashYes = UnityEngine.Animator.StringToHash("Check_yes");

    [SerializeField]
    GameObject MessageWindowButton;
    /// <summary>
    /// Holds the jump target set by Answer until AnswerJump or AnswerClear clears it; null means
    /// there is no target.
    /// </summary>
    string AnswerLabel;
    bool IsRedWindow;


    // Start is called before the first frame update
    protected void Start() {
    }

    // Update is called once per frame
    protected void Update() {
    }

    /// <summary>
    /// Exactly one of the two window objects is left active, and IsRedWindow records which one.
    /// </summary>
    public void ChangeNormalWindow() {
        DefaultWindowObject.SetActive( true );
        RedWindowObject.SetActive( false );
        IsRedWindow = false;
    }

    public void ChangeRedWindow() {
        DefaultWindowObject.SetActive( false );
        RedWindowObject.SetActive( true );
        IsRedWindow = true;
    }

    void EnableAnswerWindow() {
        MessageWindowButton.SetActive( true );
    }

    void DisableAnswerWindow() {
        MessageWindowButton.SetActive( false );
    }

    public void Answer( AdvCommandSendMessage command ) {
        // An empty Arg2 keeps any earlier label, so a command without a label does not cancel a
        // pending target.
        if ( command.Arg2 != string.Empty ) {
            this.AnswerLabel = command.Arg2;
        }
    }

    public void TapedAnswerWindow() {
        Debug.Log( "TapedAnswerWindow()" );

        bool prefabCheck = false;

        // The popup is skipped in chapter 0 when NoDeadend is set, in any piece chapter, and in
        // normal or fox chapters once IsChecked is true. Chapters in none of these lists always
        // get the popup.
        if ( DataManager.ChapterNumber == 0 && DataManager.NoDeadend ) { // やり直しの場合はデッドエンドを表示しない
            prefabCheck = true;
        }
        else if ( ChartManager.PieceChapters.Contains( DataManager.ChapterNumber ) ) { // 欠片編では表示しない
            prefabCheck = true;
        }
        else if ( ChartManager.NormalChapters.Contains( DataManager.ChapterNumber ) || ChartManager.FoxChapters.Contains( DataManager.ChapterNumber ) ) {
            if ( DataManager.IsChecked ) {
                prefabCheck = true;
            }
        }

        if ( prefabCheck ) {
            return;
        }

        // The message button is turned off so no further tap reaches the scenario while the popup
        // is open.
        MessageWindowButton.SetActive( false ); // メッセージウィンドウ用のクリック可能ボタンの無効化
        animator.SetInteger( "Answer", 0 );
        animator.SetTrigger( "Taped" );
        CanvasPopupFilter.SetActive( true ); // ポップアップ表示中用の半透明幕展開
    }

    public void OnYesButton() {
        // Setting IsChecked first means later taps in normal or fox chapters return early and no
        // longer show the popup.
        DataManager.IsChecked = true;
        StartCoroutine( OnYesButtonCoroutine() );
    }

    IEnumerator OnYesButtonCoroutine() {
        animator.SetInteger( "Answer", 1 );
        // The single frame lets the animator take in the new Answer value before the fixed 1.5
        // second wait.
        yield return null;
        yield return new WaitForSeconds( 1.5f );
        CanvasPopupFilter.SetActive( false ); // ポップアップ表示中用の半透明幕を閉じる
        MessageWindowButton.SetActive( true ); // メッセージウィンドウ用のクリック可能ボタンの有効化

        AnswerJump();
    }

    public void OnNoButton() {
        StartCoroutine( OnNoButtonCoroutine() );
    }

    IEnumerator OnNoButtonCoroutine() {
        // No re-enables the message button but does not call AnswerJump, so a stored label stays
        // for a later Yes.
        animator.SetInteger( "Answer", 2 );
        yield return null;
        yield return new WaitForAnimation( animator, 0 );
        CanvasPopupFilter.SetActive( false ); // ポップアップ表示中用の半透明幕を閉じる
        MessageWindowButton.SetActive( true ); // メッセージウィンドウ用のクリック可能ボタンの有効化
    }

    void AnswerJump() {
        // On a match, the label is copied and cleared before OpenStartLabel runs, so a second jump
        // cannot reuse it.
        if ( AnswerLabel != null ) {
            Debug.Log( "正解" );
            var position = AnswerLabel;
            AnswerLabel = null;
            MainGame.OpenStartLabel( position );
        }
        else {
            Debug.Log( "不正解" );
            AnswerLabel = null;
        }
    }

    // ブックマークに転がったとき用
    public void AnswerClear() {
        AnswerLabel = null;
    }

    /// <summary>
    /// Closes the popup UI at once, plays the Check_yes state, waits for layer 0 to finish, then
    /// does the same label jump as Yes.
    /// </summary>
    IEnumerator WaitAnimetionEnd() {
        CanvasPopupFilter.SetActive( false ); // ポップアップ表示中用の半透明幕を閉じる
        Popup.SetActive( false ); // ポップアップのSetActive(false)
        MessageWindowButton.SetActive( true ); // メッセージウィンドウ用のクリック可能ボタンの有効化
        animator.Play( hashYes );
        yield return null;
        yield return new WaitForAnimation( animator, 0 );
        Popup.SetActive( false ); // ポップアップのSetActive(false)
        AnswerJump();
    }
}
