/// <summary>
/// What a cabinet does with a patient: diagnose an unknown disease, heal in place (Medomatic), serve
/// a bed's order (SpecialRoom), or heal the one disease it is made for (UniqueSpecialRoom).
/// </summary>
public enum CabinetType
{
	Diagnostic,
	Medomatic,
	SpecialRoom,
	UniqueSpecialRoom
}
