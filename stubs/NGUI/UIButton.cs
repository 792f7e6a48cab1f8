// Stand-in for NGUI's button components and global UI events: a button calls the handlers wired in its data when it gets OnClick.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}

// A handler wired in prefab data: the method of that name on target.
[Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string method;

    // Calls the most-derived method of that name with no parameter, a UIEvent or the sender.
    public void Execute(GameObject sender)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            foreach (MethodInfo info in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (info.Name != method)
                {
                    continue;
                }
                ParameterInfo[] parameters = info.GetParameters();
                object[] args = null;
                if (parameters.Length == 1 && parameters[0].ParameterType == typeof(UIEvent))
                {
                    args = new object[] { new UIEvent() };
                }
                else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(GameObject))
                {
                    args = new object[] { sender };
                }
                else if (parameters.Length != 0)
                {
                    continue;
                }
                info.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                return;
            }
        }
        throw new MissingMethodException(target.GetType().Name, method);
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        UIGlobalEvents.RaiseOnPress(gameObject, true);
        foreach (EventDelegate handler in onClick)
        {
            if (handler.target != null)
            {
                handler.Execute(gameObject);
            }
        }
    }
}

public static class UIGlobalEvents
{
    public delegate void ObjectDelegate(GameObject go, object value);

    public static event ObjectDelegate OnPress;

    // A new start of the app has no listeners.
    internal static void Reset()
    {
        OnPress = null;
    }

    public static void RaiseOnPress(GameObject go, object value)
    {
        if (OnPress != null)
        {
            OnPress(go, value);
        }
    }
}
