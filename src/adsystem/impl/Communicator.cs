/*
 * Every method is empty or returns a fixed value: false for test mode, 0 for both times, and null
 * for the device id.
 */
namespace adsystem.impl {

public sealed class Communicator {
	public Communicator(ICommunicator iCommunicator, Parameters config) {}
	public void Release() {}
	
	public void Start() {}
	
	public bool IsTestMode() { return false; }
	public long GetTimeStamp() { return 0L; }
	public long GetServerTime() { return 0L; }
	public string GetDeviceID() { return null; }
	
	public void SetLanguage(string lang) {}
	
	public void ReportError(string message, bool block) {}
}

}
