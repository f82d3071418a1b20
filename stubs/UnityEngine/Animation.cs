// Stand-in for Unity's Animator and animation clips, written for this project: states keep play time and fire clip events; no transform moves.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
    }

    /// <summary>
    /// length has a setter here, whereas Unity's AnimationClip.length is read-only.
    /// </summary>
    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        /// Seconds; set by the host as the asset would hold it.
        public float length { get; set; }
        public float frameRate { get; set; } = 30f;
        public AnimationEvent[] events => eventList.ToArray();

        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    public struct AnimatorStateInfo
    {
        readonly string stateName;

        internal AnimatorStateInfo(string stateName, float length, float normalizedTime)
        {
            this.stateName = stateName;
            this.length = length;
            this.normalizedTime = normalizedTime;
        }

        public float length { get; }
        /// Play time over length; past 1 while the state keeps playing.
        public float normalizedTime { get; }

        public bool IsName(string name) => stateName != null && (name == stateName || name == "Base Layer." + stateName);
    }

    /// <summary>
    /// Derives from Object here, whereas Unity's StateMachineBehaviour is a ScriptableObject.
    /// </summary>
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public class Animator : Behaviour
    {
        class State
        {
            public string name;
            public AnimationClip clip;
        }

        static readonly List<Animator> animators = new List<Animator>();

        List<State> states = new List<State>();
        List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        Dictionary<int, bool> bools = new Dictionary<int, bool>();
        State current;
        float playTime;
        int plays;  // counts state changes, so that events due in a frame stop when one of them calls Play

        static Animator()
        {
            Engine.Animate += AnimateAll;
        }

        public Animator()
        {
            animators.Add(this);
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            states = new List<State>(states);
            behaviours = new List<StateMachineBehaviour>(behaviours);
            bools = new Dictionary<int, bool>(bools);
            animators.Add(this);
        }

        /// Host side: a state of the controller and its clip. The first state added is the default one,
        /// current from now on, so its clip info can be read before any frame ran.
        public void AddState(string name, AnimationClip clip)
        {
            states.Add(new State { name = name, clip = clip });
            if (current == null)
            {
                current = states[0];
                playTime = 0f;
            }
        }

        /// Host side: a StateMachineBehaviour that the controller asset holds; its OnStateMove runs every frame.
        public void AddBehaviour(StateMachineBehaviour behaviour)
        {
            behaviours.Add(behaviour);
        }

        float Length => current?.clip == null ? 0f : current.clip.length;

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint hash = 2166136261;
                foreach (char c in name)
                {
                    hash ^= c;
                    hash *= 16777619;
                }
                return (int)hash;
            }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            State state = states.Find(s => s.name == stateName || "Base Layer." + s.name == stateName);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            current = state;
            playTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Length;
            plays++;
        }

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        /// <summary>
        /// Values are only stored and nothing reads them, so they drive no transitions, whereas
        /// Unity's SetBool feeds the controller's transition conditions and warns when no parameter
        /// has that name.
        /// </summary>
        public void SetBool(int id, bool value) => bools[id] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null)
                return default;
            float length = Length;
            return new AnimatorStateInfo(current.name, length, length > 0f ? playTime / length : 0f);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return current == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo(current.clip) };
        }

        static void AnimateAll()
        {
            animators.RemoveAll(a => a == null);
            foreach (Animator animator in animators.ToArray())
            {
                if (animator != null && animator.enabled && Engine.IsLive(animator.gameObject))
                    animator.Advance(Time.deltaTime);
            }
        }

        void Advance(float deltaTime)
        {
            if (current == null)
                return;
            float from = playTime;
            playTime += deltaTime;
            FireEvents(from, playTime);
            if (this == null)
                return;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours.ToArray())
                behaviour.OnStateMove(this, info, 0);
        }

        /// Fires the current clip's events whose time, in any loop of the clip, lies in [from, to), in time order.
        void FireEvents(float from, float to)
        {
            AnimationClip clip = current.clip;
            if (clip == null)
                return;
            double length = clip.length;
            var due = new List<(double time, AnimationEvent evt)>();
            foreach (AnimationEvent evt in clip.events)
            {
                if (length <= 0.0)
                {
                    if (from <= evt.time && evt.time < to)
                        due.Add((evt.time, evt));
                    continue;
                }
                // Every clip with a positive length counts as looping here, so its events fire
                // again on each pass, whereas in Unity a non-looping state holds its last frame
                // and its events do not fire again; for example, with length 2, an event at 0.5
                // and from at 4.3, ceil(3.8 / 2) = 2 passes are skipped, so t starts at 4.5.
                double t = evt.time + Math.Max(0.0, Math.Ceiling((from - evt.time) / length)) * length;
                for (; t < to; t += length)
                    due.Add((t, evt));
            }
            due.Sort((a, b) => a.time.CompareTo(b.time));
            int playsBefore = plays;
            foreach (var (_, evt) in due)
            {
                if (this == null || plays != playsBefore)
                    return;
                gameObject.SendMessage(evt.functionName, ArgumentFor(evt));
            }
        }

        /// The event's parameter when the receiving method takes one (int, float, string or the event), else none.
        object ArgumentFor(AnimationEvent evt)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                foreach (MethodInfo method in behaviour.GetType().GetMethods(flags))
                {
                    ParameterInfo[] parameters = method.GetParameters();
                    if (method.Name != evt.functionName || parameters.Length != 1)
                        continue;
                    Type type = parameters[0].ParameterType;
                    if (type == typeof(int)) return evt.intParameter;
                    if (type == typeof(float)) return evt.floatParameter;
                    if (type == typeof(string)) return evt.stringParameter;
                    if (type == typeof(AnimationEvent)) return evt;
                }
            }
            return null;
        }
    }
}
