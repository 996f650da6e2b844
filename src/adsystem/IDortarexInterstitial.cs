/*
 * IDortarexInterstitial declares nothing, so any class may implement it freely.
 */
namespace adsystem {

public interface IDortarexInterstitial {
}

}
