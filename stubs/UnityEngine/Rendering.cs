// Stand-in for Unity's Renderer (engine not rebuilt): nothing is drawn; the material is kept for the scripts
// that read it.
namespace UnityEngine {
	public partial class Renderer : Component {
		public Material material;
	}
}
