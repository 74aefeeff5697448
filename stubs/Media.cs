// Stand-in for Unity's rendering, particles, audio and animator: they hold their state and draw or sound nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color(1, 1, 1);
        public int renderQueue = 2000;
    }

    public class Renderer : Component
    {
        private Material ownMaterial;

        /// <summary>
        /// A material of this renderer's own; Instantiate gives the copy a copy of it.
        /// </summary>
        public Material material
        {
            get { return ownMaterial ??= new Material(); }
        }
    }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class ParticleSystem : Component
    {
        private bool emitting;

        public EmissionModule emission
        {
            get { return new EmissionModule { system = this }; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public bool enabled
            {
                get { return system.emitting; }
                set { system.emitting = value; }
            }
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Here isPlaying stays true until Stop and time never advances; in Unity, isPlaying
            // turns false once a clip that does not loop has finished.
            isPlaying = true;
            time = 0;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Component
    {
        private readonly Dictionary<string, StateMachineBehaviour[]> states = new Dictionary<string, StateMachineBehaviour[]>();
        private string currentState;

        /// <summary>
        /// Adds a state, entered by the trigger of its name, with the behaviours that it carries.
        /// </summary>
        public void AddState(string name, params StateMachineBehaviour[] behaviours)
        {
            states[name] = behaviours;
        }

        public void SetTrigger(string name)
        {
            // The state switches and OnStateEnter runs at once, and an unknown name is ignored.
            // Unity only sets a trigger parameter, which the controller's transitions consume
            // during its update.
            if (states.TryGetValue(name, out StateMachineBehaviour[] behaviours))
            {
                currentState = name;
                foreach (StateMachineBehaviour behaviour in behaviours)
                {
                    behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { name = currentState };
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;

        public bool IsName(string name)
        {
            return this.name == name;
        }
    }

    public class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
