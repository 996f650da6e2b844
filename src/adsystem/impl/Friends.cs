/*
 * Each method does nothing, and InviteFriends, RequestFriendsProgress and GetChallengers all
 * return 0.
 */
namespace adsystem.impl {

public class Friends {
	public Friends(Communicator communicator, IFriends iFriends) { }
	public void Release() { }
	
	public void SetId(int type, string id) { }
	public void UnsetId(int type) { }
	
	public int InviteFriends(int type, string[] ids, int pointsType) { return 0; }
	
	public void SetProgress(byte[] data) { }
	public int RequestFriendsProgress(string[] friendIds) { return 0; }
	
	public int GetChallengers() { return 0; }
}

}
