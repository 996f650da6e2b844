/*
 * IDortarexOfferwall is memberless, so implementing it requires no methods.
 */
namespace adsystem {

public interface IDortarexOfferwall {
}

}
