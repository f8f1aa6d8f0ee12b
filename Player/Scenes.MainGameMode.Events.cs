using System;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// MainGameMode, its events (time slips, the boss, the rescue event, warp and event stages, the
    /// pause window): the buttons they start from, and the content of the prefabs whose code counts
    /// on it.
    /// </summary>
    static void MainGameModeEvents(GameObject canvas, MainGameController controller)
    {
        // The warp and event buttons' covers, shown until their conditions are met.
        var warp = canvas.GetComponentInChildren<UIMainGameWarpButtonView>();
        Set(warp, "_disabledCover", UI("DisabledCover", warp.gameObject).transform);
        var eventButton = canvas.GetComponentInChildren<UIMainGameEventButtonView>();
        Set(eventButton, "_disabledCover", UI("DisabledCover", eventButton.gameObject).transform);
        // The event stage's way out, on its pet coin counter (shown only in the event stage).
        Button(UI("ExitButton", canvas.transform.Find("UIRightTopGroup/UIPetCoin").gameObject), controller.StartExitEventTimeslip);

        // The rescue creature's animator: the rescue state raises IsCongratulate as it ends.
        var rescue = canvas.transform.Find("RescueEventPanel/EventMonster").gameObject;
        Set(rescue.GetComponent<MainGameGoldEventView>(), "_monsterAnimator", rescue.AddComponent<Animator>());
        Set(rescue.GetComponent<MainGameGoldEventView>(), "_rescueAnimators", new[] { Blank<RuntimeAnimatorController>("Rescue") });
        rescue.AddComponent<RescueAnimation>();

        // The time slip row: the stat list lays its rows out after it, known by its element type;
        // its button sends main.timeslip@click.
        EngineHost.RegisterPrefab("UIMainGameTimeSlipElement", prefab =>
        {
            Set(prefab.GetComponent<UIMainGamePanelElement>(), "_elementType", UIMainGamePanelElement.ElementType.TimeSlip);
            NotifyButton(prefab.transform.Find("RequireSlot").gameObject, "main.timeslip");
        });
        // The pause window's environment toggles, one for each state (index 3 the event's).
        EngineHost.RegisterPrefab("PauseWindow", prefab =>
        {
            Transform toggles = prefab.transform.Find("Window/EnvironmentEffect/ToggleGroupTab");
            foreach (string state in Enum.GetNames(typeof(EnvironmentEffectSelector.GameEnvironmentState)))
            {
                toggles.Find(state);
            }
        });
        // The boss's second attack: a projectile from its fire point to the target, and the damage
        // field it leaves there.
        EngineHost.RegisterPrefab("1002010001", prefab =>
        {
            Set(prefab.AddComponent<MainGameBossObjectView>(), "_objectType", MainGameBossObjectView.AttackObjectType.Projectile);
            prefab.AddComponent<ProjectileMovementBehaviour>();
        });
        EngineHost.RegisterPrefab("1002010002", prefab =>
            Set(prefab.AddComponent<MainGameBossObjectView>(), "_objectType", MainGameBossObjectView.AttackObjectType.DamageField));
    }

    /// <summary>
    /// The rescue creature's animator controller, which the engine stand-in does not play: its
    /// rescue state, entered on IsRescue, ends after its clip with the game's SetBoolStateBehaviour
    /// raising IsCongratulate.
    /// </summary>
    sealed class RescueAnimation : MonoBehaviour
    {
        const float ClipLength = 1f;

        private Animator _animator;
        private SetBoolStateBehaviour _onExit;
        private float _exitTime = float.MaxValue;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            _onExit = ScriptableObject.CreateInstance<SetBoolStateBehaviour>();
            _onExit.flagName = "IsCongratulate";
            _onExit.flag = true;
            _onExit.onExit = true;
        }

        private void Update()
        {
            if (!_animator.GetBool("IsRescue"))
            {
                _exitTime = float.MaxValue;
            }
            else if (_exitTime == float.MaxValue)
            {
                _exitTime = Time.time + ClipLength;
            }
            else if (Time.time >= _exitTime)
            {
                _onExit.OnStateExit(_animator, new AnimatorStateInfo("Rescue", 1), 0);
            }
        }
    }
}
