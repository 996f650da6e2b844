/*
 * Both members have empty bodies, so creating or releasing an instance does nothing.
 */
namespace adsystem.impl {

public class Advertisers {
	public Advertisers(Communicator communicator, Parameters parameters) { }
	public void Release() { }
}

}
