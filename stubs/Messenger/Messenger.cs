// Stand-in for the Messenger plugin (global namespace): listeners by event name; a broadcast with no
// listener does nothing; a listener taking more arguments than a broadcast gives gets defaults for the rest.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

public enum MessengerMode
{
    DONT_REQUIRE_LISTENER,
}

public static class MessengerInternal
{
    // Per event name, one Action<object[]> multicast; each entry wraps one listener of any arity.
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    class Listener
    {
        public Delegate handler;

        public void Invoke(object[] args)
        {
            ParameterInfo[] ps = handler.GetType().GetMethod("Invoke").GetParameters();
            object[] call = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) {
                Type t = ps[i].ParameterType;
                call[i] = i < args.Length ? args[i] : (t.IsValueType ? Activator.CreateInstance(t) : null);
            }
            try {
                handler.DynamicInvoke(call);
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    internal static void AddListener(string eventType, Delegate handler)
    {
        Delegate d;
        eventTable.TryGetValue(eventType, out d);
        eventTable[eventType] = Delegate.Combine(d, new Action<object[]>(new Listener { handler = handler }.Invoke));
    }

    /// <summary>
    /// Removing a handler that was never added does nothing here, while the Messenger plugin
    /// throws.
    /// </summary>
    internal static void RemoveListener(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
            return;
        Delegate[] calls = d.GetInvocationList();
        for (int i = calls.Length - 1; i >= 0; i--) {
            if (((Listener)calls[i].Target).handler.Equals(handler)) {
                d = Delegate.Remove(d, calls[i]);
                break;
            }
        }
        if (d == null)
            eventTable.Remove(eventType);
        else
            eventTable[eventType] = d;
    }

    internal static void Broadcast(string eventType, params object[] args)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
            ((Action<object[]>)d)(args);
    }
}

public static class Messenger
{
    public static void AddListener(string eventType, Action handler) { MessengerInternal.AddListener(eventType, handler); }
    public static void RemoveListener(string eventType, Action handler) { MessengerInternal.RemoveListener(eventType, handler); }
    public static void Broadcast(string eventType) { MessengerInternal.Broadcast(eventType); }
}

public static class Messenger<T>
{
    public static void AddListener(string eventType, Action<T> handler) { MessengerInternal.AddListener(eventType, handler); }
    public static void RemoveListener(string eventType, Action<T> handler) { MessengerInternal.RemoveListener(eventType, handler); }
    public static void Broadcast(string eventType, T arg1) { MessengerInternal.Broadcast(eventType, arg1); }
    public static void Broadcast(string eventType, T arg1, MessengerMode mode) { MessengerInternal.Broadcast(eventType, arg1); }
}

public static class Messenger<T, U>
{
    public static void AddListener(string eventType, Action<T, U> handler) { MessengerInternal.AddListener(eventType, handler); }
    public static void RemoveListener(string eventType, Action<T, U> handler) { MessengerInternal.RemoveListener(eventType, handler); }
    public static void Broadcast(string eventType, T arg1, U arg2 = default(U)) { MessengerInternal.Broadcast(eventType, arg1, arg2); }
    public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode) { MessengerInternal.Broadcast(eventType, arg1, arg2); }
}

public static class Messenger<T, U, V>
{
    public static void AddListener(string eventType, Action<T, U, V> handler) { MessengerInternal.AddListener(eventType, handler); }
    public static void RemoveListener(string eventType, Action<T, U, V> handler) { MessengerInternal.RemoveListener(eventType, handler); }
    public static void Broadcast(string eventType, T arg1, U arg2 = default(U), V arg3 = default(V)) { MessengerInternal.Broadcast(eventType, arg1, arg2, arg3); }
    public static void Broadcast(string eventType, T arg1, U arg2, V arg3, MessengerMode mode) { MessengerInternal.Broadcast(eventType, arg1, arg2, arg3); }
}

public static class Messenger<T, U, V, W>
{
    public static void AddListener(string eventType, Action<T, U, V, W> handler) { MessengerInternal.AddListener(eventType, handler); }
    public static void RemoveListener(string eventType, Action<T, U, V, W> handler) { MessengerInternal.RemoveListener(eventType, handler); }
    public static void Broadcast(string eventType, T arg1, U arg2 = default(U), V arg3 = default(V), W arg4 = default(W)) { MessengerInternal.Broadcast(eventType, arg1, arg2, arg3, arg4); }
}
