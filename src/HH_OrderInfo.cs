/// <summary>
/// Holds an order's ID string, which only the constructor sets.
/// </summary>
public class HH_OrderInfo {

    public string ID;

    public HH_OrderInfo(string id, float age) {
        ID = id;
    }
}
