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

        // The monsters' animator controllers: a hit reaction, and an attack whose hit lands before
        // it ends. The boss's play on its Skin, whose listener passes their events on; each of its
        // two attacks first stages its BossAttackInfo.
        foreach (string monster in new[] { "0901010001", "0901010002", "0901020001", "0901030001", "0903010001", "0903020001" })
        {
            EngineHost.RegisterPrefab(monster, prefab => prefab.AddComponent<MonsterAnimation>().clips = new[]
            {
                Clip("Damaged", At(0.4f, "OnHitReactionEnd")),
                Clip("Attack", At(0.4f, "OnAttackHit"), At(1, "OnAttackEnd")),
            });
        }
        EngineHost.RegisterPrefab("0902010001", prefab =>
        {
            var skin = prefab.transform.Find("Skin").gameObject;
            skin.AddComponent<BossAnimationEventListener>();
            skin.AddComponent<MonsterAnimation>().clips = new[]
            {
                Clip("Damaged", At(0.4f, "OnHitReactionEnd")),
                Clip("Attack", At(0, "SetAttackInfo", 0), At(0.5f, "OnAttackHit"), At(1.2f, "OnAttackEnd")),
                Clip("Attack", At(0, "SetAttackInfo", 1), At(0.6f, "OnAttackHit"), At(1.5f, "OnAttackEnd")),
            };
        });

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

    /// <summary>A clip of a monster's animator: the trigger that starts it, and its events.</summary>
    static MonsterAnimation.Clip Clip(string trigger, params MonsterAnimation.ClipEvent[] events)
    {
        return new MonsterAnimation.Clip { trigger = trigger, events = events };
    }

    /// <summary>An animation event: the method it calls at its time in the clip, with its int.</summary>
    static MonsterAnimation.ClipEvent At(float time, string functionName, int intParameter = 0)
    {
        return new MonsterAnimation.ClipEvent { time = time, functionName = functionName, intParameter = intParameter };
    }

    /// <summary>
    /// A monster's animator controller, which the engine stand-in does not play. Once no clip
    /// plays, a trigger the code has set starts its clip (one at random of those it starts, as the
    /// attack state's AttackType picks) and is consumed; the clip's animation events then call
    /// their methods on the object at their times. The death state (IsDead turning on) cuts the
    /// clip, and the animator starts over when its object is enabled again.
    /// </summary>
    sealed class MonsterAnimation : MonoBehaviour
    {
        [Serializable]
        public sealed class ClipEvent
        {
            public float time;
            public string functionName;
            public int intParameter;
        }

        [Serializable]
        public sealed class Clip
        {
            public string trigger;
            public ClipEvent[] events;
        }

        public Clip[] clips;

        private Animator _animator;
        private Clip _playing;
        private float _startTime;
        private int _next;
        private bool _dead;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void OnDisable()
        {
            _playing = null;
        }

        private void Update()
        {
            bool dead = _animator.GetBool("IsDead");
            if (dead && !_dead)
            {
                _playing = null;
            }
            _dead = dead;
            if (_playing == null)
            {
                Clip[] triggered = Array.FindAll(clips, clip => _animator.GetBool(clip.trigger));
                if (triggered.Length == 0)
                {
                    return;
                }
                _playing = triggered[UnityEngine.Random.Range(0, triggered.Length)];
                _animator.ResetTrigger(_playing.trigger);
                _startTime = Time.time;
                _next = 0;
            }
            // An event may disable the object (a death, a time slip), which stops the clip.
            while (_playing != null && _next < _playing.events.Length && Time.time >= _startTime + _playing.events[_next].time)
            {
                ClipEvent clipEvent = _playing.events[_next++];
                SendMessage(clipEvent.functionName, clipEvent.intParameter);
            }
            if (_playing != null && _next == _playing.events.Length)
            {
                _playing = null;
            }
        }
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
