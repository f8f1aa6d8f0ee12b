using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MainLobby()
    {
        Common();
        var app = Object("MainLobbyApplication", null, typeof(MainLobbyApplication));
        Object("Model", app, typeof(MainLobbyModel));
        var view = Object("View", app, typeof(MainLobbyView));
        Object("Controller", app, typeof(MainLobbyController));
        var canvas = Object("UI Canvas", view, typeof(Canvas));
        Object("UIUserInfoHud", canvas, typeof(UIUserInfoHudView));
        Object("UIUserInfoPost", canvas, typeof(UIUserInfoPostView));
    }
}
