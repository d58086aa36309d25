/*
 * Card pickup that pops out of the world with a physics impulse. After a delay it flies into the
 * UI toward the player's time-machine icon, shrinks, destroys itself and broadcasts
 * UI_TIME_MACHINE_NEW_CARD_TIP with its card data. InitializeCard must run before Start, because
 * Start reads forcePower and delayTime.
 */
using DoozyUI;
using UnityEngine;
using DG.Tweening;

public class CardIcon3D : MonoBehaviour
{
    private CardsData.Data cardData;
    private float forcePower;
    private float delayTime;
    private Tween tween;

    void Start()
    {
        // Mostly upward impulse with a random sideways tilt of 0 to 0.5 on x and z, scaled by
        // forcePower.
        Vector3 simulationFrom = new Vector3(UnityEngine.Random.Range(0, 0.5f), 1, UnityEngine.Random.Range(0, 0.5f));
        GetComponent<Rigidbody>().AddForce(simulationFrom * forcePower, ForceMode.Impulse);

        // The delay is randomised by up to 10% either way: a delayTime of 2 waits between 1.8 and
        // 2.2 s of scaled time.
        tween = DOVirtual.DelayedCall(UnityEngine.Random.Range(delayTime * 0.9f, delayTime* 1.1f), () =>
       {
           // Physics is removed so that only the tweens move the card from here on.
           Destroy(GetComponent<Rigidbody>());
           Destroy(GetComponent<BoxCollider>());

           Vector3 cardPosition = DLUtils.WorldToUIPoint(UIManager.GetMasterCanvas().Canvas, transform);
           Vector3 target = DLSingleton<PlayerController>.Instance.ui_timemachine_icon.transform.position;
           target = new Vector3(target.x, target.y, target.z + 2);

           // Moving the card and all its children to the UI layer lets the UI camera render it
           // during the flight.
           gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_UI);

           foreach (var item in GetComponentsInChildren<Transform>())
           {
               item.gameObject.layer = LayerMask.NameToLayer(GameSettings.LAYER_UI);
           }

           // Jumps to the canvas-space point of its world position, offset by 2 on z in the same
           // way as the target.
           transform.position = new Vector3(cardPosition.x, cardPosition.y, cardPosition.z + 2);
      
           transform.DOScale(transform.localScale * 2, 2.2f).SetUpdate(false);
           transform.DOLocalRotate(Vector3.one, 2f).SetUpdate(false);
           transform.DOMove(target, UnityEngine.Random.Range(1.8f, 2.4f)).SetEase(Ease.InExpo).OnComplete(() =>
           {
               transform.DOScale(0, 0.2f).SetEase(Ease.OutExpo).OnComplete(() =>
               {
                   Destroy(gameObject);
                   Messenger<CardsData.Data>.Broadcast(DLEvents.UI_TIME_MACHINE_NEW_CARD_TIP, cardData);
               }).SetUpdate(false);
           }).SetUpdate(false);
       }, false);
    }

    public void InitializeCard(CardsData.Data cardData, Vector3 position, float delayTime, float forcePower = 10)
    {
        this.cardData = cardData;
        this.transform.position = position;
        this.forcePower = forcePower;
        this.delayTime = delayTime;
    }

    private void OnDestroy()
    {
        if(tween != null)
        tween.Kill();
    }
}
