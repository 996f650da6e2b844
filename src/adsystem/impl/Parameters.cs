/*
 * Both Set overloads ignore their key and value, so nothing set here can be read back.
 */
namespace adsystem.impl {

public class Parameters {
	public Parameters() { }
	
	public void Set(EKey key, string value) { }
	public void Set(EKey key, int value) { }
}

}
