namespace LanlaVel.U4N.Resources {
	/// <summary>
	/// Anchors the library's embedded resources: a resource named "X" is looked up as
	/// "LanlaVel.U4N.Resources.X" through typeof(ResourcesBase).
	/// </summary>
	public class ResourcesBase {
	}
}
