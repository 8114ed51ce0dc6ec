/*
 * On Awake, initialises Soomla core events and then the player profile store, in that order.
 */
using Soomla;
using UnityEngine;

public class EarlyInitHelper : MonoBehaviour {
    private void Awake() {
        CoreEvents.Initialize();

        PlayerProfile.Init();
    }
}
