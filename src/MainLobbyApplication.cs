/*
 * Ties the main lobby's model, view and controller types into one application.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
public class MainLobbyApplication : GameApplication<MainLobbyModel, MainLobbyView, MainLobbyController>
{
}
