/// <summary>
/// A store the nurse fills Item from; it serves her like a warehouse.
/// </summary>
public class HH_Tank : HH_Warehouse {
}
