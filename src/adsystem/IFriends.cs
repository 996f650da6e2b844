/*
 * IFriends declares no members and asks nothing of implementing classes.
 */
namespace adsystem {

public interface IFriends {
}

}
