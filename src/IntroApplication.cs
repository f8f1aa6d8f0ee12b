/*
 * Binds the intro scene's model, view and controller types into one MVC application.
 */
using thelab.mvc;
using UnityEngine;

public class IntroApplication : BaseApplication<IntroModel, IntroView, IntroController>
{
}
