namespace adsystem {

/// <summary>
/// The points module's listener: the ad system grants coins; true when they were taken.
/// </summary>
public interface IPoints {
	bool OnPointsReceived(int count);
}

}
