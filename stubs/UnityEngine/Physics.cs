// Stand-in for Unity's Collider and BoxCollider (engine not rebuilt): colliders keep their values; there is no
// physics world.
namespace UnityEngine {
	public partial class Collider : Component {
		bool enabledValue = true;
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
	}

	public partial class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
}
