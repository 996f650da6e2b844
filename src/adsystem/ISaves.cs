namespace adsystem {

/// <summary>
/// Listener of the saves module. The native layer calls it through adsystem.Saves; the
/// placeholder adsystem.impl.Saves never calls it.
/// </summary>
public interface ISaves {
	void OnSavesModuleReady();
	void OnPlayerConnect(string playerId);
	void OnPlayerDisconnect();
	void OnPlayerConnectionError();
	void OnSavesConnectionError();
	void OnSavesConflict(int conflictId, byte[] conflictData, int conflictTimestamp, string conflictDeviceId);
	void OnSavesStateChange(ESaveState state);
}

}
