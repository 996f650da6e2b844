/// <summary>
/// Derives from HH_InteractiveObjectBase and adds no fields or methods of its own.
/// </summary>
public class HH_Entity : HH_InteractiveObjectBase {
}
