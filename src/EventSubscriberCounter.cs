/*
 * Exposes EventHandler's tower handler count and subscriber list for inspection in the editor;
 * outside the editor the component removes itself in Start.
 */
using System;
using UnityEngine;

public class EventSubscriberCounter : MonoBehaviour
{
    public void TakeSnapShot()
    {
    }

    public int TowerHandlerCount => EventHandler.TowerHandlerCount;
    public System.Delegate[] TowerHandlerSubs => EventHandler.TowerHandlerSubs;

    private void Start()
    {
        if (!Application.isEditor)
        {
            Destroy(this);
        }
    }
}
