/*
 * Spawns a gold pickup at a world position and knocks it upward with a physics impulse. After
 * delayTime, it moves into UI space, flies to the gold icon and credits the player. InitialGold
 * sets the value, scale, layers and collider, then starts the animation. The delayed call is kept
 * in tween so OnDestroy can cancel it. Gold is added only when the final shrink completes, just
 * before the object goes back to the cache.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Gold unit.
/// </summary>
public class GoldUnit : MonoBehaviour {

	uint goldValue;
	float forcePower;
	float delayTime;
	Tween tween;

	/// <summary>
	/// Starts the gold animation.
	/// </summary>
	private void StartGoldAnimation() {
		// With x and z random in 0 to 0.5 and y fixed at 1, the impulse is mostly upward with a
		// small drift toward positive x and z, scaled by forcePower.
		var force = new Vector3 (UnityEngine.Random.Range (0.0f, 0.5f), 1f, UnityEngine.Random.Range (0.0f, 0.5f));
		GetComponent <Rigidbody>().AddForce( force * forcePower, ForceMode.Impulse);

		tween = DOVirtual.DelayedCall (delayTime, () => {
			tween.Kill ();
			tween = null;
			gameObject.ResetRigidBodyState();
			// The collider is turned off before the object is placed in UI space, so it stops
			// colliding during the flight.
			GetComponent<BoxCollider>().enabled = false;
			var position = DLUtils.WorldToUIPoint( DoozyUI.UIManager.GetMasterCanvas(true).Canvas,transform);
			// 金幣撿取的位置
			var goldTarPos = DLSingleton<PlayerController>.Instance.ui_gold_icon.transform.position;
            goldTarPos = new Vector3(goldTarPos.x, goldTarPos.y, goldTarPos.z + 2);
            gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_UI);
            foreach (Transform t in GetComponentsInChildren<Transform>())
            {
                t.gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_UI);
            }
            transform.position = new Vector3(position.x, position.y, position.z + 2);
            
            transform.DOScale(transform.localScale * 1.6f,1.2f).SetUpdate(false);
            transform.DOLocalRotate(Vector3.one, 1.4f).SetUpdate(false);
            transform.DOMove(goldTarPos, UnityEngine.Random.Range(1.1f, 1.4f)).SetEase(Ease.InExpo).SetUpdate(false).OnComplete(()=>{
                transform.DOScale(0, 0.2f).SetEase(Ease.OutExpo).SetUpdate(false).OnComplete(() => {
                    SaveData.GOLD.AddGold(goldValue, true, true);
                    DLSingleton<CacheController>.Instance.ReclaimInstance(gameObject);
                });
            });
        });
	}

    /// <summary>
    /// 初始化金幣
    /// </summary>
    /// <param name="goldValue">金幣數量.</param>
    /// <param name="size">大小.</param>
    /// <param name="position">位置.</param>
    /// <param name="delayTime">延遲時間</param>
    /// <param name="forcePower">爆炸向外圍的衝力.</param>
	public void InitialGold (uint goldValue,float size, Vector3 position,float delayTime, float forcePower = 10) {
        // A reused instance may still carry the UI layer from its last flight, so every child is
        // reset to the Gold layer.
        gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_GOLD);
        foreach (Transform t in GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_GOLD);
        }
        this.goldValue = goldValue;
		transform.position = position;
        //依照大小
		transform.localScale = Vector3.one * size;
		this.forcePower = forcePower;
		this.delayTime = delayTime;
		GetComponent<BoxCollider>().enabled = true;
		StartGoldAnimation();
		
	}

	void OnDestroy() {
		// This cancels a pending delayed call so its callback never runs on a destroyed object.
		if (tween != null)
        {
            tween.Kill();
            tween = null;
        }
	}
}
