/*
 * The constructor and Release have empty bodies, so an instance holds no state.
 */
namespace adsystem.impl {

public sealed class Offers {
	public Offers(Communicator communicator, IOffers iOffers) { }
	public void Release() { }
}

}
