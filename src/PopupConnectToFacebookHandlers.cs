/*
 * A UIPage subclass with no members of its own; every behaviour comes from UIPage.
 */
using UnityEngine;

public class PopupConnectToFacebookHandlers : UIPage
{
}
