// Stand-in for Unity's script attributes (engine not rebuilt): markers the scripts carry; only RequireComponent acts
// (AddComponent adds the required components).
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute {
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute {}
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class DisallowMultipleComponent : Attribute {}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) {}
		public AddComponentMenu(string menuName, int order) {}
	}
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class NonReorderable : Attribute {}
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed partial class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) {} }
	public abstract partial class PropertyAttribute : Attribute {}
	[AttributeUsage(AttributeTargets.Field)]
	public sealed partial class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() {} public MultilineAttribute(int lines) {} }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() {} public TextAreaAttribute(int minLines, int maxLines) {} }
	[AttributeUsage(AttributeTargets.Field)] public sealed partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) {} }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) {} }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() {} public SpaceAttribute(float height) {} }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed partial class ContextMenu : Attribute { public ContextMenu(string name) {} }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed partial class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) {} }
	[AttributeUsage(AttributeTargets.Class)] public sealed partial class ImageEffectOpaque : Attribute {}
	[AttributeUsage(AttributeTargets.Method)] public sealed partial class RuntimeInitializeOnLoadMethodAttribute : Attribute {}
}
