// Stand-in for DragonBones' Unity runtime (namespace DragonBones). No armature data ships, so
// every animation lasts 1 s: one played a number of times sends "complete" to its listeners after
// that many seconds, one that loops never does. Slots are made on first use. Not DragonBones' code.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class EventObject
    {
        public const string COMPLETE = "complete";
        public string type;
    }

    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class AnimationState
    {
        public string name { get; internal set; }
        public float totalTime => 1;
    }

    public class Animation
    {
        readonly UnityArmatureComponent _owner;
        AnimationState _state;
        float _time;
        int _playTimes;
        bool _playing;

        internal Animation(UnityArmatureComponent owner) { _owner = owner; }

        public AnimationState lastAnimationState => _state;

        /// <summary>playTimes above 0 completes after that many seconds; 0 and -1 loop.</summary>
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            _state = new AnimationState { name = animationName };
            _time = 0;
            // In DragonBones -1 takes the play count from the animation's data; here it loops just
            // like 0.
            _playTimes = playTimes;
            _playing = true;
            return _state;
        }

        public void Stop(string animationName)
        {
            if (_state != null && _state.name == animationName) _playing = false;
        }

        public AnimationState GotoAndStopByProgress(string animationName, float normalizedTime = 0)
        {
            Play(animationName, 1);
            _time = normalizedTime * _state.totalTime;
            _playing = false;
            return _state;
        }

        internal void Advance(float dt)
        {
            if (!_playing || _playTimes <= 0) return;
            _time += dt;
            if (_time < _playTimes * _state.totalTime - 1e-4f) return;
            _playing = false;
            _owner.Dispatch(EventObject.COMPLETE);
        }
    }

    public class Slot
    {
        public int displayIndex { get; set; }
        /// <summary>The display put on the slot by UnityFactory.ReplaceSlotDisplay.</summary>
        public object display { get; internal set; }
    }

    public class Armature
    {
        readonly Dictionary<string, Slot> _slots = new Dictionary<string, Slot>();
        /// <summary>
        /// DragonBones gives null for a name the armature has no slot for; here any name gets a new
        /// empty slot, which is kept for later calls.
        /// </summary>
        public Slot GetSlot(string name) => _slots.TryGetValue(name, out Slot slot) ? slot : _slots[name] = new Slot();
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        internal static readonly List<UnityArmatureComponent> all = new List<UnityArmatureComponent>();
        [System.NonSerialized] Animation _animation;
        [System.NonSerialized] Armature _armature;
        [System.NonSerialized] readonly Dictionary<string, List<ListenerDelegate<EventObject>>> _listeners =
            new Dictionary<string, List<ListenerDelegate<EventObject>>>();

        public Animation animation => _animation ??= new Animation(this);
        public Armature armature => _armature ??= new Armature();

        internal override void Added()
        {
            base.Added();
            all.Add(this);
        }

        public void AddDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (!_listeners.TryGetValue(type, out var list)) _listeners[type] = list = new List<ListenerDelegate<EventObject>>();
            list.Add(listener);
        }

        public void RemoveDBEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            if (_listeners.TryGetValue(type, out var list)) list.Remove(listener);
        }

        internal void Dispatch(string type)
        {
            if (!_listeners.TryGetValue(type, out var list)) return;
            var e = new EventObject { type = type };
            foreach (var listener in list.ToArray()) Host.Guard(() => listener(type, e));
        }

        /// <summary>The armatures of active objects move on by that much time.</summary>
        internal static void Advance(float dt)
        {
            all.RemoveAll(a => a == null);
            foreach (UnityArmatureComponent a in all.ToArray())
                if (a != null && a.gameObject.activeInHierarchy) a.animation.Advance(dt);
        }
    }

    public class UnityFactory
    {
        public static readonly UnityFactory factory = new UnityFactory();

        /// <summary>Puts the display on the slot when there is one, and says whether it did.</summary>
        public bool ReplaceSlotDisplay(string dragonBonesName, string armatureName, string slotName, string displayName, Slot slot, int displayIndex = -1)
        {
            if (slot == null) return false;
            // DragonBones builds the display from its loaded data by the given names; here the
            // display name string itself becomes the display, and dragonBonesName, armatureName
            // and displayIndex are ignored.
            slot.display = displayName;
            return true;
        }
    }
}
