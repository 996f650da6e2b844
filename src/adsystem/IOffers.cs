/*
 * IOffers is an empty interface; implementers need define no members.
 */
namespace adsystem {

public interface IOffers {
}

}
