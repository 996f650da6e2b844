/// <summary>
/// Four positions a patient can take: Stand, Sit, Lay and Couch.
/// </summary>
public enum PatientPosition {
    Stand,
    Sit,
    Lay,
    Couch
}
