using UnityEngine;

/// <summary>
/// One thing a bed's patient waits for: an item, a special room visit or a lab analysis.
/// </summary>
public class HH_Order {

    public enum OrderType {
        Item,
        SpecialRoom,
        Analysis
    }

    public OrderType orderType;
    public string orderID;
    public bool orderSrNeedsItem;
    public GameObject orderSrItem;
    public GameObject orderVisual;

    private float creationTime;

    public HH_Order() {
        creationTime = Time.time;
    }

    public float OrderAge {
        get {
            return Time.time - creationTime;
        }
    }
}
