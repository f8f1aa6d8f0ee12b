using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using solnofen.tables;
using Survival;
/// <summary>
/// Lobby application type binding its model, view and controller.
/// </summary>
public class MainLobbyApplication : GameApplication<MainLobbyModel, MainLobbyView, MainLobbyController>
{
}
