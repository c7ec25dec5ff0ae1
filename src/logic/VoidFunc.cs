/*
 * A callback that takes and returns nothing, for listeners and input actions.
 */
namespace logic {
	public delegate void VoidFunc();
}
