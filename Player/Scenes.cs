/*
 * Builds each scene's objects in code: Register pairs a scene name with a builder, and each
 * builder first calls Common, then creates the scene's root objects with Object and attaches the
 * components its scripts look up. Private serialized fields are filled through Set, sprites come
 * from Blank, and clicks are wired with Button. In Intro, the policy and login panels are hidden
 * only after their parts and listeners are added, so they start inactive but fully wired.
 */
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The scenes, registered by name with the real components that each scene's own code expects to
/// exist at load. What the code finds by path and is not set here comes from the placeholders.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        // EngineHost gets the builder delegate, not its result, so each builder runs whenever its
        // scene is loaded.
        EngineHost.RegisterScene("Intro", Intro);
        EngineHost.RegisterScene("Loading", Loading);
        EngineHost.RegisterScene("MainLobby", MainLobby);
        EngineHost.RegisterScene("MainGameMode", MainGameMode);
        EngineHost.RegisterScene("TestLoader", TestLoader);
    }

    static void Intro()
    {
        Common();
        var app = Object("IntroApplication", null, typeof(IntroApplication));
        Object("Model", app, typeof(IntroModel));
        var view = Object("View", app).AddComponent<IntroView>();
        var controller = Object("Controller", app).AddComponent<IntroController>();

        var canvas = Object("Canvas", view.gameObject, typeof(Canvas));
        // The view gets the panel's transform before the button is added, so the button can be
        // reached through view.PolicyPanel.
        view.PolicyPanel = Object("PolicyPanel", canvas).transform;
        Button(Object("AgreeButton", view.PolicyPanel.gameObject), controller.OnClickPolicyAgree);
        view.PolicyPanel.gameObject.SetActive(false);

        view.SelectLoginPanel = Object("SelectLogin", canvas).transform;
        var login = Object("LoginView", view.SelectLoginPanel.gameObject).AddComponent<IntroLoginView>();
        // The text ids are stored by field name, and Set throws MissingFieldException if a name
        // matches no field on the type or its base types.
        Set(login, "_titleTextID", 1900030016ul);
        Set(login, "_googleTextID", 1900030017ul);
        Set(login, "_guesTextID", 1900030018ul);
        Set(login, "_facebookTextID", 1900030019ul);
        foreach (string mode in new[] { "Google", "Guest", "Facebook" })
        {
            var button = login.transform.Find("Layout/" + mode).gameObject;
            button.AddComponent<Button>();
            // Each button's notification is "SetLoginMode_" plus its mode, for example
            // "SetLoginMode_Guest".
            button.AddComponent<thelab.mvc.ButtonView>().notification = "SetLoginMode_" + mode;
        }
        view.SelectLoginPanel.gameObject.SetActive(false);

        var loading = Object("AssetLoading", view.gameObject).AddComponent<IntroAssetLoadingView>();
        loading.scenarioElements = new IntroAssetLoadingView.IntroScenarioElement[3];
        // Element i gets sprite "Scenario" + i and the base text id plus i, so element 2 gets
        // "Scenario2" and 1900030022.
        for (int i = 0; i < loading.scenarioElements.Length; i++)
        {
            loading.scenarioElements[i].image = Blank<Sprite>("Scenario" + i);
            loading.scenarioElements[i].textId = 1900030020ul + (ulong)i;
        }
        // SkipButton is a child of ScenarioImage, which carries an Image, and its click calls the
        // loading view's SkipScenario.
        Button(Object("SkipButton", Object("ScenarioImage", loading.gameObject, typeof(Image))), loading.SkipScenario);
    }

    static void Loading()
    {
        Common();
        var manager = Object("LoadingManager", null).AddComponent<LoadingManager>();
        Set(manager, "_backgroundUI", Object("Background", manager.gameObject).AddComponent<Image>());
        Set(manager, "_loadingText", Object("LoadingText", manager.gameObject).AddComponent<TextMeshProUGUI>());
        Set(manager, "_subLoadingText", Object("SubLoadingText", manager.gameObject).AddComponent<TextMeshProUGUI>());
        // The three blank sprites fill the loading screen's background array in this order.
        Set(manager, "_loadingBackgrounds", new[] { Blank<Sprite>("Loading0"), Blank<Sprite>("Loading1"), Blank<Sprite>("Loading2") });
    }

    static void TestLoader()
    {
        Common();
        var loader = Object("TestLoader", null).AddComponent<global::TestLoader>();
        Set(loader, "_progressBar", Object("ProgressBar", loader.gameObject).AddComponent<Image>());
        Set(loader, "_progressText", Object("ProgressText", loader.gameObject).AddComponent<Text>());
        Set(loader, "_logMode", LorsaRio.AssetBundles.CRAssetBundleManager.LogMode.All);
    }

    /// <summary>
    /// What every scene holds: a main camera and an EventSystem.
    /// </summary>
    static void Common()
    {
        // The "MainCamera" tag lets Camera.main find this camera.
        var camera = Object("Main Camera", null, typeof(Camera), typeof(AudioListener));
        camera.tag = "MainCamera";
        Object("EventSystem", null, typeof(EventSystem));
    }

    static GameObject Object(string name, GameObject parent, params Type[] components)
    {
        // Each type in components is added to the new object, and a null parent leaves it at the
        // scene root.
        var gameObject = new GameObject(name, components);
        if (parent != null)
        {
            // Passing false for worldPositionStays keeps the object's local position, rotation and
            // scale relative to the new parent.
            gameObject.transform.SetParent(parent.transform, false);
        }
        return gameObject;
    }

    static void Button(GameObject gameObject, UnityEngine.Events.UnityAction onClick)
    {
        gameObject.AddComponent<Button>().onClick.AddListener(onClick);
    }

    static T Blank<T>(string name) where T : UnityEngine.Object
    {
        // The instance has no content; only its name is set.
        var blank = Activator.CreateInstance<T>();
        blank.name = name;
        return blank;
    }

    /// <summary>
    /// Sets a serialized field, as the scene file would, whatever its access.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // The loop climbs to each base type in turn, because GetField with NonPublic does not
        // return private fields declared on base classes.
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
