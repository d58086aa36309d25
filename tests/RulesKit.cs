/*
 * These helpers are shared by the Rules tests. FreshSave resets the engine loop, tweens, messenger
 * events and time scale, and points PlayerPrefs at a new file, so no state carries over from an
 * earlier test. OwnCards writes cards straight into the save. Call invokes a method by name
 * through reflection, whether it is private or static.
 */
using System;
using System.IO;
using System.Reflection;
using DG.Tweening;
using UnityEngine;

// Shared set-up for the Rules* tests.
public static class RulesKit
{
    /// <summary>An empty save and no game, for rules that read only the save.</summary>
    public static void FreshSave()
    {
        EngineLoop.Reset();
        DOTween.KillAll();
        MessengerInternal.eventTable.Clear();
        Time.timeScale = 1f;
        PlayerPrefs.FilePath = TestGame.NewPrefs();
    }

    public static void OwnCards(CardsData.CardType type, CardsData.Quality quality, int amount, bool opened = true)
    {
        SaveData.CARD.SAVE(new CardsData.Data { type = type, quality = quality, Amount = amount, isOpened = opened });
        // Only opened cards trigger a refresh of the current card list, and only when
        // DataManager.Instance tests true.
        if (opened && DataManager.Instance) DLFramework.UICards.FlushCurrentCardsList();
    }

    public static object Call(object target, string method, params object[] args)
    {
        // Passing a Type calls a static method; passing an object calls an instance method on it.
        Type type = target as Type ?? target.GetType();
        MethodInfo m = type.GetMethod(method, BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // The TargetInvocationException wrapper is unwrapped so that tests see the invoked
        // method's own exception.
        try { return m.Invoke(target is Type ? null : target, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }
}
