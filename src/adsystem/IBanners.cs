/*
 * IBanners declares no members, so implementing it adds no obligations.
 */
namespace adsystem {

public interface IBanners {
}

}
