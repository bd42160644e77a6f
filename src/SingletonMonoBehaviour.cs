/*
 * Generic base for one-per-scene components that share a single static instance.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour
    where T : SingletonMonoBehaviour<T> {
    //MonoBehaviourを継承したクラスをinstanceに持つ
    protected static T instance;

    public static T Instance {
        get {
            // A lazy lookup lets Instance work before the object's own Awake has claimed the slot;
            // if nothing is found, it logs and returns null.
            if( instance == null ) {
                instance = ( T )FindObjectOfType( typeof( T ) );

                if( instance == null ) {
                    Debug.LogWarning( typeof( T ) + "is nothing" );
                }
            }
            return instance;
        }
    }

    //他のクラスでインスタンス作らせないようにする
    protected void Awake() {
        CheckInstance();
    }

    //true/falseでnullの判定行う
    //継承先のAwake()で何か処理入れたいときに使う
    protected bool CheckInstance() {
        // The first object to arrive claims the slot. A later duplicate fails the Instance check
        // and has its whole GameObject destroyed, and false tells a subclass Awake to stop there.
        if( instance == null ) {
            instance = ( T )this;
            return true;
        } else if( Instance == this ) {
            return true;
        }
        Destroy( this.gameObject );

        return false;
    }
}
