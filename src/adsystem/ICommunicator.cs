/*
 * ICommunicator is empty here and requires nothing of its implementers.
 */
namespace adsystem {

public interface ICommunicator {
}

}
