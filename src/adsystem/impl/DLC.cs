/*
 * Each method does nothing or returns a fixed value. Both update overloads and both up-to-date
 * overloads return -1, as does DlcFileSize. DlcFileExists returns false and the folder path is
 * null.
 */
namespace adsystem.impl {

public class DLC {
	public DLC(Communicator communicator, IDLC idlc, Parameters config) {}
	public void Release() {}
	
	public int UpdateDlcFile(string name, bool forceUpdate) { return -1; }
	public int UpdateDlcFile(string originalName, string customName, bool forceUpdate) { return -1; }
	public void CancelDlcUpdate(int id) {}
	
	public bool DlcFileExists(string name) { return false; }
	public int DlcFileUpToDate(string name) { return -1; }
	public int DlcFileUpToDate(string originalName, string customName) { return -1; }
	public int DlcFileSize(string name) { return -1; }
	
	public static string GetPathToDlcFolder() { return null; }
}

}
