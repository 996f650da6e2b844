/*
 * The constructor and Release have empty bodies, so an instance holds no state.
 */
namespace adsystem.impl {

public sealed class Points {
	public Points(Communicator communicator, IPoints iPoints) { }
	public void Release() { }
}

}
