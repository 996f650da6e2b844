/*
 * Every SendEvent overload and SetStoreLocale has an empty body, so events and locale are dropped.
 */
using System.Collections.Generic;

namespace adsystem.impl {

public sealed class Events {
	public Events(Communicator communicator, Parameters parameters) {}
	public void Release() {}
	
	public void SendEvent(string ev) {}
	public void SendEvent(string ev, IDictionary<string, string> parameters) {}
	public void SendEvent(int ev, int count) {}
	
	public void SetStoreLocale(string locale) {}
}

}
