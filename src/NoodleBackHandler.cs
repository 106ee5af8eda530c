using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The device's back key: when enabled, it calls the action on top of the back stack. The actions
/// themselves change the stack.
/// </summary>
public class NoodleBackHandler : MonoBehaviour
{
    public static NoodleBackHandler instance;
    public bool backEnabled = true;

    List<Action> backStack = new List<Action>();

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (backEnabled && backStack.Count > 0 && Input.GetKeyDown(KeyCode.Escape))
        {
            backStack[backStack.Count - 1]();
        }
    }

    public void PushToBackStack(Action action)
    {
        backStack.Add(action);
    }

    public void PopStack()
    {
        if (backStack.Count > 0)
        {
            backStack.RemoveAt(backStack.Count - 1);
        }
    }
}
