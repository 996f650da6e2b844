/// <summary>
/// HH_InteractivePatient's Awake picks Dragging; SingleClick is the enum's default value.
/// </summary>
public enum HH_InteractionType {
    SingleClick,
    Dragging
}
