using UnityEngine;
using thelab.mvc;

/// <summary>
/// Main Game Application
/// </summary>
public class MainGameApplication : GameApplication<MainGameModel, MainGameView, MainGameController>
{

}
