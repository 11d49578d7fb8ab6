// Stand-in for UnityEngine's Behaviour: a component that can be enabled and disabled (headless; see README).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled {
            get { return enabledFlag; }
            set {
                if (enabledFlag == value) return;
                enabledFlag = value;
                var b = this as MonoBehaviour;
                if (b != null) Engine.SyncBehaviour(b);
            }
        }

        public bool isActiveAndEnabled { get { return enabledFlag && go != null && go.activeInHierarchy; } }
    }
}
