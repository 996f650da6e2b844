/*
 * Gives the top-level system a body where every method is empty or returns a fixed value. Both
 * factory methods return null and ExecuteCallbacks returns 0.
 */
namespace adsystem.impl {

public class AdSystem {
	private AdSystem(int callbacksCount) { }
	public static AdSystem CreateAdSystemInstance(int callbacksCount) { return null; }
	public static AdSystem GetAdSystemInstance() { return null; }
	
	public void SetApplicationCanvasId(string canvasId) {}
	public void SetBannersCanvasId(string canvasId) {}
	
	public int ExecuteCallbacks() { return 0; }
	
	public void ApplicationLaunching() { }
	public void ApplicationActivated() { }
	public void ApplicationDeactivated() { }
	public void ApplicationClosing() { }
}

}
