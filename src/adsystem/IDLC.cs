/*
 * IDLC has no members; it works only as a type tag.
 */
namespace adsystem {

public interface IDLC {
}

}
